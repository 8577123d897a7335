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
            this.button7.Click += new System.EventHandler(this.button7_Click_1);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button_UP2.Click += new System.EventHandler(this.button_UP_Click);
            this.button_Down2.Click += new System.EventHandler(this.button_Down_Click);
            this.button_OK2.Click += new System.EventHandler(this.button_OK2_Click);
            this.button9.Click += new System.EventHandler(this.button9_Click);
            this.textBox_Questions.TextChanged += new System.EventHandler(this.textBox_Questions_TextChanged);
            this.textBox_MyPrint.TextChanged += new System.EventHandler(this.textBox_MyPrint_TextChanged_1);
            this.textBox_Images.TextChanged += new System.EventHandler(this.textBox_Images_TextChanged);
            this.button_FolderSelect1.Click += new System.EventHandler(this.button_FolderSelect1_Click);
            this.button_MyPrint.Click += new System.EventHandler(this.button_MyPrint_Click);
            this.button_OK3.Click += new System.EventHandler(this.button7_Click);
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

        private void ChangeCategory(string cnnString, string kyoka)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(cnnString))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT id, category_code, filename FROM questions";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    // リソースのカウント
                    int ndtCount = dt.Rows.Count;

                    string strMonid = "";
                    string strCode = "";
                    string strZerobu = "";
                    string strKyokaPath = "";
                    string strSqlQ = "";

                    if (kyoka == "MATH")
                    {
                        strKyokaPath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyoka + "\\数学カテゴリ変更.TXT";
                        strZerobu = "MATH";
                    }
                    else
                    {
                        strKyokaPath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyoka + "\\理科カテゴリ変更.TXT";
                        strZerobu = "SCIENCE";
                    }
                    // カテゴリファイルのロード
                    ReadCategoryFile(strKyokaPath);

                    // 教科の各リソースのループ
                    for (int i = 0; i < ndtCount; i++)
                    {
                        strMonid = dt.Rows[i]["id"].ToString();
                        strCode = dt.Rows[i]["category_code"].ToString();
                        int ad = GetCategory(strCode);
                        // 該当の有無
                        if (ad > -1)
                        {
                            string lr = aryCategory[ad, 1];
                            string m1 = "";
                            if (aryCategory[ad, 2].Length > 0)
                            {
                                m1 = aryCategory[ad, 2];
                            }
                            else
                            { m1 = ""; }
                            string m2 = "";
                            if (aryCategory[ad, 3].Length > 0)
                            {
                                m2 = aryCategory[ad, 3];
                            }
                            else
                            { m2 = ""; }

                            // GidTbl
                            strSqlQ = "UPDATE GridTbl SET K1017 = @LR,";
                            strSqlQ = strSqlQ + " K1018 = @M1, ";
                            strSqlQ = strSqlQ + " K1019 = @M2";
                            strSqlQ = strSqlQ + " Where id = @ID";
                            System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@LR", lr);
                            cmd.Parameters.AddWithValue("@M1", m1);
                            cmd.Parameters.AddWithValue("@M2", m2);
                            cmd.Parameters.AddWithValue("@ID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // property_values
                            // Type 1017
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            strSqlQ = strSqlQ + " Where type_id = 1017 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", lr);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // Type 1018
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            strSqlQ = strSqlQ + " Where type_id = 1018 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", m1);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // Type 1019
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            strSqlQ = strSqlQ + " Where type_id = 1019 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", m2);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                    }

                    if (strZerobu == "SCIENCE")
                    {
                        // その他設定  ２－３－３ALL

                        // GridTbl
                        strSqlQ = "UPDATE GridTbl SET category_code = '2-3-4' Where category_code = '2-3-3'";
                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // GridTbl
                        strSqlQ = "UPDATE GridTbl SET category_code = '2-3-3' Where category_code = '2-3-2'";
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // questions
                        strSqlQ = "UPDATE questions SET category_code = '2-3-4' Where category_code = '2-3-3'";
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // questions
                        strSqlQ = "UPDATE questions SET category_code = '2-3-3' Where category_code = '2-3-2'";
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                    }


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        private int GetCategory(string strCode)
        {
            int Ret = -1;

            for (int i = 0; i < maxAry; i++)
            {
                if (aryCategory[i, 0] == strCode)
                {
                    Ret = i;
                    return Ret;
                }
            }

            return Ret;
        }


        private void ReadCategoryFile(string strFileName)
        {
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(strFileName, System.Text.Encoding.Default);
                string strReader;
                string[] str = null;
                int ia = 0;

                while ((strReader = sr.ReadLine()) != null)
                {
                    if (strReader.Length < 1)
                    {
                        break;
                    }

                    str = strReader.Split('|');
                    aryCategory[ia, 0] = str[0];
                    aryCategory[ia, 1] = str[1];

                    if (str.Length > 2)
                    {
                        aryCategory[ia, 2] = str[2];
                    }
                    else
                    {
                        aryCategory[ia, 2] = "";
                    }

                    if (str.Length > 3)
                    {
                        aryCategory[ia, 3] = str[3];
                    }
                    else
                    {
                        aryCategory[ia, 3] = "";
                    }

                    ia++;
                }
                maxAry = ia;
                sr.Close();

            }
            catch
            {
                // No categories from a file that can't be read, not those of an earlier call.
                maxAry = 0;
                System.Windows.Forms.MessageBox.Show("カテゴリ変換ファイルが読めません！");
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        private string DbMargeAddMydata(string strConnWK, string strKyoka, string strDataFolder)
        {
            string ConnectionString = "";
            string strKyokaim = strKyoka;
            string strUser = Globals.ThisAddIn.UserID;
            string strFolderpath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strKyokaim + "\\" + strUser;
            string strConnMy = "Data Source=" + strFolderpath + "\\Repository.sdf;Password=;Persist Security Info=False";

            // リソースのロード
            System.Data.DataTable dtbl = CalriTix.MyClass.ClsDB.GetMondaiMydata(strConnWK);
            // The WORK print_list takes each new id negated, so a later question whose old id
            // equals it does not move those rows again; the signs are turned back after the loop.
            System.Collections.Generic.List<int> newIDs = new System.Collections.Generic.List<int>();
            if (dtbl != null)
            {
                int ndtCount = dtbl.Rows.Count;
                for (int i = 0; i < ndtCount; i++)
                {
                    string strFilename = dtbl.Rows[i]["filename"].ToString();
                    string strMonid = dtbl.Rows[i]["id"].ToString();

                    // チェック リソースが teikyodata にファイル名が無ければ
                    bool boIsExist = CalriTix.MyClass.ClsDB.IsExistFileTeikyodata(strConnMy, strFilename, 1);
                    if (!boIsExist)
                    {
                        int maxid = GetMaxQID(strConnMy) + 1;
                        // リソースをアドイン用にインストールする
                        System.Data.DataRow dtro = dtbl.Rows[i];
                        AddInstallMyMondai(strConnMy, dtro, maxid);
                        // リソースに対応する GridTbl
                        System.Data.DataTable dtblGrid = GetGridTableMydata(strConnWK, strMonid);
                        AddInstallMyGrid(strConnMy, dtblGrid, strMonid, maxid);
                        UpdateMyPrintList(strConnWK, strMonid, -maxid);
                        newIDs.Add(maxid);
                        // リソースに対応する property_values
                        System.Data.DataTable dtblPro = GetPropertydata(strConnWK, strMonid);
                        AddPropatyValue(strConnMy, dtblPro, maxid);

                        // データフォルダ
                        string strDataSave = strDataFolder + "\\DATA\\" + strUser;

                        // ユーザフォルダ
                        string strUserFolder = Globals.ThisAddIn.UserPath;
                        string strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_問題\\MyData\\0000";
                        string strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_問題\\MyData\\0000";
                        string strFile = strMonid + "*.*";
                        string[] fileNames = System.IO.Directory.GetFileSystemEntries(strDirectory, strFile);

                        foreach (string n in fileNames)
                        {
                            string nf = System.IO.Path.GetFileName(n);
                            string strFileC = strDirectory + "\\" + nf;
                            string strFileCSave = strDirectorySave + "\\" + nf.Replace(strMonid, maxid.ToString());

                            System.IO.File.Copy(strFileC, strFileCSave, true);

                        }
                    }
                }
            }
            foreach (int newID in newIDs)
            {
                UpdateMyPrintList(strConnWK, (-newID).ToString(), newID);
            }

            // プリントのロード
            System.Data.DataTable dtblP = CalriTix.MyClass.ClsDB.GetPrintsMydata(strConnWK);

            if (dtblP != null)
            {
                // プリントのカウント
                int ndtpCount = dtblP.Rows.Count;
                for (int i = 0; i < ndtpCount; i++)
                {
                    string strFilename = dtblP.Rows[i]["filename"].ToString();
                    string strPrintid = dtblP.Rows[i]["id"].ToString();

                    // チェック リソースが teikyodata にファイル名が無ければ
                    bool boIsExist = CalriTix.MyClass.ClsDB.IsExistFileTeikyodata(strConnMy, strFilename, 2);
                    if (!boIsExist)
                    {
                        int maxpid = GetMaxPID(strConnMy) + 1;
                        // リソースをアドイン用にインストールする
                        System.Data.DataRow dtrop = dtblP.Rows[i];
                        AddInstallMyPrint(strConnMy, dtrop, maxpid);
                        // リソースに対応する print_list
                        System.Data.DataTable dtblPg = GetPrintListMydata(strConnWK, strPrintid);
                        AddMyPrintList(strConnMy, dtblPg, maxpid);

                        // データフォルダ
                        string strDataSave = strDataFolder + "\\DATA\\" + strUser;

                        // ユーザフォルダ
                        string strUserFolder = Globals.ThisAddIn.UserPath;
                        string strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_プリント\\MyData\\0000";
                        string strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_プリント\\MyData\\0000";
                        string strFile = strPrintid + "*.*";
                        string[] fileNames = System.IO.Directory.GetFileSystemEntries(strDirectory, strFile);

                        foreach (string n in fileNames)
                        {
                            string nf = System.IO.Path.GetFileName(n);
                            string strFileC = strDirectory + "\\" + nf;
                            string strFileCSave = strDirectorySave + "\\" + nf.Replace(strPrintid, maxpid.ToString());

                            System.IO.File.Copy(strFileC, strFileCSave, true);

                        }


                        // データフォルダ
                        strDataSave = strDataFolder + "\\DATA\\" + strUser;
                        strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_マイプリント\\マイプリント";
                        strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_マイプリント\\マイプリント";
                        string[] Fnames = System.IO.Directory.GetFiles(strDirectory, strFilename);
                        foreach (string p in Fnames)
                        {
                            string strLocal = p.Replace(strDirectory, "");
                            string newPath = strDirectorySave + strLocal;
                            string newPathFoler = newPath.Replace(strFilename, "");
                            if (!System.IO.Directory.Exists(newPathFoler))
                            {
                                System.IO.Directory.CreateDirectory(newPathFoler);
                            }
                            System.IO.File.Copy(p, newPath, true);
                        }

                    }
                }
            }
            return ConnectionString;
        }

        private void AddInstallMyMondai(string strConnMy, System.Data.DataRow drow, int maxid)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string strSql = @"INSERT INTO questions (id, title, category_code, my_flg, created, modified, filename, uppdate) 
                        VALUES (@ID, @TITLE, @CATEGORY, @MYFLG, @CREATED, @MODIFIED, @FILENAME, @UPPDATE)";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", maxid));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TITLE", drow["title"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CATEGORY", drow["category_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MYFLG", drow["my_flg"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", drow["created"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", drow["modified"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@FILENAME", drow["filename"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@UPPDATE", System.DBNull.Value));

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                    cmd.ExecuteNonQuery();

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        private void AddInstallMyPrint(string strConnMy, System.Data.DataRow drow, int maxid)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string strSql = @"INSERT INTO prints (id, title, directory_code, category_code, template_id, name_id, my_flg, created, modified, filename, name_col_id, name_ans_id) 
                        VALUES (@ID, @TITLE, @DIRECTORY, @CATEGORY, @TEMPLATE, @NAMEID, @MYFLG, @CREATED, @MODIFIED, @FILENAME, @NAMECOL, @NAMEANS)";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", maxid));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TITLE", drow["title"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@DIRECTORY", drow["directory_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CATEGORY", drow["category_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TEMPLATE", drow["template_id"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEID", drow["name_id"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MYFLG", drow["my_flg"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", drow["created"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", drow["modified"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@FILENAME", drow["filename"].ToString()));

                    if (drow["name_col_id"] == System.DBNull.Value)
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMECOL", System.DBNull.Value));
                    }
                    else
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMECOL", drow["name_col_id"].ToString()));
                    }

                    if (drow["name_ans_id"] == System.DBNull.Value)
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEANS", System.DBNull.Value));
                    }
                    else
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEANS", drow["name_ans_id"].ToString()));
                    }

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                    cmd.ExecuteNonQuery();

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        private void AddInstallMyGrid(string strConnMy, System.Data.DataTable dtbl1, string strMonid, int Max_id)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;
            int ndtCount = 0;
            int Count = 0;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM GridTbl";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder cb = new System.Data.SqlServerCe.SqlCeCommandBuilder(da);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    ndtCount = dtbl1.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        System.Data.DataRow drn = dt.NewRow();
                        dtbl1.Rows[i]["id"] = Max_id;
                        drn.ItemArray = dtbl1.Rows[i].ItemArray;
                        dt.Rows.Add(drn);
                        Count++;
                    }
                    try
                    {
                        System.Data.SqlServerCe.SqlCeCommandBuilder cb1 = new System.Data.SqlServerCe.SqlCeCommandBuilder(da);
                        da.Update(ds, "Text");
                        dt.AcceptChanges();
                    }
                    catch (System.Exception exUp)
                    {
                        System.Windows.Forms.MessageBox.Show(exUp.Message);
                    }


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        private System.Data.DataTable GetGridTableMydata(string strConnWK, string monid)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM GridTbl WHERE id = @ID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@ID", monid);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }

        private void UpdateMyPrintList(string strConnWK, string strMonid, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();

                    string strSql = @"Update print_list set question_id = @QID where question_id = @QIDOLD";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", Max_id));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QIDOLD", strMonid));

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    cmd.ExecuteNonQuery();


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        private System.Data.DataTable GetPropertydata(string strConnWK, string MonId)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM property_values WHERE question_id = @QID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@QID", MonId);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }

        private void AddPropatyValue(string strConnMy, System.Data.DataTable dtpropaty, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    int ndtCount = dtpropaty.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        string strSql = @"INSERT INTO property_values (question_id, type_id, value , created, modified) 
                        VALUES (@QID, @TYPE, @VALUE, @CREATED, @MODIFIED)";

                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                        var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", Max_id));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TYPE", dtpropaty.Rows[i]["type_id"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@VALUE", dtpropaty.Rows[i]["value"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", dtpropaty.Rows[i]["created"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", dtpropaty.Rows[i]["modified"].ToString()));
                        foreach (var parameter in parms)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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



        private System.Data.DataTable GetPrintListMydata(string strConnWK, string strPrintid)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM print_list WHERE print_id = @PID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@PID", strPrintid);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }
        private void AddMyPrintList(string strConnMy, System.Data.DataTable dtpl, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    int ndtCount = dtpl.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        string strSql = @"INSERT INTO print_list (print_id, sort, question_id,  created, modified) 
                        VALUES (@PID, @SORT, @QID, @CREATED, @MODIFIED)";

                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                        var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@PID", Max_id));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@SORT", dtpl.Rows[i]["sort"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", dtpl.Rows[i]["question_id"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", dtpl.Rows[i]["created"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", dtpl.Rows[i]["modified"].ToString()));
                        foreach (var parameter in parms)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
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

        // -----------------------------------
        private void buttonOldVer_Click(object sender, System.EventArgs e)
        {
            if (Run_Flg)
            {
                return;
            }

            panelOldInport.Visible = true;

            System.Data.DataTable dt = CalriTix.MyClass.ClsDB.GetDataSetInstallKyoka();
            int iCount = dt.Rows.Count;

            for (int i = 0; i < iCount; i++)
            {
                string strData = dt.Rows[i]["code"].ToString();

                switch (strData)
                {
                    case "Math":
                        checkBox_M.Enabled = true;
                        checkBox_M.Checked = true;
                        break;
                    case "Physical":
                        checkBox_P.Enabled = true;
                        checkBox_P.Checked = true;
                        break;
                    case "Chemistry":
                        checkBox_C.Enabled = true;
                        checkBox_C.Checked = true;
                        break;
                    case "Biology":
                        checkBox_B.Enabled = true;
                        checkBox_B.Checked = true;
                        break;
                    case "Earth":
                        checkBox_E.Enabled = true;
                        checkBox_E.Checked = true;
                        break;
                    case "Human":
                        checkBox_H.Enabled = true;
                        checkBox_H.Checked = true;
                        break;
                }
            }
        }

        private bool IsExsistOldMydata()
        {
            bool Ret = false;
            // 教科
            string strKyoka = strKyokaID;

            string strOld = "";
            string strCur = "";
            string strFolder = "";

            strOld = CalriTix.MyClass.ClsDB.GetSysavelRootOld();

            strCur = strOld + "\\SysavelHS\\" + strKyoka;
            strFolder = strCur + "\\Repository.sdf";

            if (System.IO.File.Exists(strFolder))
            {
                Ret = true;
            }
            else
            {
                Ret = false;
            }

            return Ret;
        }
    }
}
