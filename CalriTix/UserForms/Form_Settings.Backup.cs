/*
 * Backs up and restores a user's own data for each installed subject, and holds the copy, delete
 * and merge helpers those actions use. Export copies the user's database folder and each subject's
 * user folder into a chosen folder. Import reads that layout back, falling back to an older
 * per-subject layout, then copies each backed-up Repository.sdf into a WORK folder and merges it
 * into the live data through ClsDB. A second pair of routines saves and restores one subject's
 * files and database rows: DBFukkyu reads tables from the saved database, and the AddInstall…2
 * helpers insert only rows whose keys are not yet live. Long operations share prg_cnt,
 * progressBar2 and labelMess, and call DoEvents so the form repaints during copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlServerCe;
using System.IO;
using CalriTix.MyClass;
using System.Collections;
using System.Security.AccessControl;

namespace CalriTix.UserForms
{
    public partial class Form_Settings : Form
    {
        //文字列から更新区分に応じたブール値を取得する
        //更新区分：更新、追加 → True, 他→ False
        private bool ChekCopyDic(string strMondaiID, Dictionary<string, string> DicG)
        {
            // Returns true only when DicG maps strMondaiID to 追加 or 更新. A missing key also gives
            // false, as does any other value, so {"Q1":"削除"} gives false for Q1.
            bool flg = false;
            string strFlag = "";
            if (DicG.ContainsKey(strMondaiID))
            {
                strFlag = DicG[strMondaiID];
            }

            if (strFlag == "追加" || strFlag == "更新")
            {
                flg = true;
            }

            return flg;
        }


        /// <summary>
        ///指定したフォルダ、ファイルの除外処理
        /// stSourcePath 親フォルダ -->フルパスファイル名
        /// stDestPath　保存フォルダ
        ///bOverwrite　上書きオプション 
        /// </summary>
        public void CopyDirectoryEX(string stSourcePath, string stDestPath, bool bOverwrite, ArrayList ExList)
        {
            // Copies the tree at stSourcePath into stDestPath recursively, skipping every entry
            // IsExFolder rejects. Files are copied only when bOverwrite is true or the destination
            // folder had to be created here. Subfolders are always walked, and each recursive call
            // passes true, so below the top level every file is copied. Any exception not handled
            // per file shows its message and ends this call, leaving the rest of this level
            // uncopied. A parent call then carries on with its next subfolder.
            try
            {
                //コピー先のフォルダ作成
                if (!Directory.Exists(stDestPath))
                {
                    Directory.CreateDirectory(stDestPath);
                    // A newly created folder takes the source folder's attributes with ReadOnly
                    // cleared, so files can be written into it.
                    FileAttributes attr = File.GetAttributes(stSourcePath);
                    File.SetAttributes(stDestPath, attr & ~FileAttributes.ReadOnly);
                    // A folder that did not exist has nothing in it to keep, so its files are
                    // copied even when the caller passed false.
                    bOverwrite = true;
                }

                if (bOverwrite)
                {
                    //コピー先のフォルダにファイルコピー
                    string[] files = Directory.GetFiles(stSourcePath);
                    int i=0;
                    int exCode = 0;
                    bool flg=false;

                    foreach (string file in files)
                    {
                        if (!IsExFolder(file, ExList))
                        {
                            //登録除外ファイルでない場合
                            i++;
                            // FileCount is a form field shared across recursion levels, so it
                            // totals the files attempted over the whole run, not per folder.
                            FileCount++;
                            string strFile = Path.Combine(stDestPath, Path.GetFileName(file));

                            // Each file gets up to six attempts. exCode rises after every attempt,
                            // and the loop repeats only while the last attempt threw and exCode is
                            // still 5 or less, so after the sixth failure exCode is 6 and the loop
                            // stops. There is no pause between attempts.
                            exCode = 0;
                            flg = false;
                            do
                            {
                                try
                                {
                                    flg = false;
                                    System.IO.FileInfo fi = new System.IO.FileInfo(file);
                                    long length = fi.Length;
                                    // Whole megabytes, rounded down: 80,000,000 bytes gives 76.
                                    long mb = length / 1048576;

                                    // 52428800 is 50 × 1048576, so only files over 50 MB post a
                                    // progress line. Activate, Refresh and DoEvents let the label
                                    // repaint before the long copy blocks the thread.
                                    if (length > 52428800)//【注意】50MB以上から表示
                                    {
                                        // The "N" format adds group separators and decimals for
                                        // the current culture; under en-US, 76 shows as 76.00.
                                        labelMess.Text = file + "(" + mb.ToString("N") + "MB)をコピー中です。";//50MB以上から
                                        this.Activate();
                                        this.Refresh();
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    // The third argument overwrites an existing destination file.
                                    // File.Copy throws if that target is read-only, which is why
                                    // each copy's ReadOnly flag is cleared below.
                                    File.Copy(file, strFile, true);

                                    // AllFileCount is touched only when a total was set
                                    // beforehand. It is raised to FileCount when the running count
                                    // passes it, so the count never exceeds the total. Every tenth
                                    // file repaints the form.
                                    if (AllFileCount > 0)
                                    {
                                        if (AllFileCount < FileCount)
                                            AllFileCount = FileCount;
                                        if(FileCount % 10 == 0)
                                        {
                                            this.Refresh();
                                            System.Windows.Forms.Application.DoEvents();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any exception counts as a failed attempt, whether from
                                    // reading the length or from the copy itself.
                                    flg = true;//エラーが起こった場合のみ１を立てる。
                                }
                                exCode++;
                            } while (exCode <= 5 && flg != false);
                            // After six failed attempts the file is passed to LogWrite and
                            // reported in a message box that waits for the user. The file is then
                            // skipped, while the remaining files and subfolders are still copied.
                            if (flg)
                            {
                                //指数を超えた場合のログ記録
                                LogWrite(file + " のコピーに失敗しました。");
                                MessageBox.Show(file + " のコピーに失敗しました。");
                                continue;
                            }

                            //ファイルの属性を取得
                            System.IO.FileAttributes file_info_file_attribute = File.GetAttributes(file);
                            // The destination path is rebuilt by replacing the stSourcePath text
                            // in the source path. Clearing ReadOnly on the copy lets a later run
                            // with overwrite replace it.
                            string destFile = file.Replace(stSourcePath, stDestPath);
                            //コピー先のファイルの属性を設定
                            File.SetAttributes(destFile, file_info_file_attribute & ~FileAttributes.ReadOnly);
                        }
                    }
                }

                //コピー先のサブフォルダをループ
                foreach (string folder in Directory.GetDirectories(stSourcePath))
                {
                    // Excluded folders are not entered at all, so nothing beneath them is copied.
                    if (!IsExFolder(folder, ExList))
                    {
                        string strFolder = Path.Combine(stDestPath, Path.GetFileName(folder));
                        //再帰を使用し、サブフォルダのコピー
                        CopyDirectoryEX(folder, strFolder, true, ExList);
                    }
                }
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message);
                return;
            }
        }

        ///<summary>
        /// 除外フォルダかをチェック
        ///</summary>
        public static bool IsExFolder(string inFolder, ArrayList ExList)
        {
            bool retFlg = false;

            // A path containing Thumbs.db anywhere, matched case-sensitively, is excluded before
            // the list is consulted.
            if (inFolder.Contains("Thumbs.db"))
            {
                return true;
            }

            // Only the last path segment is compared, ignoring case. C:\src\Backup against an
            // entry "backup" gives BACKUP == BACKUP, so it is excluded. Each entry is cast to
            // string, so the list must hold strings only. An empty list excludes nothing but
            // Thumbs.db.
            string compareStr = Path.GetFileName(inFolder);

            for (int i = 0; i < ExList.Count; i++)
            {
                string outFolder = (string)ExList[i];
                //除外フォルダリストの中にあればTrue返す。
                if (compareStr.ToUpper() == outFolder.ToUpper())
                {
                    return true;
                }
            }

            return retFlg;
        }


        //不要ディレクトリの削除
        private void DeleteDirectory(string stSourcePath)
        {
            // Empties stSourcePath recursively but leaves the folder itself in place. Each file is
            // first granted FullControl for the current user through ClsDB.AddFileSecurity, then
            // deleted. A failure on one file is swallowed, and the next file is tried.
            try
            {
                string userDomainName = System.Environment.UserDomainName +
                    @"\" + System.Environment.UserName;
                foreach (string file in Directory.GetFiles(stSourcePath))
                {
                    try
                    {
                        ClsDB.AddFileSecurity(file, userDomainName,
                                  FileSystemRights.FullControl,
                                  AccessControlType.Allow);
                        File.Delete(file);
                    }
                    catch { 
                    }
                }

                //サブフォルダ
                foreach (string folder in Directory.GetDirectories(stSourcePath))
                {
                    // The subfolder is emptied first because Directory.Delete without the
                    // recursive flag throws on a non-empty folder. If one of its files could not
                    // be deleted, that throw lands in the outer catch, and the remaining
                    // subfolders at this level are left as they are.
                    DeleteDirectory(folder);
                    Directory.Delete(folder);
                }
            }
            catch { }
        }
        
        
        /// <summary>
        /// フォントサイズを変更する。
        /// </summary>
        /// <returns></returns>
        private void FontSizeChanges()
        {
            float adj_size;

            //フォントを大きくして表示判定

            int displayWidth = Screen.PrimaryScreen.Bounds.Width;
            // F_size is applied only when the primary screen is at least W_size pixels wide;
            // narrower screens keep the designed fonts. Only the form's direct child controls are
            // passed to ClsWindowsSize.FontSizeChange.
            adj_size = Globals.ThisAddIn.F_size;
            //横方向の長さが、基準幅以上ある場合
            if (displayWidth >= Globals.ThisAddIn.W_size)
            {
                foreach (Control ctrl in this.Controls)
                {
                    ClsWindowsSize.FontSizeChange(ctrl, adj_size);
                }
            }
        }


        /// <summary>
        /// Advances progressBar1 by one per call and wraps back to 1 on reaching 100, so 99 → 100 →
        /// 1. The screen is repainted only at the wrap, once every 99 calls.
        /// </summary>
        private void ProgressBar()
        {
            //プログレスバー：1％増加
            this.progressBar1.Value += 1;
            if (progressBar1.Value == 100)
            {
                progressBar1.Value = 1;
                this.Refresh();
                System.Windows.Forms.Application.DoEvents();//ここを反映する。
            }
        }

        /// <summary>
        /// 管理者メニュー
        /// </summary>
        private void buttonKanrisha_Click(object sender, EventArgs e)
        {
            // Admin mode is granted only when the password dialog returns OK; any other result
            // changes nothing. Granting it sets the shared ribbon button and the add-in's
            // KanrishaMode, not just state on this form.
            Form_KanriPassWord form = new Form_KanriPassWord();

            DialogResult dr = form.ShowDialog();

            //OKならば管理者メニューを使用可能にする
            if (dr == DialogResult.OK)
            {
                Globals.Ribbons.Ribbon1.button_KanriMenu.Visible = true;
                Globals.ThisAddIn.KanrishaMode = true;
                //管理者メニュー表示
                MessageBox.Show("アドインメニューの「管理メニュー」が使用可能となりました。");
            }
        }

        
        /// <summary>
        /// 表示パネルをCtrlキーを押しながらダブルクリックで管理者ボタンが表示される。
        /// </summary>
        private void panel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // ModifierKeys is read at the moment of the double-click, so Ctrl must be held during
            // it.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                buttonKanrisha.Visible = true;
            }
        }


        private void LogWrite(string strLine)
        {
        }
        
        /// <summary>
        ///退避データの作成
        /// </summary>
        private void buttonMydataSave_Click(object sender, EventArgs e)
        {
            // While Run_Flg is set, the export does nothing.
            if (Run_Flg)
            {
                return;
            }

            DialogResult result;
            string folName;

            //退避フォルダ指定
            folderBrowserDialog1.SelectedPath = oldDataFolder;
            folderBrowserDialog1.Description = "マイデータを退避するフォルダを選択してください。";
            folderBrowserDialog1.ShowNewFolderButton = true;
//--- No31 start
            result = folderBrowserDialog1.ShowDialog();
            // The dialog opens at oldDataFolder. Cancelling ends the export before anything is
            // copied.
            if (result == DialogResult.OK)
            {
                folName = folderBrowserDialog1.SelectedPath;
            }
            else
            {
                return;
            }
//--- No31 end
            this.Refresh();

            System.Windows.Forms.Cursor.Current =
                System.Windows.Forms.Cursors.WaitCursor;

            //現在の教科データのコピー
            string userID = Globals.ThisAddIn.UserID;           //ユーザーID
            string LocalPath = Globals.ThisAddIn.LocalPath;     //ハードディスクの保存パス
            string KyokaIDs = Globals.ThisAddIn.InstallKyoka;

            // InstallKyoka is a '|'-separated list of subject ids, so "A|B" gives two passes of
            // the loop below.
            string[] KyokaID_List = KyokaIDs.Split('|');
//--- No23 start

            //教科ごと退避
            for (int i = 0; i < KyokaID_List.Length; i++)
            {
                string KyokaID = FirstCapital(KyokaID_List[i]);
                //塾支援マイデータ
                string srcFol = LocalPath + @"\SysavelHS\" + KyokaID + @"\" + userID;
                // Whether the subject's user folder exists is checked before any copy, and this
                // decides whether the second copy below runs.
                bool flg = Directory.Exists(srcFol);

                //保存先へ書き込み
                try
                {
                    // Backup layout: <chosen>\DATA\<userID> receives
                    // <UserPath>\SysavelDB\<userID>, and <chosen>\DB\<subject>\<userID> receives
                    // the subject's user folder. The import handler looks for exactly these paths.
                    string destFol = folName + "\\DATA\\" + userID;                         //マイデータ
                    if (Directory.Exists(destFol) == false)
                    {
                        Directory.CreateDirectory(destFol);
                    }
                    string userPath = Globals.ThisAddIn.UserPath;
                    srcFol = userPath + @"\SysavelDB\" + userID;
                    progressBar2.Visible = true;
                    // progressBar2 is shown only while CopyDirectory runs.
                    CopyDirectory(srcFol + @"\", destFol + @"\", true);
                    progressBar2.Visible = false;

                    if (flg)
                    {
                        //ドキュメントフォルダー▼SysavelHS▼教科フォルダー▼個人ID▼を退避フォルダへ
                        destFol = folName + "\\DB\\" + KyokaID + "\\" + userID;      //ユーザーフォルダ
                        if (Directory.Exists(destFol) == false)
                        {
                            Directory.CreateDirectory(destFol);
                        }
                        srcFol = LocalPath + @"\SysavelHS\" + KyokaID + @"\" + userID;
                        progressBar2.Visible = true;
                        CopyDirectory(srcFol + @"\", destFol + @"\", true);
                        progressBar2.Visible = false;
                    }
                }
                catch (Exception err)
                {
                    // A failure in any pass shows the error and stops the export. Subjects already
                    // copied stay in the backup folder.
                    MessageBox.Show(err.Message);
                    //エラーのとき
                    MessageBox.Show("エクスポートエラー！");
                    return;
                }
            }

            //結果表示
            labelMess.Text = "";
            // Clears any progress text left in labelMess before the result is shown.
            this.Refresh();

            System.Windows.Forms.Cursor.Current =
               System.Windows.Forms.Cursors.Default;

            MessageBox.Show("エクスポート完了しました！");
        }

        //--- No23 end

        /// <summary>
        ///退避データの回復
        /// </summary>
        private void buttonMydataFukki_Click(object sender, EventArgs e)
        {
//--- No23 start
            string folName;
            int i = 0;
            //バージョン1.8.6.5以下の退避フォルダーの場合
            bool oldVer1_8_6_5 = false;

            // While Run_Flg is set, the import does nothing.
            if (Run_Flg)
            {
                return;
            }


            //確認メッセージ
            string strMess = "退避マイデータをインポートしますか。";
            DialogResult result1 =
                MessageBox.Show(strMess, "確認",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Asterisk);
            //何も選ばれなかった時
            if (result1 == DialogResult.No)
            {
                return;
            }

            string KyokaIDs = Globals.ThisAddIn.InstallKyoka;

            string[] KyokaID_List = KyokaIDs.Split('|');

            //退避フォルダ指定
            folderBrowserDialog1.SelectedPath = oldDataFolder;
            folderBrowserDialog1.Description = "マイデータの退避フォルダを選択してください。";
            // New-folder creation is turned off because the user is picking an existing backup.
            folderBrowserDialog1.ShowNewFolderButton = false;

            DialogResult result;
            result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                folName = folderBrowserDialog1.SelectedPath;
            }
            else
            {
                return;
            }

            this.Refresh();


            string userID = Globals.ThisAddIn.UserID;              //ユーザーID
            string userName = Globals.ThisAddIn.UserName;          //ユーザー名
            string LocalPath = Globals.ThisAddIn.LocalPath;        //ハードディスクの保存パス

            System.Windows.Forms.Cursor.Current =
                System.Windows.Forms.Cursors.WaitCursor;
//--- No23 end

            //退避フォルダが開けるか？
            if (Directory.Exists(folName + @"\DATA\" + userID) == false)
            {
                // With no DATA\<userID> folder, the chosen folder is treated as the older layout,
                // where each subject sits in <chosen>\<subject>_退避. A subject is imported that way
                // only when both its local user folder and that backup folder exist.
                i = 0;
                //旧版の退避バッファー
                for (int j = 0; j < KyokaID_List.Length; j++)
                {
                    string KyokaID = FirstCapital(KyokaID_List[j]);
                    //塾支援マイデータ
                    string srcFol = LocalPath + @"\SysavelHS\" + KyokaID + @"\" + userID;
                    bool flg1 = Directory.Exists(srcFol);
                    string destFol = folName + "\\" + KyokaID + "_退避";
                    bool flg3 = Directory.Exists(destFol);

                    if (flg1 == true)
                    {
                        if (flg3 == true)
                        {

                            // The confirmation is asked once, before the first matching subject.
                            // Answering No ends the import before anything is imported.
                            if (i == 0)
                            {
                                string msg
                                    = "旧データの退避ファイルです。" + '\n' +
                                      "旧データは追加で取り込まれます。" + '\n' +
                                      "旧データのマイファイルを取り込みますか。";

                                DialogResult result2 =
                                    MessageBox.Show(msg, "確認",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);
                                if (result2 == DialogResult.No)
                                {
                                    return;
                                }

                            }

                            OldVerInport(folName, KyokaID);
                            i++;
                            // This flag makes the merge loop below use DbMargeAdd instead of
                            // DbMargeAddMydata.
                            oldVer1_8_6_5 = true;

                        }
                    }
                }
                // No subject matched, so the folder holds neither layout for this user.
                if (i==0)
                {
                    MessageBox.Show("[" + userName + "]さんの退避データがありません！");
                    return;
                }
                // The merge loop then reads <chosen>\NEW\DB\… instead of <chosen>\DB\….
                folName = folName + "\\NEW";
            }

            // The count restarts here, so the closing message reports only merges done in this
            // loop, not the older-layout imports above.
            i = 0;
            for (int j = 0; j < KyokaID_List.Length; j++)
            {

                string KyokaID = FirstCapital(KyokaID_List[j]);
                //塾支援マイデータ
                string srcFol = LocalPath + @"\SysavelHS\" + KyokaID + @"\" + userID;

                bool flg1 = Directory.Exists(srcFol);

                // The subject's backup database folder, for example
                // <chosen>\DB\<subject>\<userID>, whose Repository.sdf is the merge source.
                string work_db = folName + "\\DB\\" + KyokaID + "\\" + userID;
                bool flg2 = Directory.Exists(work_db);//データベースが存在した場合


                string work_Folder = work_db + @"\WORK";
                // WORK is created even when the backup folder is absent, because CreateDirectory
                // also makes any missing parents.
                if (!Directory.Exists(work_Folder))
                {
                    Directory.CreateDirectory(work_Folder);
                }

                string oldKyokaID = Globals.ThisAddIn.CurrentKyokaID;
                try
                {
                //work_db
                string srcData = work_db + @"\Repository.sdf"; //コピー元
                // The merge reads a copy in WORK, so the backed-up Repository.sdf itself is never
                // opened by the merge. Each copy overwrites one left by an earlier import.
                string destData = work_Folder + @"\Repository.sdf";       //ｺﾋﾟｰ先
                if (flg2)
                {
                    File.Copy(srcData, destData, true);
                }

                    // A subject is merged only when it exists locally and has a backup database; i
                    // counts these merges.
                    if (flg1 == true)
                    {
                        if (flg2 == true)
                        {
                            i++;
                            // CurrentKyokaID is switched to the subject being merged, because the
                            // merge helpers act on the current subject. The old value is put back
                            // after the merge, and also when it fails.
                            Globals.ThisAddIn.CurrentKyokaID = KyokaID;
                            // The connection string names the WORK copy with an empty password and
                            // is handed to the merge helper.
                            string conn = "Data Source=" + work_Folder + @"\Repository.sdf;Password=;Persist Security Info=False";

//--- No23 start
                            if (oldVer1_8_6_5)  //ver.1.8.6.5以下対応
                            {
                                DbMargeAdd(conn);
                            }
                            else
                            {
                                //Ver.1.8.7.3以上のマイデータ
                                DbMargeAddMydata(conn, KyokaID, folName);
                            }
                            // ClsDB.DbMarge follows either helper while CurrentKyokaID is still
                            // the merged subject.
                            CalriTix.MyClass.ClsDB.DbMarge();
                            
//--- No23 end
                            Globals.ThisAddIn.CurrentKyokaID = oldKyokaID;
                        }
                    }
                }
                catch (Exception err)
                {
                    // An error in any subject ends the whole import. Subjects merged before it
                    // stay merged.
                    Globals.ThisAddIn.CurrentKyokaID = oldKyokaID;
                    MessageBox.Show(err.Message);
                    //エラーのとき
                    MessageBox.Show("インポートエラー！");
                    System.Windows.Forms.Cursor.Current =
                       System.Windows.Forms.Cursors.Default;
                    return;
                }
            }
//--- No23 start
            //結果表示
            labelMess.Text = "";
            this.Refresh();

            System.Windows.Forms.Cursor.Current =
               System.Windows.Forms.Cursors.Default;
            // i is above 0 only when at least one subject was merged in the loop above.
            if (i > 0)
            {
                MessageBox.Show("インポート完了しました！");
            }
            else
            {
                MessageBox.Show("インポートデータがありません！");
            }

        }
//--- No23 end

        //--- No23 start
        //担当単元の退避
        private int Taihishori(string kyokaId, string kyokaRoot)
        {
            // Saves one subject into kyokaRoot. The subject's Repository.sdf, names and templates
            // go under <kyokaRoot>\<subject>. The question, print and my-print folders go to
            // 問題\MyData, プリント\MyData and マイプリント directly under kyokaRoot. It returns 0; there is
            // no try, so a failed copy throws to the caller with the earlier steps already done.
            int iRet = 0;

            //印刷問題のIDコンバート
            PrintIdConv(kyokaId);

            //教科ごと退避
            string folmondai
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "question", false);//問題
            // Source folders come from ClsDB.GetPathNameNew; only the my_print lookup passes true.
            string folprint
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "print", false);        //プリント
            string folmyprint
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "my_print", true);//マイプリント
            string srcFol
                = CalriTix.MyClass.ClsDB.GetSysavelRoot()
                + @"\SysavelHS\" + kyokaId;                   //ユーザーフォルダ
            string destFol = 
                kyokaRoot + "\\" + kyokaId;                     //ユーザーフォルダ
            //退避先に教科フォルダがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }

            //ドキュメントフォルダー▼SysavelHS▼教科フォルダー▼Repository.sdf
            srcFol
                = CalriTix.MyClass.ClsDB.GetSysavelRoot()
                + @"\SysavelHS\" + kyokaId + @"\Repository.sdf";//ユーザーフォルダ
            destFol
                = kyokaRoot + @"\" + kyokaId + @"\Repository.sdf";//ユーザーフォルダ
            // Overwrites a Repository.sdf left by an earlier save. A missing source throws
            // FileNotFoundException.
            File.Copy(srcFol, destFol, true);
            
            //ドキュメントフォルダー▼SysavelHS▼教科フォルダー▼namesフォルダー内を退避フォルダへ
            srcFol
                = CalriTix.MyClass.ClsDB.GetSysavelRoot()
                + @"\SysavelHS\" + kyokaId + @"\names";//ユーザーフォルダ
            destFol
                = kyokaRoot + @"\" + kyokaId + @"\names";//ユーザーフォルダ
            //退避先に問題集ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            progressBar2.Visible = true;
            CopyDirectory(srcFol + @"\", destFol + @"\", true);
            progressBar2.Visible = false;
            //ドキュメントフォルダー▼SysavelHS▼教科フォルダー▼templatesフォルダー内を退避フォルダへ
            srcFol = CalriTix.MyClass.ClsDB.GetSysavelRoot() + @"\SysavelHS\" 
                + kyokaId + @"\templates";//ユーザーフォルダ
            destFol = kyokaRoot + @"\" + kyokaId + @"\templates";//ユーザーフォルダ
            //退避先に問題集ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            progressBar2.Visible = true;
            CopyDirectory(srcFol + @"\", destFol + @"\", true);
            progressBar2.Visible = false;

            // These three targets are not under the subject folder, so saving several subjects
            // into the same kyokaRoot writes into shared folders.
            srcFol = folmondai + @"\MyData";                    //問題
            destFol = kyokaRoot + "\\問題";
            //退避先に問題ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            destFol = kyokaRoot + "\\問題\\MyData";
            //退避先に問題ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            progressBar2.Visible = true;
            CopyDirectory(srcFol + @"\", destFol + @"\", true);
            progressBar2.Visible = false;

            srcFol = folprint + @"\MyData";                         //プリント
            destFol = kyokaRoot + "\\プリント";
            //退避先に問題ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            destFol = kyokaRoot + "\\プリント\\MyData";
            //退避先に問題ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            progressBar2.Visible = true;
            CopyDirectory(srcFol + @"\", destFol + @"\", true);
            progressBar2.Visible = false;

            srcFol = folmyprint + @"\マイプリント";                 //マイプリント
            destFol = kyokaRoot + "\\マイプリント";
            //退避先に問題ごとがない場合作成
            if (Directory.Exists(destFol) == false)
            {
                Directory.CreateDirectory(destFol);
            }
            progressBar2.Visible = true;
            CopyDirectory(srcFol + @"\", destFol + @"\", true);
            progressBar2.Visible = false;

            return iRet;
        }

        //担当単元の回復
        private int Fukyushori(string kyokaId, string kyokaRoot)
        {
            // Restores one subject saved by Taihishori. Database rows come first through DBFukkyu,
            // then each saved folder is copied back. Every copy passes destFol first, so data
            // flows from the kyokaRoot-side path into the working-folder path held in srcFol.
            // Returns -1 when DBFukkyu reports nonzero, otherwise 0.
            int iRet = 0;

            //教科ごと退避
            string folmondai 
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "question", false);//問題
            string folprint
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "print", false);        //プリント
            string folmyprint
                = CalriTix.MyClass.ClsDB.GetPathNameNew(kyokaId, 
                "my_print", true);//マイプリント

            //退避にデータベースを使用する。
            iRet = DBFukkyu(kyokaId, kyokaRoot);
            // Files are restored only after the database import returned 0.
            if (iRet != 0)
            {
                return -1;
            }

            //退避フォルダのnamesフォルダー内をドキュメントフォルダー▼SysavelHS▼教科フォルダーへ
            string srcFol
                = CalriTix.MyClass.ClsDB.GetSysavelRoot()
                + @"\SysavelHS\" + kyokaId + @"\names";//ユーザーフォルダ
            string destFol
                = kyokaRoot + @"\" + kyokaId + @"\names";//ユーザーフォルダ
            progressBar2.Visible = true;
            // The kyokaRoot copy is the source here and the working folder the target, the reverse
            // of Taihishori.
            CopyDirectory(destFol + @"\", srcFol + @"\", true);
            progressBar2.Visible = false;
            //退避フォルダのtemplatesフォルダー内をドキュメントフォルダー▼SysavelHS▼教科フォルダーへ
            srcFol = CalriTix.MyClass.ClsDB.GetSysavelRoot() + @"\SysavelHS\"
                + kyokaId + @"\templates";//ユーザーフォルダ
            destFol = kyokaRoot + @"\" + kyokaId + @"\templates";//ユーザーフォルダ
            progressBar2.Visible = true;
            CopyDirectory(destFol + @"\", srcFol + @"\", true);
            progressBar2.Visible = false;

            srcFol = folmondai + @"\MyData";                    //問題ファイル
            destFol = kyokaRoot + "\\問題\\MyData";
            progressBar2.Visible = true;
            CopyDirectory(destFol + @"\", srcFol + @"\", true);
            progressBar2.Visible = false;

            srcFol = folprint + @"\MyData";                         //プリントファイル
            destFol = kyokaRoot + "\\プリント\\MyData";
            progressBar2.Visible = true;
            CopyDirectory(destFol + @"\", srcFol + @"\", true);
            progressBar2.Visible = false;

            srcFol = folmyprint + @"\マイプリント";                 //マイプリント
            destFol = kyokaRoot + "\\マイプリント";
            progressBar2.Visible = true;
            CopyDirectory(destFol + @"\", srcFol + @"\", true);
            progressBar2.Visible = false;

            return iRet;
        }

        /// <summary>
        /// データベースの回復
        /// </summary>
        /// <param name="kyokaId"></param>
        /// <param name="kyokaRoot"></param>
        /// <returns></returns>
        private int DBFukkyu(string kyokaId, string kyokaRoot)
        {
            // strConnDestKyoka opens the saved Repository.sdf under kyokaRoot and is only read
            // from. strConnSrcKyoka is the live database for the form field strKyokaID, which also
            // goes to each AddInstall…2 call for its duplicate checks.
            int iRet = 0;
            string strConnDestKyoka
                 = "Data Source=" + kyokaRoot + "\\" 
                 + kyokaId + @"\Repository.sdf;Password=;Persist Security Info=False";
            string strConnSrcKyoka
                 = ClsDB.GetConnectStringKyoka(strKyokaID);

            //問題マスターのマイデータをインポート
            DataTable myTbl = ClsDB.GetMondaiMydata(strConnDestKyoka);
            if (myTbl != null)
            {
                progressBar2.Visible = true;
                AddInstallMondai2(strConnSrcKyoka, myTbl, strKyokaID);
                progressBar2.Visible = false;                
            }
            
            //プロパティマスターのマイデータをインポート
            myTbl = ClsDB.GetPropertyMydata(strConnDestKyoka);
            if (myTbl != null)
            {
                progressBar2.Visible = true;
                AddInstallPropaty2(strConnSrcKyoka, myTbl, strKyokaID);
                progressBar2.Visible = false;
            }
            
            //グリッドテーブルのマイデータをインポート
            myTbl = ClsDB.GetGridTableMydata(strConnDestKyoka);
            if (myTbl != null)
            {
                progressBar2.Visible = true;
                AddInstallGrid2(strConnSrcKyoka, myTbl, strKyokaID);
                progressBar2.Visible = false;
            }

            //プリントマスターのマイデータをインポート
            myTbl = ClsDB.GetPrintsMydata(strConnDestKyoka);
            if (myTbl != null)
            {
                progressBar2.Visible = true;
                AddInstallPrint2(strConnSrcKyoka, myTbl, strKyokaID);
                progressBar2.Visible = false;
            }

            //印刷リストのマイデータをインポート
            myTbl = ClsDB.GetPrintListMydata(strConnDestKyoka);
            if (myTbl != null)
            {
                progressBar2.Visible = true;
                AddInstallPrintList2(strConnSrcKyoka, myTbl, strKyokaID);
                progressBar2.Visible = false;                
            }

            // iRet is not changed in this method, so 0 is returned.
            return iRet;
        }

        //プロクレスバー表示
        private void ProgressBar2()
        {
            // prg_cnt is shared by all import helpers and wraps to 0 once it passes 100 (102 → 0),
            // so the bar cycles instead of exceeding 100. DoEvents lets it repaint inside the long
            // loops.
            if (prg_cnt > 100)
            {
                prg_cnt = 0;
            }
            progressBar2.Value = prg_cnt;
            progressBar2.Refresh();
            System.Windows.Forms.Application.DoEvents();//ここを反映する。
        }

        //マイデータ読み込み
        private void AddInstallMondai2(string strConn, DataTable dtbl1, string kyokaID)
        {
            // Inserts into the live questions table each row of dtbl1 whose id is not yet there.
            // The whole live table is first loaded into the DataSet. The command builder derives
            // an INSERT from the SELECT, and one Update at the end writes all added rows.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter SqlCeDataA;
            DataTable dtbl = null;
            int i;
            int iCnt = 0;

            using (SqlCeConnection objConn = new SqlCeConnection(strConn))
            {
                try
                {
                    //DB接続
                    objConn.Open();
                    //読み込みＳＱＬ文
                    string strslet1 = "SELECT * FROM questions";

                    //データアダプタ
                    SqlCeDataA = new SqlCeDataAdapter(strslet1, objConn);
                    SqlCeCommandBuilder SqlCB1
                        = new SqlCeCommandBuilder(SqlCeDataA);
                    SqlCeDataA.Fill(ds, "Text");

                    //DataSetからDataTableを取り出す
                    dtbl = ds.Tables["Text"];

                    //テーブルに登録されているデータを全て見る
                    int iRow = dtbl1.Rows.Count;
                    // Values are copied by column position, so the backup table's columns must be
                    // in the same order as the live ones. More values than columns throws
                    // ArgumentException, which is not a SqlCeException and leaves this method once
                    // the connection is closed.
                    for (i = 0; i < iRow; i++)
                    {
                        //新規にレコード
                        DataRow row1 = dtbl.NewRow();
                        //抽出したレコードを現在のレコードにコピー
                        row1.ItemArray = dtbl1.Rows[i].ItemArray;
                        //現在の問題IDを取得
                        string MondaiId = dtbl1.Rows[i]["id"].ToString();
                        //　元データベースにないか確認
                        int cnt = CalriTix.MyClass.ClsDB.GetQuestionsCount(
                                                                    kyokaID, MondaiId);
                        // A row whose id already exists in the subject kyokaID's database is
                        // skipped, so running the restore again adds no duplicates. The count is
                        // looked up once per source row.
                        if (cnt == 0)
                        {
                            //抽出したデータを追加
                            dtbl.Rows.Add(row1);
                            iCnt++;
                            // Every added row repaints the bar, and every tenth adds 2 to prg_cnt,
                            // so 25 added rows add 4.
                            if (iCnt % 10 == 0)
                            {
                                prg_cnt += 2;//10回に一度2パーセントずつ増やす
                            }
                            ProgressBar2();
                        }
                    }

                    try
                    {
                        //元データベースに更新
                        SqlCeCommandBuilder SqlCB
                            = new SqlCeCommandBuilder(SqlCeDataA);
                        // An Update failure is shown, and the method returns normally.
                        SqlCeDataA.Update(ds, "Text");
                        // Marks the inserted rows unchanged, so the DataSet holds no pending
                        // changes afterwards.
                        dtbl.AcceptChanges();
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
                catch (SqlCeException Exp)
                {
                    // Only SqlCeException from Open or Fill is shown here. The finally closes the
                    // connection either way.
                    MessageBox.Show(Exp.Message);
                }
                finally
                {
                    if (objConn != null)
                    {
                        objConn.Close();
                    }
                }
            }

        }

        //マイデータ読み込み
        private void AddInstallPropaty2(string strConn, DataTable dtbl1, string kyokaID)
        {
            // Same flow as AddInstallMondai2 but over property_values. A row counts as present
            // when GetPropertyCount finds its question_id and type_id pair for kyokaID.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter SqlCeDataA;
            DataTable dtbl = null;
            int i;
            int iCnt = 0;

            using (SqlCeConnection objConn = new SqlCeConnection(strConn))
            {
                try
                {
                    //DB接続
                    objConn.Open();
                    //読み込みＳＱＬ文
                    string strslet1 = "SELECT * FROM property_values";

                    //データアダプタ
                    SqlCeDataA = new SqlCeDataAdapter(strslet1, objConn);
                    SqlCeCommandBuilder SqlCB1
                        = new SqlCeCommandBuilder(SqlCeDataA);
                    SqlCeDataA.Fill(ds, "Text");

                    //DataSetからDataTableを取り出す
                    dtbl = ds.Tables["Text"];

                    //テーブルに登録されているデータを全て見る
                    int iRow = dtbl1.Rows.Count;
                    for (i = 0; i < iRow; i++)
                    {
                        //新規にレコード
                        DataRow row1 = dtbl.NewRow();
                        //抽出したレコードを現在のレコードにコピー
                        row1.ItemArray = dtbl1.Rows[i].ItemArray;
                        //現在の問題IDを取得
                        string MondaiId = dtbl1.Rows[i]["question_id"].ToString();
                        string PropatyId = dtbl1.Rows[i]["type_id"].ToString();
                        //　ベースにないか確認
                        int cnt = CalriTix.MyClass.ClsDB.GetPropertyCount(kyokaID,
                                                        MondaiId, PropatyId);
                        // With (Q1, T1) already live, a backed-up (Q1, T2) is added and (Q1, T1)
                        // is skipped.
                        if (cnt == 0)
                        {
                            //抽出したデータを追加
                            dtbl.Rows.Add(row1);
                            iCnt++;
                            if (iCnt % 10 == 0)
                            {
                                prg_cnt += 2;//10回に一度2パーセントずつ増やす
                            }
                            ProgressBar2();
                        }
                    }

                    try
                    {
                        //元データベースに更新
                        SqlCeCommandBuilder SqlCB
                            = new SqlCeCommandBuilder(SqlCeDataA);
                        SqlCeDataA.Update(ds, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
                catch (SqlCeException Exp)
                {
                    MessageBox.Show(Exp.Message);
                }
                finally
                {
                    if (objConn != null)
                    {
                        objConn.Close();
                    }
                }
            }

        }

        //マイデータ読み込み
        private void AddInstallGrid2(string strConn, DataTable dtbl1, string kyokaID)
        {
            // Same flow as AddInstallMondai2 but over GridTbl, with rows matched on id through
            // GetGridTblCount.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter SqlCeDataA;
            DataTable dtbl = null;
            int i;
            int iCnt = 0;

            using (SqlCeConnection objConn = new SqlCeConnection(strConn))
            {
                try
                {
                    //DB接続
                    objConn.Open();
                    //読み込みＳＱＬ文
                    string strslet1 = "SELECT * FROM GridTbl";

                    //データアダプタ
                    SqlCeDataA = new SqlCeDataAdapter(strslet1, objConn);
                    SqlCeCommandBuilder SqlCB1
                        = new SqlCeCommandBuilder(SqlCeDataA);
                    SqlCeDataA.Fill(ds, "Text");

                    //DataSetからDataTableを取り出す
                    dtbl = ds.Tables["Text"];

                    //テーブルに登録されているデータを全て見る
                    int iRow = dtbl1.Rows.Count;
                    for (i = 0; i < iRow; i++)
                    {
                        //新規にレコード
                        DataRow row1 = dtbl.NewRow();
                        //抽出したレコードを現在のレコードにコピー
                        row1.ItemArray = dtbl1.Rows[i].ItemArray;
                        //現在の問題IDを取得
                        string MondaiId = dtbl1.Rows[i]["id"].ToString();
                        //　ベースにないか確認
                        int cnt = CalriTix.MyClass.ClsDB.GetGridTblCount(
                                                        kyokaID, MondaiId);
                        if (cnt == 0)
                        {
                            //抽出したデータを追加
                            dtbl.Rows.Add(row1);
                            iCnt++;
                            if (iCnt % 10 == 0)
                            {
                                prg_cnt += 2;//10回に一度2パーセントずつ増やす
                            }
                            ProgressBar2();
                        }
                    }

                    try
                    {
                        //元データベースに更新
                        SqlCeCommandBuilder SqlCB
                            = new SqlCeCommandBuilder(SqlCeDataA);
                        SqlCeDataA.Update(ds, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
                catch (SqlCeException Exp)
                {
                    MessageBox.Show(Exp.Message);
                }
                finally
                {
                    if (objConn != null)
                    {
                        objConn.Close();
                    }
                }
            }

        }

        //マイデータ読み込み
        private void AddInstallMondai3(string strConn, DataTable dtbl1)
        {
            // Appends every row of dtbl1 to the live questions table with no existence check, and
            // takes no subject id. Ids already present go to the database as new inserts, and any
            // error from Update is shown in a message box.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter SqlCeDataA;
            DataTable dtbl = null;
            int i;
            int iCnt = 0;

            using (SqlCeConnection objConn = new SqlCeConnection(strConn))
            {
                try
                {
                    //DB接続
                    objConn.Open();
                    //読み込みＳＱＬ文
                    string strslet1 = "SELECT * FROM questions";

                    //データアダプタ
                    SqlCeDataA = new SqlCeDataAdapter(strslet1, objConn);
                    SqlCeCommandBuilder SqlCB1
                        = new SqlCeCommandBuilder(SqlCeDataA);
                    SqlCeDataA.Fill(ds, "Text");

                    //DataSetからDataTableを取り出す
                    dtbl = ds.Tables["Text"];

                    //テーブルに登録されているデータを全て見る
                    int iRow = dtbl1.Rows.Count;
                    for (i = 0; i < iRow; i++)
                    {
                        //新規にレコード
                        DataRow row1 = dtbl.NewRow();
                        //抽出したレコードを現在のレコードにコピー
                        row1.ItemArray = dtbl1.Rows[i].ItemArray;
                        //抽出したデータを追加
                        dtbl.Rows.Add(row1);
                        iCnt++;
                        if (iCnt % 10 == 0)
                        {
                            prg_cnt += 2;//10回に一度2パーセントずつ増やす
                        }
                        ProgressBar2();
                        // labelMess shows the running count against the input size, for example
                        // (3/40), and is repainted for every row.
                        string strMsg = "問題データインポート中： ("
                            + iCnt.ToString()
                            + "/" + iRow.ToString() + ") 件";
                        labelMess.Text = strMsg;
                        labelMess.Refresh();
                    }

                    try
                    {
                        //元データベースに更新
                        SqlCeCommandBuilder SqlCB
                            = new SqlCeCommandBuilder(SqlCeDataA);
                        SqlCeDataA.Update(ds, "Text");
                        dtbl.AcceptChanges();
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
                catch (SqlCeException Exp)
                {
                    MessageBox.Show(Exp.Message);
                }
                finally
                {
                    if (objConn != null)
                    {
                        objConn.Close();
                    }
                }
            }
        }

        //--- No23 end
    }
}
