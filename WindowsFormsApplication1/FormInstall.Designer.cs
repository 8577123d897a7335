namespace WindowsFormsApplication1
{
    partial class FormInstall
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxOS = new System.Windows.Forms.ComboBox();
            this.comboBoxWordVer = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonEnd = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.buttonAddin = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.labelUser = new System.Windows.Forms.Label();
            this.comboBoxUserID = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.textBoxUserID = new System.Windows.Forms.TextBox();
            this.labelUsername = new System.Windows.Forms.Label();
            this.labelUserID = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelmonGB = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.textBoxMyPrint = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.buttonGazou = new System.Windows.Forms.Button();
            this.textBoxGazou = new System.Windows.Forms.TextBox();
            this.checkBoxGazou = new System.Windows.Forms.CheckBox();
            this.buttonData = new System.Windows.Forms.Button();
            this.textBoxData = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelMess = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Lavender;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 141F));
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxOS, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxWordVer, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(19, 21);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 71);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.Location = new System.Drawing.Point(4, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "■OS\r\n";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxOS
            // 
            this.comboBoxOS.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.comboBoxOS.FormattingEnabled = true;
            this.comboBoxOS.Items.AddRange(new object[] {
            "Windows XP(SP3)",
            "Windows Vista",
            "Windows 7",
            "Windows 8",
            "Windows 10"});
            this.comboBoxOS.Location = new System.Drawing.Point(119, 5);
            this.comboBoxOS.Name = "comboBoxOS";
            this.comboBoxOS.Size = new System.Drawing.Size(210, 21);
            this.comboBoxOS.TabIndex = 12;
            // 
            // comboBoxWordVer
            // 
            this.comboBoxWordVer.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.comboBoxWordVer.FormattingEnabled = true;
            this.comboBoxWordVer.Items.AddRange(new object[] {
            "Word 2007",
            "Word 2010",
            "Word 2013",
            "Word 2013(64bit)",
            "Word 2016",
            "Word 2016(64bit)"});
            this.comboBoxWordVer.Location = new System.Drawing.Point(119, 40);
            this.comboBoxWordVer.Name = "comboBoxWordVer";
            this.comboBoxWordVer.Size = new System.Drawing.Size(162, 21);
            this.comboBoxWordVer.TabIndex = 14;
            this.comboBoxWordVer.SelectedIndexChanged += new System.EventHandler(this.comboBoxWordVer_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.Location = new System.Drawing.Point(4, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "■Wordバージョン\r\n";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 412);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(580, 22);
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(16, 16);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // buttonEnd
            // 
            this.buttonEnd.Location = new System.Drawing.Point(468, 356);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Size = new System.Drawing.Size(88, 38);
            this.buttonEnd.TabIndex = 12;
            this.buttonEnd.Text = "キャンセル";
            this.buttonEnd.UseVisualStyleBackColor = true;
            this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Click);
            // 
            // buttonAddin
            // 
            this.buttonAddin.Location = new System.Drawing.Point(19, 356);
            this.buttonAddin.Name = "buttonAddin";
            this.buttonAddin.Size = new System.Drawing.Size(154, 38);
            this.buttonAddin.TabIndex = 2;
            this.buttonAddin.Text = "新アドインインストール";
            this.toolTip1.SetToolTip(this.buttonAddin, "「青葉書房高校Wordアドイン」をインストールします。\r\n既にインストール済みの場合はインストールしないでください。");
            this.buttonAddin.UseVisualStyleBackColor = true;
            this.buttonAddin.Click += new System.EventHandler(this.buttonAddin_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.BackColor = System.Drawing.Color.Lavender;
            this.groupBox4.Controls.Add(this.button1);
            this.groupBox4.Controls.Add(this.labelUser);
            this.groupBox4.Controls.Add(this.comboBoxUserID);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.textBoxUserName);
            this.groupBox4.Controls.Add(this.textBoxUserID);
            this.groupBox4.Controls.Add(this.labelUsername);
            this.groupBox4.Controls.Add(this.labelUserID);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox4.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.groupBox4.Location = new System.Drawing.Point(19, 107);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(545, 102);
            this.groupBox4.TabIndex = 18;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "使用者登録";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(462, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(63, 27);
            this.button1.TabIndex = 11;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelUser.ForeColor = System.Drawing.Color.DarkOliveGreen;
            this.labelUser.Location = new System.Drawing.Point(103, 6);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(214, 13);
            this.labelUser.TabIndex = 10;
            this.labelUser.Text = "使用者のIDとお名前を登録してください。";
            // 
            // comboBoxUserID
            // 
            this.comboBoxUserID.FormattingEnabled = true;
            this.comboBoxUserID.Items.AddRange(new object[] {
            "aaaaaaaa",
            "bbbbbbbb"});
            this.comboBoxUserID.Location = new System.Drawing.Point(21, 55);
            this.comboBoxUserID.Name = "comboBoxUserID";
            this.comboBoxUserID.Size = new System.Drawing.Size(130, 21);
            this.comboBoxUserID.TabIndex = 1;
            this.comboBoxUserID.Visible = false;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label11.Location = new System.Drawing.Point(215, 79);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(87, 12);
            this.label11.TabIndex = 8;
            this.label11.Text = "例） 青葉太郎";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label12.Location = new System.Drawing.Point(24, 78);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 12);
            this.label12.TabIndex = 7;
            this.label12.Text = "例） sysavel";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label13.ForeColor = System.Drawing.Color.DarkOliveGreen;
            this.label13.Location = new System.Drawing.Point(103, 19);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(331, 13);
            this.label13.TabIndex = 6;
            this.label13.Text = "使用者はインストール後にアドインメニューで追加登録できます。";
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textBoxUserName.Location = new System.Drawing.Point(217, 56);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(186, 20);
            this.textBoxUserName.TabIndex = 2;
            this.textBoxUserName.Leave += new System.EventHandler(this.textBoxUserName_Leave);
            // 
            // textBoxUserID
            // 
            this.textBoxUserID.Location = new System.Drawing.Point(21, 56);
            this.textBoxUserID.Name = "textBoxUserID";
            this.textBoxUserID.Size = new System.Drawing.Size(149, 20);
            this.textBoxUserID.TabIndex = 0;
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelUsername.Location = new System.Drawing.Point(214, 39);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(59, 13);
            this.labelUsername.TabIndex = 2;
            this.labelUsername.Text = "使用者名";
            // 
            // labelUserID
            // 
            this.labelUserID.AutoSize = true;
            this.labelUserID.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelUserID.Location = new System.Drawing.Point(18, 39);
            this.labelUserID.Name = "labelUserID";
            this.labelUserID.Size = new System.Drawing.Size(171, 13);
            this.labelUserID.TabIndex = 1;
            this.labelUserID.Text = "使用者ID（英数字10文字まで）";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Lavender;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.labelmonGB);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.textBoxMyPrint);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.buttonGazou);
            this.panel1.Controls.Add(this.textBoxGazou);
            this.panel1.Controls.Add(this.checkBoxGazou);
            this.panel1.Controls.Add(this.buttonData);
            this.panel1.Controls.Add(this.textBoxData);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Location = new System.Drawing.Point(19, 225);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(547, 112);
            this.panel1.TabIndex = 19;
            // 
            // labelmonGB
            // 
            this.labelmonGB.AutoSize = true;
            this.labelmonGB.Location = new System.Drawing.Point(311, 9);
            this.labelmonGB.Name = "labelmonGB";
            this.labelmonGB.Size = new System.Drawing.Size(39, 13);
            this.labelmonGB.TabIndex = 13;
            this.labelmonGB.Text = "1.0Gb";
            this.labelmonGB.Visible = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(93, 61);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(238, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "（マイデータの保存フォルダを指定してください）";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(455, 57);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(80, 22);
            this.button2.TabIndex = 11;
            this.button2.Text = "フォルダ変更";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBoxMyPrint
            // 
            this.textBoxMyPrint.Location = new System.Drawing.Point(8, 82);
            this.textBoxMyPrint.Name = "textBoxMyPrint";
            this.textBoxMyPrint.Size = new System.Drawing.Size(528, 20);
            this.textBoxMyPrint.TabIndex = 10;
            this.textBoxMyPrint.Text = "C:\\ProgramData\\SysavelDB\\SysavelHS\\デフォルト";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label6.Location = new System.Drawing.Point(5, 60);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "マイデータ";
            // 
            // buttonGazou
            // 
            this.buttonGazou.Location = new System.Drawing.Point(429, 58);
            this.buttonGazou.Name = "buttonGazou";
            this.buttonGazou.Size = new System.Drawing.Size(20, 21);
            this.buttonGazou.TabIndex = 7;
            this.buttonGazou.Text = "フォルダ変更";
            this.buttonGazou.UseVisualStyleBackColor = true;
            this.buttonGazou.Visible = false;
            // 
            // textBoxGazou
            // 
            this.textBoxGazou.Location = new System.Drawing.Point(399, 58);
            this.textBoxGazou.Name = "textBoxGazou";
            this.textBoxGazou.Size = new System.Drawing.Size(24, 20);
            this.textBoxGazou.TabIndex = 6;
            this.textBoxGazou.Text = "C:\\Documents and Settings\\All Users\\Application Data\\sysavel\\SCIENCE_画像集";
            this.textBoxGazou.Visible = false;
            // 
            // checkBoxGazou
            // 
            this.checkBoxGazou.Location = new System.Drawing.Point(364, 58);
            this.checkBoxGazou.Name = "checkBoxGazou";
            this.checkBoxGazou.Size = new System.Drawing.Size(29, 15);
            this.checkBoxGazou.TabIndex = 5;
            this.checkBoxGazou.Text = "インストールする";
            this.checkBoxGazou.UseVisualStyleBackColor = true;
            this.checkBoxGazou.Visible = false;
            // 
            // buttonData
            // 
            this.buttonData.Location = new System.Drawing.Point(456, 5);
            this.buttonData.Name = "buttonData";
            this.buttonData.Size = new System.Drawing.Size(80, 22);
            this.buttonData.TabIndex = 3;
            this.buttonData.Text = "フォルダ変更";
            this.buttonData.UseVisualStyleBackColor = true;
            this.buttonData.Click += new System.EventHandler(this.buttonData_Click);
            // 
            // textBoxData
            // 
            this.textBoxData.Location = new System.Drawing.Point(8, 30);
            this.textBoxData.Name = "textBoxData";
            this.textBoxData.Size = new System.Drawing.Size(528, 20);
            this.textBoxData.TabIndex = 2;
            this.textBoxData.Text = "C:\\ProgramData\\sysavelDB\\SysavelHS\\提供データ";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.Location = new System.Drawing.Point(4, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(97, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "提供問題データ";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Lavender;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Location = new System.Drawing.Point(18, 104);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(547, 112);
            this.panel3.TabIndex = 25;
            // 
            // labelMess
            // 
            this.labelMess.AutoSize = true;
            this.labelMess.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelMess.ForeColor = System.Drawing.Color.Blue;
            this.labelMess.Location = new System.Drawing.Point(178, 364);
            this.labelMess.Name = "labelMess";
            this.labelMess.Size = new System.Drawing.Size(274, 24);
            this.labelMess.TabIndex = 26;
            this.labelMess.Text = "新アドインインストール後に、\r\n旧DBシステムの提供問題とマイデータをインポートします。\r\n";
            // 
            // FormInstall
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(580, 434);
            this.Controls.Add(this.labelMess);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.buttonAddin);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel3);
            this.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.MaximizeBox = false;
            this.Name = "FormInstall";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "青葉書房高校新アドイン　インストール";
            this.Activated += new System.EventHandler(this.FormInstall_Activated);
            this.Load += new System.EventHandler(this.FormInstall_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxOS;
        private System.Windows.Forms.ComboBox comboBoxWordVer;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button buttonEnd;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button buttonAddin;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox groupBox4;
        protected System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.ComboBox comboBoxUserID;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.TextBox textBoxUserID;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.Label labelUserID;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelmonGB;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox textBoxMyPrint;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button buttonGazou;
        private System.Windows.Forms.TextBox textBoxGazou;
        private System.Windows.Forms.CheckBox checkBoxGazou;
        private System.Windows.Forms.Button buttonData;
        private System.Windows.Forms.TextBox textBoxData;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label labelMess;
    }
}
