/*
 * Password dialog built entirely in code. OK compares the typed text with the KanriPassWord value
 * from ClsDB.GetSettings and sets DialogResult to OK or Cancel. When the dialog was opened with
 * ShowDialog, setting DialogResult closes it.
 */
using System;
using System.Windows.Forms;

namespace CalriTix.UserForms
{
    /// <summary>
    /// 管理者パスワード入力。Configure.sdfのsettings 'KanriPassWord' と一致したときだけOKを返す。
    /// </summary>
    public partial class Form_KanriPassWord : Form
    {
        private TextBox textBoxPassWord;
        private Button buttonOK;
        private Button buttonCancel;

        public Form_KanriPassWord()
        {
            this.Text = "管理者パスワード";
            this.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(280, 90);
            this.textBoxPassWord = new TextBox { Name = "textBoxPassWord", PasswordChar = '*', Location = new System.Drawing.Point(12, 12), Width = 256 };
            this.buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new System.Drawing.Point(112, 50), Height = 30 };
            // Cancel closes the dialog through its own DialogResult property. OK has none, so its
            // click handler decides the result after checking the password.
            this.buttonCancel = new Button { Name = "buttonCancel", Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(193, 50), Height = 30 };
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.Controls.AddRange(new Control[] { this.textBoxPassWord, this.buttonOK, this.buttonCancel });
            // Enter presses OK and Escape presses Cancel.
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // 登録がなければ(null)どのパスワードも一致しない
            if (textBoxPassWord.Text == MyClass.ClsDB.GetSettings("KanriPassWord"))
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("パスワードが違います。");
                // A mismatch also ends the dialog, so the caller sees Cancel and has to open it
                // again to retry.
                this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
