/*
 * Settings form for the Word add-in that manages two lists for the current subject: formatting
 * templates in dataGridView1 and title/name-field documents in dataGridView2. On load it builds
 * the two Repository.sdf connection strings, optionally runs ClsDB.DbMarge, binds the subject
 * combo box, shows the data paths, and fills both grids from ClsDB.GetDataSetTemplates. The
 * buttons add, duplicate, reorder, delete and open entries in Word. Editing works on a temporary
 * copy, and the source path and title are handed to other add-in code through Globals.ThisAddIn.
 * Every change sets Grid1Changed or Grid2Changed and enables the matching OK button, and the
 * cancel buttons check those flags before disposing the form.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data;
using System.Xml.XPath;
using System.IO;
using Microsoft.Office.Interop.Word;


namespace CalriTix.UserForms
{
    public partial class Form_Settings : Form
    {
        //---------------------
        // 機能拡張用
        //---------------------
        private bool LoadFlag = true;

        /// <summary>
        /// Connection string for the personal Repository.sdf under
        /// LocalPath\SysavelHS\&lt;subject&gt;\&lt;user&gt;; it stays empty until
        /// Form_Settings_Load runs.
        /// </summary>
        private string strConnMy = "";
        /// <summary>
        /// Connection string for the Repository.sdf in the subject's Current folder, built in
        /// Form_Settings_Load next to strConnMy.
        /// </summary>
        private string strConnCr = "";

        string[,] aryCategory = new string[100, 4];

        private System.Collections.ArrayList KyokaList = new System.Collections.ArrayList();

        System.Collections.Generic.Dictionary<string, string> DicGrid = new System.Collections.Generic.Dictionary<string, string>();

        public Form_Settings()
        {
            InitializeComponent();
            // Registers this instance on the add-in globals so that add-in code outside the form
            // can reach the open settings form.
            Globals.ThisAddIn.formSettings = this;
        }

        /// <summary>
        /// Appends a template row with a fresh ID. The new ID comes from ClsDB.GetTemplatesID for
        /// the current subject ID in strKyokaID.
        /// </summary>
        public void SetGridView1(string title, string path)
        {
            string id = MyClass.ClsDB.GetTemplatesID(strKyokaID);

            // RowCount is read before Add and used as the index of the added row. For example,
            // with 3 rows the new values are written to row index 3.
            int rc = dataGridView1.RowCount;
            dataGridView1.Rows.Add();
            dataGridView1.Rows[rc].Cells[0].Value = id;
            dataGridView1.Rows[rc].Cells[1].Value = title;
            dataGridView1.Rows[rc].Cells[2].Value = path;
            // Marks the template grid as changed but leaves button_OK1 as it is, unlike the button
            // handlers.
            Grid1Changed = true;
        }

        /// <summary>
        /// Same row-append logic as SetGridView1, but for the name-field grid, with the ID taken
        /// from ClsDB.GetNamesID.
        /// </summary>
        public void SetGridView2(string title, string path)
        {
            string id  = MyClass.ClsDB.GetNamesID(strKyokaID);

            int rc = dataGridView2.RowCount;
            dataGridView2.Rows.Add();
            dataGridView2.Rows[rc].Cells[0].Value = id;
            dataGridView2.Rows[rc].Cells[1].Value = title;
            dataGridView2.Rows[rc].Cells[2].Value = path;
            Grid2Changed = true;
        }

        /// <summary>
        /// Seeds the folder dialog with the current text. When the box is empty or shows the
        /// not-installed message, the fixed value "CD" is used instead.
        /// </summary>
        private void button_FolderSelect1_Click(object sender, EventArgs e)
        {
            if(textBox_Questions.Text == "インストールされていません！" || textBox_Questions.Text.Length == 0)
            {
                oldDataFolder = "CD";
            }
            else
            {
                oldDataFolder = textBox_Questions.Text;
            }

            folderBrowserDialog1.SelectedPath = oldDataFolder;
            folderBrowserDialog1.Description = "提供問題データを保存するフォルダを選択してください。";
            folderBrowserDialog1.ShowNewFolderButton = true;

            // The text box changes only on OK. Cancelling leaves the previous path, although
            // oldDataFolder has already been updated.
            DialogResult dr = folderBrowserDialog1.ShowDialog();
            if(dr == DialogResult.OK)
            {
                textBox_Questions.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Chooses the personal data folder the same way as the question-data folder, with one
        /// extra check after the dialog closes.
        /// </summary>
        private void button_MyPrint_Click(object sender, EventArgs e)
        {
            if (textBox_MyPrint.Text == "インストールされていません！" || textBox_MyPrint.Text.Length == 0)
            {
                oldMyPrintFolder = "CD";
            }
            else
            {
                oldMyPrintFolder = textBox_MyPrint.Text;
            }

            folderBrowserDialog1.SelectedPath = oldMyPrintFolder;
            folderBrowserDialog1.Description = "マイデータを保存するフォルダを選択してください。";
            folderBrowserDialog1.ShowNewFolderButton = true;

            DialogResult dr = folderBrowserDialog1.ShowDialog();
            if(dr == DialogResult.OK)
            {
                // 同じ場所に別教科の「マイプリント」があったらエラーとする
                if(Directory.Exists(folderBrowserDialog1.SelectedPath + @"\マイプリント"))
                {
                    // A folder that already holds a マイプリント subfolder is refused, and
                    // textBox_MyPrint keeps its previous value.
                    MessageBox.Show("既に別の教科の「マイプリント」フォルダが存在します。\n別のフォルダを指定してください！");
                    return;
                }

                textBox_MyPrint.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// One handler moves the current row up in either grid. Sender "button_UP" selects the
        /// template grid; any other sender selects the name grid. The changed flag and OK button
        /// are set before the move, so they are set even when the row cannot move.
        /// </summary>
        private void button_UP_Click(object sender, EventArgs e)
        {
            string str1, str2, str3;
            Button btn = ((System.Windows.Forms.Button)(sender));
            DataGridView dgv;
            if (btn.Name == "button_UP")
            {
                dgv = dataGridView1;
                Grid1Changed = true;
                button_OK1.Enabled = true;
            }
            else
            {
                dgv = dataGridView2;
                Grid2Changed = true;
                button_OK2.Enabled = true;
            }

            // CurrentCellAddress.Y is -1 when there is no current cell. The > 0 test below skips
            // both that case and the top row.
            int rowIndex1 = dgv.CurrentCellAddress.Y;

            // 一番上じゃないか？
            if (rowIndex1 > 0)
            {
                try
                {
                    // The three columns are copied into parallel arrays, the two entries are
                    // swapped in each array, and every row is written back. Title and path are
                    // read only when the title cell is not null, so rows without a title write
                    // nulls back.
                    var aryA = new string[dgv.RowCount];
                    var aryB = new string[dgv.RowCount];
                    var aryC = new string[dgv.RowCount];
                    int i;
                    for (i = 0; i < dgv.RowCount; i++)
                    {
                        // The cast to string throws for a non-string value. That exception, like
                        // any other in this block, is caught silently by the outer empty catch.
                        aryA[i] = (string)dgv.Rows[i].Cells[0].Value;
                        if (dgv.Rows[i].Cells[1].Value != null)
                        {
                            try
                            {
                                aryB[i] = (string)dgv.Rows[i].Cells[1].Value;
                                aryC[i] = (string)dgv.Rows[i].Cells[2].Value;
                            }
                            catch { }
                        }
                    }

                    // Example: with the current row at index 2, rows 1 and 2 swap ID, title and
                    // path.
                    str1 = aryA[rowIndex1 - 1];
                    aryA[rowIndex1 - 1] = aryA[rowIndex1];
                    aryA[rowIndex1] = str1;

                    str2 = aryB[rowIndex1 - 1];
                    aryB[rowIndex1 - 1] = aryB[rowIndex1];
                    aryB[rowIndex1] = str2;

                    str3 = aryC[rowIndex1 - 1];
                    aryC[rowIndex1 - 1] = aryC[rowIndex1];
                    aryC[rowIndex1] = str3;

                    for (i = 0; i < dgv.RowCount; i++)
                    {
                        dgv.Rows[i].Cells[0].Value = aryA[i];
                        dgv.Rows[i].Cells[1].Value = aryB[i];
                        dgv.Rows[i].Cells[2].Value = aryC[i];
                    }
                    // Moves the current cell to the title column of the row's new position, so
                    // pressing the button again keeps moving the same entry.
                    dgv.CurrentCell = dgv[1, rowIndex1 - 1];
                }
                catch
                {

                }
            }
        }
        
        /// <summary>
        /// 順番を下げるボタンの処理
        /// </summary>
        private void button_Down_Click(object sender, EventArgs e)
        {
            // Mirror of button_UP_Click. Sender "button_Down" selects the template grid and any
            // other sender selects the name grid.
            string str1, str2, str3;
            Button btn = ((System.Windows.Forms.Button)(sender));
            DataGridView dgv;
            if(btn.Name == "button_Down")
            {
                dgv = dataGridView1;
                Grid1Changed = true;
                button_OK1.Enabled = true;
            }
            else
            {
                dgv = dataGridView2;
                Grid2Changed = true;
                button_OK2.Enabled = true;
            }

            try
            {
                int rowIndex1 = dgv.CurrentCellAddress.Y;

                // 一番下じゃないか？
                if (rowIndex1 != -1 && rowIndex1 < dgv.RowCount - 1)
                {
                    var aryA = new string[dgv.RowCount];
                    var aryB = new string[dgv.RowCount];
                    var aryC = new string[dgv.RowCount];
                    int i;
                    for (i = 0; i < dgv.RowCount; i++)
                    {
                        aryA[i] = (string)dgv.Rows[i].Cells[0].Value;
                        if (dgv.Rows[i].Cells[1].Value != null)
                        {
                            try
                            {
                                aryB[i] = (string)dgv.Rows[i].Cells[1].Value;
                                aryC[i] = (string)dgv.Rows[i].Cells[2].Value;
                            }
                            catch { }
                        }
                    }

                    str1 = aryA[rowIndex1 + 1];
                    aryA[rowIndex1 + 1] = aryA[rowIndex1];
                    aryA[rowIndex1] = str1;
                    str2 = aryB[rowIndex1 + 1];
                    aryB[rowIndex1 + 1] = aryB[rowIndex1];
                    aryB[rowIndex1] = str2;
                    str3 = aryC[rowIndex1 + 1];
                    aryC[rowIndex1 + 1] = aryC[rowIndex1];
                    aryC[rowIndex1] = str3;

                    for (i = 0; i < dgv.RowCount; i++)
                    {
                        dgv.Rows[i].Cells[0].Value = aryA[i];
                        dgv.Rows[i].Cells[1].Value = aryB[i];
                        dgv.Rows[i].Cells[2].Value = aryC[i];
                    }
                    dgv.CurrentCell = dgv[1, rowIndex1 + 1];
                }
            }
            catch (Exception ex)
            {
                // Unlike the up handler, a failure here is reported to the user instead of being
                // swallowed.
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Initialises the form. It builds the connection strings, optionally merges personal data,
        /// binds the subject list, shows the current paths, and fills both grids for the current
        /// subject.
        /// </summary>
        private void Form_Settings_Load(object sender, EventArgs e)
        {
            
            string Category = Globals.ThisAddIn.CurrentKyokaID;
            string UID = Globals.ThisAddIn.UserID;

            string localPath = Globals.ThisAddIn.LocalPath;
            // The path has the form LocalPath\SysavelHS\<subject ID>\<user ID>. The personal
            // Repository.sdf is read from this folder.
            string MyDataDBPath = localPath + "\\" + "SysavelHS" + "\\" + Category + "\\" + UID;

            // The connection string points at the Repository.sdf in the personal folder built
            // above.
            strConnMy = "Data Source=" + MyDataDBPath + "\\Repository.sdf;Password=;Persist Security Info=False";

            // The shared copy lives in a Current folder next to the per-user folders of the same
            // subject.
            string DB_DIR = localPath + "\\" + "SysavelHS" + "\\" + Category + "\\Current";
            strConnCr = "Data Source=" + DB_DIR + "\\Repository.sdf;Password=;Persist Security Info=False";

            // MyNetWarkのマイデータを更新
            if (Globals.ThisAddIn.MydataUpdate_F)
            {
                // DbMarge returns an empty string on success; any other text is treated as an
                // error message. On error the load stops before the grids are filled and
                // MydataUpdate_F stays true, so the merge is attempted again on the next load.
                string strSQL = MyClass.ClsDB.DbMarge();
                if (strSQL != "")
                {
                    MessageBox.Show(strSQL);
                    return;
                }
                Globals.ThisAddIn.MydataUpdate_F = false;
            }

            // LoadFlag stays true while the combo box is bound and positioned, and is cleared
            // after the path labels are set.
            LoadFlag = true;
            button_OK1.Enabled = false;
            button_OK2.Enabled = false;
            button_OK3.Enabled = false;

            // The combo box shows the textbook "title" column and exposes the "code" column as its
            // value.
            var dtKyoka = MyClass.ClsDB.GetDataSetTextBooks();
            comboBox_DataSelect.DataSource = dtKyoka;

            comboBox_DataSelect.DisplayMember = "title";
            comboBox_DataSelect.ValueMember = "code";

            // コンボボックスの表示を作成
            string title2 = "高校" + MyClass.ClsDB.GetKyoka();
            // FindString matches the first item whose text starts with "高校" plus the subject name.
            // If nothing matches it returns -1, which leaves the combo box with no selection.
            comboBox_DataSelect.SelectedIndex = comboBox_DataSelect.FindString(title2);

            // ドライブ取得して、問題データフォルダのパスを取得
            MyClass.ClsDB.GetDrive();

            // 現在の教科IDを取得
            strKyokaID = Globals.ThisAddIn.CurrentKyokaID;

            // 提供問題のパスを取得
            string network = Globals.ThisAddIn.NetworkPath;
            labelTeikyouNow.Text = network;

            // マイデータのパスを取得
            string user = Globals.ThisAddIn.UserPath;
            labelMydataNow.Text = user;

            // Both grids are filled after strKyokaID has been taken from the add-in, because they
            // are queried by that ID.
            LoadFlag = false;

            // 書式・名前欄取得
            SetTemplateGrid(strKyokaID);
            SetNameGrid(strKyokaID);

            // OK3 is disabled a second time after the grids are filled.
            button_OK3.Enabled = false;

            textBoxUser.Text = Globals.ThisAddIn.UserName;
        }

        // Gridに書式をセットする
        private void SetTemplateGrid(string kyokaID)
        {
            // GetDataSetTemplates is called with kind 1 here and kind 2 in SetNameGrid. The first
            // three columns of each row are copied into the grid as ID, title and path strings.
            DataTable dttemplates = MyClass.ClsDB.GetDataSetTemplates(kyokaID, 1);

            // Columns are created only on the first fill. Later calls reuse them and just clear
            // the rows, so reloading does not duplicate entries.
            if (dataGridView1.Columns.Count == 0)
            {
                dataGridView1.Columns.Add("id", "ID");
                dataGridView1.Columns.Add("title", "名称");
                dataGridView1.Columns.Add("path", "パス");
            }

            dataGridView1.Rows.Clear();
            for (int i = 0; i < dttemplates.Rows.Count; i++)
            {
                dataGridView1.Rows.Add();
                dataGridView1.Rows[i].Cells[0].Value = dttemplates.Rows[i][0].ToString();
                dataGridView1.Rows[i].Cells[1].Value = dttemplates.Rows[i][1].ToString();
                dataGridView1.Rows[i].Cells[2].Value = dttemplates.Rows[i][2].ToString();
            }

            // Only the title column is visible and it fills the width. The ID and path stay in
            // hidden cells for the other handlers to read.
            dataGridView1.Columns[0].Visible = false;
            dataGridView1.Columns[2].Visible = false;
            dataGridView1.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // A fresh load counts as unchanged, so the cancel button closes the form without
            // asking.
            Grid1Changed = false;
            button_OK1.Enabled = false;
       }

        // Gridに名前欄をセットする
        private void SetNameGrid(string kyokaID)
        {
            // Same fill as SetTemplateGrid, but for name-field entries (kind 2) in dataGridView2,
            // ending with Grid2Changed cleared and button_OK2 disabled.
            DataTable dtnames = MyClass.ClsDB.GetDataSetTemplates(kyokaID, 2);

            if (dataGridView2.Columns.Count == 0)
            {
                dataGridView2.Columns.Add("id", "ID");
                dataGridView2.Columns.Add("title", "名称");
                dataGridView2.Columns.Add("path", "パス");
            }

            dataGridView2.Rows.Clear();
            for (int i = 0; i < dtnames.Rows.Count; i++)
            {
                dataGridView2.Rows.Add();
                dataGridView2.Rows[i].Cells[0].Value = dtnames.Rows[i][0].ToString();
                dataGridView2.Rows[i].Cells[1].Value = dtnames.Rows[i][1].ToString();
                dataGridView2.Rows[i].Cells[2].Value = dtnames.Rows[i][2].ToString();
            }

            dataGridView2.Columns[0].Visible = false;
            dataGridView2.Columns[2].Visible = false;
            dataGridView2.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            Grid2Changed = false;
            button_OK2.Enabled = false;
        }

        /// <summary>
        /// Removes the selected template rows after the user confirms with Yes.
        /// </summary>
        private void button_Delete_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show("削除する書式を選択してください");
                return;
            }

            DialogResult dr = MessageBox.Show("選択した書式を削除しますか？", "削除確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (dr == DialogResult.Yes)
            {
                foreach (DataGridViewRow r in dataGridView1.SelectedRows)
                {
                    // strDeleteID1 is overwritten on each pass, so when several rows are selected
                    // only the ID of the last one processed is kept. Grid1Delete records that a
                    // deletion happened.
                    dataGridView1.Rows.RemoveAt(r.Index);
                    // 削除したデータを保存しておく
                    strDeleteID1 = r.Cells[0].Value.ToString();
                    Grid1Changed = true;
                    Grid1Delete = true;
                    button_OK1.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Opens the selected template in Word for editing. The stored path has its {root}
        /// placeholder replaced by ClsDB.GetSysavelRoot().
        /// </summary>
        private void button_Edite_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show("編集する書式を選択してください");
                return;
            }

            // The settings form is minimized so the Word window with the opened document is in
            // front.
            base.WindowState = FormWindowState.Minimized; //最小化

            int currentRow = dataGridView1.SelectedRows[0].Index;
            String fname = dataGridView1.Rows[currentRow].Cells[2].Value.ToString();
            string root = MyClass.ClsDB.GetSysavelRoot();
            fname = fname.Replace("{root}", root);

            Object koteiname = fname;
            // OldWordName and OldTitleName hold the source file path and the displayed title.
            // Add-in code outside this form can read them once editing is done.
            Globals.ThisAddIn.OldWordName = fname;
            Globals.ThisAddIn.OldTitleName = dataGridView1.Rows[currentRow].Cells[1].Value.ToString();

            object missing = System.Reflection.Missing.Value;
            // Every optional Open argument is passed as Missing.Value, so Word uses its defaults
            // for them.
            Microsoft.Office.Interop.Word.Document doc = Globals.ThisAddIn.Application.Documents.Open(
                ref koteiname, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing);

            // 編集用のダミーファイルを作る
            string newname = MyClass.ClsWord.GetNewDocumentName("書式");
            newname += ".docx";
            Globals.ThisAddIn.CurrentDocName = newname; // 作成したファイル名を保存

            string tempFolder = MyClass.ClsDB.GetSettings("TempFolder");
            Object filename = tempFolder + "\\" + newname;
            // SaveAs2 to a generated name in TempFolder makes the open document the temporary
            // copy, so later edits are saved there and not to the source path. CurrentDocName
            // records that generated name.
            doc.SaveAs2(ref filename, WdSaveFormat.wdFormatDocumentDefault);
            // Clearing Saved marks the temporary copy as modified right after it was written.
            doc.Saved = false;

            // ウインドウが１つの時は新しく作る
            if (Globals.ThisAddIn.Application.Documents.Count == 1)
            {
                // When this is the only open document, a blank document is added and the edited
                // one is activated again, so at least two documents are open with the edited one
                // in front.
                var d = Globals.ThisAddIn.Application.ActiveDocument;
                Globals.ThisAddIn.Application.Documents.Add();
                d.Activate();
            }

            // Only drops the local reference; the document stays open in Word.
            doc = null;
        }

        /// <summary>
        /// Adds a template from a Word file the user picks. The file is copied into both the shared
        /// templates folder and the personal templates folder of the current subject.
        /// </summary>
        private void button_New_Click(object sender, EventArgs e)
        {
            string root = MyClass.ClsDB.GetSysavelRoot();
            string UID = Globals.ThisAddIn.UserID;
            // 共通のパス
            string path1 = root + "\\SysavelHS\\" + strKyokaID + "\\templates";
            // 個人のパス
            string path2 = root + "\\SysavelHS\\" + strKyokaID + "\\" + UID + "\\templates";

            openFileDialog1.DefaultExt = ".docx";
            openFileDialog1.Title = "Wordを選択してください";
            // The filter offers two entries, one for .docx and one for .dotx files.
            openFileDialog1.Filter = "Word|*.docx|Word|*.dotx";

            DialogResult dlgResult = openFileDialog1.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                string fullfname = openFileDialog1.FileName;
                string title = System.IO.Path.GetFileNameWithoutExtension(fullfname);
                string tfname = System.IO.Path.GetFileName(fullfname);

                // File.Copy overwrites a file of the same name in both targets, and it throws if a
                // target folder does not exist.
                string toname = path1 + "\\" + tfname;
                // 問題フォルダにコピー
                System.IO.File.Copy(fullfname, toname, true);

                string toname2 = path2 + "\\" + tfname;
                // マイフォルダにコピー
                System.IO.File.Copy(fullfname, toname2, true);

                dataGridView1.Rows.Add();
                dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[0].Value = MyClass.ClsDB.GetTemplatesID(strKyokaID);
                dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[1].Value = title;// 名称
                // The stored path is the absolute path of the shared copy, without the {root}
                // placeholder that the duplicate handlers write.
                dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[2].Value = toname; // パス
                Grid1Changed = true;
                button_OK1.Enabled = true;
                this.Focus();
            }
        }

        // ----------------------------------------
        // タイトル・名前欄新規作成
        private void button1_Click(object sender, EventArgs e)
        {
            // Starts a new name-field document. It creates a blank Word document and saves it
            // straight to TempFolder under a generated "名前欄" name. No grid row is added here.
            Microsoft.Office.Interop.Word.Document doc = Globals.ThisAddIn.Application.Documents.Add();

            // OldWordName is set to null here, while the edit handlers set it to the source path.
            Globals.ThisAddIn.OldWordName = null;
            string dummyname = MyClass.ClsWord.GetNewDocumentName("名前欄") + ".docx";
            Globals.ThisAddIn.CurrentDocName = dummyname; // 作成したファイル名を保存
            string tempFolder = MyClass.ClsDB.GetSettings("TempFolder");
            Object filename = tempFolder + "\\" + dummyname;
            doc.SaveAs2(ref filename, WdSaveFormat.wdFormatDocumentDefault);

            Grid2Changed = true;
            button_OK2.Enabled = true;
        }

        /// <summary>
        /// Duplicates the selected name-field entry. The row titled "指定なし" is refused, as it is for
        /// edit and delete.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView2.SelectedRows.Count == 0)
            {
                MessageBox.Show("複製するタイトル・名前欄を選択してください");
                return;
            }

            // 1 行目の「指定なし」は複製できない
            if (dataGridView2.SelectedRows[0].Cells[1].Value.ToString() == "指定なし")
            {
                MessageBox.Show("「指定なし」は複製できません！");
                return;
            }

            string root = MyClass.ClsDB.GetSysavelRoot();
            string UID = Globals.ThisAddIn.UserID;

            // 共通のパス
            string path1 = root + "\\SysavelHS\\" + strKyokaID + "\\names";
            // 個人のパス
            string path2 = root + "\\SysavelHS\\" + strKyokaID + "\\" + UID + "\\names";

            string nameID;
            // The ID and the "(2)" title are placed on a new row before any file is copied. If a
            // later copy throws, the exception propagates and this row is left without a path.
            nameID = MyClass.ClsDB.GetNamesID(strKyokaID);

            dataGridView2.Rows.Add();
            dataGridView2.Rows[(dataGridView2.RowCount - 1)].Cells[0].Value = nameID;
            dataGridView2.Rows[(dataGridView2.RowCount - 1)].Cells[1].Value = dataGridView2.SelectedRows[0].Cells[1].Value + "(2)";

            string fullfname, title, ext, toname, png, pngto;
            fullfname = dataGridView2.SelectedRows[0].Cells[2].Value.ToString();
            // Example: "{root}\SysavelHS\K\names\A.docx" becomes the real path. It is copied to
            // A_複製.docx in both the shared and the personal names folders.
            fullfname = fullfname.Replace("{root}", root);
            title = System.IO.Path.GetFileNameWithoutExtension(fullfname);
            ext = System.IO.Path.GetExtension(fullfname);
            toname = path1 + "\\" + title + "_複製" + ext;
            // 問題フォルダにコピー
            System.IO.File.Copy(fullfname, toname, true);

            // プレビュー用ファイルもコピーする
            png = fullfname.Replace(".docx", "-0.png");
            // The preview image is found by replacing ".docx" in the source path with "-0.png". It
            // is copied as <title>_複製-0.png next to each document copy.
            pngto = path1 + "\\" + title + "_複製-0.png";
            System.IO.File.Copy(png, pngto, true);

            string toname2, png2, png2to;
            toname2 = path2 + "\\" + title + "_複製" + ext;
            // マイフォルダにコピー
            System.IO.File.Copy(fullfname, toname2, true);

            // プレビュー用ファイルもコピーする
            png2 = fullfname.Replace(".docx", "-0.png");
            png2to = path2 + "\\" + title + "_複製-0.png";
            System.IO.File.Copy(png2, png2to, true);

            // The shared copy's path is stored with the root turned back into the {root}
            // placeholder.
            dataGridView2.Rows[(dataGridView2.RowCount - 1)].Cells[2].Value = toname.Replace(root, "{root}"); // パス

            // Selects the new row's title and starts editing it, so the "(2)" name can be changed
            // right away.
            dataGridView2.CurrentCell = dataGridView2[1, (dataGridView2.RowCount - 1)];
            dataGridView2.BeginEdit(true);

            Grid2Changed = true;
            button_OK2.Enabled = true;
        }

        // ----------------------------------------
        // 書式複製
        private void button_Copy_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show("複製する書式を選択してください");
                return;
            }

            // Duplicates the selected template in the same way as the name-field duplicate, but
            // without a preview image. There is also no "指定なし" check here.
            string root = MyClass.ClsDB.GetSysavelRoot();
            string UID = Globals.ThisAddIn.UserID;

            // 共通のパス
            string path1 = root + "\\SysavelHS\\" + strKyokaID + "\\templates";
            // 個人のパス
            string path2 = root + "\\SysavelHS\\" + strKyokaID + "\\" + UID + "\\templates";

            string templateId = MyClass.ClsDB.GetTemplatesID(strKyokaID);

            dataGridView1.Rows.Add();
            dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[0].Value = templateId;
            dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[1].Value = dataGridView1.SelectedRows[0].Cells[1].Value + "(2)"; ;

            string fullfname, title, ext, toname;
            fullfname = dataGridView1.SelectedRows[0].Cells[2].Value.ToString();
            fullfname = fullfname.Replace("{root}", root);

            title = System.IO.Path.GetFileNameWithoutExtension(fullfname);
            ext = System.IO.Path.GetExtension(fullfname);
            toname = path1 + "\\" + title + "_複製" + ext;
            // 問題フォルダにコピー
            System.IO.File.Copy(fullfname, toname, true);

            // toname is reused for the personal copy. The path stored below is therefore the
            // personal folder's copy, with {root} substituted.
            toname = path2 + "\\" + title + "_複製" + ext;
            // マイフォルダにコピー
            System.IO.File.Copy(fullfname, toname, true);

            dataGridView1.Rows[(dataGridView1.RowCount - 1)].Cells[2].Value = toname.Replace(root, "{root}"); // パス

            dataGridView1.CurrentCell = dataGridView1[1, (dataGridView1.RowCount - 1)];
            dataGridView1.BeginEdit(true);

            Grid1Changed = true;
            button_OK1.Enabled = true;
        }

        // ----------------------------------------
        // タイトル名前欄編集
        private void button2_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView2.SelectedRows.Count == 0)
            {
                MessageBox.Show("編集するタイトル・名前欄を選択してください");
                return;
            }

            // 1 行目の「指定なし」は編集できない
            if (dataGridView2.SelectedRows[0].Cells[1].Value.ToString() == "指定なし")
            {
                MessageBox.Show("「指定なし」は編集できません！");
                return;
            }

            // Same temporary-copy editing flow as button_Edite_Click, applied to the selected
            // name-field entry.
            base.WindowState = FormWindowState.Minimized; //最小化

            // Only the first selected row is opened, even when several rows are selected.
            int currentRow = dataGridView2.SelectedRows[0].Index;
            String fname = dataGridView2.Rows[currentRow].Cells[2].Value.ToString();
            string root = MyClass.ClsDB.GetSysavelRoot();
            fname = fname.Replace("{root}", root);

            Object koteiname = fname;
            Globals.ThisAddIn.OldWordName = fname;
            Globals.ThisAddIn.OldTitleName = dataGridView2.Rows[currentRow].Cells[1].Value.ToString();

            object missing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Word.Document doc = Globals.ThisAddIn.Application.Documents.Open(
                ref koteiname, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing);

            // 編集用のダミーファイルを作る
            string newname = MyClass.ClsWord.GetNewDocumentName("名前欄");
            newname += ".docx";
            Globals.ThisAddIn.CurrentDocName = newname; // 作成したファイル名を保存

            string tempFolder = MyClass.ClsDB.GetSettings("TempFolder");
            Object filename = tempFolder + "\\" + newname;
            doc.SaveAs2(ref filename, WdSaveFormat.wdFormatDocumentDefault);
            doc.Saved = false;

            // ウインドウが１つの時は新しく作る
            if (Globals.ThisAddIn.Application.Documents.Count == 1)
            {
                var d = Globals.ThisAddIn.Application.ActiveDocument;
                Globals.ThisAddIn.Application.Documents.Add();
                d.Activate();
            }
            doc = null;
        }

        /// <summary>
        /// Deletes the selected name-field rows after confirmation. The "指定なし" check looks only at
        /// the first selected row.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // 選択されていない場合は処理をしない
            if (dataGridView2.SelectedRows.Count == 0)
            {
                MessageBox.Show("削除するタイトル・名前欄を選択してください");
                return;
            }

            // 1 行目の「指定なし」は削除できない
            if(dataGridView2.SelectedRows[0].Cells[1].Value.ToString() == "指定なし")
            {
                MessageBox.Show("「指定なし」は削除できません！");
                return;
            }

            DialogResult dr = MessageBox.Show("選択したタイトル・名前欄を削除しますか？", "削除確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (dr == DialogResult.Yes)
            {
                // As with templates, strDeleteID2 keeps only the ID of the last row removed in
                // this loop.
                foreach (DataGridViewRow r in dataGridView2.SelectedRows)
                {
                    dataGridView2.Rows.RemoveAt(r.Index);
                    // 削除したデータを保存しておく
                    strDeleteID2 = r.Cells[0].Value.ToString();

                    Grid2Delete = true;
                    Grid2Changed = true;
                    button_OK2.Enabled = true;
                }
            }
        }


        /// <summary>
        /// Cancel for the name-field page. It asks for confirmation only when Grid2Changed is set;
        /// Yes disposes the form and No leaves it open.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            if (Grid2Changed == true)
            {
                DialogResult dr1 = MessageBox.Show("データが変更されてますがキャンセルしますか？", "確認",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dr1 == DialogResult.Yes)
                    base.Dispose();
   
                return;
            }
            else
            {
                base.Dispose();
                return;
            }
        }

        private void button11_Click(object sender, EventArgs e)
        {
            // Cancel for the template page. It checks only Grid1Changed, so unsaved name-field
            // changes do not trigger the prompt here.
            if (Grid1Changed == true)
            {
                DialogResult dr1 = MessageBox.Show("データが変更されてますがキャンセルしますか？", "確認",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dr1 == DialogResult.Yes)
                    base.Dispose();
                return;
            }
            else
            {
                base.Dispose();
                return;
            }
        }
    }
}
