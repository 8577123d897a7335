/*
 * Migrates one subject's data from the old folder layout into the new local, user and network
 * folders, as part of the settings form. OldMydataCopy is the entry point: it acts only when the
 * old Repository.sdf exists, builds the new folder tree through MakeKyokaFolder when the new
 * subject folder is missing, then calls OldMydataKyoka and registers the subject on a zero result.
 * OldMydataKyoka backs up the old database, renumbers and imports user data, then runs
 * CheckGridTbl, KosinJyohoSet, DeleteTkMondai, the table inserts and DeleteMyKosin in that order.
 * Form fields such as New_Flg, DicGrid, prg_cnt and the file counters carry state between these
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using CalriTix.MyClass;
using Microsoft.Win32;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Word = Microsoft.Office.Interop.Word;



namespace CalriTix.UserForms
{
    public partial class Form_Settings : Form
    {

        #region MyDate移行

        /// <summary>
        /// localデータの旧形式を新形式にコピーする
        /// </summary>
        /// <param name="strKyokaID"></param>
        private int OldMydataCopy(string strKyokaID)
        {
            // Stays 0 when no old Repository.sdf exists, so the caller gets the same value for
            // nothing to migrate as for a successful migration; only OldMydataKyoka can turn it
            // into -1.
            int result = 0;

            string UserID = Globals.ThisAddIn.UserID;
            // This connection string has the form Data Source=<LocalPath>\SysavelHS\<subject
            // id>\<user id>\Repository.sdf.
            string strConnMy = "Data Source=" + Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strKyokaID + "\\" + UserID + "\\Repository.sdf" + ";Password=;Persist Security Info=False";

            //教科名
            string strKyokaName = GetKyokaName(strKyokaID);

            // 存在チェック
            string strKyokaFolderNew = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strKyokaID; // 移行先

            // For subject id X the file checked is <old root>\SysavelHS\X\Repository.sdf, the same
            // path MakeKyokaFolder later copies the repository from, so that copy has its source
            // when it runs.
            string strSysavelRootOld = ClsDB.GetSysavelRootOld();
            string strKyokaFolderOld = strSysavelRootOld + "\\SysavelHS\\" + strKyokaID;         // 移行元
            string strOldFilePath = strKyokaFolderOld + "\\Repository.sdf";
            if (System.IO.File.Exists(strOldFilePath))
            {
                // A missing new subject folder marks a first-time migration: New_Flg then makes
                // CheckGridTbl treat every grid row as new and makes OldMydataKyoka skip the
                // deletes and table inserts against the provision database.
                if (!System.IO.Directory.Exists(strKyokaFolderNew))
                {
                    New_Flg = true;
                    System.IO.Directory.CreateDirectory(strKyokaFolderNew);
                    // The whole new folder tree is built before any data is imported; this method
                    // has no try block, so an exception from those file copies leaves it without
                    // clearing the message.
                    MakeKyokaFolder(strKyokaID);
                }
                // Refresh repaints the form so the message appears before the long, blocking
                // import starts.
                labelMess.Text = strKyokaName + "の旧データを取り込み中です！";
                this.Refresh();
                progressBar2.Visible = true;
                result = OldMydataKyoka(strKyokaID);
                progressBar2.Visible = false;
                // Registration happens only on a zero result, so a failed import leaves the
                // subject out of KyokaList for this call.
                if (result == 0)
                {
                    ClsDB.SetKyokaInstalled(strKyokaID);

                    // The id is normalised with FirstCapital before the Contains check, so the
                    // list keeps one entry per subject when the migration runs again.
                    if (!KyokaList.Contains(FirstCapital(strKyokaID)))
                    {
                        KyokaList.Add(FirstCapital(strKyokaID));
                    }

                    // The series table is read from the old subject database, not from any copy,
                    // and written into the provision database through UpdateSeries.
                    string conn = "Data Source=" + strKyokaFolderOld + "\\Repository.sdf" + ";Password=;Persist Security Info=False";

                    DataTable dtbl1 = ClsDB.GetSeriesTableAll(conn);
                    string strConnTk = ClsDB.GetConnectStringTeikyo(strKyokaID);
                    UpdateSeries(strConnTk, dtbl1);
                }
            }
            // The message is cleared on every normal return, including when no old data was found.
            labelMess.Text = "";
            this.Refresh();
            return result;
        }

        /// <summary>
        /// localデータの旧形式を新形式にコピーする
        /// </summary>
        /// <param name="kyokaid"></param>
        private int OldMydataKyoka(string kyokaid)
        {
            // 0 means success; it becomes -1 when the old question folder is missing, when
            // CopyWordPng returns a non-empty string, or when any exception is thrown.
            int result = 0;

            //setting値
            string strQuestionPath = "";
            string strPrintPath = "";
            string strMyPrintPath = "";

            string strNetProvision = "";

            string strKyokaName = GetKyokaName(kyokaid);
            string UserID = Globals.ThisAddIn.UserID;
            string strLocalPath = Globals.ThisAddIn.LocalPath;

            string strConnMy = "Data Source=" + strLocalPath + "\\SysavelHS\\" + kyokaid + "\\" + UserID + "\\Repository.sdf" + ";Password=;Persist Security Info=False";
            string strKyokaFolderNew = strLocalPath + "\\SysavelHS\\" + kyokaid;         // 移行先
            // strConnTk points at the subject-level Repository.sdf in the local folder, one level
            // above the user folder; CheckGridTbl compares against it and the delete and insert
            // steps write to it.
            string strConnTk = "Data Source=" + strKyokaFolderNew + "\\Repository.sdf" + ";Password=;Persist Security Info=False";

            string strSysavelRootNew = ClsDB.GetSysavelRoot();                  // 玲央館フォルダ（ドキュメントフォルダ）のルート
            string strSysavelFolderNew = strSysavelRootNew + "\\SysavelHS";    // 玲央館フォルダ（ドキュメントフォルダ）

            // フォルダパスの取得
            strQuestionPath = ClsDB.GetPathNameOld(kyokaid, "question");
            strPrintPath = ClsDB.GetPathNameOld(kyokaid, "print");
            strMyPrintPath = ClsDB.GetPathNameOld(kyokaid, "my_print");

            // The new question, print and my-print folders sit under
            // UserPath\SysavelDB\<user>\<subject>, each named with the subject id as prefix, so
            // subject X gets X_問題, X_プリント and X_マイプリント.
            string strWordQFolderNew = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_問題";
            string strWordPFolderNew = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_プリント";
            string strWordMFolderNew = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_マイプリント";
            string strWordQFolderNetNew = Globals.ThisAddIn.NetworkPath + "\\SysavelDB\\SysavelHS\\" + kyokaid + "\\" + kyokaid + "_問題";

            // Without the old question folder nothing is migrated and -1 is returned before the
            // backup is made, so no file has been written yet.
            if (!System.IO.Directory.Exists(strQuestionPath)) { return -1; }

            string strUserID = Globals.ThisAddIn.UserID;

            string strSysavelRootOld = "";
            string strKyokaFolderOld = "";
            string strOldFilePath = "";
            string strBackFilePath = "";
            int QBaseID = 0;
            int PBaseID = 0;
            try
            {
                strSysavelRootOld = ClsDB.GetSysavelRootOld();                          // 玲央館フォルダ（ドキュメントフォルダ）のルート
                strKyokaFolderOld = strSysavelRootOld + "\\SysavelHS\\" + kyokaid;          // 玲央館フォルダ（ドキュメントフォルダ）
                strOldFilePath = strKyokaFolderOld + "\\Repository.sdf";                  // 玲央館のパス

                // バックアップ先チェック
                strBackFilePath = strLocalPath + "\\SysavelHS\\" + kyokaid + "\\" + strUserID + "\\BACK";
                // The old database is copied over any earlier backup in the user's BACK folder;
                // the ID changes below are applied to this copy, and the original old file is only
                // read.
                string strBackFilePath2 = strBackFilePath + "\\RepositoryBK.sdf";

                if (!System.IO.Directory.Exists(strBackFilePath))
                {
                    System.IO.Directory.CreateDirectory(strBackFilePath);
                }

                // With overwrite on, a backup left by an earlier run is replaced; a missing source
                // throws and ends the run through the catch with -1.
                System.IO.File.Copy(strOldFilePath, strBackFilePath2, true);

                string connectBK = "Data Source=" + strBackFilePath + "\\RepositoryBK.sdf" + ";Password=;Persist Security Info=False";
                // connectBK (the backup) is the source and connect (the new user repository) the
                // target for the check and the import below.
                string strFolder = strLocalPath + "\\SysavelHS\\" + kyokaid + "\\" + strUserID;
                string connect = "Data Source=" + strFolder + "\\Repository.sdf" + ";Password=;Persist Security Info=False";

                // 登録済みかチェック
                bool blnCopied = ClsDB.AllredyCopyed(connectBK, connect);

                // When AllredyCopyed returns true, steps 1 to 6 are skipped and only the provision
                // update from step 7 on runs.
                if (!blnCopied)
                {
                    // あわせて採番の最大値も取得しておく。
                    QBaseID = GetMaxQID(connect);
                    // Both bases are read from the new user repository and the same values are
                    // passed to the file copies and to the database ID changes, so renamed files
                    // and changed rows use one numbering.
                    PBaseID = GetMaxPID(connect);
                    // As in buttonInport_Click: the old data's 200000 moves past the local maximum.
                    if (QBaseID > 200000) { QBaseID++; }
                    if (PBaseID > 200000) { PBaseID++; }
                    string strWordCopyMyDataPath = "";
                    string strWordCopyMyDataTargetPath = "";
                    string ret = "";

                    // 1. 問題フォルダ コピー
                    strWordCopyMyDataPath = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_問題" + "\\MyData" + "\\0000";
                    strWordCopyMyDataTargetPath = strQuestionPath + "\\MyData\\0000";
                    // CopyWordPng takes the old MyData\0000 folder as its first argument and the
                    // new user folder as its second, together with QBaseID; a non-empty return
                    // string counts as failure.
                    if (!System.IO.Directory.Exists(strWordCopyMyDataPath))
                    {
                        System.IO.Directory.CreateDirectory(strWordCopyMyDataPath);
                    }
                    ret = CopyWordPng(strWordCopyMyDataTargetPath, strWordCopyMyDataPath, QBaseID);
                    // A failure only sets the result; the print copy, the my-print copy and every
                    // later step still run.
                    if (ret != "")
                    {
                        result = -1;
                    }
                    // 2. プリントフォルダ　コピー
                    strWordCopyMyDataPath = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_プリント" + "\\MyData" + "\\0000";
                    // The print copy works like the question copy but uses PBaseID.
                    strWordCopyMyDataTargetPath = strPrintPath + "\\MyData\\0000";
                    ret = CopyWordPng(strWordCopyMyDataTargetPath, strWordCopyMyDataPath, PBaseID);
                    if (ret != "")
                    {
                        result = -1;
                    }
                    // 3. マイプリントフォルダ　コピー
                    strWordCopyMyDataPath = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + UserID + "\\" + kyokaid + "\\" + kyokaid + "_マイプリント";
                    // The whole old my-print tree is copied as it is, with a trailing separator
                    // added to both paths, and receives no ID base.
                    strWordCopyMyDataTargetPath = strMyPrintPath;
                    progressBar2.Visible = true;
                    // These file copies finish before the ID changes and the import, which all run
                    // on the backup database with the same QBaseID and PBaseID used here.
                    CopyDirectory(strWordCopyMyDataTargetPath + "\\", strWordCopyMyDataPath + "\\", true);

                    // 4. Mydataのid変更
                    DBIDHenkou(connectBK, QBaseID);
                    // 5. Mydataのid変更(プリント）
                    DBPrintIDHenkou(connectBK, PBaseID);

                    // 6.玲央館WHへの情報取り込み
                    DBInport(connectBK, connect, kyokaid);
                }
                // Everything from here on runs whether or not the user data was copied above.
                progressBar2.Visible = true;

                // 7.旧提供データへのインストール情報の登録
                // 8.新提供フォルダへのアップデート
                strNetProvision = ClsDB.GetConnectStringKyokaOld(kyokaid);


                // strNetProvision connects to the old provision database: CheckGridTbl reads its
                // GridTbl, KosinJyohoSet and DeleteMyKosin write to its questions table, and the
                // three Cheked queries below read from it.
                string strWordQMasterFolder = Globals.ThisAddIn.NetworkPath + "\\SysavelDB\\SysavelHS\\" + kyokaid + "\\" + kyokaid + "_問題";
                // Every subfolder under the old question folder is counted at any depth; this
                // total, strMess and Folder_cnt (reset to 0 before OldTkWordCopyNew) are kept in
                // form fields rather than passed as arguments.
                All_Folder_cnt = Directory.GetDirectories(strQuestionPath, "*", System.IO.SearchOption.AllDirectories).Count();
                strMess = strKyokaName + "の旧バージョン提供問題フォルダ";
                labelMess.Text = "インストール情報を取得中です。暫くお待ちください！";
                labelMess.Refresh();
                // DicGrid maps each recorded grid row id to 追加, 更新 or 存在; the same dictionary
                // drives the flagging, the deletes and the question folder copy, so it has to be
                // built first.
                DicGrid = CheckGridTbl(strNetProvision, strConnTk, New_Flg);

                labelMess.Text = "インストール情報を取得中です。暫くお待ちください！";
                labelMess.Refresh();
                // The status codes are written into the old provision questions table before the
                // Cheked queries below read from that database.
                KosinJyohoSet(strNetProvision, DicGrid);

                labelMess.Text = "取り込み処理の準備中です。暫くお待ちください！";
                labelMess.Refresh();
                // Deleting before the inserts means rows marked 更新 are gone from the provision
                // database when the inserts run; on a first migration there is nothing to replace,
                // so this step is skipped.
                if (!New_Flg)
                {
                    DeleteTkMondai(strConnTk, DicGrid);
                }

                // ローカルMYDATA問題　の　テーブルデータを取得
                DataTable dtblMQ1 = ClsDB.GetMondaiMydataCheked(strNetProvision);
                // Each table step runs only when its query returns a table; on a first migration
                // the table inserts are skipped but the question folder copy still runs.
                if (dtblMQ1 != null)
                {
                    // テーブル登録
                    if (!New_Flg)
                    {
                        AddInstallMondai3(strConnTk, dtblMQ1);
                    }

                    // Mydataフォルダ登録
                    Folder_cnt = 0;
                    // OldTkWordCopyNew receives the old question folder, the network question
                    // master folder and DicGrid, so the folder copy has the same per-id status as
                    // the tables.
                    OldTkWordCopyNew(strQuestionPath, strWordQMasterFolder, DicGrid);

                }
                DataTable dtblMP1 = ClsDB.GetPropertyMydataCheked(strNetProvision);
                if (dtblMP1 != null)
                {
                    labelMess.Text = "プロパティデータのコピー中です。暫くお待ちください！";
                    labelMess.Refresh();
                    if (!New_Flg)
                    {
                        AddInstallPropaty3(strConnTk, dtblMP1);
                    }
                }

                DataTable dtblMG1 = ClsDB.GetGridTableMydataCheked(strNetProvision);
                if (dtblMG1 != null)
                {
                    labelMess.Text = "グリッドデータのコピー中です。暫くお待ちください！";
                    labelMess.Refresh();
                    if (!New_Flg)
                    {
                        AddInstallGrid3(strConnTk, dtblMG1);
                    }
                }
                // Runs last so the codes written by KosinJyohoSet stay in place through all steps
                // above; an exception before this point leaves them set.
                DeleteMyKosin(strNetProvision);
            }
            catch (Exception)
            {
                // Any exception ends the run with -1 and resets the cursor to the default; steps
                // already finished are not undone.
                Cursor.Current = Cursors.Default;
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 更新情報チェック ２０１５．２
        /// </summary>
        private Dictionary<string, string> CheckGridTbl(string strConnMy, string strConnTk, bool new_f)
        {
            // Reads only the GridTbl rows whose my_flg is 収録データ and classifies each id: with new_f
            // every id is 追加; otherwise IsExistFileTeikyodataModify is asked about the file name
            // and modified time in strConnTk, and 2 gives 更新, 0 gives 追加 and any other value 存在.
            DataSet mySet = new DataSet("Update");
            SqlCeDataAdapter da;
            DataTable dtbl = null;
            int MyCount = 0;

            string strMyID;
            Dictionary<string, string> DicG = new Dictionary<string, string>();

            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string sql = "SELECT * FROM GridTbl Where my_flg = '収録データ'";
                    da = new SqlCeDataAdapter(sql, cn);
                    SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);

                    da.Fill(mySet, "Text");

                    dtbl = mySet.Tables["Text"];
                    MyCount = dtbl.Rows.Count;

                    for (int i = 0; i < MyCount; i++)
                    {
                        strMyID = dtbl.Rows[i]["id"].ToString();
                        string strfilename = dtbl.Rows[i]["filename"].ToString();
                        string strModify = dtbl.Rows[i]["modified"].ToString();
                        // DateTime.Parse throws FormatException, not SqlCeException, for an
                        // unparsable time, so it escapes this catch; a duplicate id makes
                        // Dictionary.Add throw ArgumentException in the same way.
                        DateTime dtModify = DateTime.Parse(strModify);
                        if (new_f)
                        {
                            // With new_f no lookup is made, so every row counts as new even if the
                            // provision database already holds it.
                            DicG.Add(strMyID, "追加");
                        }
                        else
                        {

                            int flg = ClsDB.IsExistFileTeikyodataModify(strConnTk, strfilename, dtModify);
                            if (flg == 2)
                            {
                                DicG.Add(strMyID, "更新");
                            }
                            else
                            {
                                if (flg == 0)
                                {
                                    DicG.Add(strMyID, "追加");
                                }
                                else
                                {
                                    DicG.Add(strMyID, "存在");
                                }
                            }
                        }
                        // The counter shows the zero-based index, so five rows show 0/5 through
                        // 4/5.
                        labelMess.Text = "インストール情報をチェック中です。（" + i.ToString() + "/" + MyCount.ToString() + "）";
                        labelMess.Refresh();
                    }
                }
                catch (SqlCeException ex)
                {
                    // A database error shows a message and the ids gathered so far are still
                    // returned, so later steps act on a partial dictionary.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Close only ends the connection before the using statement disposes it.
                    if (cn != null)
                    {
                        cn.Close();

                    }
                }
            }
            // An empty dictionary comes back when no rows match or the connection cannot be
            // opened.
            return DicG;
        }

        /// <summary>
        /// localの問題テーブルに更新情報を設定する
        /// </summary>
        private void KosinJyohoSet(string strConnMy, Dictionary<string, string> DicG)
        {
            // Writes a numeric code into questions.uppdate for each dictionary id: 追加 gives 10, 存在
            // 11, 更新 12, and any other value also 10. For example, an entry with value 更新 runs the
            // update with uppdate = 12 for that id.
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {

                try
                {
                    cn.Open();

                    int updflg = 0;
                    string strID = "";

                    foreach (KeyValuePair<string, string> i in DicG)
                    {
                        strID = i.Key;
                        if (i.Value == "追加")
                        {
                            updflg = 10;
                        }
                        else if (i.Value == "存在")
                        {
                            updflg = 11;
                        }
                        else if (i.Value == "更新")
                        {
                            updflg = 12;
                        }
                        else
                        {
                            updflg = 10;
                        }
                        // Only the numeric code is concatenated into the SQL; the id goes in as a
                        // parameter, and the return value of ExecuteScalar is ignored.
                        string sqlStr = "Update questions Set uppdate = " + updflg.ToString() + " Where id = @id";
                        SqlCeCommand comm = new SqlCeCommand(sqlStr, cn);
                        comm.Parameters.AddWithValue("@id", strID);
                        comm.ExecuteScalar();
                    }

                }
                catch (SqlCeException ex)
                {
                    // A database error stops the loop, leaving earlier ids flagged and later ones
                    // not.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }

        }

        /// <summary>
        /// 「更新」の場合test.sdfのQuestion以下をdelete
        /// </summary>
        private void DeleteTkMondai(string strConnTk, Dictionary<string, string> DicG)
        {
            // Acts only on entries marked 更新: for each, its GridTbl row, the property_values rows
            // whose question_id matches and its questions row are deleted from the database in
            // strConnTk, in that order, each by parameterised id; 追加 and 存在 entries are left
            // alone.
            using (SqlCeConnection cn = new SqlCeConnection(strConnTk))
            {

                try
                {
                    cn.Open();
                    string strID = "";
                    foreach (KeyValuePair<string, string> i in DicG)
                    {
                        strID = i.Key;
                        if (i.Value == "更新")
                        {
                            string sqlStr = "delete from GridTbl Where id = @id";
                            SqlCeCommand comm = new SqlCeCommand(sqlStr, cn);
                            comm.Parameters.AddWithValue("@id", strID);
                            comm.ExecuteScalar();

                            string sqlStr2 = "delete from property_values Where  question_id = @id";
                            SqlCeCommand comm2 = new SqlCeCommand(sqlStr2, cn);
                            comm2.Parameters.AddWithValue("@id", strID);
                            comm2.ExecuteScalar();
                            string sqlStr3 = "delete from questions Where id = @id";
                            SqlCeCommand comm3 = new SqlCeCommand(sqlStr3, cn);
                            comm3.Parameters.AddWithValue("@id", strID);
                            comm3.ExecuteScalar();
                        }
                    }

                }
                catch (SqlCeException ex)
                {
                    // An error stops the loop and can leave one id partly deleted, for example
                    // with its grid row gone but its questions row still there.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// localの問題テーブルの更新情報をクリアする
        /// </summary>
        private void DeleteMyKosin(string strConnMy)
        {
            // Sets uppdate to null on every row of questions, with no Where clause, clearing all
            // codes KosinJyohoSet wrote to that database.
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {

                try
                {
                    cn.Open();
                    string sqlStr = "Update questions Set uppdate = null";
                    SqlCeCommand comm = new SqlCeCommand(sqlStr, cn);
                    comm.ExecuteScalar();

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }


        /// <summary>
        /// 教科フォルダを作成する
        /// </summary>
        /// <param name="strKyoka"></param>
        private void MakeKyokaFolder(string strKyoka)
        {
            // This strMess is a local that hides the form field of the same name, so the list
            // entries built with it do not change the shared message text.
            string strMess = "";
            // strTargetPath is the subject folder on the network path and strFolderPath the
            // subject folder under the old root; all copies below read from the old folder.
            string strTargetPath = Globals.ThisAddIn.NetworkPath + "\\SysavelDB\\SysavelHS\\" + strKyoka;
            string strFolderPath = CalriTix.MyClass.ClsDB.GetSysavelRootOld() + "\\SysavelHS\\" + strKyoka;
            ArrayList aList = new ArrayList();

            // Without the old subject folder nothing is created or copied.
            if (!(Directory.Exists(strFolderPath))) { return; }

            // aList holds folder names passed with the first copy into the network subject folder;
            // it is cleared before each later copy so every call gets only the names meant for it.
            strMess = "myprint";
            aList.Add(strMess);
            strMess = "myquestion";
            aList.Add(strMess);
            strMess = strKyoka + "_問題";
            aList.Add(strMess);

            // 全ファイルのカウント　プログレスバーに使う
            string[] strFilePaths = Directory.GetFiles(strFolderPath, "*", SearchOption.AllDirectories);
            // AllFileCount counts every file under the old subject folder at any depth and is set
            // once, while FileCount is reset to 0 before each CopyDirectoryEX call.
            AllFileCount = strFilePaths.Count();
            FileCount = 0;

            CopyDirectoryEX(strFolderPath, strTargetPath, true, aList);

            // --- 教科フォルダ準備 ----

            // 1. 玲央館Ver2_0フォルダにコピー
            string strKyokaFolder = Globals.ThisAddIn.UserPath + "\\SysavelDB\\" + Globals.ThisAddIn.UserID + "\\" + strKyoka;

            // Step 1 copies the old print, my-print and question MyData folders into
            // <subject>_プリント, <subject>_マイプリント and <subject>_問題\MyData under the user's folder.
            if (!System.IO.Directory.Exists(strKyokaFolder))
            {
                System.IO.Directory.CreateDirectory(strKyokaFolder);
            }
            string QuestionPath = ClsDB.GetPathNameOld(strKyoka, "question");
            string PrintPath = ClsDB.GetPathNameOld(strKyoka, "print");
            string MyPrintPath = ClsDB.GetPathNameOld(strKyoka, "my_print");

            string strFile1 = strKyokaFolder + "\\" + strKyoka + "_プリント";
            string strFile2 = PrintPath;

            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            strFile1 = strKyokaFolder + "\\" + strKyoka + "_マイプリント";
            strFile2 = MyPrintPath;
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            strFile1 = strKyokaFolder + "\\" + strKyoka + "_問題\\MyData";
            strFile2 = QuestionPath + "\\MyData";
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            // 2. Localフォルダに移動

            string strKyokaLocalFolder = "";

            // Localに教科フォルダがなければ作る

            strKyokaLocalFolder = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strKyoka + "\\" + Globals.ThisAddIn.UserID;
            // Step 2 builds the local user folder with names, templates and a copy of the old
            // Repository.sdf.
            if (!System.IO.Directory.Exists(strKyokaLocalFolder))
            {
                System.IO.Directory.CreateDirectory(strKyokaLocalFolder);
            }
            // LOCALファイルコピー
            strFile1 = strKyokaLocalFolder + "\\names";
            strFile2 = strFolderPath + "\\names";
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            strFile1 = strKyokaLocalFolder + "\\templates";
            strFile2 = strFolderPath + "\\templates";
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            // Repositoryファイルをコピー
            strFile1 = strKyokaLocalFolder + "\\Repository.sdf";
            strFile2 = strFolderPath + "\\Repository.sdf";
            // This is the file OldMydataCopy checked before calling, so the source exists on that
            // path; with overwrite on, an existing local repository is replaced.
            System.IO.File.Copy(strFile2, strFile1, true);

            string str1 = "Data Source=" + strKyokaLocalFolder + "\\Repository.sdf" + ";Password=;Persist Security Info=False";
            // The clearing edits only the copy; the old Repository.sdf stays as it was and is
            // copied again further down.
            ClsDB.DeleteTeikyoMyDB(str1, 0);

            // WH フォルダコピー
            string strFolder = CalriTix.MyClass.ClsDB.GetSysavelRoot() + "\\SysavelHS\\" + strKyoka;

            // The shared subject folder under the current root gets a copy of the old subject
            // folder, with five names passed in aList.
            aList.Clear();
            strMess = strKyoka + "_プリント";
            aList.Add(strMess);
            strMess = strKyoka + "_マイプリント";
            aList.Add(strMess);
            strMess = strKyoka + "_問題";
            aList.Add(strMess);
            strMess = "myprint";
            aList.Add(strMess);
            strMess = "myquestion";
            aList.Add(strMess);

            FileCount = 0;
            CopyDirectoryEX(strFolderPath, strFolder, true, aList);
            // repositoryの提供・本日をクリア
            str1 = "Data Source=" + strFolder + "\\Repository.sdf" + ";Password=;Persist Security Info=False";
            // Clearing happens before the copies into Current and SDF\ALL, so both receive the
            // already cleared database.
            ClsDB.DeleteTeikyoMyDB(str1, 1);

            string strFolderCurrent = strFolder + "\\Current";
            if (!System.IO.Directory.Exists(strFolderCurrent))
            {
                System.IO.Directory.CreateDirectory(strFolderCurrent);
            }
            strFile1 = strFolderCurrent + "\\Repository.sdf";
            strFile2 = strFolder + "\\Repository.sdf";
            System.IO.File.Copy(strFile2, strFile1, true);

            string strFolderAll = strFolder + "\\SDF\\ALL";
            if (!System.IO.Directory.Exists(strFolderAll))
            {
                System.IO.Directory.CreateDirectory(strFolderAll);
            }
            strFile1 = strFolderAll + "\\Repository.sdf";
            strFile2 = strFolder + "\\Repository.sdf";
            System.IO.File.Copy(strFile2, strFile1, true);

            // The network DATA folder gets an empty structure: MyData\0000 under the print and
            // question folders, and a マイプリント folder with four fixed subfolders.
            string strDataFolder = strTargetPath + "\\DATA";
            if (!System.IO.Directory.Exists(strDataFolder))
            {
                System.IO.Directory.CreateDirectory(strDataFolder);
            }
            string strPPath = strDataFolder + "\\" + strKyoka + "_プリント\\MyData\\0000";
            if (!System.IO.Directory.Exists(strPPath))
            {
                System.IO.Directory.CreateDirectory(strPPath);
            }
            string strMPath = strDataFolder + "\\" + strKyoka + "_マイプリント\\マイプリント";
            if (!System.IO.Directory.Exists(strMPath))
            {
                System.IO.Directory.CreateDirectory(strMPath);
            }
            string strSubPath = (strMPath + "\\期末テスト");
            if (!System.IO.Directory.Exists(strSubPath))
            {
                System.IO.Directory.CreateDirectory(strSubPath);
            }
            strSubPath = strMPath + "\\実力テスト";
            if (!System.IO.Directory.Exists(strSubPath))
            {
                System.IO.Directory.CreateDirectory(strSubPath);
            }
            strSubPath = strMPath + "\\中間テスト";
            if (!System.IO.Directory.Exists(strSubPath))
            {
                System.IO.Directory.CreateDirectory(strSubPath);
            }
            strSubPath = strMPath + "\\復習プリント";
            if (!System.IO.Directory.Exists(strSubPath))
            {
                System.IO.Directory.CreateDirectory(strSubPath);
            }
            string strQPath = strDataFolder + "\\" + strKyoka + "_問題\\MyData\\0000";
            if (!System.IO.Directory.Exists(strQPath))
            {
                System.IO.Directory.CreateDirectory(strQPath);
            }
            // The network DB folder receives names, templates and its own copy of the old
            // repository.
            string strSqlFolder = strTargetPath + "\\DB";
            if (!System.IO.Directory.Exists(strSqlFolder))
            {
                System.IO.Directory.CreateDirectory(strSqlFolder);
            }
            strFile1 = strSqlFolder + "\\names";
            strFile2 = strFolderPath + "\\names";
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            strFile1 = strSqlFolder + "\\templates";
            strFile2 = strFolderPath + "\\templates";
            aList.Clear();
            FileCount = 0;
            CopyDirectoryEX(strFile2, strFile1, true, aList);

            // Repositoryファイルをコピー
            strFile1 = strSqlFolder + "\\Repository.sdf";
            strFile2 = strFolderPath + "\\Repository.sdf";

            System.IO.File.Copy(strFile2, strFile1, true);

            string str2 = "Data Source=" + strSqlFolder + "\\Repository.sdf" + ";Password=;Persist Security Info=False";
            // This copy is cleared with both modes, 0 and then 1, while the local copy got only 0
            // and the shared one only 1.
            ClsDB.DeleteTeikyoMyDB(str2, 0);
            ClsDB.DeleteTeikyoMyDB(str2, 1);

        }


        /// <summary>
        /// ローカルテーブルに新規問題情報を登録する
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="dtbl1"></param>
        private void AddInstallMondai2(string strConnMy, DataTable dtbl1, int sw)
        {
            // Loads the whole questions table of the database in strConnMy, appends each source
            // row whose id is not there yet, then writes all new rows in one Update through the
            // command builder.
            DataSet mySet = new DataSet("Update");
            SqlCeDataAdapter da;
            DataTable dtbl = null;
            int n = 0;
            int cnt = 0;
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    string sql = "SELECT * FROM questions";
                    da = new SqlCeDataAdapter(sql, cn);
                    SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);

                    da.Fill(mySet, "Text");

                    dtbl = mySet.Tables["Text"];
                    n = dtbl1.Rows.Count;

                    for (int i = 0; i < n; i++)
                    {
                        DataRow newRow = dtbl.NewRow();
                        // ItemArray copies values by column position, so dtbl1 needs the same
                        // column order as questions; more values than columns throws.
                        newRow.ItemArray = dtbl1.Rows[i].ItemArray;

                        string id = dtbl1.Rows[i]["id"].ToString();

                        DataRow[] drc1;
                        // The id goes into the filter as written, so an id of 1234 gives the
                        // filter "id = 1234"; an id already present, or repeated in dtbl1 after
                        // its first row was added, is skipped.
                        drc1 = dtbl.Select(string.Format("id = {0}", id));
                        if (drc1.Length == 0)
                        {
                            dtbl.Rows.Add(newRow);
                            cnt++;
                            // prg_cnt grows by 2 for every tenth added row, so 30 added rows raise
                            // it by 6; ProgressBar2 is still called after each added row.
                            if (cnt % 10 == 0)
                            {
                                prg_cnt += 2;
                            }
                            ProgressBar2();
                        }
                    }
                    // Any error while writing shows a message and is not rethrown, so the caller
                    // receives no sign of it.
                    try
                    {
                        SqlCeCommandBuilder cb2 = new SqlCeCommandBuilder(da);                       // ローカル用

                        da.Update(mySet, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (Exception exUp) { MessageBox.Show(exUp.Message); }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();

                    }
                }
            }

        }


        /// <summary>
        /// ローカルテーブルに古い問題のプロパティを登録する
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="dtbl1"></param>
        private void AddInstallPropaty2(string strConnMy, DataTable dtbl1, int sw)
        {
            // Unlike the question and grid versions, every source row is appended to
            // property_values without a search for an existing match, so each call adds all rows
            // of dtbl1.
            DataSet mySet = new DataSet("Update");
            SqlCeDataAdapter da;
            DataTable dtbl = null;
            int n = 0;
            int cnt = 0;
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    string sql = "SELECT * FROM property_values";
                    da = new SqlCeDataAdapter(sql, cn);
                    SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);

                    da.Fill(mySet, "Text");

                    dtbl = mySet.Tables["Text"];
                    n = dtbl1.Rows.Count;

                    for (int i = 0; i < n; i++)
                    {
                        DataRow newRow = dtbl.NewRow();
                        newRow.ItemArray = dtbl1.Rows[i].ItemArray;
                        string id1 = dtbl1.Rows[i]["question_id"].ToString();
                        string id2 = dtbl1.Rows[i]["type_id"].ToString();

                        // Column values are copied by position as in AddInstallMondai2, so dtbl1
                        // needs the column order of property_values.
                        dtbl.Rows.Add(newRow);
                        cnt++;
                        if (cnt % 10 == 0)
                        {
                            prg_cnt += 2;
                        }
                        ProgressBar2();
                    }
                    try
                    {
                        SqlCeCommandBuilder cb2 = new SqlCeCommandBuilder(da);                       // ローカル用

                        da.Update(mySet, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (Exception exUp) { MessageBox.Show(exUp.Message); }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();

                    }
                }
            }
        }


        /// <summary>
        /// ローカルテーブルにグリッド情報を登録する
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="dtbl1"></param>
        private void AddInstallGrid2(string strConnMy, DataTable dtbl1, int sw)
        {
            // Works like AddInstallMondai2 on GridTbl and skips ids already present, with the same
            // progress steps of 2 per ten added rows.
            DataSet mySet = new DataSet("Update");
            SqlCeDataAdapter da;
            DataTable dtbl = null;
            int n = 0;
            int cnt = 0;
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    string sql = "SELECT * FROM GridTbl";
                    da = new SqlCeDataAdapter(sql, cn);
                    SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);

                    da.Fill(mySet, "Text");

                    dtbl = mySet.Tables["Text"];
                    n = dtbl1.Rows.Count;

                    for (int i = 0; i < n; i++)
                    {
                        DataRow newRow = dtbl.NewRow();
                        newRow.ItemArray = dtbl1.Rows[i].ItemArray;
                        string id1 = dtbl1.Rows[i]["id"].ToString();

                        DataRow[] drc1;
                        drc1 = dtbl.Select(string.Format("id = {0}", id1));
                        if (drc1.Length == 0)
                        {
                            dtbl.Rows.Add(newRow);
                            cnt++;
                            if (cnt % 10 == 0)
                            {
                                prg_cnt += 2;
                            }
                            ProgressBar2();
                        }
                    }
                    // Only SqlCeException is caught around the write, here and outside, so any
                    // other exception type from Update leaves the method.
                    try
                    {
                        SqlCeCommandBuilder cb2 = new SqlCeCommandBuilder(da);                       // ローカル用

                        da.Update(mySet, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (SqlCeException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();

                    }
                }
            }
        }

        #endregion

    }
}
