/*
 * Holds the add-in's shared settings and state, reached as Globals.ThisAddIn. At startup it loads
 * settings through ClsDB, builds the ribbon and hooks Word's DocumentBeforeSave. The save handler
 * acts only on the document named CurrentDocName, and only while formSettings is set. It saves
 * that file itself, then does one of two things. It either overwrites the file in OldWordName, or
 * it copies a new file into the shared and per-user templates or names folders and adds it to a
 * grid on the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
            // Assigned in the constructor, so static helpers that reach Globals.ThisAddIn find
            // this instance from startup on.
            Globals.ThisAddIn = this;
            this.Startup += new EventHandler(ThisAddIn_Startup);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // インストーラが書いた設定（SysavelHS\settings.txt, Users.txt）を読み込む
            CurrentGakkouID = "SysavelHS";
            // A non-empty result is an error text and is shown to the user, but startup continues
            // either way.
            string strMsg = ClsDB.GetSettei("settings.txt");
            if (strMsg != "")
            {
                MessageBox.Show(strMsg);
            }
            Globals.Ribbons = new ThisRibbonCollection();
            Globals.Ribbons.Ribbon1 = new Ribbon1();
            Application.DocumentBeforeSave += new Word.ApplicationEvents4_DocumentBeforeSaveEventHandler(Application_DocumentBeforeSave);
        }

        /// <summary>
        /// True while the handler runs SaveAs2 itself, so the before-save event raised by that call
        /// returns at once instead of recursing.
        /// </summary>
        private bool Saving = false;

        /// <summary>
        /// 設定画面からWordで新規作成・編集した書式・名前欄（TEMPのCurrentDocName）が保存されたとき、
        /// 新規は教科のtemplates・namesフォルダへコピーしてグリッドに追加し、編集は元のファイルに上書きする。
        /// </summary>
        private void Application_DocumentBeforeSave(Word.Document Doc, ref bool SaveAsUI, ref bool Cancel)
        {
            string strFile = Doc.FullName;
            // Any other document, or any save made while no settings form is set, goes through
            // Word's normal save untouched.
            if (Saving || formSettings == null || CurrentDocName == "" || Path.GetFileName(strFile) != CurrentDocName)
            {
                return;
            }
            // 先に保存してからコピーする
            Cancel = true;
            Saving = true;
            object fileName = strFile;
            Doc.SaveAs2(ref fileName, Word.WdSaveFormat.wdFormatDocumentDefault);
            Saving = false;

            string strTitle = Path.GetFileNameWithoutExtension(strFile);
            // The name decides the folder, e.g. a name made by GetNewDocumentName("書式") goes under
            // templates and any other name goes under names.
            string strSub = strTitle.StartsWith("書式") ? "\\templates" : "\\names";
            // A non-null OldWordName means an existing file is being edited. The saved copy
            // overwrites it and no grid row is added.
            if (OldWordName != null)
            {
                File.Copy(strFile, OldWordName, true);
                // 名前欄はプレビュー画像も作り直す
                if (!strTitle.StartsWith("書式"))
                {
                    // Splits OldWordName at its last backslash into folder and base name, so the
                    // rebuilt preview lands beside the file as name-0.png.
                    int n = OldWordName.LastIndexOf('\\');
                    ClsWord.CreatePreview(OldWordName, OldWordName.Remove(n), Path.GetFileNameWithoutExtension(OldWordName.Substring(n + 1)));
                }
                return;
            }
            // 追加と同じく共通とマイフォルダの両方へコピーする
            string strFolder = ClsDB.GetSysavelRoot() + "\\SysavelHS\\" + CurrentKyokaID + strSub;
            string strFolder2 = ClsDB.GetSysavelRoot() + "\\SysavelHS\\" + CurrentKyokaID + "\\" + UserID + strSub;
            string strDest = strFolder + "\\" + Path.GetFileName(strFile);
            // Both copies overwrite files of the same name, and both target folders must already
            // exist or File.Copy throws.
            File.Copy(strFile, strDest, true);
            File.Copy(strFile, strFolder2 + "\\" + Path.GetFileName(strFile), true);
            if (strTitle.StartsWith("書式"))
            {
                formSettings.SetGridView1(strTitle, strDest);
            }
            else
            {
                // The preview is built from the shared copy, and its PNG is then copied to the
                // per-user folder so both folders hold the same image.
                ClsWord.CreatePreview(strDest, strFolder, strTitle);
                File.Copy(strFolder + "\\" + strTitle + "-0.png", strFolder2 + "\\" + strTitle + "-0.png", true);
                formSettings.SetGridView2(strTitle, strDest);
            }
            // 以後の保存はこのファイルの編集
            OldWordName = strDest;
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
