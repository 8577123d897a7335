using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalriTix.MyClass;
using Word = Microsoft.Office.Interop.Word;

namespace CalriTix
{
    public partial class ThisAddIn : Microsoft.Office.Tools.Word.AddInBase
    {
        //設定情報（settings.txt）
        public string UserID = "";
        public string UserName = "";
        public string UserPath = "";
        public string NetworkPath = "";
        public string LocalPath = "";
        public string CurrentKyokaID = "";
        public string InstallKyoka = "";
        public string PrintTemplate = "";
        public string PrintTemplate_M = "";
        public string PrintTemplate_S = "";
        public string CurrentGakkouID = "";
        public Dictionary<string, string> UsersDic = new Dictionary<string, string>();

        //画面・ドライブ
        public string CD_DATA_PATH = "";
        public float F_size;
        public int W_size;

        //状態
        public bool KanrishaMode = false;
        public bool MydataUpdate_F = false;

        //Wordで編集中の文書
        public string CurrentDocName = "";
        public string OldWordName;
        public string OldTitleName;

        public Word.Application Application;
        public UserForms.Form_Settings formSettings;

        public ThisAddIn()
        {
            Globals.ThisAddIn = this;
            this.Startup += new EventHandler(ThisAddIn_Startup);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // インストーラが書いた設定（SysavelHS\settings.txt, Users.txt）を読み込む
            CurrentGakkouID = "SysavelHS";
            string strMsg = ClsDB.GetSettei("settings.txt");
            if (strMsg != "")
            {
                MessageBox.Show(strMsg);
            }
            Globals.Ribbons = new ThisRibbonCollection();
            Globals.Ribbons.Ribbon1 = new Ribbon1();
        }
    }

    public sealed partial class Globals
    {
        private Globals() { }

        public static ThisAddIn ThisAddIn { get; set; }

        public static ThisRibbonCollection Ribbons { get; set; }
    }

    public sealed partial class ThisRibbonCollection
    {
        public Ribbon1 Ribbon1 { get; set; }
    }
}
