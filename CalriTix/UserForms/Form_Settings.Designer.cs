namespace CalriTix.UserForms
{
    public partial class Form_Settings : System.Windows.Forms.Form
    {
        // 画面の状態
        private string strKyokaID = "";
        private bool Grid1Changed = false;
        private bool Grid2Changed = false;
        private bool Grid1Delete = false;
        private bool Grid2Delete = false;
        private string strDeleteID1 = "";
        private string strDeleteID2 = "";
        private string oldDataFolder = "";
        private string oldMyPrintFolder = "";
        private bool tab3Changed = false;
        private bool Err_F = false;
        private int Folder_cnt = 0;
        private int All_Folder_cnt = 0;
        private int FileCount = 0;
        private int AllFileCount = 0;
        private string strMess = "";
        private int prg_cnt = 0;
        private bool Run_Flg = false;
        private bool New_Flg = false;
        private int maxAry = 0;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox comboBox_DataSelect;
        private System.Windows.Forms.TextBox textBoxUser;
        private System.Windows.Forms.Button buttonKanrisha;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button_New, button_New1, button_Edite, button_Copy, button_Delete, button_UP, button_Down, button_OK1, button11;
        private System.Windows.Forms.DataGridView dataGridView2;
        private System.Windows.Forms.Button button7, button1, button2, button3, button4, button_UP2, button_Down2, button_OK2, button9;
        private System.Windows.Forms.Label labelTeikyouNow, labelMydataNow, labelMess;
        private System.Windows.Forms.TextBox textBox_Questions, textBox_MyPrint, textBox_Images;
        private System.Windows.Forms.CheckBox checkBoxData, checkBoxMydata;
        private System.Windows.Forms.Button button_FolderSelect1, button_MyPrint, button_OK3, button_Apply1;
        private System.Windows.Forms.Button buttonMydataSave, buttonMydataFukki, buttonInport, buttonTest, buttonOldVer, buttonExec;
        private System.Windows.Forms.Panel panelOldInport;
        private System.Windows.Forms.CheckBox checkBox_M, checkBox_P, checkBox_C, checkBox_B, checkBox_E, checkBox_H;
        private System.Windows.Forms.ProgressBar progressBar1, progressBar2;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        private void InitializeComponent()
        {
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            // 教科・使用者（Ctrl+ダブルクリックで管理者ボタン）
            this.panel1 = new System.Windows.Forms.Panel { Name = "panel1", Dock = System.Windows.Forms.DockStyle.Top, Height = 44 };
            this.comboBox_DataSelect = new System.Windows.Forms.ComboBox { Name = "comboBox_DataSelect", DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(60, 12), Width = 200 };
            this.textBoxUser = new System.Windows.Forms.TextBox { Name = "textBoxUser", ReadOnly = true, Location = new System.Drawing.Point(330, 12), Width = 150 };
            this.buttonKanrisha = new System.Windows.Forms.Button { Name = "buttonKanrisha", Text = "管理者", Visible = false, Location = new System.Drawing.Point(540, 8), Size = new System.Drawing.Size(80, 30) };
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                Label("教科", 12, 15), this.comboBox_DataSelect, Label("使用者", 280, 15), this.textBoxUser, this.buttonKanrisha });

            this.tabControl1 = new System.Windows.Forms.TabControl { Name = "tabControl1", Location = new System.Drawing.Point(0, 44), Size = new System.Drawing.Size(640, 400) };

            // 書式
            this.dataGridView1 = Grid("dataGridView1");
            this.button_New = Button("button_New", "追加", 470, 10);
            this.button_New1 = Button("button_New1", "新規作成", 470, 45);
            this.button_Edite = Button("button_Edite", "編集", 470, 80);
            this.button_Copy = Button("button_Copy", "複製", 470, 115);
            this.button_Delete = Button("button_Delete", "削除", 470, 150);
            this.button_UP = Button("button_UP", "↑ 上へ", 470, 200);
            this.button_Down = Button("button_Down", "↓ 下へ", 470, 235);
            this.button_OK1 = Button("button_OK1", "OK", 380, 330);
            this.button11 = Button("button11", "キャンセル", 500, 330);
            Page("書式", this.dataGridView1, this.button_New, this.button_New1, this.button_Edite, this.button_Copy, this.button_Delete, this.button_UP, this.button_Down, this.button_OK1, this.button11);

            // 名前欄
            this.dataGridView2 = Grid("dataGridView2");
            this.button7 = Button("button7", "追加", 470, 10);
            this.button1 = Button("button1", "新規作成", 470, 45);
            this.button2 = Button("button2", "編集", 470, 80);
            this.button3 = Button("button3", "複製", 470, 115);
            this.button4 = Button("button4", "削除", 470, 150);
            this.button_UP2 = Button("button_UP2", "↑ 上へ", 470, 200);
            this.button_Down2 = Button("button_Down2", "↓ 下へ", 470, 235);
            this.button_OK2 = Button("button_OK2", "OK", 380, 330);
            this.button9 = Button("button9", "キャンセル", 500, 330);
            Page("名前欄", this.dataGridView2, this.button7, this.button1, this.button2, this.button3, this.button4, this.button_UP2, this.button_Down2, this.button_OK2, this.button9);

            // 保存先フォルダ
            this.labelTeikyouNow = Label("", 20, 35);
            this.textBox_Questions = new System.Windows.Forms.TextBox { Name = "textBox_Questions", Location = new System.Drawing.Point(20, 60), Width = 450 };
            this.button_FolderSelect1 = Button("button_FolderSelect1", "参照", 480, 58);
            this.checkBoxData = new System.Windows.Forms.CheckBox { Name = "checkBoxData", Text = "データを移動しない", Location = new System.Drawing.Point(20, 88), AutoSize = true };
            this.labelMydataNow = Label("", 20, 145);
            this.textBox_MyPrint = new System.Windows.Forms.TextBox { Name = "textBox_MyPrint", Location = new System.Drawing.Point(20, 170), Width = 450 };
            this.button_MyPrint = Button("button_MyPrint", "参照", 480, 168);
            this.checkBoxMydata = new System.Windows.Forms.CheckBox { Name = "checkBoxMydata", Text = "データを移動しない", Location = new System.Drawing.Point(20, 198), AutoSize = true };
            this.textBox_Images = new System.Windows.Forms.TextBox { Name = "textBox_Images", Location = new System.Drawing.Point(20, 255), Width = 450 };
            this.button_OK3 = Button("button_OK3", "OK", 380, 330);
            this.button_Apply1 = Button("button_Apply1", "キャンセル", 500, 330);
            Page("保存先", Label("提供問題データ", 20, 12), this.labelTeikyouNow, this.textBox_Questions, this.button_FolderSelect1, this.checkBoxData,
                Label("マイデータ", 20, 122), this.labelMydataNow, this.textBox_MyPrint, this.button_MyPrint, this.checkBoxMydata,
                Label("画像集", 20, 232), this.textBox_Images, this.button_OK3, this.button_Apply1);

            // マイデータ
            this.buttonMydataSave = Button("buttonMydataSave", "マイデータの書き出し", 20, 20, 250);
            this.buttonMydataFukki = Button("buttonMydataFukki", "マイデータの復帰", 20, 60, 250);
            this.buttonInport = Button("buttonInport", "他の使用者のデータ取り込み", 20, 100, 250);
            this.buttonTest = Button("buttonTest", "テスト", 20, 140, 250);
            Page("マイデータ", this.buttonMydataSave, this.buttonMydataFukki, this.buttonInport, this.buttonTest);

            // 旧バージョン
            this.buttonOldVer = Button("buttonOldVer", "旧バージョンのデータ取り込み", 20, 20, 250);
            this.checkBox_M = Check("checkBox_M", "数学", 10);
            this.checkBox_P = Check("checkBox_P", "物理", 35);
            this.checkBox_C = Check("checkBox_C", "化学", 60);
            this.checkBox_B = Check("checkBox_B", "生物", 85);
            this.checkBox_E = Check("checkBox_E", "地学", 110);
            this.checkBox_H = Check("checkBox_H", "科学と人間生活", 135);
            this.buttonExec = Button("buttonExec", "実行", 10, 170);
            this.panelOldInport = new System.Windows.Forms.Panel { Name = "panelOldInport", Visible = false, Location = new System.Drawing.Point(20, 60), Size = new System.Drawing.Size(300, 210) };
            this.panelOldInport.Controls.AddRange(new System.Windows.Forms.Control[] { this.checkBox_M, this.checkBox_P, this.checkBox_C, this.checkBox_B, this.checkBox_E, this.checkBox_H, this.buttonExec });
            Page("旧バージョン", this.buttonOldVer, this.panelOldInport);

            // 状態表示
            this.labelMess = Label("", 10, 452);
            this.progressBar1 = new System.Windows.Forms.ProgressBar { Name = "progressBar1", Location = new System.Drawing.Point(10, 475), Size = new System.Drawing.Size(300, 16), Visible = false };
            this.progressBar2 = new System.Windows.Forms.ProgressBar { Name = "progressBar2", Location = new System.Drawing.Point(320, 475), Size = new System.Drawing.Size(300, 16), Visible = false };

            // イベント
            this.Load += new System.EventHandler(this.Form_Settings_Load);
            this.panel1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDoubleClick);
            this.buttonKanrisha.Click += new System.EventHandler(this.buttonKanrisha_Click);
            this.comboBox_DataSelect.SelectedIndexChanged += new System.EventHandler(this.comboBox_DataSelect_SelectedIndexChanged);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.button_New.Click += new System.EventHandler(this.button_New_Click);
            this.button_New1.Click += new System.EventHandler(this.button_New1_Click);
            this.button_Edite.Click += new System.EventHandler(this.button_Edite_Click);
            this.button_Copy.Click += new System.EventHandler(this.button_Copy_Click);
            this.button_Delete.Click += new System.EventHandler(this.button_Delete_Click);
            this.button_UP.Click += new System.EventHandler(this.button_UP_Click);
            this.button_Down.Click += new System.EventHandler(this.button_Down_Click);
            this.button_OK1.Click += new System.EventHandler(this.button_OK1_Click);
            this.button11.Click += new System.EventHandler(this.button11_Click);
            this.dataGridView2.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView2_CellValueChanged);
            this.button7.Click += new System.EventHandler(this.button7_Click);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button_UP2.Click += new System.EventHandler(this.button_UP_Click);
            this.button_Down2.Click += new System.EventHandler(this.button_Down_Click);
            this.button_OK2.Click += new System.EventHandler(this.button_OK2_Click);
            this.button9.Click += new System.EventHandler(this.button9_Click);
            this.textBox_Questions.TextChanged += new System.EventHandler(this.textBox_Questions_TextChanged);
            this.textBox_MyPrint.TextChanged += new System.EventHandler(this.textBox_MyPrint_TextChanged);
            this.textBox_Images.TextChanged += new System.EventHandler(this.textBox_Images_TextChanged);
            this.button_FolderSelect1.Click += new System.EventHandler(this.button_FolderSelect1_Click);
            this.button_MyPrint.Click += new System.EventHandler(this.button_MyPrint_Click);
            this.button_OK3.Click += new System.EventHandler(this.button_OK3_Click);
            this.button_Apply1.Click += new System.EventHandler(this.button_Apply1_Click);
            this.buttonMydataSave.Click += new System.EventHandler(this.buttonMydataSave_Click);
            this.buttonMydataFukki.Click += new System.EventHandler(this.buttonMydataFukki_Click);
            this.buttonInport.Click += new System.EventHandler(this.buttonInport_Click);
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            this.buttonOldVer.Click += new System.EventHandler(this.buttonOldVer_Click);
            this.buttonExec.Click += new System.EventHandler(this.buttonExec_Click);

            // Form_Settings
            this.Name = "Form_Settings";
            this.Text = "設定";
            this.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ClientSize = new System.Drawing.Size(640, 500);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.tabControl1, this.panel1, this.labelMess, this.progressBar1, this.progressBar2 });
        }

        private void Page(string text, params System.Windows.Forms.Control[] controls)
        {
            System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage(text);
            page.Controls.AddRange(controls);
            this.tabControl1.TabPages.Add(page);
        }

        private static System.Windows.Forms.DataGridView Grid(string name)
        {
            return new System.Windows.Forms.DataGridView
            {
                Name = name, Location = new System.Drawing.Point(10, 10), Size = new System.Drawing.Size(440, 310),
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, MultiSelect = false, RowHeadersVisible = false,
                SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect
            };
        }

        private static System.Windows.Forms.Button Button(string name, string text, int x, int y, int width = 110)
        {
            return new System.Windows.Forms.Button { Name = name, Text = text, Location = new System.Drawing.Point(x, y), Size = new System.Drawing.Size(width, 30) };
        }

        private static System.Windows.Forms.Label Label(string text, int x, int y)
        {
            return new System.Windows.Forms.Label { Text = text, Location = new System.Drawing.Point(x, y), AutoSize = true };
        }

        private static System.Windows.Forms.CheckBox Check(string name, string text, int y)
        {
            return new System.Windows.Forms.CheckBox { Name = name, Text = text, Enabled = false, Location = new System.Drawing.Point(10, y), AutoSize = true };
        }
    }
}
