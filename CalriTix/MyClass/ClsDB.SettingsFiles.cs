/*
 * Static helpers of the ClsDB partial class that move data between SQL Server Compact databases,
 * Shift_JIS text files, the registry and folders on disk. The three database methods each open
 * their own connection from a connection string the caller passes in. On a SqlCeException they
 * show the message and return whatever result they had reached. GetSettei and GetSettei2 fill the
 * shared Globals.ThisAddIn properties from a settings file with one key＝value pair per line.
 * SetSettei and SetSettei2 write the same properties back in that format and then copy the file to
 * a folder under NetworkPath, so reading after a write restores the same values. The remaining
 * helpers copy folders with retries, add access rules, write a log and turn half-width digits into
 * full-width ones.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.ComponentModel;
using Word = Microsoft.Office.Interop.Word;

namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        #region プライベートメンバ変数
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// DB(SQL Server compact)テーブルデータから印刷用データテーブルデータを取得
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPrintListMydata(string strConn,int sw)
        {
            // Returns the table filled by one of two id-range queries on print_list. It returns
            // null when a SqlCeException occurs, after the message is shown; other exception types
            // are not caught here and reach the caller.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter ada;
            DataTable ret = null;

            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {

                try
                {
                    //コネクションを開く
                    cnn.Open();

                    //Sqlコマンドの作成
                    String strsql;
                    // The two queries split print_id into complementary ranges, and BETWEEN is
                    // inclusive. With sw 0, ids 199999 and 300000 are returned but 200000 is not.
                    // With any other sw, 200000 and 299999 are returned. A row whose print_id is
                    // NULL matches neither query.
                    if (sw == 0) {
                        strsql = "SELECT * FROM print_list WHERE (print_id < 200000 OR print_id > 299999)";
                    } else 
                    {
                        strsql= "SELECT * FROM print_list WHERE (print_id between 200000 AND 299999)";
                    }

                    //データアダプターを取得
                    ada = new SqlCeDataAdapter(strsql, cnn);
                    ada.Fill(ds, "Text");
                    // The table lives in the local DataSet under the name "Text" and is handed
                    // back as it is, already filled.
                    ret = ds.Tables["Text"];

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true when at least one filename from the questions or prints rows with ids
        /// 200000–299999 in the first database is reported present in the second database by
        /// IsExistFileTeikyodata.
        /// </summary>
        public static bool AllredyCopyed(string strConnMy, string strConnTk)
        {
            bool ret = false;
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter ada;
            DataTable dti = null;
            int iCount = 0;

            using (SqlCeConnection cnn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    //コネクションを開く
                    cnn.Open();
                    //Sqlコマンドの作成
                    String strsql;
                    //---------------------- 設問情報
                    strsql = "SELECT filename FROM questions Where id between 200000 and 299999";

                    //データアダプターを取得
                    ada = new SqlCeDataAdapter(strsql, cnn);
                    SqlCeCommandBuilder builder = new SqlCeCommandBuilder(ada);

                    ada.Fill(ds, "Text");
                    dti = ds.Tables["Text"];

                    iCount = dti.Rows.Count;
                    // The loop does not stop at the first hit, so every filename is still passed
                    // to IsExistFileTeikyodata. The result only ever changes from false to true.
                    for (int i = 0; i < iCount; i++)
                    {
                       
                        String strFile = dti.Rows[i]["filename"].ToString();
                        // Question files pass 1 as the last argument and print files below pass 2.
                        // How that argument is used is decided inside IsExistFileTeikyodata.
                        bool ex = IsExistFileTeikyodata(strConnTk, strFile, 1);
                        if (ex) { ret = true; }
                    }

                    //---------------------- 解説情報
                    strsql = "SELECT filename FROM prints Where id between 200000 and 299999";

                    //データアダプターを取得
                    ada = new SqlCeDataAdapter(strsql, cnn);
                    builder = new SqlCeCommandBuilder(ada);

                    // A table of its own, so the question rows above are not checked again.
                    ada.Fill(ds, "Text2");
                    dti = ds.Tables["Text2"];

                    iCount = dti.Rows.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        String strFile = dti.Rows[i]["filename"].ToString();
                        bool ex = IsExistFileTeikyodata(strConnTk, strFile, 2);
                        if (ex) { ret = true; }
                    }
                }
                catch (SqlCeException ex)
                {
                    // After an error, ret keeps any true already found before the exception, so
                    // the result can still be true.
                    MessageBox.Show(ex.Message);
                }
                
            }
            return ret;
        }

        /// <summary>
        /// Returns 0 when no GridTbl row matches the filename or its modified value is NULL. It
        /// returns 2 when the stored time is earlier than dtOld and 1 when it is equal or later. It
        /// also returns 0 after a SqlCeException.
        /// </summary>
        public static int IsExistFileTeikyodataModify(string cnnString,string fileName,DateTime dtOld)
        {
            String strmod = "";
            object result;
            DateTime dtMod;
            int iRet = 0;

            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    String strsql = "";

                    //コネクションを開く
                    cnn.Open();

                    strsql = "SELECT modified FROM GridTbl Where filename = @filename";

                    SqlCeCommand cmd = new SqlCeCommand(strsql, cnn);
                    // A null filename is sent as an empty string, so the query still runs and
                    // usually finds no row, which gives 0.
                    cmd.Parameters.AddWithValue("@filename", fileName ?? "");
                    result = cmd.ExecuteScalar();
                    if (result == null || result == DBNull.Value)
                    {
                        iRet = 0;
                    }
                    else
                    {
                        strmod = result.ToString();
                        // DateTime.Parse uses the current culture. Text it cannot parse throws a
                        // FormatException, and this method does not catch it.
                        dtMod = DateTime.Parse(strmod);
                        // For example, a stored value one second before dtOld gives 2, and a value
                        // exactly equal to dtOld gives 1.
                        if (dtMod < dtOld)
                        {
                            iRet = 2;
                        }
                        else
                        {
                            iRet = 1;
                        }
                    }

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            return iRet;
        }
                
        /// <summary>
        /// セットアップから起動時の情報を読み込む
        /// </summary>
        /// <returns></returns>
        public static string ReadReg(){
            // Reads the DataPath value from a subkey of HKEY_LOCAL_MACHINE, opened without write
            // access. Any exception is shown and an empty string is returned. If the value name is
            // absent, GetValue gives null, and that null is returned.
            string strValue = "";
            string strPath = @"SOFTWARE\Sysavel";
            string strKey = "DataPath";

            try
            {
                //レジストリキーを開く
                Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath, false);
                //レジストリエントリの値を取得する
                strValue = (string)regkey.GetValue(strKey);
                regkey.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return strValue;
        }

        /// <summary>
        /// settings.txtファイルから設定情報を読み込む
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static string GetSettei(string strFileName)
        {
            // Returns an empty string on success, or the message of the first exception. Settings
            // assigned before that exception stay in Globals.ThisAddIn.
            string ss = "";
            string strRoot = GetSysavelRoot();
            string filePath = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + strFileName;

            try
            {
                string str = "";

                using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    while ((str = sr.ReadLine()) != null)
                    {
                        if (str.Length > 0)
                        {
                            String[] param;
                            // Lines split on the full-width equals sign. "UserID＝abc" gives
                            // ["UserID", "abc"]. A value that holds a second ＝ keeps only the text
                            // before it. A recognised key with no ＝ throws
                            // IndexOutOfRangeException, which ends reading with that message.
                            param = str.Split('＝');
                            // Keys not listed here are ignored. When a key appears twice, the
                            // later line wins because it is assigned last.
                            switch (param[0])
                            {
                                case "UserID":
                                    Globals.ThisAddIn.UserID = param[1];
                                    break;
                                case "UserName":
                                    Globals.ThisAddIn.UserName = param[1];
                                    break;
                                case "UserPath":
                                    Globals.ThisAddIn.UserPath = param[1];
                                    break;
                                case "NetworkPath":
                                    Globals.ThisAddIn.NetworkPath = param[1];
                                    break;
                                case "LocalPath":
                                    Globals.ThisAddIn.LocalPath = param[1];
                                    break;
                                case "CurrentKyoka":
                                    Globals.ThisAddIn.CurrentKyokaID = param[1];
                                    break;
                                case "InstallKyoka":
                                    Globals.ThisAddIn.InstallKyoka = param[1];
                                    break;
                                case "PrintTemplate_M":
                                    Globals.ThisAddIn.PrintTemplate_M = param[1];
                                    break;
                                case "PrintTemplate_S":
                                    Globals.ThisAddIn.PrintTemplate_S = param[1];
                                    break;
                            }
                        }
                    }

                    // A stored template equal to the text "System.Data.DataRowView" is replaced
                    // with "B5" before the active template is chosen.
                    if (Globals.ThisAddIn.PrintTemplate_M == "System.Data.DataRowView") {
                        Globals.ThisAddIn.PrintTemplate_M = "B5";
                    }
                    if (Globals.ThisAddIn.PrintTemplate_S == "System.Data.DataRowView")
                    {
                        Globals.ThisAddIn.PrintTemplate_S = "B5";
                    }
                    // ToUpper makes "math" or "Math" select PrintTemplate_M. Every other subject
                    // selects PrintTemplate_S. A null CurrentKyokaID throws, and the catch below
                    // reports it.
                    if(Globals.ThisAddIn.CurrentKyokaID.ToUpper() == "MATH") {
                        Globals.ThisAddIn.PrintTemplate = Globals.ThisAddIn.PrintTemplate_M;
                    }else{
                        Globals.ThisAddIn.PrintTemplate = Globals.ThisAddIn.PrintTemplate_S;
                    }
                }

                // The dictionary is emptied before Users.txt is opened. If that file is missing,
                // the user list stays empty while the settings read above remain applied.
                Globals.ThisAddIn.UsersDic.Clear();
                string strUserFile = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + "Users.txt";
                using (StreamReader sr2 = new StreamReader(strUserFile, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    while ((str = sr2.ReadLine()) != null)
                    {
                        if (str.Length > 0)
                        {
                            String[] param;
                            param = str.Split('|');
                            // Each line is split as key|value. Dictionary.Add throws on a repeated
                            // key, and the entries added before it stay in UsersDic.
                            Globals.ThisAddIn.UsersDic.Add(param[0], param[1]);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ss = ex.Message;
                return ss;
            }
            return ss;
        }

        public static string GetSettei2(string strFileName)
        {
            // Parses the settings file exactly like GetSettei. Unlike GetSettei, it does not
            // replace the "System.Data.DataRowView" template value and leaves UsersDic untouched.
            string ss = "";
            string strRoot = GetSysavelRoot();
            string filePath = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + strFileName;

            try
            {
                string str = "";

                using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    while ((str = sr.ReadLine()) != null)
                    {
                        if (str.Length > 0)
                        {
                            String[] param;
                            param = str.Split('＝');
                            switch (param[0])
                            {
                                case "UserID":
                                    Globals.ThisAddIn.UserID = param[1];
                                    break;
                                case "UserName":
                                    Globals.ThisAddIn.UserName = param[1];
                                    break;
                                case "UserPath":
                                    Globals.ThisAddIn.UserPath = param[1];
                                    break;
                                case "NetworkPath":
                                    Globals.ThisAddIn.NetworkPath = param[1];
                                    break;
                                case "LocalPath":
                                    Globals.ThisAddIn.LocalPath = param[1];
                                    break;
                                case "CurrentKyoka":
                                    Globals.ThisAddIn.CurrentKyokaID = param[1];
                                    break;
                                case "InstallKyoka":
                                    Globals.ThisAddIn.InstallKyoka = param[1];
                                    break;
                                case "PrintTemplate_M":
                                    Globals.ThisAddIn.PrintTemplate_M = param[1];
                                    break;
                                case "PrintTemplate_S":
                                    Globals.ThisAddIn.PrintTemplate_S = param[1];
                                    break;
                            }
                        }
                    }

                    // The active template is chosen from whatever the file set, with no "B5"
                    // fallback.
                    if (Globals.ThisAddIn.CurrentKyokaID.ToUpper() == "MATH") {
                        Globals.ThisAddIn.PrintTemplate = Globals.ThisAddIn.PrintTemplate_M;
                    }else{
                        Globals.ThisAddIn.PrintTemplate = Globals.ThisAddIn.PrintTemplate_S;
                    }
                }

               
            }
            catch (Exception ex)
            {
                ss = ex.Message;
                return ss;
            }
            return ss;

        }

        public static string SetSettei(string strFileName)
        {
            string ss = "";

            string strRoot = GetSysavelRoot();

            // Nothing is written while UserID is empty. The empty return cannot be told apart from
            // a successful write.
            if (Globals.ThisAddIn.UserID.Length == 0) {
                return "";
            }

            string filePath = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + strFileName;
            // settings.txt is only rewritten if it already exists locally. Any other file name is
            // created or overwritten.
            if (!File.Exists(filePath) && strFileName == "settings.txt") { return ""; }

            // The network copy mirrors the local layout: NetworkPath, then the fixed database
            // folder, then CurrentGakkouID and the same file name.
            string networkPath = Globals.ThisAddIn.NetworkPath + @"\SysavelDB\" + Globals.ThisAddIn.CurrentGakkouID  + @"\" + strFileName;

            //パブリックユーザー(ローカルのみ)への書き込み
            try
            {
                // The file is overwritten, not appended, with the nine keys in the key＝value form
                // that GetSettei splits on. PrintTemplate itself is not stored, because the
                // readers derive it from CurrentKyoka.
                using (StreamWriter sr = new StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    sr.WriteLine("UserID" + "＝" + Globals.ThisAddIn.UserID);
                    sr.WriteLine("UserName" + "＝" + Globals.ThisAddIn.UserName);
                    sr.WriteLine("UserPath" + "＝" + Globals.ThisAddIn.UserPath);
                    sr.WriteLine("NetworkPath" + "＝" + Globals.ThisAddIn.NetworkPath);
                    sr.WriteLine("LocalPath" + "＝" + Globals.ThisAddIn.LocalPath);
                    sr.WriteLine("CurrentKyoka" + "＝" + Globals.ThisAddIn.CurrentKyokaID);
                    sr.WriteLine("InstallKyoka" + "＝" + Globals.ThisAddIn.InstallKyoka);
                    sr.WriteLine("PrintTemplate_M" + "＝" + Globals.ThisAddIn.PrintTemplate_M);
                    sr.WriteLine("PrintTemplate_S" + "＝" + Globals.ThisAddIn.PrintTemplate_S);
                    sr.Close();
                }

                string strUserFile = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + "Users.txt";
                string machinename = System.Environment.MachineName;
                // The backup name starts with the machine name, so copies from different machines
                // go to different files in the shared folder.
                string strUserBackuppath = Globals.ThisAddIn.NetworkPath + @"\SysavelDB\" + Globals.ThisAddIn.CurrentGakkouID + @"\"+machinename+"_Users.txt";
                // Users.txt is rebuilt from UsersDic as key|value lines, the same format GetSettei
                // reads back.
                using (StreamWriter sw = new StreamWriter(strUserFile, false, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    foreach (var o in Globals.ThisAddIn.UsersDic)
                    {
                        sw.WriteLine(o.Key + "|" + o.Value);
                    }
                    sw.Close();
                }

                // Both copies run only after both local files are written. If a copy fails, the
                // local files are already replaced and the exception message is returned.
                File.Copy(filePath, networkPath, true);
                File.Copy(strUserFile, strUserBackuppath, true);


            }
            catch (Exception ex)
            {
                ss = ex.Message;
                return ss;
            }
            return ss;
        }

        public static string SetSettei2(string strFileName)
        {
            // Same checks, file format and network copy as SetSettei, but the user list is neither
            // written nor backed up.
            string ss = "";

            string strRoot = GetSysavelRoot();

            if (Globals.ThisAddIn.UserID.Length == 0)
            {
                return "";
            }

            string filePath = strRoot + "\\" + Globals.ThisAddIn.CurrentGakkouID + "\\" + strFileName;
            if (!File.Exists(filePath) && strFileName == "settings.txt") { return ""; }

            string networkPath = Globals.ThisAddIn.NetworkPath + @"\SysavelDB\" + Globals.ThisAddIn.CurrentGakkouID + @"\" + strFileName;

            try
            {
                using (StreamWriter sr = new StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    sr.WriteLine("UserID" + "＝" + Globals.ThisAddIn.UserID);
                    sr.WriteLine("UserName" + "＝" + Globals.ThisAddIn.UserName);
                    sr.WriteLine("UserPath" + "＝" + Globals.ThisAddIn.UserPath);
                    sr.WriteLine("NetworkPath" + "＝" + Globals.ThisAddIn.NetworkPath);
                    sr.WriteLine("LocalPath" + "＝" + Globals.ThisAddIn.LocalPath);
                    sr.WriteLine("CurrentKyoka" + "＝" + Globals.ThisAddIn.CurrentKyokaID);
                    sr.WriteLine("InstallKyoka" + "＝" + Globals.ThisAddIn.InstallKyoka);
                    sr.WriteLine("PrintTemplate_M" + "＝" + Globals.ThisAddIn.PrintTemplate_M);
                    sr.WriteLine("PrintTemplate_S" + "＝" + Globals.ThisAddIn.PrintTemplate_S);
                }

                File.Copy(filePath, networkPath, true);
            }
            catch (Exception ex)
            {
                ss = ex.Message;
                return ss;
            }

            return ss;
        }
        
        /// <summary>
        /// フォルダをコピーする
        /// </summary>
        /// <param name="stSourcePath">コピー元フォルダ</param>
        /// <param name="stDestPath">コピー先フォルダ</param>
        /// <param name="bOverwrite">上書き</param>
        public static void CopyDirectory(string stSourcePath, string stDestPath,bool bOverwrite,ArrayList ExList)
        {
            // Copies files of stSourcePath and recurses into its subfolders, skipping any
            // subfolder whose last name segment is in ExList. Errors are shown, not thrown.
            try
            {
                //すべてのフォルダをコピーする
                if (!Directory.Exists(stDestPath))
                {
                    Directory.CreateDirectory(stDestPath);
                    // When the destination folder is new, the destination attributes are taken
                    // from the source folder with the ReadOnly bit cleared. Setting
                    // bOverwrite then makes sure the files of a freshly created folder are always
                    // copied.
                    File.SetAttributes(stDestPath, File.GetAttributes(stSourcePath) & ~FileAttributes.ReadOnly);
                    bOverwrite = true;
                }
                // When the destination already existed and bOverwrite is false, files at this
                // level are skipped. Subfolders are still visited, and they always overwrite
                // because the recursive call passes true.
                if (bOverwrite)
                {
                    //すべてのファイルをコピーする
                    string[] FromFileList = Directory.GetFiles(stSourcePath);
                    int i = 0;
                    int j = 0;
                    bool isError = false;
                    foreach (string stFromFilePath in Directory.GetFiles(stSourcePath))
                    {
                        // The check looks at the whole path, so a file is skipped whenever
                        // "Thumbs.db" appears anywhere in it, including in a folder name.
                        if (!stFromFilePath.Contains("Thumbs.db"))
                        {
                            i++;
                            string stToFilePath = System.IO.Path.Combine(stDestPath, Path.GetFileName(stFromFilePath));
                            j = 0;
                            isError = false;
                            // At most six attempts are made. After the first failure j is 1, and
                            // after the sixth failure j is 6, which ends the loop with isError
                            // still true.
                            do
                            {
                                try
                                {
                                    isError = false;
                                    System.IO.File.Copy(stFromFilePath, stToFilePath, true);
                                }
                                catch
                                {
                                    isError = true;
                                }
                                j++;
                            } while (j <= 5 && isError != false);
                            // A file that failed every attempt is shown and has no copy to set
                            // attributes on.
                            if (isError)
                            {
                                MessageBox.Show(stFromFilePath + " のコピーに失敗しました。");
                                continue;
                            }

                            // The copy takes the source file's attributes with ReadOnly cleared,
                            // so later overwrites of the copy are not blocked by that bit.
                            FileAttributes attr = File.GetAttributes(stFromFilePath);
                            string stToFilePath2 = stFromFilePath.Replace(stSourcePath, stDestPath);
                            File.SetAttributes(stToFilePath2, attr & ~FileAttributes.ReadOnly);
                        }
                    }
                }

                //すべてのフォルダーに再帰する
                foreach (string stFromDirPath in Directory.GetDirectories(stSourcePath))
                {
                    // An excluded folder is skipped with everything below it.
                    if (!IsExFolder(stFromDirPath, ExList))
                    {
                        string stToDirPath = System.IO.Path.Combine(stDestPath, Path.GetFileName(stFromDirPath));
                        // Each recursive call has its own try, so an error in one subfolder is
                        // shown there and the remaining sibling folders are still copied.
                        CopyDirectory(stFromDirPath, stToDirPath, true, ExList);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception at this level, such as a missing source folder, stops the rest of
                // this level's files and subfolders.
                MessageBox.Show(ex.Message);
            }
        }

        public static bool IsExFolder(string inFolder, ArrayList ExList)
        {
            // Returns false for an empty list. Each item is cast to string, so a non-string
            // element throws InvalidCastException. For example, "C:\a\Temp" matches "Temp" but not
            // "temp".
            bool ret = false;
            // Only the last path segment is compared, with exact, case-sensitive
            // string equality.
            string chkFolder = Path.GetFileName(inFolder);
            for (int i = 0; i < ExList.Count; i++)
            {
                if (chkFolder == (string)ExList[i])
                {
                    return true;
                }
            }
            return ret;

        }

        private static void CopyAFile(string strSorce, string strDest)
        {
            try
            {
                // A single attempt with no retry. On failure the file name is shown and the caller
                // carries on.
                File.Copy(strSorce, strDest, true);
                FileAttributes attr = File.GetAttributes(strSorce);
                File.SetAttributes(strDest, attr & ~FileAttributes.ReadOnly);
            }
            catch
            {
                MessageBox.Show(strSorce + " のコピーに失敗しました。");
            }
        }
        /// <summary>
        /// ファイルにアクセス権を追加する
        /// </summary>
        /// <param name="fileName">アクセス権を追加するファイル名</param>
        /// <param name="account">強制的な制御を解除するアカウント名</param>
        /// <param name="rights">許可するアクセス権</param>
        /// <param name="controlType">アクセス制御のタイプ</param>
        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {

            // The new rule only takes effect when SetAccessControl writes the modified security
            // back. If any step throws, the file's access rules are left as they were.
            try
            {
                //FileSecurityオブジェクトを取得する
                FileSecurity fs = File.GetAccessControl(fileName);
                //FileSecurityオブジェクトにアクセスルールを追加する
                fs.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
                //変更を適用する
                File.SetAccessControl(fileName, fs);
            }
            catch (Exception)
            {
                //取得に失敗した場合、なにもしない.
            }
        }

        public static void LogWrite(string strLine, bool addsw)
        {
            // When addsw is true the line is appended, and when it is false the log is replaced by
            // this one line. Exceptions, for example from a missing log folder, are not caught and
            // reach the caller.
            string strRoot = GetSysavelRoot();
            string fileName = strRoot + "\\SysavelHS\\\\"+"ErrorLog.txt";

            //ストリームに書き込み
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(
                 fileName, addsw, System.Text.Encoding.GetEncoding("shift_jis")))
            {
                //ログを書き込む
                sw.WriteLine(strLine);

                //ストリームを閉じる
                sw.Close();
            }
        }

        /// <summary>
        /// 半角文字を全角文字に置き換える
        /// </summary>
        /// <param name="strHankaku">検査する文字列</param>
        /// <returns>置き換えた文字列</returns>
        public static string  HanToZen(string strHankaku)
        {
            // Only ASCII digits 0–9 are replaced, by their full-width forms. Every other character
            // is copied as it is. For example, "A1-2" becomes "A１-２", an empty string stays empty,
            // and null throws.
            string strZenkaku="";
            int Len = 0;

            Len = strHankaku.Length;

            for (int i = 0; i < Len; i++)
            {
                string j = strHankaku.Substring(i, 1);

                switch (j)
                {
                    case "0":
                        strZenkaku += "０";
                        break;
                    case "1":
                        strZenkaku += "１";
                        break;
                    case "2":
                        strZenkaku += "２";
                        break;
                    case "3":
                        strZenkaku += "３";
                        break;
                    case "4":
                        strZenkaku += "４";
                        break;
                    case "5":
                        strZenkaku += "５";
                        break;
                    case "6":
                        strZenkaku += "６";
                        break;
                    case "7":
                        strZenkaku += "７";
                        break;
                    case "8":
                        strZenkaku += "８";
                        break;
                    case "9":
                        strZenkaku += "９";
                        break;
                    default:
                        strZenkaku += j;
                        break;
                }
            }
            return (strZenkaku);
        }
        
        #endregion
    }
}
