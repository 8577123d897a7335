/*
 * Reads and writes the installer's settings and configuration data under a SysavelDB folder in the
 * machine-wide application data folder. GetSettei and SetSettei share one text format in the
 * SysavelHS subfolder: Shift_JIS lines of the form key＝value, split on the full-width equals sign.
 * SetSettei writes the settings file and Users.txt locally, then copies both to the network share.
 * SetKyokaUnInstalled2 clears a row's installed flag in Configure.sdf through SQL CE. The
 * remaining methods hand their calls straight to the add-in's ClsDB through the AddinDB alias.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AddinDB = CalriTix.MyClass.ClsDB;

namespace WindowsFormsApplication1.MyClass
{
    /// <summary>
    /// インストーラ用のDB・設定ファイル操作。アドインのClsDBと同じものはそちらを呼ぶ。
    /// </summary>
    public sealed class ClsDB
    {
        // ルートフォルダ戻す（インストーラではアドインが動いていないので共通フォルダ）////
        public static String GetSysavelRoot()
        {
            // The result has no trailing separator, so every caller appends a path that starts
            // with "\\", such as "\\SysavelHS\\" + file name.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\SysavelDB";
        }

        public static string GetSysavelRootOld()
        {
            // Passes the call through to the add-in's implementation unchanged; the methods below
            // that call AddinDB do the same.
            return AddinDB.GetSysavelRootOld();
        }

        //旧バージョンのインストール教科取得//////////////////////
        public static DataTable GetDataSetInstallKyoka()
        {
            return AddinDB.GetDataSetInstallKyoka();
        }

        public static string GetPathNameOld(string kyokaID, string id)
        {
            return AddinDB.GetPathNameOld(kyokaID, id);
        }

        public static void DeleteTeikyoMyDB(string strConn, int sw)
        {
            AddinDB.DeleteTeikyoMyDB(strConn, sw);
        }

        /// <summary>
        /// settings.txtファイルから設定情報を読み込む
        /// </summary>
        public static DbSettings GetSettei(string strFileName)
        {
            DbSettings setting = new DbSettings();
            // The caller passes only the file name, such as "settings.txt"; the folder is always
            // the SysavelHS subfolder of the common root.
            string filePath = GetSysavelRoot() + "\\SysavelHS\\" + strFileName;
            try
            {
                string str;
                // A missing or unreadable file lands in the catch below, so the caller gets a
                // DbSettings whose properties are all null instead of an exception.
                using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding("Shift_JIS")))
                {
                    while ((str = sr.ReadLine()) != null)
                    {
                        // Blank lines are skipped so they never reach the Split and index below.
                        if (str.Length > 0)
                        {
                            // Splits on the full-width '＝', not ASCII '='. "UserID＝abc" gives
                            // ["UserID","abc"]. A value that itself contains '＝' keeps only the
                            // text before the second one. Keys not listed in the switch are
                            // ignored.
                            String[] param = str.Split('＝');
                            switch (param[0])
                            {
                                case "UserID":
                                    // A known key with no '＝' leaves param with one element. This
                                    // index then throws, and reading stops at the catch, keeping
                                    // only the keys read before that line.
                                    setting.UserID = param[1];
                                    break;
                                case "UserName":
                                    setting.UserName = param[1];
                                    break;
                                case "UserPath":
                                    setting.UserPath = param[1];
                                    break;
                                case "NetworkPath":
                                    setting.NetworkPath = param[1];
                                    break;
                                case "LocalPath":
                                    setting.LocalPath = param[1];
                                    break;
                                case "CurrentKyoka":
                                    setting.CurrentKyoka = param[1];
                                    break;
                                case "InstallKyoka":
                                    setting.InstallKyoka = param[1];
                                    break;
                                case "PrintTemplate_M":
                                    setting.PrintTemplate_M = param[1];
                                    break;
                                case "PrintTemplate_S":
                                    setting.PrintTemplate_S = param[1];
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than thrown, and whatever was parsed so far
                // is still returned.
                MessageBox.Show(ex.Message);
            }
            return setting;
        }

        /// <summary>
        /// settings.txt（またはユーザーID.txt）とUsers.txtを書き込み、ネットワークパスへコピーする
        /// </summary>
        public static string SetSettei(string strFileName, string strNetworkPath, DbSettings setting, Dictionary<string, string> usersDic)
        {
            string strRoot = GetSysavelRoot() + "\\SysavelHS";
            string filePath = strRoot + "\\" + strFileName;
            // The trailing backslash lets the target file names below be appended directly to this
            // folder path.
            string networkFolder = strNetworkPath + @"\SysavelDB\SysavelHS\";
            try
            {
                // append is false, so the file is overwritten. A null property is written as
                // "Key＝" with nothing after it, and GetSettei later reads that back as an empty
                // string, not null.
                using (StreamWriter sr = new StreamWriter(filePath, false, Encoding.GetEncoding("Shift_JIS")))
                {
                    // Key names and order match the cases GetSettei parses, so a file written here
                    // reads back into the same properties.
                    sr.WriteLine("UserID" + "＝" + setting.UserID);
                    sr.WriteLine("UserName" + "＝" + setting.UserName);
                    sr.WriteLine("UserPath" + "＝" + setting.UserPath);
                    sr.WriteLine("NetworkPath" + "＝" + setting.NetworkPath);
                    sr.WriteLine("LocalPath" + "＝" + setting.LocalPath);
                    sr.WriteLine("CurrentKyoka" + "＝" + setting.CurrentKyoka);
                    sr.WriteLine("InstallKyoka" + "＝" + setting.InstallKyoka);
                    sr.WriteLine("PrintTemplate_M" + "＝" + setting.PrintTemplate_M);
                    sr.WriteLine("PrintTemplate_S" + "＝" + setting.PrintTemplate_S);
                }

                string strUserFile = strRoot + "\\" + "Users.txt";
                // Each entry becomes one "key|value" line, in the dictionary's enumeration order.
                using (StreamWriter sw = new StreamWriter(strUserFile, false, Encoding.GetEncoding("Shift_JIS")))
                {
                    foreach (var o in usersDic)
                    {
                        sw.WriteLine(o.Key + "|" + o.Value);
                    }
                }

                // Both copies overwrite any existing file. The local files are already written at
                // this point, so a failed copy still leaves them updated.
                File.Copy(filePath, networkFolder + strFileName, true);
                // The users list is stored on the share under the machine name. A machine named
                // PC01 writes PC01_Users.txt, so machines sharing the folder keep separate files.
                File.Copy(strUserFile, networkFolder + Environment.MachineName + "_Users.txt", true);
            }
            catch (Exception ex)
            {
                // Errors come back as the message text, and success is the empty string returned
                // below, so callers check for "".
                return ex.Message;
            }
            return "";
        }

        //旧バージョンにない教科をアンインストールに設定////////
        public static string SetKyokaUnInstalled2(string strKyokaID)
        {
            // Opens Configure.sdf in the same SysavelHS folder that the settings files use, with
            // an empty password.
            String strConn = "Data Source=" + GetSysavelRoot() + "\\SysavelHS\\Configure.sdf;Password=;Persist Security Info=False";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string sqlstr = "UPDATE repositories SET installed = 0 Where code = @KYOKA";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);
                    // A null ID is sent as "", which matches only rows whose code is empty.
                    cmd.Parameters.Add(new SqlCeParameter("@KYOKA", strKyokaID ?? ""));
                    // Updating zero rows is not an error; the method still returns "".
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    return ex.Message;
                }
                finally
                {
                    // Closes the connection on both paths before the using block disposes it.
                    cn.Close();
                }
            }
            return "";
        }

        /// <summary>
        /// This is a plain holder of settings values with no logic of its own. It carries the nine
        /// keys written by SetSettei.
        /// </summary>
        public class DbSettings
        {
            //設定項目
            private string _UserID;
            private string _UserName;
            private string _UserPath;
            private string _NetworkPath;
            private string _LocalPath;
            private string _CurrentKyoka;
            private string _InstallKyoka;
            private string _InstallKamoku;
            private string _PrintTemplate_M;
            private string _PrintTemplate_S;

            /// <summary>
            /// ユーザIDを取得または設定
            /// </summary>
            public string UserID
            {
                // Filled by GetSettei from the UserID line; every property here stays null until
                // it is set.
                get { return _UserID; }
                set { _UserID = value; }
            }

            /// <summary>
            /// 名前を取得または設定
            /// </summary>
            public string UserName
            {
                get { return _UserName; }
                set { _UserName = value; }
            }

            /// <summary>
            /// ローカルドライブ名を取得または設定
            /// </summary>
            public string UserPath
            {
                get { return _UserPath; }
                set { _UserPath = value; }
            }

            /// <summary>
            /// ネットワークパスを取得または設定
            /// </summary>
            public string NetworkPath
            {
                get { return _NetworkPath; }
                set { _NetworkPath = value; }
            }

            /// <summary>
            /// ローカルパスを取得または設定
            /// </summary>
            public string LocalPath
            {
                get { return _LocalPath; }
                set { _LocalPath = value; }
            }

            /// <summary>
            /// 現在教科コードを取得または設定
            /// </summary>
            public string CurrentKyoka
            {
                get { return _CurrentKyoka; }
                set { _CurrentKyoka = value; }
            }

            /// <summary>
            /// 初期導入教科コードを取得または設定
            /// </summary>
            public string InstallKyoka
            {
                get { return _InstallKyoka; }
                set { _InstallKyoka = value; }
            }

            /// <summary>
            /// 初期導入科目コードを取得または設定
            /// </summary>
            public string InstallKamoku
            {
                get { return _InstallKamoku; }
                set { _InstallKamoku = value; }
            }


        
            /// <summary>
            /// 数学の印刷テンプレートを取得または設定
            /// </summary>
            public string PrintTemplate_M
            {
                // Read and written under the key PrintTemplate_M; PrintTemplate_S below works the
                // same way with its own key.
                get { return _PrintTemplate_M; }
                set { _PrintTemplate_M = value; }
            }

            /// <summary>
            /// 理科の印刷テンプレートを取得または設定
            /// </summary>
            public string PrintTemplate_S
            {
                get { return _PrintTemplate_S; }
                set { _PrintTemplate_S = value; }
            }
        }
    }
}
