/*
 * Saves the folder tab and the two list grids of the settings form, and moves data folders when
 * their location changes. The folder OK handler compares each text box with the current global
 * path and asks whether to move or copy. It then runs CopyTeikyoData or CopyMyData, and only after
 * that writes the new path to the globals and the settings files. The copy helpers fall back to
 * searching the drives for the system disc when the old folder is missing, and each of them copies
 * through CopyDirectory, which reports failures in Err_F. The grid OK handlers delete pending rows
 * and then insert or update every grid row in two Repository.sdf databases, whose connection
 * strings are rebuilt whenever the subject combo box changes. Form fields such as LoadFlag, the
 * tab and grid change flags, Err_F and the progress counters are state shared between these
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Word = Microsoft.Office.Interop.Word;
using Ionic.Zip;
using CalriTix;

namespace CalriTix.UserForms
{
    public partial class Form_Settings : System.Windows.Forms.Form
    {
        /// <summary>
        /// 保存先フォルダ設定のOKボタンクリック
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void button_OK3_Click(object sender, EventArgs e)
        {
            // 提供データ等があるパスを指定する
            string strNetworkPath = Globals.ThisAddIn.NetworkPath;
            // 提供データ等があるパスを指定する（ユーザー別）
            string strUserPath = Globals.ThisAddIn.UserPath;

            // The user ID is captured before the per-user loop below. It later names the current
            // user's own settings file ("<user ID>.txt") and data folder (SysavelDB\<user ID>).
            string strUserID = Globals.ThisAddIn.UserID;

            string strNewPath = "";
            string strKyokaID = Globals.ThisAddIn.CurrentKyokaID;

            // An empty box leaves the provided-data path as it is, and nothing in this section
            // runs.
            if (textBox_Questions.Text.Length > 0)
            {
                strNewPath = textBox_Questions.Text;

                // The comparison is an exact string match, so the same folder typed with a
                // trailing backslash or in different case still counts as a new path and goes
                // through the move or copy below.
                if (strNetworkPath != strNewPath)
                {
                    // With the check box cleared, the data is moved. Yes runs CopyTeikyoData from
                    // the old path to the new one. No returns at once, so no path or settings file
                    // is changed and the tab stays marked as changed.
                    if (checkBoxData.Checked == false)
                    {
                        string strMes = "指定フォルダに提供データを移動しますか？";

                        DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Question);

                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            string MsgStr = CopyTeikyoData(strNetworkPath, strNewPath);
                            // CopyTeikyoData returns an empty string on success and "Cancel" when
                            // the user cancels the disc prompt. Any non-empty result is shown and
                            // the handler returns before the new path is stored, so the old path
                            // stays in effect.
                            if (MsgStr != "")
                            {
                                System.Windows.Forms.MessageBox.Show(MsgStr);
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // With the check box set, the new folder is taken to hold the data
                        // already. The handler offers a copy only when the folder's
                        // SysavelDB\SysavelHS subfolder is missing. If that subfolder exists,
                        // nothing is copied and the path is simply switched.
                        string strXmlPath3 = strNewPath + "\\SysavelDB\\SysavelHS";

                        if (!System.IO.Directory.Exists(strXmlPath3))
                        {
                            string strMes = "指定フォルダに提供データがありません。" + System.Environment.NewLine + "コピーしますか？";
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Question);
                            if (dr == System.Windows.Forms.DialogResult.Yes)
                            {
                                string MsgStr = CopyTeikyoData(strNetworkPath, strNewPath);
                                if (MsgStr != "")
                                {
                                    System.Windows.Forms.MessageBox.Show(MsgStr);
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // グローバル変数に代入する
                    Globals.ThisAddIn.NetworkPath = strNewPath;

                    // settings.txtに設定データを保存する
                    CalriTix.MyClass.ClsDB.SetSettei("settings.txt");

                    // Each user listed in UsersDic has a settings file named "<key>.txt". Each
                    // file is loaded, given the new provided-data path and saved again, so every
                    // listed user points at the new folder. NetworkPath is assigned between
                    // GetSettei2 and SetSettei2, so the saved file carries the new path whatever
                    // the load set.
                    string strfs = "";
                    // 履歴リストにユーザーがあれば、それも設定を変更する
                    foreach (var item in Globals.ThisAddIn.UsersDic)
                    {
                        strfs = item.Key + ".txt";
                        // ユーザー別設定データをセットする
                        CalriTix.MyClass.ClsDB.GetSettei2(strfs);

                        // カレントの提供データパスを保存する
                        Globals.ThisAddIn.NetworkPath = strNewPath;

                        // [ユーザー].txtに設定データを保存する
                        CalriTix.MyClass.ClsDB.SetSettei2(strfs);
                    }

                    // After the loop, the current user's own file is loaded again. The settings
                    // loaded last therefore belong to the user running the form, not to the last
                    // entry in UsersDic.
                    strfs = strUserID + ".txt";
                    // ユーザー別設定データをセットする
                    CalriTix.MyClass.ClsDB.GetSettei2(strfs);
                }
            }
            // This personal-data section runs independently of the section above. If it returns
            // early on No or on a failed copy, a provided-data change made above is already saved.
            // In that case the confirmation message is not shown, and tab3Changed stays true.
            if (textBox_MyPrint.Text.Length > 0)
            {
                strNewPath = textBox_MyPrint.Text;

                if (strUserPath != strNewPath)
                {
                    // This follows the same pattern as the provided-data section, but the move is
                    // done by CopyMyData between the two personal-data paths.
                    if (checkBoxMydata.Checked == false)
                    {
                        string strMes = "指定フォルダにマイデータを移動しますか？";

                        DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Question);

                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            string MsgStr = CopyMyData(strUserPath, strNewPath);
                            if (MsgStr != "")
                            {
                                System.Windows.Forms.MessageBox.Show(MsgStr);
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Existing personal data is detected by the user's own folder
                        // SysavelDB\<user ID> under the new path. If that folder exists, nothing
                        // is copied.
                        string strXmlPath3 = strNewPath + "\\SysavelDB\\" + strUserID;
                        if (!System.IO.Directory.Exists(strXmlPath3))
                        {
                            string strMes = "指定フォルダにマイデータがありません。" + System.Environment.NewLine + "コピーしますか？";
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.YesNo,
                                    System.Windows.Forms.MessageBoxIcon.Question);
                            if (dr == System.Windows.Forms.DialogResult.Yes)
                            {
                                string MsgStr = CopyMyData(strUserPath, strNewPath);
                                if (MsgStr != "")
                                {
                                    System.Windows.Forms.MessageBox.Show(MsgStr);
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // グローバル変数に代入する
                    Globals.ThisAddIn.UserPath = strNewPath;

                    // settings.txtに設定データを保存する
                    CalriTix.MyClass.ClsDB.SetSettei("settings.txt");
                    // The new personal path is written to settings.txt and to the current user's
                    // "<user ID>.txt". The loop over UsersDic used for the provided-data path is
                    // not run here, so other users' files are left as they were.
                    string strfs = strUserID + ".txt";
                    CalriTix.MyClass.ClsDB.SetSettei(strfs);
                }
            }

            System.Windows.Forms.MessageBox.Show("設定情報を保存しました。", "保存");

            // These lines are reached only when neither section returned early. Clearing the flag
            // stops the cancel button from asking about unsaved changes.
            tab3Changed = false;
            button_OK3.Enabled = false;
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void button_Apply1_Click(object sender, EventArgs e)
        {
            // Only the folder tab's change flag triggers the confirmation. Dispose closes the form
            // at once, so answering No keeps the form open with its edits.
            if (tab3Changed == true)
            {
                DialogResult dr = System.Windows.Forms.MessageBox.Show("データが変更されてますがキャンセルしますか？",
                                        "確認",
                                        System.Windows.Forms.MessageBoxButtons.YesNo,
                                        System.Windows.Forms.MessageBoxIcon.Question);

                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    this.Dispose();
                }
            }
            else
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// コンボボックスの選択が変更された時のイベント
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void comboBox_DataSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing is reloaded while LoadFlag is true. The text box handlers use the same
            // guard, so changes made while the flag is set don't mark the folder tab as changed.
            if (LoadFlag == false)
            {
                // ドライブを検索して保存する
                CalriTix.MyClass.ClsDB.GetDrive();

                // 提供データ等があるパスを指定する
                string strPath1 = Globals.ThisAddIn.NetworkPath;

                // The labels show the two paths as they stand in the globals after GetDrive has
                // run.
                labelTeikyouNow.Text = strPath1;

                // 提供データ等があるパスを指定する
                string strPath2 = Globals.ThisAddIn.UserPath;

                labelMydataNow.Text = strPath2;

                // 今回の選択教科
                string strID = comboBox_DataSelect.SelectedValue.ToString();

                // 今回の選択教科
                strKyokaID = strID;
                // グリッドの保存先も選んだ教科のDBにする
                strConnMy = "Data Source=" + Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strID + "\\" + Globals.ThisAddIn.UserID + "\\Repository.sdf;Password=;Persist Security Info=False";
                strConnCr = "Data Source=" + Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strID + "\\Current\\Repository.sdf;Password=;Persist Security Info=False";

                // 掲載テンプレートグリッドを更新する。
                SetTemplateGrid(strID);

                // 名称（一行のみ）グリッドを更新する。
                SetNameGrid(strID);

                string strName = comboBox_DataSelect.Text;
                if (strName.Contains("数学"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Math";
                }
                else if (strName.Contains("物理"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Physical";
                }
                else if (strName.Contains("化学"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Chemistry";
                }
                else if (strName.Contains("生物"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Biology";
                }
                else if (strName.Contains("地学"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Earth";
                }
                else if (strName.Contains("科学と人間生活"))
                {
                    Globals.ThisAddIn.CurrentKyokaID = "Human";
                }

                Globals.ThisAddIn.CurrentKyokaID = comboBox_DataSelect.SelectedValue.ToString();

                // 教科IDを読み込み、プロパティに置き換える
                CalriTix.MyClass.ClsDB.KyokaSave(comboBox_DataSelect.Text, comboBox_DataSelect.SelectedValue.ToString());
                // After a subject change the folder OK button is disabled; tab3Changed is not
                // touched here.
                button_OK3.Enabled = false;
            }
        }

        /// <summary>
        /// 掲載テンプレートグリッドのOKボタン
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void button_OK1_Click(object sender, EventArgs e)
        {
            // Nothing is written unless Grid1Changed was set by a cell edit in the template grid.
            if (Grid1Changed == true)
            {
                if (Grid1Delete == true)
                {
                    // IDs recorded in strDeleteID1 are removed from the templates table of both
                    // databases before the remaining rows are inserted or updated by GridSave.
                    CalriTix.MyClass.ClsDB.DeletTemplates_Names(strConnCr, strDeleteID1, "templates"); // クラウド
                    CalriTix.MyClass.ClsDB.DeletTemplates_Names(strConnMy, strDeleteID1, "templates"); // マイデータ
                }

                // GridSave runs against the Current database first. Any duplicate IDs it renumbers
                // are written back into the grid, so the second call for the user's database
                // stores the same IDs.
                GridSave(strConnCr, 1);
                GridSave(strConnMy, 1);

                System.Windows.Forms.MessageBox.Show("設定情報を保存しました。", "保存");

                // The flags and the button are reset only after both saves, so they return to
                // their idle state together.
                Grid1Changed = false;
                Grid1Delete = false; 
                button_OK1.Enabled = false;
            }
        }

        /// <summary>
        /// タイトル名グリッドのOKボタン
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void button_OK2_Click(object sender, EventArgs e)
        {
            // This works like the template grid's OK handler, but for the title name grid, the
            // names table and the IDs pending in strDeleteID2.
            if (Grid2Changed == true)
            {
                if (Grid2Delete == true)
                {
                    CalriTix.MyClass.ClsDB.DeletTemplates_Names(strConnCr, strDeleteID2, "names");  // クラウド
                    CalriTix.MyClass.ClsDB.DeletTemplates_Names(strConnMy, strDeleteID2, "names"); // マイデータ
                }

                GridSave(strConnCr, 2); // クラウド
                GridSave(strConnMy, 2); // マイデータ

                System.Windows.Forms.MessageBox.Show("設定情報を保存しました。", "保存");
                Grid2Changed = false;
                Grid2Delete = false; // アイテムの削除フラグ
                button_OK2.Enabled = false;
            }
        }

        /// <summary>
        /// 掲載テンプレートグリッド/タイトル名グリッドの保存
        /// </summary>
        /// <param name="strConn">DB接続文字列</param>
        /// <param name="sw">テーブル名スイッチ（1：templates 2：names）</param>
        private void GridSave(string strConn, int sw)
        {
            // sw 1 picks dataGridView1 and the Templates table; any other value picks
            // dataGridView2 and the names table. The table name is joined into the SQL text, while
            // row values are passed as parameters.
            DataGridView dg = null;
            string strT = null;
            if (sw == 1)
            {
                dg = this.dataGridView1;
                strT = "Templates";
            }
            else
            {
                dg = this.dataGridView2;
                strT = "names";
            }

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    // One connection serves every row. A SqlCeException on any row shows its
                    // message and stops the remaining rows. Rows already written stay written,
                    // since no transaction is used. Other exception types, such as a cell whose
                    // Value is null, are not caught here.
                    con.Open();
                    string strSQL = "";
                    // Rows are handled in grid order: column 0 holds the ID, column 1 the title
                    // and column 2 the file path. Before saving, the Sysavel root inside the path
                    // is replaced by the {root} token. For a root C:\R, the cell C:\R\names\a.docx
                    // is stored as {root}\names\a.docx.
                    for (int i = 0; i < dg.RowCount; i++)
                    {

                        // 1カラム目の値（テンプレートのID）
                        string strID = dg.Rows[i].Cells[0].Value.ToString();

                        // 3カラム目の値（テンプレートの格納場所）
                        string strP = dg.Rows[i].Cells[2].Value.ToString();
                        // ルートフォルダ
                        string rootPath = CalriTix.MyClass.ClsDB.GetSysavelRoot();
                        // ルートフォルダを{root}に置き換える
                        strP = strP.Replace(rootPath, "{root}");
                        // 保存前に追加した行は同じIDを持つので、2行目からは新しいIDにする
                        for (int j = 0; j < i; j++)
                        {
                            // Each row's ID is compared with every earlier row. On a match, the
                            // next free ID is read from the table as Max(id) + 1 and written back
                            // into the grid. Every earlier row has already been written by then,
                            // so the maximum includes them. For example, rows with IDs 5 and 5 in
                            // a table whose largest ID is 7: row 0 is saved as 5, and row 1
                            // becomes 8.
                            if (dg.Rows[j].Cells[0].Value.ToString() == strID)
                            {
                                strID = new SqlCeCommand("SELECT Max(id) + 1 FROM " + strT, con).ExecuteScalar().ToString();
                                dg.Rows[i].Cells[0].Value = strID;
                            }
                        }

                        // The count decides between INSERT and UPDATE. An existing ID keeps its
                        // created time; only its title, path, sort and modified columns change.
                        strSQL = "SELECT Count(*) from " + strT + " WHERE id = @QID";
                        SqlCeCommand cmd = new SqlCeCommand(strSQL, con);
                        cmd.Parameters.Add(new SqlCeParameter("@QID", strID));
                        cmd.ExecuteNonQuery();
                        int sz = (int)cmd.ExecuteScalar();

                        if (sz == 0)
                        {
                            // 新規登録
                            string strSQL2 = "INSERT INTO " + strT + " (id, title, path, sort, created, modified) ";
                            strSQL2 += "VALUES (@QID, @TITLE, @PATH, @SORT, @CREATED, @MODIFIED)";

                            SqlCeCommand cmd2 = new SqlCeCommand(strSQL2, con);

                            // パラメータ設定
                            List<SqlCeParameter> li = new List<SqlCeParameter>();
                            li.Add(new SqlCeParameter("@QID", strID));
                            li.Add(new SqlCeParameter("@TITLE", (string)dg.Rows[i].Cells[1].Value));
                            li.Add(new SqlCeParameter("@PATH", strP));
                            // The sort column is the 1-based grid position, so the row order on
                            // screen becomes the stored order. The third row, for example, gets
                            // sort 3.
                            li.Add(new SqlCeParameter("@SORT", i + 1));
                            li.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                            li.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                            foreach (SqlCeParameter p in li)
                            {
                                cmd2.Parameters.Add(p);
                            }
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();

                        }
                        else
                        {
                            // 更新
                            string strSQL2 = "UPDATE " + strT;
                            strSQL2 += " SET title = @TITLE, path = @PATH, sort = @SORT, modified = @MODIFIED Where id = @QID";
                            SqlCeCommand cmd2 = new SqlCeCommand(strSQL2, con);

                            // パラメータ設定
                            List<SqlCeParameter> li = new List<SqlCeParameter>();
                            li.Add(new SqlCeParameter("@QID", strID));
                            li.Add(new SqlCeParameter("@TITLE", (string)dg.Rows[i].Cells[1].Value));
                            li.Add(new SqlCeParameter("@PATH", strP));
                            li.Add(new SqlCeParameter("@SORT", i + 1));
                            li.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                            foreach (SqlCeParameter p in li)
                            {
                                cmd2.Parameters.Add(p);
                            }

                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (con != null)
                    {
                        con.Close();
                    }
                }
            }

        }


        /// <summary>
        /// タイトル名グリッドの中の値が変更されたとき
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void dataGridView2_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Any cell edit marks the title name grid as changed and enables its OK button.
            // Nothing reaches a database until that button is clicked.
            Grid2Changed = true;
            button_OK2.Enabled = true;
        }

        /// <summary>
        /// 掲載テンプレートグリッドの中の値が変更されたとき
        /// </summary>
        /// <param name="sender">イベント発生させたオブジェクト</param>
        /// <param name="e">Eventパラメーター</param>
        private void dataGridView1_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Any cell edit marks the template grid as changed and enables its OK button. Nothing
            // reaches a database until that button is clicked.
            Grid1Changed = true;
            button_OK1.Enabled = true;
        }

        private void button7_Click(object sender, System.EventArgs e)
        {
            // This adds a Word file to the title name grid. The chosen file goes to two names
            // folders of the current subject: the shared one under SysavelHS\<subject> and the
            // user's own under SysavelHS\<subject>\<user ID>. Both folders sit below the root
            // returned by GetSysavelRoot.
            string strPath = CalriTix.MyClass.ClsDB.GetSysavelRoot();
            string strID = Globals.ThisAddIn.UserID;
            string strForder = strPath + "\\SysavelHS" + "\\" + strKyokaID + "\\names";

            string strForder2 = strPath + "\\SysavelHS" + "\\" + strKyokaID + "\\" + strID + "\\names";

            openFileDialog1.DefaultExt = ".docx";
            openFileDialog1.Title = "Wordを選択してください";
            openFileDialog1.Filter = "Word|*.docx";

            if ((openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                // 新規ファイルを指定のフォルダへコピー
                string strNewFile = openFileDialog1.FileName;

                string strFileName0 = System.IO.Path.GetFileNameWithoutExtension(strNewFile);

                string strFileName = System.IO.Path.GetFileName(strNewFile);

                string strPathName1 = strForder + "\\" + strFileName;
                string strPathName2 = strForder2 + "\\" + strFileName;

                // A copy failure is shown, and no row is added to the grid.
                try
                {
                    // Both copies overwrite a file of the same name. A failure in either copy
                    // shows its message and returns before any preview or grid row is made. If the
                    // first copy succeeded, the file in the shared folder stays there.
                    System.IO.File.Copy(strNewFile, strPathName1, true);
                    System.IO.File.Copy(strNewFile, strPathName2, true);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return;
                }

                // 新規ファイルのプレビュー画像を出力する
                CalriTix.MyClass.ClsWord.CreatePreview(strNewFile, strForder, strFileName0);

                // Wordのプレビュー画像をフォルダへコピー
                try
                {
                    // All .png files in the shared names folder are copied to the user's folder,
                    // not only the preview just created, and same-named files are overwritten. The
                    // file name is cut from the full path by skipping the folder and its
                    // backslash: for folder R\names and file R\names\a.png the result is a.png.
                    // Errors here are ignored, and the row is still added.
                    string[] files = System.IO.Directory.GetFiles(strForder, "*.png");
                    foreach (var s in files)
                    {
                        string strFileName2 = s.Substring(strForder.Length + 1);
                        System.IO.File.Copy(System.IO.Path.Combine(strForder, strFileName2), System.IO.Path.Combine(strForder2, strFileName2), true);

                    }
                }
                // エラーが発生したら、空のCATCHブロックを作成する
                catch
                {
                }

                // The new row gets a fresh ID from GetNamesID, the file name without extension as
                // its title, and the path of the shared copy. The row is stored only when the
                // title name grid's OK button runs GridSave.
                dataGridView2.Rows.Add(); //グリッドに行を追加する

                // 新しい名称のIDを新規に取得
                dataGridView2.Rows[dataGridView2.RowCount - 1].Cells[0].Value = CalriTix.MyClass.ClsDB.GetNamesID(strKyokaID);
                dataGridView2.Rows[dataGridView2.RowCount - 1].Cells[1].Value = strFileName0;
                dataGridView2.Rows[dataGridView2.RowCount - 1].Cells[2].Value = strPathName1;

                Grid2Changed = true;
                button_OK2.Enabled = true;
                // Focus returns to the form after the file dialog and the preview work.
                this.Focus();
            }
        }

        private void textBox_Questions_TextChanged(object sender, EventArgs e)
        {
            // Outside loading, any edit to the provided-data path marks the folder tab as changed
            // and enables its OK button.
            if (LoadFlag == false)
            {
                tab3Changed = true;
                button_OK3.Enabled = true;
            }
        }

        private void textBox_Images_TextChanged(object sender, EventArgs e)
        {
            // This box is guarded the same way, so an edit here also enables the folder OK button.
            // The OK handler itself reads only the provided-data and personal-data boxes.
            if (LoadFlag == false)
            {
                tab3Changed = true;
                button_OK3.Enabled = true;
            }
        }

        private void textBox_MyPrint_TextChanged(object sender, EventArgs e)
        {
            // Outside loading, any edit to the personal-data path marks the folder tab as changed
            // and enables its OK button.
            if (LoadFlag == false)
            {
                tab3Changed = true;
                button_OK3.Enabled = true;
            }
        }

        private void button_New1_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Word で作成後、上書き保存または名前をつけて保存をクリックしてください。");
            // The form is minimized and a new Word document is added to the running Word instance.
            this.WindowState = FormWindowState.Minimized;
            // Wordに新規ドキュメントを追加する
            Word.Document document = Globals.ThisAddIn.Application.Documents.Add();
            // OldWordName is cleared and CurrentDocName set before the save, so these globals
            // describe the new document. Its name comes from GetNewDocumentName with a .docx
            // extension.
            Globals.ThisAddIn.OldWordName = null;
            string strDocfullname1 = CalriTix.MyClass.ClsWord.GetNewDocumentName("書式") + ".docx";
            Globals.ThisAddIn.CurrentDocName = strDocfullname1;

            //TEMPフォルダを取得
            string strTempFolderPath = CalriTix.MyClass.ClsDB.GetSettings("TempFolder");

            // 作業用フォルダの完全パスを付す
            string strFullname1 = strTempFolderPath + "\\" + strDocfullname1;
            object FileName = strFullname1;
            // SaveAs2 takes its optional arguments by reference, so Missing.Value is passed for
            // each one left at Word's default. Only the full path in the temp folder and the
            // default document format are given, which saves the new document there at once.
            object oMissing = System.Reflection.Missing.Value;
            object oName = Word.WdSaveFormat.wdFormatDocumentDefault;

            // 名前を付けて保存で保存
            document.SaveAs2(ref FileName, ref oName, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);


        }
        // 提供データのコピー
        private string CopyTeikyoData(string fromPath, string toPath)
        {
            // The method returns "" on success and "Cancel" when the user cancels a disc prompt.
            string MsgStr = "";
            string strXmlPath2 = "";
            // 提供データ等があるパスを指定する
            string strXmlPath3 = fromPath + "\\SysavelDB\\SysavelHS";

            // When the old location has no SysavelDB\SysavelHS folder, the data is taken from the
            // system disc instead.
            if (!System.IO.Directory.Exists(strXmlPath3))
            {

                System.Collections.ArrayList DriveNameAll = CalriTix.MyClass.ClsDB.GetDriveAll();

                // With no drives listed, nothing is copied and an empty string is returned, which
                // the caller treats as success.
                if (DriveNameAll.Count > 0)
                {
                    bool flag = true;
                    int i = 0;
                    // The loop cycles through the drives, wrapping from the last back to the
                    // first. It asks for the disc on each drive whose CD_DATA_PATH folder is
                    // absent, and ends when one is found or the user cancels. For drives D and E
                    // with the disc in E: D prompts, OK moves on to E, and E matches and ends the
                    // loop with strXmlPath2 pointing there.
                    do
                    {
                        strXmlPath2 = DriveNameAll[i] + ":" + Globals.ThisAddIn.CD_DATA_PATH;

                        if (!System.IO.Directory.Exists(strXmlPath2))
                        {
                            string strMes = "ドライブ:[" + DriveNameAll[i] + "]にシステムCDをセットしてください！";
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                                    System.Windows.Forms.MessageBoxIcon.Information);

                            if (dr == System.Windows.Forms.DialogResult.Cancel)
                            {
                                return "Cancel";
                            }
                        }
                        else
                        {
                            flag = false;
                        }
                        if (i < DriveNameAll.Count - 1)
                        {
                            i += 1;
                        }
                        else
                        {
                            i = 0;
                        }
                    }
                    while (flag);

                    // The form is repainted after the prompts, and the wait cursor is set before
                    // the long copy.
                    this.Refresh();
                    Err_F = false;
                    this.Cursor = Cursors.WaitCursor;

                    // 提供データ等があるパスを指定する
                    string strXmlPath4 = toPath + "\\SysavelDB\\SysavelHS";

                    if (!System.IO.Directory.Exists(strXmlPath4))
                    {
                        System.IO.Directory.CreateDirectory(strXmlPath4);
                    }

                    progressBar1.Visible = true;

                    // The disc folder's contents go into <toPath>\SysavelDB\SysavelHS, which is
                    // created first if needed. The disc source is left as it is.
                    CopyDirectory(strXmlPath2 + "\\", strXmlPath4 + "\\", true);

                    progressBar1.Visible = false;
                }


            }
            else
            {
                // 提供データ等があるパスを指定する
                string strXmlPath4 = toPath + "\\SysavelDB\\SysavelHS";

                if (!System.IO.Directory.Exists(strXmlPath4))
                {
                    System.IO.Directory.CreateDirectory(strXmlPath4);
                }

                Err_F = false;
                progressBar1.Visible = true;
                // Err_F is cleared just before the copy, so only failures from this copy decide
                // whether the old folder is deleted below.
                CopyDirectory(fromPath + "\\SysavelDB\\SysavelHS\\", strXmlPath4 + "\\", true);

                // 古いフォルダを削除する
                if (Err_F == false)
                {
                    // Only the copied folder is deleted, and only if no file or folder failed
                    // during the copy above, so a partial copy never loses the source.
                    DeleteDirectory(strXmlPath3);
                }
                progressBar1.Visible = false;

            }

            // Both branches reach this line. The early Cancel return happens before the wait
            // cursor is set.
            this.Cursor = Cursors.Default;

            return MsgStr;
        }

        // マイデータのコピー
        private string CopyMyData(string fromPath, string toPath)
        {
            string MsgStr = "";
            // Personal data lives in SysavelDB\<user ID> under the path. The current subject ID
            // picks the three folders copied from the disc when that folder is missing.
            string strid = Globals.ThisAddIn.UserID;
            string strKyokaID = Globals.ThisAddIn.CurrentKyokaID;
            string strXmlPath3 = fromPath + "\\SysavelDB\\" + strid;

            string strXmlPath2 = "";
            if (!System.IO.Directory.Exists(strXmlPath3))
            {

                System.Collections.ArrayList DriveNameAll = CalriTix.MyClass.ClsDB.GetDriveAll();

                if (DriveNameAll.Count > 0)
                {
                    bool flag = true;
                    int i = 0;
                    do
                    {
                        // The drive loop cycles like the one in CopyTeikyoData, but its prompt
                        // also names the old path that lacks the data.
                        strXmlPath2 = DriveNameAll[i] + ":" + Globals.ThisAddIn.CD_DATA_PATH;

                        if (!System.IO.Directory.Exists(strXmlPath2))
                        {
                            string strMes = fromPath + "にマイデータがありません。" + System.Environment.NewLine + "ドライブ:[" + DriveNameAll[i] + "]にシステムDVDをセットしてください！";
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                                    System.Windows.Forms.MessageBoxIcon.Information);

                            if (dr == System.Windows.Forms.DialogResult.Cancel)
                            {
                                return "Cancel";
                            }
                        }
                        else
                        {
                            flag = false;
                        }
                        if (i < DriveNameAll.Count - 1)
                        {
                            i += 1;
                        }
                        else
                        {
                            i = 0;
                        }
                    }
                    while (flag);

                    this.Refresh();
                    Err_F = false;
                    this.Cursor = Cursors.WaitCursor;

                    // From the disc's <subject>\DATA folder, three subfolders named with the
                    // subject ID plus _問題, _プリント or _マイプリント are copied in turn into
                    // <toPath>\SysavelDB\<user ID>\<subject>. Each target is created first. For
                    // subject X, disc\X\DATA\X_問題 goes to toPath\SysavelDB\<user ID>\X\X_問題.
                    string strForder1 = strXmlPath2 +"\\"+strKyokaID + "\\DATA\\" + strKyokaID + "_問題";
                    string strForder2 = toPath + "\\SysavelDB\\" + strid + "\\"+strKyokaID + "\\"+strKyokaID + "_問題";

                    if (!System.IO.Directory.Exists(strForder2))
                    {
                        System.IO.Directory.CreateDirectory(strForder2);
                    }
                    progressBar1.Visible = true;
                    CopyDirectory(strForder1 + "\\", strForder2 + "\\", true);
                    progressBar1.Visible = false;

                    strForder1 =strXmlPath2 + "\\" + strKyokaID + "\\DATA\\" + strKyokaID + "_プリント";
                    strForder2 = toPath + "\\SysavelDB\\" + strid + "\\" + strKyokaID + "\\" + strKyokaID + "_プリント";
                    if (!System.IO.Directory.Exists(strForder2))
                    {
                        System.IO.Directory.CreateDirectory(strForder2);
                    }

                    progressBar1.Visible = true;
                    CopyDirectory(strForder1 + "\\", strForder2 + "\\", true);
                    progressBar1.Visible = false;

  
                    strForder1 = strXmlPath2 + "\\" + strKyokaID + "\\DATA\\" + strKyokaID + "_マイプリント";
                    strForder2 = toPath + "\\SysavelDB\\" + strid + "\\" + strKyokaID + "\\" + strKyokaID + "_マイプリント";
                    if (!System.IO.Directory.Exists(strForder2))
                    {
                        System.IO.Directory.CreateDirectory(strForder2);
                    }

                    progressBar1.Visible = true;
                    // Errors from all three copies decide whether the old folder is deleted.
                    CopyDirectory(strForder1 + "\\", strForder2 + "\\", true);
                    if (Err_F==false )
                    {
                        // 古いフォルダを削除する
                        DeleteDirectory(fromPath);
                    }
                    progressBar1.Visible = false;
                }
            }
            else
            {
                // 提供データ等があるパスを指定する
                string strXmlPath4 = toPath + "\\SysavelDB";

                // The target SysavelDB folder is created if needed before the whole source
                // SysavelDB tree is copied into it.
                if (!System.IO.Directory.Exists(strXmlPath4))
                {
                    System.IO.Directory.CreateDirectory(strXmlPath4);
                }

                progressBar1.Visible = true;

                // When personal data already exists in the old place, the whole SysavelDB folder
                // is copied and the old place is kept.
                CopyDirectory(fromPath + "\\SysavelDB\\", strXmlPath4 + "\\", true);

                progressBar1.Visible = false;

            }
            // The cursor is reset on both branches. A Cancel return happens before the wait cursor
            // is set.
            this.Cursor = Cursors.Default;
            return MsgStr;
        }

        // 画像データのコピー
        private string CopyGazouData(string fromPath, string toPath)
        {
            // Image data is copied here, with the same return values as the other copy helpers: ""
            // on success, "Cancel" on a cancelled prompt.
            string MsgStr = "";

            string strForder1 = "";
            string strForder2 = "";

            // 今回の対象教科
            string strKyokaID = Globals.ThisAddIn.CurrentKyokaID;

            string strHenkan = "";
            // The subject ID picks both the expected source folder <fromPath>\<subject>_画像集 and,
            // for the disc fallback, one of two install folders. The exact ID "MATH" selects the
            // first; any other value selects the second.
            if (strKyokaID == "MATH")
            {
                strForder1 = fromPath + "\\" +strKyokaID+ "_画像集";
                strHenkan = "\\SysavelDB_Install\\数学画像集";
            }
            else
            {
                strForder1 = fromPath + "\\" + strKyokaID + "_画像集";
                strHenkan = "\\SysavelDB_Install\\理科画像集";
            }

            string strXmlPath2 = "";
            // When the subject's image folder is missing, the disc is searched with the same drive
            // loop as the other helpers, and its image folder is copied into toPath.
            if (!System.IO.Directory.Exists(strForder1))
            {
                System.Collections.ArrayList DriveNameAll = CalriTix.MyClass.ClsDB.GetDriveAll();

                if (DriveNameAll.Count > 0)
                {
                    bool flag = true;
                    int i = 0;
                    do
                    {
                        strXmlPath2 = DriveNameAll[i] + ":" + strHenkan;

                        if (!System.IO.Directory.Exists(strXmlPath2))
                        {
                            string strMes = "ドライブ:[" + DriveNameAll[i] + "]にシステムCDをセットしてください！";
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(strMes,
                                    "確認",
                                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                                    System.Windows.Forms.MessageBoxIcon.Information);

                            if (dr == System.Windows.Forms.DialogResult.Cancel)
                            {
                                return "Cancel";
                            }
                        }
                        else
                        {
                            flag = false;
                        }
                        if (i < DriveNameAll.Count - 1)
                        {
                            i += 1;
                        }
                        else
                        {
                            i = 0;
                        }
                    }
                    while (flag);

                    this.Refresh();
                    Err_F = false;
                    this.Cursor = Cursors.WaitCursor;

                    // The target is toPath itself, not a subfolder of it, and it is created if
                    // missing.
                    strForder2 = toPath;

                    if (!System.IO.Directory.Exists(strForder2))
                    {
                        System.IO.Directory.CreateDirectory(strForder2);
                    }

                    progressBar1.Visible = true;

                    CopyDirectory(strXmlPath2 + "\\", strForder2 + "\\", true);

                    progressBar1.Visible = false;
                }


            }
            else
            {
                // 提供データ等があるパスを指定する
                strForder2 = toPath;

                if (!System.IO.Directory.Exists(strForder2))
                {
                    System.IO.Directory.CreateDirectory(strForder2);
                }

                Err_F = false;
                progressBar1.Visible = true;
                // With the source folder present, the whole of fromPath, not only the subject's
                // image folder, is copied into toPath. fromPath is deleted only when Err_F stayed
                // false.
                CopyDirectory(fromPath + "\\", strForder2 + "\\", true);

                // 古いフォルダを削除する
                if (Err_F == false)
                {
                    DeleteDirectory(fromPath);
                }
                progressBar1.Visible = false;

            }

            this.Cursor = Cursors.Default;

            return MsgStr;
        }

        // サブフォルダごとコピー
        private void CopyDirectory(string stSourcePath, string stDestPath, bool bOverwrite)
        {
            try
            {
                // Folder_cnt counts every directory visited, the top one included, and is shown
                // against All_Folder_cnt in labelMess. It is not reset in this method.
                Folder_cnt += 1;

                //先にディレクトリをすべて作成する 
                if (System.IO.Directory.Exists(stDestPath) == false)
                {
                    // A new target folder gets the source folder's attributes without ReadOnly,
                    // and bOverwrite is forced to true so all its files are copied. When the
                    // target exists and bOverwrite is false, this folder's files are skipped, but
                    // its subfolders are still copied with overwrite on.
                    System.IO.Directory.CreateDirectory(stDestPath);
                    System.IO.File.SetAttributes(stDestPath,
                        System.IO.File.GetAttributes(stSourcePath) & ~System.IO.FileAttributes.ReadOnly);

                    bOverwrite = true;
                }

                if (bOverwrite == true)
                {
                    int fl;
                    // fl counts every file in the folder, Thumbs.db included, and is the total
                    // shown in the label.
                    fl = System.IO.Directory.GetFiles(stSourcePath).Length;
                    int cnt = 0;
                    int ct = 0;
                    bool Flag = false;
                    foreach (string stFileName in System.IO.Directory.GetFiles(stSourcePath))
                    {
                        // Any path containing "Thumbs.db" is skipped and not counted in cnt.
                        if (!stFileName.Contains("Thumbs.db"))
                        {
                            cnt++;
                            string stCopyFile = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(stFileName));

                            ct = 0;
                            Flag = false;
                            // Each file gets up to six attempts with no pause. ct is 0 on the
                            // first try, and the loop repeats while the copy failed and ct is at
                            // most 5, so attempts run with ct 0 through 5. If the last attempt
                            // fails, Err_F is set and the next file is tried.
                            do  // 5回リトライする
                            {
                                try // 使用中はリトライする
                                {
                                    Flag = false;
                                    System.IO.File.Copy(stFileName, stCopyFile, true);
                                    // The label shows the folder and file position. For example,
                                    // the third file of ten in the second of four folders shows
                                    // [2/4] and (3/10).
                                    labelMess.Text = strMess + "［" + Folder_cnt + "/" + All_Folder_cnt + "］" + "をコピー中です。（" + cnt.ToString() + "/" + fl.ToString() + "）";
                                    labelMess.Refresh();
                                    prg_cnt = prg_cnt + 2;
                                    ProgressBar2();

                                }
                                catch
                                {
                                    Flag = true;
                                }
                                ct++;
                            } while (ct <= 5 & Flag != false);

                            if (Flag == true)
                            { Err_F = true; }

                            ProgressBar();
                            prg_cnt = prg_cnt + 2;
                            ProgressBar2();
                            // ReadOnly is removed from the copy, while its other attributes follow
                            // the source. The destination path is built by replacing the source
                            // folder text inside the full file name. If every attempt failed and
                            // no file exists at the destination, SetAttributes throws, and the
                            // outer catch ends this folder's remaining files.
                            System.IO.FileAttributes attributes = System.IO.File.GetAttributes(stFileName);

                            string stDest = stFileName.Replace(stSourcePath, stDestPath);
                            System.IO.File.SetAttributes(stDest, attributes & ~System.IO.FileAttributes.ReadOnly);
                        }
                    }
                }

                // Subfolders are copied recursively, each call inside its own try. An error in one
                // subfolder is shown and recorded in Err_F without stopping its siblings.
                foreach (string stDirPath in System.IO.Directory.GetDirectories(stSourcePath))
                {
                    string stCopyFolder = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(stDirPath));
                    CopyDirectory(stDirPath, stCopyFolder, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception in this folder, such as a missing source folder, is shown in a
                // message box and sets Err_F. CopyTeikyoData and CopyGazouData check Err_F before
                // deleting their source.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                Err_F = true;
            }
        }

        // サブフォルダごとコピー
        private void CopyDirectoryNew(string stSourcePath, string stDestPath, bool bOverwrite, Dictionary<string, string> DicG)
        {
            try
            {
                // This walks the tree like CopyDirectory, but each file is copied only when the
                // page number in its name passes ChekCopyDic against DicG. No attributes are set
                // on the copied files.
                Folder_cnt += 1;

                //先にディレクトリをすべて作成する 
                if (System.IO.Directory.Exists(stDestPath) == false)
                {
                    System.IO.Directory.CreateDirectory(stDestPath);
                    System.IO.File.SetAttributes(stDestPath,
                        System.IO.File.GetAttributes(stSourcePath) & ~System.IO.FileAttributes.ReadOnly);

                    bOverwrite = true;
                }

                if (bOverwrite == true)
                {
                    int fl;
                    fl = System.IO.Directory.GetFiles(stSourcePath).Length;
                    int cnt = 0;
                    int ct = 0;
                    bool Flag = false;
                    foreach (string stFileName in System.IO.Directory.GetFiles(stSourcePath))
                    {
                        if (!stFileName.Contains("Thumbs.db"))
                        {

                            cnt++;
                            string stCopyFile = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(stFileName));

                            ct = 0;
                            Flag = false;
                            do  // 5回リトライする
                            {
                                try // 使用中はリトライする
                                {
                                    // ディレクトリ名を含めたファイル名を取得する
                                    string strFile2 = System.IO.Path.GetFileName(stFileName);
                                    // ハイフンの位置
                                    int iH = strFile2.IndexOf('-');
                                    // ページ番号だけ取り出し（ハイフンが無ければ空で、コピーしない）
                                    string strNo = strFile2.Substring(0, Math.Max(iH, 0));

                                    // The page number is the text before the first hyphen, so
                                    // 12-a.png gives "12". A file rejected by ChekCopyDic counts
                                    // as a success rather than an error, and still advances cnt
                                    // and the progress count.
                                    if (ChekCopyDic(strNo, DicG) == true)
                                    {
                                        Flag = false;
                                        System.IO.File.Copy(stFileName, stCopyFile, true);
                                        labelMess.Text = strMess + "［" + Folder_cnt + "/" + All_Folder_cnt + "］" + "をコピー中です。（" + cnt.ToString() + "/" + fl.ToString() + "）";
                                        labelMess.Refresh();
                                        prg_cnt = prg_cnt + 2;
                                        ProgressBar2();
                                    }


                                }
                                catch
                                {
                                    Flag = true;
                                }
                                // As in CopyDirectory, each file gets up to six attempts before
                                // Err_F is set.
                                ct++;
                            } while (ct <= 5 & Flag != false);
                            if (Flag == true)
                            { Err_F = true; }
                            ProgressBar();
                            prg_cnt = prg_cnt + 2;
                            ProgressBar2();

                        }
                    }
                }

                foreach (string stDirPath in System.IO.Directory.GetDirectories(stSourcePath))
                {
                    string stCopyFolder = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(stDirPath));

                    // The same DicG is passed down, so one filter applies to the whole tree.
                    CopyDirectoryNew(stDirPath, stCopyFolder, true, DicG);
                }
            }
            catch (Exception ex)
            {
                // Any exception in this folder is shown and sets Err_F, while sibling folders are
                // still copied by the caller's loop.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                Err_F = true;
            }
        }
    }
}
