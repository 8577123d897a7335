/*
 * Imports another user's saved data into the current user's local data, one subject at a time.
 * buttonInport_Click picks a backup folder, copies the other user's Repository.sdf for each
 * subject to a local backup copy, and shifts that copy's question and worksheet IDs above the
 * local maxima. It also copies Word/PNG files and the マイプリント folder. It then adds the copy's rows
 * to the local database through DBInport and the AddInstall methods, and merges templates and
 * names through CopyTemplateName. The AddInstall methods share one pattern: fill a DataSet from
 * the target table, append copied rows, write them back with a command builder, and report
 * progress through prg_cnt, ProgressBar2 and labelMess. PrintIdConv renumbers worksheets whose ID
 * starts with "1" in prints, in print_list and in file names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Security.AccessControl;

using CalriTix.MyClass;

namespace CalriTix.UserForms {
    public partial class Form_Settings : Form {

        /// <summary>
        /// インポート：退避データ読み込みの設定
        /// </summary>
        /// <param name="strConn"></param>
        /// <param name="dtbl1"></param>
        private void AddInstallPropaty3(string strConn, DataTable dtbl1) {
            // Appends every row of dtbl1 to property_values behind strConn. Unlike
            // AddInstallPrint2 and AddInstallPrintList2, it does not check for existing rows, so
            // any filtering must happen before the call.
            DataSet ds = new DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter sqlDA;

            DataTable dt = null;
            string stxt;
            int iCount = 0;
            int iKCount = 0;


            System.Data.SqlServerCe.SqlCeConnection conn;

            // The using block disposes the connection and the finally block also closes it, so it
            // is released whether Fill, the loop or Update fails.
            using (conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    string strsql = "SELECT * FROM property_values";
                    sqlDA = new System.Data.SqlServerCe.SqlCeDataAdapter(strsql, conn);
                    // A SqlCeCommandBuilder attached to the adapter lets Update generate the
                    // INSERT for added rows from this SELECT.
                    System.Data.SqlServerCe.SqlCeCommandBuilder sqlBul = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);

                    //Dataをdatasetに読み込む
                    sqlDA.Fill(ds, "Text");
                    // "Text" is only the DataSet's name for the table, and the Update call below
                    // must use the same name to find these rows.
                    dt = ds.Tables["Text"];

                    iCount = dtbl1.Rows.Count;
                    for (int i = 0; i < iCount; i++) {
                        // NewRow gives the row the target table's schema. ItemArray then copies
                        // values by position, not by column name, so dtbl1's column order must
                        // match property_values. A source row with more values than the target has
                        // columns makes the setter throw.
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        string q_id = dtbl1.Rows[i]["question_id"].ToString();
                        string t_id = dtbl1.Rows[i]["type_id"].ToString();
                        // The row exists only in memory, with state Added, until Update runs.
                        dt.Rows.Add(dr);
                        iKCount++;
                        // Progress rises by 2 for every tenth row. For example, 25 rows raise
                        // prg_cnt at rows 10 and 20, by 4 in total.
                        if (iKCount % 10 == 0) {
                            prg_cnt += 2;
                        }
                        ProgressBar2();

                        stxt = "プロパティデータをインポート中： (" + iKCount.ToString() + "/" + iCount.ToString() + " 件)";
                        labelMess.Text = stxt;
                        // Refresh repaints the label at once, because the loop runs on the UI
                        // thread without yielding to the message loop.
                        labelMess.Refresh();
                    }
                    try {
                        System.Data.SqlServerCe.SqlCeCommandBuilder sqlCom = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);
                        // Update sends one INSERT per added row. An error here is shown and not
                        // rethrown, so the method returns normally and the caller cannot tell
                        // whether the rows were written.
                        sqlDA.Update(ds, "Text");
                        // AcceptChanges marks the rows Unchanged, so a later Update on this
                        // DataSet would not insert them again.
                        dt.AcceptChanges();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    // Only SqlCeException is caught around opening, filling and the loop. Other
                    // exceptions leave the method, for example the ArgumentException raised when
                    // dtbl1 has no question_id or type_id column.
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// Same pattern as AddInstallPropaty3 for GridTbl. Every row of dtbl1 is appended without a
        /// duplicate check, and dtbl1 must have an id column or the loop throws an exception that
        /// is not caught here.
        /// </summary>
        private void AddInstallGrid3(string strConn, DataTable dtbl1) {
            DataSet ds = new DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter sqlDA;

            DataTable dt = null;
            string stxt;
            int iCount = 0;
            int iKCount = 0;

            System.Data.SqlServerCe.SqlCeConnection conn;

            using (conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    string strsql = "SELECT * FROM GridTbl";
                    sqlDA = new System.Data.SqlServerCe.SqlCeDataAdapter(strsql, conn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder sqlBul = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);

                    //Dataをdatasetに読み込む
                    sqlDA.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    iCount = dtbl1.Rows.Count;
                    for (int i = 0; i < iCount; i++) {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        string q_id = dtbl1.Rows[i]["id"].ToString();
                        dt.Rows.Add(dr);

                        iKCount++;
                        // Same pacing as the property import: 2 progress units per 10 rows, with
                        // the label updated on every row.
                        if (iKCount % 10 == 0) {
                            prg_cnt += 2;
                        }
                        ProgressBar2();

                        stxt = "テーブルデータをインポート中： (" + iKCount.ToString() + "/" + iCount.ToString() + " 件)";
                        labelMess.Text = stxt;
                        labelMess.Refresh();
                    }
                    try {
                        System.Data.SqlServerCe.SqlCeCommandBuilder sqlCom = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);
                        // GridTbl rows reach the database only at this call. A failure shows its
                        // message, and the rows added to dt are then lost when the method returns.
                        sqlDA.Update(ds, "Text");
                        dt.AcceptChanges();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// インポート：退避データ読み込みの設定
        /// </summary>
        /// <param name="strConn"></param>
        /// <param name="dtbl1"></param>
        private void AddInstallPrint2(string strConn, DataTable dtbl1, string kyokaID) {
            // Worksheet rows are imported one by one. A row is added only when
            // ClsDB.GetPrintsCount returns zero for its ID in the subject kyokaID.
            DataSet ds = new DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter sqlDA;

            DataTable dt = null;
            int idl = 0;
            int icnt = 0;


            System.Data.SqlServerCe.SqlCeConnection conn;

            using (conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    string strsql = "SELECT * FROM prints";
                    sqlDA = new System.Data.SqlServerCe.SqlCeDataAdapter(strsql, conn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder sqlBul = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);

                    //Dataをdatasetに読み込む
                    sqlDA.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    // dtbl1 is walked in full. Only rows that pass the count check below are added
                    // to dt, so only those are inserted by Update.
                    idl = dtbl1.Rows.Count;
                    for (int i = 0; i < idl; i++) {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        string p_id = dtbl1.Rows[i]["id"].ToString();
                        // The check uses kyokaID, the subject whose database strConn is.
                        int iPCount = ClsDB.GetPrintsCount(kyokaID, p_id);
                        // A count of zero means the ID is missing, and the row is added. Any other
                        // count skips the row silently and leaves the existing row untouched.
                        if (iPCount == 0) {
                            dt.Rows.Add(dr);
                            // icnt counts the rows actually added; skipped rows are not included.
                            icnt++;
                        }
                        // Unlike the methods above, progress rises by 2 for every source row,
                        // added or skipped, and no label text is set.
                        prg_cnt += 2;
                        ProgressBar2();
                    }
                    try {
                        System.Data.SqlServerCe.SqlCeCommandBuilder sqlCom = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);
                        // Only the rows added in the loop have the Added state, so Update inserts
                        // just the IDs that were missing.
                        sqlDA.Update(ds, "Text");
                        dt.AcceptChanges();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// Appends print_list rows whose pair of print_id and question_id is not already counted by
        /// ClsDB.GetPrintListCount. The pair decides, not either ID alone.
        /// </summary>
        private void AddInstallPrintList2(string strConn, DataTable dtbl1, string kyokaID) {
            DataSet ds = new DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter sqlDA;

            DataTable dt = null;
            int idl = 0;
            int icnt = 0;


            System.Data.SqlServerCe.SqlCeConnection conn;

            using (conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    string strsql = "SELECT * FROM print_list";
                    sqlDA = new System.Data.SqlServerCe.SqlCeDataAdapter(strsql, conn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder sqlBul = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);

                    //Dataをdatasetに読み込む
                    sqlDA.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    idl = dtbl1.Rows.Count;
                    for (int i = 0; i < idl; i++) {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        string q_id = dtbl1.Rows[i]["question_id"].ToString();
                        string p_id = dtbl1.Rows[i]["print_id"].ToString();
                        // The check uses kyokaID, the subject whose database strConn is.
                        int iPCount = ClsDB.GetPrintListCount(kyokaID, p_id, q_id);
                        // For example, if print 200036 already lists question 200151, that row is
                        // skipped, while 200036 with question 200152 is added.
                        if (iPCount == 0) {
                            dt.Rows.Add(dr);
                            icnt++;
                        }
                        // Progress rises by 2 per source row, as in AddInstallPrint2.
                        prg_cnt += 2;
                        ProgressBar2();
                    }
                    try {
                        System.Data.SqlServerCe.SqlCeCommandBuilder sqlCom = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);
                        sqlDA.Update(ds, "Text");
                        dt.AcceptChanges();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// 個人DBのプリント（Word）IDを日付から作った連番にする
        /// </summary>
        /// <param name="kyokaID"></param>
        private void PrintIdConv(string kyokaID) {
            // The connection string for kyokaID is built here for reading. PrintIdChange and
            // PrintListIdChange each build it again for their own updates.
            string strConn = ClsDB.GetConnectStringKyoka(kyokaID);
            DataTable dtt = ClsDB.GetPrintsMydata(strConn);

            // A null table means nothing is converted and progress does not move.
            if (dtt != null) {
                int prcnt = dtt.Rows.Count;
                // dtt is a snapshot read before the loop, so renaming rows inside the loop does
                // not change what is iterated.
                for (int i = 0; i < prcnt; i++) {
                    string cvtID = dtt.Rows[i]["id"].ToString();
                    // Only IDs whose first character is "1" are renumbered. Other rows keep their
                    // ID but still advance the progress.
                    if (cvtID.Substring(0, 1) == "1") {
                        // GetPrintID2 is called once per converted row, so each print gets its own
                        // new ID.
                        string newID = ClsDB.GetPrintID2(kyokaID, 2, 1);
                        // The same old and new pair goes to prints.id, print_list.print_id and the
                        // file names. Each helper opens its own connection or touches files and
                        // catches its own errors, so a failure in one neither stops nor undoes the
                        // others.
                        PrintIdChange(kyokaID, cvtID, newID);
                        PrintListIdChange(kyokaID, cvtID, newID);
                        ChangeFileName(kyokaID, cvtID, newID);
                    }
                    prg_cnt += 2;
                    ProgressBar2();
                }

            }
        }


        private void PrintIdChange(string kyokaID, String motoID, String sakiID) {
            string strConn = ClsDB.GetConnectStringKyoka(kyokaID);

            using (System.Data.SqlServerCe.SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    // Both IDs travel as parameters, so their text cannot change the statement.
                    // Every row with id motoID is changed, and a missing motoID changes nothing
                    // without raising an error.
                    String stxt = "UPDATE prints SET id = @ID Where id = @MOTOID";

                    System.Data.SqlServerCe.SqlCeCommand scmd =
                      new System.Data.SqlServerCe.SqlCeCommand(stxt, conn);

                    List<System.Data.SqlServerCe.SqlCeParameter> prmList =
                       new List<System.Data.SqlServerCe.SqlCeParameter>();

                    prmList.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", sakiID));
                    prmList.Add(new System.Data.SqlServerCe.SqlCeParameter("@MOTOID", motoID));

                    foreach (System.Data.SqlServerCe.SqlCeParameter p in prmList)
                        scmd.Parameters.Add(p);

                    // ExecuteNonQuery returns the number of rows changed; that value is not read
                    // here.
                    scmd.ExecuteNonQuery();
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        private void PrintListIdChange(string kyokaID, String motoID, String sakiID) {
            string strConn = ClsDB.GetConnectStringKyoka(kyokaID);

            using (System.Data.SqlServerCe.SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                try {
                    conn.Open();
                    // Moves every print_list entry from motoID to sakiID so the entries follow the
                    // print renamed by PrintIdChange. If only one of the two runs, print_list
                    // points at an id that prints no longer has, or the reverse.
                    String stxt = "UPDATE print_list SET print_id = @ID Where print_id = @MOTOID";

                    System.Data.SqlServerCe.SqlCeCommand scmd =
                      new System.Data.SqlServerCe.SqlCeCommand(stxt, conn);

                    List<System.Data.SqlServerCe.SqlCeParameter> prmList =
                       new List<System.Data.SqlServerCe.SqlCeParameter>();

                    prmList.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", sakiID));
                    prmList.Add(new System.Data.SqlServerCe.SqlCeParameter("@MOTOID", motoID));

                    foreach (System.Data.SqlServerCe.SqlCeParameter p in prmList)
                        scmd.Parameters.Add(p);

                    scmd.ExecuteNonQuery();
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// アップロードファイルのファイル名変更
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="motoID"></param>
        /// <param name="sakiID"></param>
        private void ChangeFileName(string kyokaID, String motoID, String sakiID) {
            // The folder is the print path of kyokaID plus the save folder GetSaveFolder returns
            // for the old ID, so the files are found through motoID.
            string srcPath = ClsDB.GetPathNameNew(kyokaID, "print", true);
            string scn = ClsDB.GetSaveFolder(motoID);
            String targetDir = srcPath + "\\" + scn;
            try {
                string DomainAndUserName = System.Environment.UserDomainName + @"\" + System.Environment.UserName;
                // The pattern motoID + "*" matches every file whose name begins with the old ID,
                // whatever its extension.
                foreach (String fileSrc in Directory.GetFiles(targetDir + @"\", motoID + "*")) {
                    String fileDest;
                    try {
                        ClsDB.AddFileSecurity(fileSrc, DomainAndUserName, FileSystemRights.FullControl, AccessControlType.Allow);
                        // Replace acts on the whole path string, so motoID is swapped wherever it
                        // appears in the path, not only in the file name.
                        fileDest = fileSrc.Replace(motoID, sakiID);
                        // File.Move throws if fileDest already exists, and that case lands in the
                        // catch below.
                        System.IO.File.Move(fileSrc, fileDest);
                        System.IO.File.Delete(fileSrc);
                    }
                    catch {
                        // A failing file shows a message, and the loop goes on with the next file.
                        MessageBox.Show("ファイル名変更エラー");
                    }
                }
            }
            catch {
                // Reached when the folder itself cannot be listed, for example when it does not
                // exist; then no file is renamed.
                MessageBox.Show("ファイル名変更エラー");
            }
        }

        /// <summary>
        /// Reads GridTbl rows from a fixed backup database and adds to strKyokaID's database those
        /// rows whose id GetGridTblCount does not find. It gives no progress or label output.
        /// </summary>
        private void buttonTest_Click(object sender, EventArgs e) {
            string inConnectionString = @"Data Source=D:\renlabex\退避テスト\MATH_退避\MATH\Repository.sdf;Password=;Persist Security Info=False";
            DataSet ds = new DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter sqlDA;

            DataTable dt = null;
            int idl = 0;
            int icnt = 0;

            //マイデータmydataの読み込み
            DataTable dtM = ClsDB.GetGridTableMydata(inConnectionString);
            //ユーザーデータベースの接続文字列
            string dataconport2 = ClsDB.GetConnectStringKyoka(strKyokaID);
            System.Data.SqlServerCe.SqlCeConnection conn;

            using (conn = new System.Data.SqlServerCe.SqlCeConnection(dataconport2)) {
                try {
                    conn.Open();
                    string strsql = "SELECT * FROM GridTbl";
                    sqlDA = new System.Data.SqlServerCe.SqlCeDataAdapter(strsql, conn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder sqlBul = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);

                    //Dataをdatasetに読み込む
                    sqlDA.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    idl = dtM.Rows.Count;
                    for (int i = 0; i < idl; i++) {
                        DataRow dr = dt.NewRow();
                        dr.ItemArray = dtM.Rows[i].ItemArray;
                        string key_q = dtM.Rows[i]["id"].ToString();
                        // The count is asked with the same strKyokaID that chose the connection
                        // above, and only a count of zero adds the row.
                        if (ClsDB.GetGridTblCount(strKyokaID, key_q) == 0) {
                            dt.Rows.Add(dr);
                            icnt++;
                        }
                    }
                    try {
                        System.Data.SqlServerCe.SqlCeCommandBuilder sqlCom = new System.Data.SqlServerCe.SqlCeCommandBuilder(sqlDA);
                        sqlDA.Update(ds, "Text");
                        dt.AcceptChanges();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException expt) {
                    MessageBox.Show(expt.Message);
                }
                finally {
                    conn.Close();
                }
            };
        }

        /// <summary>
        /// インポート
        /// </summary>
        private void buttonInport_Click(object sender, EventArgs e) {
            // The handler does nothing while Run_Flg is true, and it never sets the flag itself.
            if(Run_Flg ) {
                return;
            }

            string msgTitle = "現在のマイデータに他ユーザーのデータが追加されます。" + '\n'
                + "同じタイトルの問題やプリントがあればタイトルに（他ユーザーID）が追加されます。";
            DialogResult dr_b = MessageBox.Show(msgTitle, "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (dr_b == System.Windows.Forms.DialogResult.Cancel) {
                return;
            }


            // The dialog starts at oldDataFolder and offers no new-folder button, because the
            // selection must be an existing backup.
            folderBrowserDialog1.SelectedPath = oldDataFolder;
            folderBrowserDialog1.Description = "他ユーザーの退避フォルダを選択してください。";

            folderBrowserDialog1.ShowNewFolderButton = false;
            String targetFolder;

            DialogResult result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK) {
                targetFolder = folderBrowserDialog1.SelectedPath;
            }
            else {
                return;
            }

            this.Refresh();
            Cursor.Current = Cursors.WaitCursor;

            // The chosen folder is expected to hold DATA\<user>\<subject>\… for files and
            // DB\<subject>\<user>\Repository.sdf for databases.
            String tfCopyDataDir = targetFolder + @"\DATA";

            String copyUser = "";
            string[] directories = null;
            try {
                // Any error while listing DATA, such as a folder without DATA, leaves directories
                // null. The "no data" message below then appears instead of an exception.
                directories = System.IO.Directory.GetDirectories(tfCopyDataDir, "*", System.IO.SearchOption.TopDirectoryOnly);
            }
            catch { }
            if (directories == null || directories.Length == 0) {
                MessageBox.Show("退避データがありません！");
                Cursor.Current = Cursors.Default;
                return;
            }
            // Only the first subfolder returned for DATA is taken as the other user, and any
            // further subfolders are ignored. Its name, copyUser, appears in the question below
            // and in every later path and title update.
            copyUser = directories[0];
            copyUser = Path.GetFileName(copyUser);

            DialogResult resultQ = MessageBox.Show(copyUser + "さんの" + " データをインポートしますか？", "確認",
    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (resultQ == DialogResult.No) {
                Cursor.Current = Cursors.Default;
                return;
            }

            String dirFrom = targetFolder + @"\DB";
            // This listing has no try block, so a chosen folder that has DATA but no DB throws
            // DirectoryNotFoundException out of the handler.
            String[] kyokaDirs = System.IO.Directory.GetDirectories(dirFrom, "*", System.IO.SearchOption.TopDirectoryOnly);
            if (kyokaDirs.Length == 0) {
                MessageBox.Show("退避データがありません！");
                Cursor.Current = Cursors.Default;
                return;
            }

            string myid = Globals.ThisAddIn.UserID;
            string lpath = Globals.ThisAddIn.LocalPath;

            // Each subfolder of DB is one subject. Subjects run in order, and an error in one
            // returns at once, so earlier subjects stay imported and later ones are never touched.
            for (int i = 0; i < kyokaDirs.Length; i++) {
                string strKyoka = kyokaDirs[i];
                strKyoka = Path.GetFileName(strKyoka);

                int mx_q_id = 0;
                int mx_p_id = 0;
                try {
                    // The other user's database is copied over any earlier RepositoryBK.sdf in the
                    // local BACK folder, so all ID and title changes below touch that copy and
                    // never the chosen folder. File.Copy throws if this user has no database for
                    // the subject, which ends the import through the catch.
                    string tfsPath1 = dirFrom + @"\" + strKyoka + @"\" + copyUser + @"\Repository.sdf";
                    string copyPath = lpath + @"\SysavelHS\" + strKyoka + @"\" + myid + @"\BACK";
                    string tfPath = copyPath + @"\RepositoryBK.sdf";
                    if (!Directory.Exists(copyPath)) {
                        Directory.CreateDirectory(copyPath);
                    }
                    System.IO.File.Copy(tfsPath1, tfPath, true);

                    string strConnBK = "Data Source=" + copyPath + @"\RepositoryBK.sdf;Password=;Persist Security Info=False";

                    string tfPath2 = lpath + @"\SysavelHS\" + strKyoka + @"\" + myid;
                    // slocalConnectionString points at the current user's own Repository.sdf for
                    // this subject, which is where the rows are imported.
                    string slocalConnectionString = "Data Source=" + tfPath2 + @"\Repository.sdf;Password=;Persist Security Info=False";

                    // The local maxima are read before anything is imported. They set the offsets
                    // used both for the file copies and for the ID shift in the database copy.
                    mx_q_id = GetMaxQID(slocalConnectionString);
                    mx_p_id = GetMaxPID(slocalConnectionString);
                    // The own-data range includes 200000, so a local maximum above it shifts one
                    // more: the backup's 200000 then moves past the local maximum.
                    if (mx_q_id > 200000) { mx_q_id++; }
                    if (mx_p_id > 200000) { mx_p_id++; }

                    string upath = Globals.ThisAddIn.UserPath;
                    string tpath = upath + @"\SysavelDB" + @"\" + myid + @"\" + strKyoka + @"\" + strKyoka + @"_問題\MyData\0000";
                    string fpath = targetFolder + @"\DATA\" + copyUser + @"\" + strKyoka + @"\" + strKyoka + @"_問題\MyData\0000";

                    // CopyWordPng gets the same mx_q_id that DBIDHenkou gets below, so files and
                    // database rows work from one offset. Any text it returns is treated as an
                    // error message and stops the whole import.
                    string strErr = CopyWordPng(fpath, tpath, mx_q_id);
                    if (strErr != "") {
                        MessageBox.Show(strErr);
                        MessageBox.Show("Word問題データのコピーエラーです！");
                        Cursor.Current = Cursors.Default;
                        return;
                    }
                    tpath = upath + @"\SysavelDB" + @"\" + myid + @"\" + strKyoka + @"\" + strKyoka + @"_プリント\MyData\0000";
                    fpath = targetFolder + @"\DATA\" + copyUser + @"\" + strKyoka + @"\" + strKyoka + @"_プリント\MyData\0000";
                    // Worksheet files use mx_p_id, the same value DBPrintIDHenkou receives.
                    strErr = CopyWordPng(fpath, tpath, mx_p_id);
                    if (strErr != "") {
                        MessageBox.Show(strErr);
                        MessageBox.Show("Wordプリントデータのコピーエラーです！");
                        Cursor.Current = Cursors.Default;
                        return;
                    }
                    tpath = upath + @"\SysavelDB" + @"\" + myid + @"\" + strKyoka + @"\" + strKyoka + @"_マイプリント";
                    fpath = targetFolder + @"\DATA\" + copyUser + @"\" + strKyoka + @"\" + strKyoka + @"_マイプリント";
                    progressBar2.Visible = true;
                    // The マイプリント folder is copied as a whole. The progress bar is made visible
                    // first, and DBInport hides it after each of its steps.
                    CopyDirectory(fpath + @"\", tpath + @"\", true);

                    // The order matters. IDs in the copy are shifted first, titles are then
                    // updated against the local data, and rows are imported last, so they reach
                    // the local database with their new IDs and titles. Running DBInport first
                    // would bring in the unshifted IDs.
                    DBIDHenkou(strConnBK, mx_q_id);
                    DBPrintIDHenkou(strConnBK, mx_p_id);
                    UpdateQTitle(copyUser, strConnBK, slocalConnectionString);
                    UpdatePTitle(copyUser, strConnBK, slocalConnectionString);
                    UpdateGTitle(copyUser, strConnBK, slocalConnectionString);
                    DBInport(strConnBK, slocalConnectionString, strKyoka);

                    // The template and name files are read from the other user's DB folder for
                    // this subject. sw 1 handles templates and sw 2 handles names.
                    string strUserDbFolder = targetFolder + @"\DB\" + strKyoka + @"\" + copyUser;
                    CopyTemplateName(strKyoka, strUserDbFolder, strConnBK, slocalConnectionString, 1);
                    CopyTemplateName(strKyoka, strUserDbFolder, strConnBK, slocalConnectionString, 2);

                    string currentkyoka = Globals.ThisAddIn.CurrentKyokaID;
                    // CurrentKyokaID is switched to this subject around DbMarge and put back after
                    // it. The restore is not in a finally block, so if DbMarge throws, the catch
                    // returns with CurrentKyokaID still set to this subject.
                    Globals.ThisAddIn.CurrentKyokaID = strKyoka;
                    ClsDB.DbMarge();
                    Globals.ThisAddIn.CurrentKyokaID = currentkyoka;

                }
                catch (Exception ex) {
                    // Any exception in this subject's steps shows its own message and a general
                    // import error, then ends the handler.
                    System.Windows.Forms.MessageBox.Show(ex.Message);

                    MessageBox.Show("インポートエラーです！");
                    Cursor.Current = Cursors.Default;
                    return;
                }

            }

            // Reached once every subject has finished without throwing. Errors that the AddInstall
            // and ID-change methods catch and show themselves do not reach this point, so the
            // completion message appears after those as well.
            labelMess.Text = "";
            this.Refresh();
            Cursor.Current = Cursors.Default;
            MessageBox.Show("インポート完了しました！");
        }

        /// <summary>
        /// Shifts imported question IDs in the range 200000 to 299999 above the local maximum. For
        /// example, with a local max of 200150 the caller passes 200151, ichg is 151, so 200000
        /// becomes 200151 and 200010 becomes 200161.
        /// </summary>
        private void DBIDHenkou(string strConn, int maxid) {
            // If ichg is zero or less, for example with a local maximum of 150000, the copy is
            // left unchanged, because mx_q_id is only incremented when it is above 200000.
            int ichg = maxid - 200000;
            if (ichg > 0) {
                using (System.Data.SqlServerCe.SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                    try {
                        // AddidTabele receives the same ichg for questions before the related
                        // tables are shifted, and it uses strConn on its own.
                        AddidTabele(strConn, "questions", ichg);

                        conn.Open();
                        // The BETWEEN range is inclusive, so 200000 and 299999 both move and IDs
                        // outside the range keep their value. GridTbl.id moves by the question
                        // offset.
                        String strsql1 = "UPDATE GridTbl SET id = id + " + ichg.ToString() + " Where id between 200000 AND 299999";
                        System.Data.SqlServerCe.SqlCeCommand mycmd1 = new System.Data.SqlServerCe.SqlCeCommand(strsql1, conn);
                        mycmd1.ExecuteNonQuery();
                        mycmd1.Dispose();

                        String strsql2 = "UPDATE property_values SET question_id = question_id + " + ichg.ToString() + " Where question_id between 200000 AND 299999";
                        System.Data.SqlServerCe.SqlCeCommand mycmd2 = new System.Data.SqlServerCe.SqlCeCommand(strsql2, conn);
                        mycmd2.ExecuteNonQuery();
                        mycmd2.Dispose();

                        // question_id in print_list moves here, while print_id in print_list moves
                        // in DBPrintIDHenkou. Both methods must run for print_list to match both
                        // shifted tables.
                        String strsql3 = "UPDATE print_list SET question_id = question_id + " + ichg.ToString() + " Where question_id between 200000 AND 299999";
                        System.Data.SqlServerCe.SqlCeCommand mycmd3 = new System.Data.SqlServerCe.SqlCeCommand(strsql3, conn);
                        mycmd3.ExecuteNonQuery();
                        mycmd3.Dispose();
                    }
                    catch (System.Data.SqlServerCe.SqlCeException expt) {
                        // A failing statement skips the ones after it. Earlier statements stay
                        // applied, because no transaction is used.
                        MessageBox.Show(expt.Message);
                    }
                    finally {
                        conn.Close();
                    }
                };
            }
        }

        /// <summary>
        /// Same shift as DBIDHenkou for worksheet IDs. prints is changed through AddidTabele and
        /// print_list.print_id by the same ichg. For example, a local max of 200030 (passed as
        /// 200031) moves 200005 to 200036.
        /// </summary>
        private void DBPrintIDHenkou(string strConn, int maxid) {
            // If ichg is zero or less, the worksheet IDs in the copy stay as they are.
            int ichg = maxid - 200000;
            if (ichg > 0) {
                using (System.Data.SqlServerCe.SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(strConn)) {
                    try {
                        AddidTabele(strConn, "prints", ichg);

                        conn.Open();
                        // Only print_id changes here; question_id in the same rows is left to
                        // DBIDHenkou.
                        String strsql3 = "UPDATE print_list SET print_id = print_id + " + ichg.ToString() + " Where print_id between 200000 AND 299999";
                        System.Data.SqlServerCe.SqlCeCommand mycmd3 = new System.Data.SqlServerCe.SqlCeCommand(strsql3, conn);
                        mycmd3.ExecuteNonQuery();
                        mycmd3.Dispose();
                    }
                    catch (System.Data.SqlServerCe.SqlCeException expt) {
                        MessageBox.Show(expt.Message);
                    }
                    finally {
                        conn.Close();
                    }
                };
            }
        }

        /// <summary>
        /// strConn reads the shifted backup copy, and connectString writes to the local database.
        /// Questions, properties, grid, prints and print_list are imported in that order, and a
        /// null table skips its step. prints and print_list rows are added only where the ID or the
        /// ID pair is missing locally.
        /// </summary>
        private void DBInport(string strConn, string connectString, string kyokaID) {
            DataTable dtM = ClsDB.GetMondaiMydata(strConn);
            if (dtM != null) {
                progressBar2.Visible = true;
                AddInstallMondai2(connectString, dtM, kyokaID);
                progressBar2.Visible = false;
            }
            DataTable dtP = ClsDB.GetPropertyMydata(strConn);
            if (dtP != null) {
                progressBar2.Visible = true;
                AddInstallPropaty2(connectString, dtP, kyokaID);
                progressBar2.Visible = false;
            }
            DataTable dtG = ClsDB.GetGridTableMydata(strConn);
            if (dtG != null) {
                progressBar2.Visible = true;
                AddInstallGrid2(connectString, dtG, kyokaID);
                progressBar2.Visible = false;
            }
            DataTable dtPr = ClsDB.GetPrintsMydata(strConn);
            if (dtPr != null) {
                progressBar2.Visible = true;
                AddInstallPrint2(connectString, dtPr, kyokaID);
                progressBar2.Visible = false;
            }
            DataTable dtPrl = ClsDB.GetPrintListMydata(strConn);
            if (dtPrl != null) {
                progressBar2.Visible = true;
                AddInstallPrintList2(connectString, dtPrl, kyokaID);
                progressBar2.Visible = false;
            }
        }

        /// <summary>
        /// Merges templates (sw 1) or names (any other sw) from the backup database inConn into the
        /// local database outConn. Each backup row that is not already present is added under a new
        /// local id and sort, and its file is copied from copyPath.
        /// </summary>
        private void CopyTemplateName(string strKyokaId, string copyPath, string inConn, string outConn, int sw) {
            DataTable dt1, dt2;
            string sID = "";
            string stitle = "";
            string spath = "";
            string sID2 = "";
            string stitle2 = "";
            string spath2 = "";

            int isort = 0;
            int iMaxID = 0;
            int iMaxSort = 0;
            int iCnt = 0;
            if (sw == 1) {
                dt1 = ClsDB.GetTemplatesdata(inConn);
                dt2 = ClsDB.GetTemplatesdata(outConn);
            }
            else {
                dt1 = ClsDB.GetNamesdata(inConn);
                dt2 = ClsDB.GetNamesdata(outConn);
            }
            int i1 = dt1.Rows.Count;
            int i2 = dt2.Rows.Count;
            // This first loop finds the highest numeric id and sort among the local rows. Both
            // start at 0 and non-numeric values are skipped, and spath2 holds the sort value here.
            // For example, local ids 1, 2, 5 with sorts 3, 7, 4 give iMaxID 5 and iMaxSort 7, so
            // the first added row gets id 6 and sort 8.
            for (int k2 = 0; k2 < i2; k2++) {
                sID2 = dt2.Rows[k2]["id"].ToString();
                spath2 = dt2.Rows[k2]["sort"].ToString();
                int n;
                int n2;
                if (int.TryParse(sID2, out n2)) {
                    if (n2 > iMaxID) {
                        iMaxID = n2;
                    }
                }
                if (int.TryParse(spath2, out n)) {
                    if (n > iMaxSort) {
                        iMaxSort = n;
                    }
                }
            }
            for (int k1 = 0; k1 < i1; k1++) {
                sID = dt1.Rows[k1]["id"].ToString();
                stitle = dt1.Rows[k1]["title"].ToString();
                spath = dt1.Rows[k1]["path"].ToString();
                // iCnt records whether any local row shares this backup row's id.
                iCnt = 0;
                for (int k2 = 0; k2 < i2; k2++) {
                    sID2 = dt2.Rows[k2]["id"].ToString();
                    stitle2 = dt2.Rows[k2]["title"].ToString();
                    spath2 = dt2.Rows[k2]["path"].ToString();
                    // IDs are compared as strings, so "5" and "05" count as different.
                    if (sID == sID2) {
                        iCnt = 1;
                        // Same id, title and path means the entry is already present, and nothing
                        // is added.
                        if (stitle == stitle2) {
                            // Same ID and title but a different path: the row is added under a fresh
                            // ID with "-2" on its title, and its file is copied.
                            if (spath != spath2) {
                                stitle = stitle + "-2";
                                iMaxID++;
                                iMaxSort++;
                                TemplateNameADD(outConn, iMaxID, stitle, spath, iMaxSort, sw);
                                // CopyNameWordPng copies the backup row's file by its path from
                                // the other user's folder, in the same way for all three add
                                // cases.
                                CopyNameWordPng(copyPath, spath, strKyokaId, sw);
                            }
                        }
                        else {
                            // Same id but a different title: the row is added under a new id and
                            // keeps its own title.
                            iMaxID++;
                            iMaxSort++;
                            TemplateNameADD(outConn, iMaxID, stitle, spath, iMaxSort, sw);
                            CopyNameWordPng(copyPath, spath, strKyokaId, sw);
                        }
                    }
                }
                // No local row has this id, so the row is added with its own title under a new id;
                // the backup's id is never reused. dt2 is read only once, so rows added here are
                // not seen by later comparisons, and only the running maxima keep the new ids
                // distinct.
                if (iCnt == 0) {
                    iMaxID++;
                    iMaxSort++;
                    TemplateNameADD(outConn, iMaxID, stitle, spath, iMaxSort, sw);
                    CopyNameWordPng(copyPath, spath, strKyokaId, sw);
                }
            }
        }
    }
}
