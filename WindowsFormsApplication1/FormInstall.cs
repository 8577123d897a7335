/*
 * Checks the Windows and Office versions when the form loads and fills the two version combo
 * boxes. It also reads any existing settings.txt and Users.txt under the new system root to
 * prefill the paths and users, and it locks the install button if those settings exist. The
 * install click validates the input, creates the data folders and grants the current account full
 * control, then runs the bundled add-in setup through AddinOnly and waits for it. It then copies
 * the bundled data and moves each subject of the old system into the new folder layout, and
 * finally writes settings.txt and a per-user settings file. Load must run first, because it sets
 * SysRoot (used by LogWrite), SetEnv, UsersDic, InstWordVer and strOfficeBit. During a copy, the
 * fields strMess, Folder_cnt and All_Folder_cnt carry the progress text into the copy helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using WindowsFormsApplication1.MyClass;
using System.Collections;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Security.Principal;
using Microsoft.Win32;

namespace WindowsFormsApplication1
{
    public partial class FormInstall : Form
    {
        string appPath;
        string strMess;
        /// <summary>
        /// Holds the code of the subject processed last in the migration loop; that value is saved
        /// as SetEnv.CurrentKyoka. Before the loop runs it still has its default value.
        /// </summary>
        string KyokaID;
        /// <summary>
        /// The new system root plus \SysavelHS, set in Load. settings.txt, Users.txt and the
        /// install log are all resolved against it.
        /// </summary>
        string SysRoot;
        string CdPath;
        string RootPath;
        /// <summary>
        /// Office year text such as "2010", set by Load or by the Word combo box; the install click
        /// refuses to run when it is "NG".
        /// </summary>
        string WordVer;
        /// <summary>
        /// Name of the add-in setup folder under exePath. Word 2013 and 2016 both map to the
        /// Word2010 folder, so only "Word2007" and "Word2010" reach AddinOnly.
        /// </summary>
        string InstWordVer;
        /// <summary>
        /// Stays "NG" unless Load recognises the running Windows version; the install click stops
        /// while it is "NG".
        /// </summary>
        string strOS;
        bool IsVista78;
        bool IsKyokaInstaled;
        /// <summary>
        /// Result of the last AddinOnly run; the install click stops after AddinOnly when this is
        /// false.
        /// </summary>
        bool IsAddinOK;
        bool IsAddinUninstall;
        /// <summary>
        /// Set by the OS checks in Load; the Activated handler then closes the form.
        /// </summary>
        bool IsAbort;
        bool IsMathInstaled;
        bool IsScienceInstaled;
        bool bolInstErr_F;
        /// <summary>
        /// Settings object that is loaded from settings.txt when it exists, or filled with
        /// defaults, and written back at the end of a successful migration.
        /// </summary>
        ClsDB.DbSettings SetEnv;
        /// <summary>
        /// User ID to user name, loaded from Users.txt by GetUsers; a newly entered user is added
        /// before the settings are saved.
        /// </summary>
        Dictionary<string, string> UsersDic;
        /// <summary>
        /// Folder of the running executable. The setup.exe and the bundled DATA trees are resolved
        /// from it.
        /// </summary>
        string exePath;
        /// <summary>
        /// Roots of the new and old systems, the new provided-data folder, the new per-user data
        /// folder, and three per-subject paths of the old system, all set during the install click.
        /// </summary>
        string newSystemPath;
        string oldSystemPath;
        string newTkPath;
        string oldTkMondaiPath;
        string oldTkPrintPath;
        string newMyDataPath;
        string oldMyPrintPath;
        /// <summary>
        /// True when settings.txt was found in Load; in that case the install button is disabled.
        /// </summary>
        bool IsSetting;
        /// <summary>
        /// Progress counters for CopyDirectoryEX, reset for each subject. All_Folder_cnt counts
        /// every subfolder of the source tree, while Folder_cnt grows by one on each
        /// CopyDirectoryEX call, the top-level call included.
        /// </summary>
        int All_Folder_cnt;
        int Folder_cnt;
        int AllFileCount;
        int FileCount;

        /// <summary>
        /// "32" or "64". AddinOnly uses it to choose between Setup and Setup64, but only when the
        /// process itself is 64-bit.
        /// </summary>
        string strOfficeBit = "32";

        /// <summary>
        /// Size figures used by no member of this class shown here.
        /// </summary>
        double MondaiSize = 200000;
        double GazouSize = 200000;

        string Series = "";
        string User_ID = "";
        string User_Name = "";
        string User_Folder = "";

        /// <summary>
        /// One slot per subject, all zero at the start; a 1 means that subject is moved. The index
        /// matches kyokaCodes and kyokaNames.
        /// </summary>
        int[] kyokaFlags = new int[6];
        string[] kyokaCodes = { "Math", "Physical", "Chemistry", "Biology", "Earth", "Human" };
        string[] kyokaNames = { "数学", "物理", "化学", "生物", "地学", "科学と人間生活" };

        public FormInstall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs in this order: OS check, Office check, and then loading or defaulting the settings.
        /// Any OS check that fails sets IsAbort and returns before the Office check and the
        /// settings are handled, so SetEnv and UsersDic stay null in that case.
        /// </summary>
        private void FormInstall_Load(object sender, EventArgs e)
        {
            string strDir;
            // Folder of the running exe; both RootPath and exePath take this value.
            strDir = Path.GetDirectoryName(Application.ExecutablePath);
            RootPath = strDir;
            exePath = strDir;

            string strSystem;
            // New system root from ClsDB. SysRoot and the default folder texts below are built
            // from it.
            strSystem = ClsDB.GetSysavelRoot();

            SysRoot = strSystem + "\\SysavelHS";

            OperatingSystem os = System.Environment.OSVersion;

            string strver;
            strver = System.Environment.OSVersion.VersionString;
            // Starts as unsupported; only a version matched below changes strOS.
            strOS = "NG";
            IsVista78 = false;

            //OSの確認
            if (os.Platform != PlatformID.Win32NT && Type.GetType("Mono.Runtime") == null)
            {
                MessageBox.Show("このシステムは、OSが [Windows XP(SP3)/Vista/7]でないと動作いたしません。");
                IsAbort = true;
                return;
            }
            // Major version 5 covers Windows 2000 and XP, so anything older is rejected.
            if (os.Version.Major < 5)
            {
                MessageBox.Show("このシステムは、OSが [Windows XP Service Pack 3]以上でないと動作いたしません。");
                IsAbort = true;
                return;
            }
            // Version 5.0 is rejected outright, and 5.1 is accepted only with Service Pack 3. A
            // 5.2 version passes these checks with strOS still "NG", so the install click refuses
            // it later.
            if (os.Version.Major == 5)
            {
                if (os.Version.Minor < 1)
                {
                    MessageBox.Show("このシステムは、OSが [Windows XP Service Pack 3]以上でないと動作いたしません。");
                    IsAbort = true;
                    return;
                }
                if (os.Version.Minor == 1)
                {
                    // The service pack level is read from the version text rather than from the
                    // numeric fields.
                    if (strver.Contains("Service Pack 3") == false)
                    {
                        MessageBox.Show("このシステムは、OSが [Windows XP Service Pack 3]以上でないと動作いたしません。");
                        IsAbort = true;
                        return;
                    }
                    else
                    {
                        comboBoxOS.SelectedIndex = 0;
                        strOS = "XP";
                    }
                }
            }
            // For version 6.x, minor 0 to 3 pick Vista, 7, 8 and "10". A Major value of 10 is not
            // matched here, so only the product-name check below can select Windows 10 in that
            // case.
            if (os.Version.Major == 6)
            {
                if (os.Version.Minor == 0)
                {
                    comboBoxOS.SelectedIndex = 1;
                    strOS = "Vista";
                }
                if (os.Version.Minor == 1)
                {
                    comboBoxOS.SelectedIndex = 2;
                    strOS = "7";
                }
                if (os.Version.Minor == 2)
                {
                    comboBoxOS.SelectedIndex = 3;
                    strOS = "8";
                }
                if (os.Version.Minor > 2)
                {
                    comboBoxOS.SelectedIndex = 4;
                    strOS = "10";
                }
                IsVista78 = true;
            }
            string strOSName;
            // The registry product name overrides the numeric result whenever it contains "Windows
            // 10".
            strOSName = GetOSName();
            if (strOSName.IndexOf("Windows 10") >= 0)
            {
                comboBoxOS.SelectedIndex = 4;
                strOS = "10";
            }

            //Wordのバージョン確認
            InstWordVer = "NG";

            // Setting SelectedIndex here also fires comboBoxWordVer_SelectedIndexChanged, which
            // sets the same WordVer, InstWordVer and strOfficeBit values by index.
            try
            {
                VersionFinder verFinder = new VersionFinder();
                string strvars;
                strvars = verFinder.GetOfficeVersion();

                string strOfficeVer;
                // Takes the first 10 characters, which fit names such as "Office2010". A shorter
                // result throws, and the catch below then applies the Word 2010 fallback.
                strOfficeVer = strvars.Substring(0, 10);
                // The "(64 bit)" marker must appear after position 0 to count. For example,
                // "Office2016 (64 bit)" gives "64".
                if (strvars.IndexOf("(64 bit)") > 0)
                {
                    strOfficeBit = "64";
                }
                else
                {
                    strOfficeBit = "32";
                }

                switch (strOfficeVer)
                {
                    case "Office2007":
                        comboBoxWordVer.SelectedIndex = 0;
                        WordVer = "2007";
                        InstWordVer = "Word2007";
                        break;
                    case "Office2010":
                        comboBoxWordVer.SelectedIndex = 1;
                        WordVer = "2010";
                        InstWordVer = "Word2010";
                        break;
                    // Office 2013 and 2016 install the Word2010 add-in; only the combo box index
                    // differs between the 32-bit and 64-bit entries.
                    case "Office2013":
                        WordVer = "2013";
                        InstWordVer = "Word2010";
                        if (strOfficeBit == "64")
                        {
                            comboBoxWordVer.SelectedIndex = 3;
                        }
                        else
                        {
                            comboBoxWordVer.SelectedIndex = 2;
                        }
                        break;
                    case "Office2016":
                        WordVer = "2016";
                        InstWordVer = "Word2010";
                        if (strOfficeBit == "64")
                        {
                            comboBoxWordVer.SelectedIndex = 5;
                        }
                        else
                        {
                            comboBoxWordVer.SelectedIndex = 4;
                        }
                        break;
                    // An unknown version falls back to Word 2010 32-bit and asks the user to
                    // correct the choice in the combo box.
                    default:
                        string strErrMessage;
                        strErrMessage = "Wordバージョンの取得に失敗しました。　" + "\n" +
                                               "Wordバージョンプルダウンからご使用のバージョンを選択してください。";
                        MessageBox.Show(strErrMessage);
                        comboBoxWordVer.SelectedIndex = 1;
                        WordVer = "2010";
                        InstWordVer = "Word2010";
                        strOfficeBit = "32";
                        break;
                }
            }
            catch
            {
                string strErrMessage;
                strErrMessage = "Wordバージョンの取得に失敗しました。　" + "\n" +
                               "Wordバージョンプルダウンからご使用のバージョンを選択してください。";
                MessageBox.Show(strErrMessage);
                comboBoxWordVer.SelectedIndex = 1;
                WordVer = "2010";
                InstWordVer = "Word2010";
                strOfficeBit = "32";
            }

            // Both objects are created before the settings check, so later code always has a
            // non-null dictionary and settings object.
            UsersDic = new Dictionary<string, string>();
            SetEnv = new ClsDB.DbSettings();
            string test1 = "";
            string test2 = "";
            string pathSettings;

            string pathUsers;
            //設定ファイルの存在確認
            pathSettings = SysRoot + "\\settings.txt";
            pathUsers = SysRoot + "\\Users.txt";
            // An existing settings.txt means the new system is already installed. Its paths are
            // shown but locked, and the install button is disabled further down.
            if (System.IO.File.Exists(pathSettings) == true)
            {
                SetEnv = ClsDB.GetSettei("settings.txt");
                // The return code is ignored. If Users.txt fails partway, UsersDic keeps the
                // entries read up to that point.
                GetUsers(pathUsers);
                test1 = SetEnv.UserPath;
                textBoxMyPrint.Text = SetEnv.UserPath;
                test2 = SetEnv.NetworkPath;
                textBoxData.Text = SetEnv.NetworkPath;
                textBoxData.Enabled = false;
                textBoxMyPrint.Enabled = false;
                button2.Enabled = false;
                buttonData.Enabled = false;
                textBoxUserName.Enabled = false;
                comboBoxUserID.Enabled = false;

                comboBoxUserID.Items.Clear();
                // With known users, the free-text ID box is replaced by the combo box, and the
                // saved UserID is preselected if it is in the list.
                if (UsersDic.Count > 0)
                {
                    groupBox4.Text = "使用者選択";
                    labelUser.Text = "使用者IDを選択してください。";
                    textBoxUserID.Visible = false;
                    textBoxUserName.Text = SetEnv.UserName;
                    comboBoxUserID.Visible = true;
                    foreach (KeyValuePair<string, string> itm in UsersDic)
                    {
                        comboBoxUserID.Items.Add(itm.Key);
                        if (itm.Key == SetEnv.UserID)
                        {
                            comboBoxUserID.SelectedItem = itm.Key;
                        }
                    }
                }
                // The name box is editable again only when the saved name is empty.
                if (textBoxUserName.Text.Length == 0)
                {
                    textBoxUserName.Enabled = true;
                }
                IsSetting = true;
            }
            else
            {
                // No settings yet, so the default folders are derived from the new root. KyokaID
                // has not been assigned yet, so both subject fields get its default value.
                test1 = strSystem + "\\SysavelHS\\デフォルト";
                test2 = strSystem + "\\SysavelHS\\提供データ";
                textBoxMyPrint.Text = test1;
                textBoxData.Text = test2;
                SetEnv = new ClsDB.DbSettings();
                SetEnv.UserID = "";
                SetEnv.UserName = "";
                SetEnv.LocalPath = strSystem;
                SetEnv.UserPath = test1;
                SetEnv.NetworkPath = test2;
                SetEnv.CurrentKyoka = KyokaID;
                SetEnv.InstallKyoka = KyokaID;
            }

            // Installing over an existing new system is blocked; the user can only cancel.
            if (IsSetting)
            {
                string strMSG;
                strMSG = "既に新高校DBシステムがインストールされています。　" + "\n" +
                         "新DBが旧DBで上書きされるので更新できません。" + "\n" + "[キャンセル]ボタンで終了してください。";
                MessageBox.Show(strMSG);
                buttonAddin.Enabled = false;
                labelMess.Visible = false;
            }
        }

        private void buttonEnd_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Validates the user and the folders, asks for confirmation, checks that the old system
        /// exists, runs the add-in setup, then copies and moves the data and saves the settings.
        /// Every return, including the early ones, passes through the finally block, which shows
        /// and enables the buttons again.
        /// </summary>
        private void buttonAddin_Click(object sender, EventArgs e)
        {
            string NetPath = textBoxData.Text;
            string OutPath = textBoxMyPrint.Text;
            string user_id = "default";
            string user_name = "デフォルト";
            string strInstallKyoka = "";
            string strAccount;
            strAccount = Environment.UserDomainName + "\\" + Environment.UserName;


            try
            {
                string strKingName;
                strKingName = ClsDB.GetSysavelRoot();

                // The ID text box is visible only when Load found no users; otherwise the ID comes
                // from the combo box.
                if(textBoxUserID.Visible==true){
                    if (textBoxUserID.Text.Length == 0)
                    {
                        MessageBox.Show("使用者IDを登録してください！");
                        textBoxUserID.Focus();
                        return;
                    }
                    // Only the length is checked here; the characters are not limited to letters
                    // and digits.
                    if (textBoxUserID.Text.Length > 10)
                    {
                        MessageBox.Show("使用者IDは英数字10文字までです！");
                        textBoxUserID.Focus();
                        return;
                    }
                    user_id = textBoxUserID.Text;
                }else{
                    user_id = comboBoxUserID.Text;
                }
                User_ID = user_id;
                if (textBoxUserName.Text.Length == 0)
                {
                    MessageBox.Show("使用者名を登録してください！");
                    textBoxUserName.Focus();
                    return;
                }
                user_name = textBoxUserName.Text;
                User_Name = user_name;

                // These two checks use the values Load and the Word combo box set.
                if (strOS == "NG")
                {
                    MessageBox.Show("OS が適切でありません！");
                    return;
                }

                if (WordVer == "NG")
                {
                    MessageBox.Show("Wordのバージョンが適切でありません！");
                    return;
                }
                if (NetPath.Length < 1)
                {
                    MessageBox.Show("提供問題データのインストールフォルダを選択してください。");
                    return;
                }
                // A CreateDirectory failure throws into the outer catch. The re-check reports a
                // folder that still does not exist after this point.
                if (Directory.Exists(NetPath) == false)
                {
                    Directory.CreateDirectory(NetPath);
                    AddDirectorySecurity(NetPath, strAccount);
                }
                if (Directory.Exists(NetPath) == false)
                {
                    string strerrMessage;
                    strerrMessage = NetPath + Environment.NewLine + "提供問題データのインストールフォルダに接続できません！";
                    MessageBox.Show(strerrMessage);
                    return;
                }
                if (Directory.Exists(OutPath) == false)
                {
                    Directory.CreateDirectory(OutPath);
                    AddDirectorySecurity(OutPath, strAccount);
                }
                if (Directory.Exists(OutPath) == false)
                {
                    string strerrMessage;
                    strerrMessage = OutPath + Environment.NewLine + "マイデータのインストールフォルダを作成できません！";
                    MessageBox.Show(strerrMessage);
                    return;
                }
                string strMsg;
                strMsg = "新アドインをインストールすると、旧バージョンのデータも取り込みます。" + Environment.NewLine + "青葉書房DBアドインをインストールしますか？";
                DialogResult MsgResult;
                MsgResult = MessageBox.Show(strMsg, "確認", MessageBoxButtons.YesNo);
                if (MsgResult == DialogResult.No)
                {
                    return;
                }

                // Example: OutPath "D:\Data" with user "taro" gives newMyDataPath
                // "D:\Data\SysavelDB\taro". NetPath "X:\P" gives newTkPath
                // "X:\P\SysavelDB\SysavelHS".
                newSystemPath = strKingName;
                oldSystemPath = ClsDB.GetSysavelRootOld();
                newTkPath = NetPath + "\\SysavelDB\\SysavelHS";
                newMyDataPath = OutPath + "\\SysavelDB\\" + User_ID;
                string strFileCheck;
                // The old Configure.sdf must exist before any file is changed; without it nothing
                // is installed.
                strFileCheck = oldSystemPath + "\\SysavelHS\\Configure.sdf";
                if (System.IO.File.Exists(strFileCheck) == false)
                {
                    MessageBox.Show("旧バージョンがインストールされていません！", "確認",
              System.Windows.Forms.MessageBoxButtons.OK);
                    return;
                }

                // Hides and disables the buttons while the long copy runs; the finally block
                // restores them.
                buttonEnd.Visible = false;
                buttonData.Visible = false;
                button2.Visible = false;
                buttonAddin.Enabled = false;
                this.Refresh();


                // Runs the add-in setup and blocks until it exits.
                AddinOnly();
                toolStripStatusLabel1.Text = "";
                toolStripProgressBar1.Value = 0;
                if (IsAddinOK == false)
                {//アドインインストール失敗
                    return;
                }
                toolStripStatusLabel1.Text = "新アドインをインストールしました。";
                toolStripProgressBar1.Value = 0;
                this.Refresh();
                string strsKaki;
                //各種ディレクトリの作成
                strsKaki = newSystemPath + "\\SysavelHS";
                if (Directory.Exists(strsKaki) == false)
                {
                    Directory.CreateDirectory(strsKaki);
                }
                // Access is granted even when the folder already existed.
                AddDirectorySecurity(strsKaki, strAccount);
                string sourceDirName;
                string destDirName;
                // The bundled DATA\SysavelHS tree is laid down first, and the old Configure.sdf
                // then overwrites the bundled one.
                sourceDirName = exePath + "\\DATA\\SysavelHS";
                destDirName = strsKaki + "\\";
                CopyDirectory(sourceDirName, destDirName, true);

                sourceDirName = oldSystemPath + "\\SysavelHS\\Configure.sdf";
                destDirName = newSystemPath + "\\SysavelHS\\Configure.sdf";
                if (System.IO.File.Exists(sourceDirName) == false)
                {
                    MessageBox.Show("旧バージョンがインストールされていません！", "確認",
              System.Windows.Forms.MessageBoxButtons.OK);
                    return;
                }
                System.IO.File.Copy(sourceDirName, destDirName, true);
                AddFileSecurity(destDirName, strAccount,
                                System.Security.AccessControl.FileSystemRights.FullControl,
                                System.Security.AccessControl.AccessControlType.Allow);


                // The bundled provided-data tree goes into newTkPath.
                if (Directory.Exists(newTkPath) == false)
                {
                    Directory.CreateDirectory(newTkPath);
                    AddDirectorySecurity(newTkPath, strAccount);
                }




                //提供データフォルダへコピー
                sourceDirName = exePath + "\\DATA\\提供データ";
                destDirName = newTkPath + "\\";
                CopyDirectory(sourceDirName, destDirName, true);

                //マイデータフォルダの作成
                if (Directory.Exists(newMyDataPath) == false)
                {
                    Directory.CreateDirectory(newMyDataPath);
                    AddDirectorySecurity(newMyDataPath, strAccount);
                }
                //旧バージョンデータの取り込み
                DataTable dtb;
                // Each row's "code" should be one of the six codes in kyokaCodes. Any other code
                // is ignored by the switch.
                dtb = ClsDB.GetDataSetInstallKyoka();
                // Subject rows come from ClsDB. The first loop only decides which subjects to
                // move; the second loop does the copying.
                int intCnt = dtb.Rows.Count;

                for (int j = 0; j < intCnt; j++)
                {
                    //旧インストールフォルダの存在確認
                    string strkyoka;
                    strkyoka = dtb.Rows[j]["code"].ToString();
                    switch (strkyoka)
                    {
                        case "Math":
                            kyokaFlags[0] = 1;
                            break;
                        case "Physical":
                            kyokaFlags[1] = 1;
                            break;
                        case "Chemistry":
                            kyokaFlags[2] = 1;
                            break;
                        case "Biology":
                            kyokaFlags[3] = 1;
                            break;
                        case "Earth":
                            kyokaFlags[4] = 1;
                            break;
                        case "Human":
                            kyokaFlags[5] = 1;
                            break;
                        default:
                            break;
                    }

                    string tstfolderPath;
                    tstfolderPath = oldSystemPath + "\\SysavelHS\\" + strkyoka + "\\Repository.sdf";
                    if (System.IO.File.Exists(tstfolderPath) == false)
                    {
                        // This clears the subject's own slot, so a subject whose Repository.sdf is
                        // missing is not moved. A code outside kyokaCodes has no slot to clear.
                        int intSlot = Array.IndexOf(kyokaCodes, strkyoka);
                        if (intSlot >= 0)
                        {
                            kyokaFlags[intSlot] = 0;
                        }
                        string strForErrMessage;
                        // Called for a subject with no old Repository.sdf. The returned message is
                        // not shown to the user.
                        strForErrMessage = ClsDB.SetKyokaUnInstalled2(strkyoka);
                    }
                }
                // Only subjects whose flag is still 1 are moved. Each slot i matches
                // kyokaCodes[i] (folder code) and kyokaNames[i] (display name), so all three
                // arrays must keep the same order and length.
                for (int i = 0; i < kyokaCodes.Length; i++)
                {
                    if (kyokaFlags[i] == 1)
                    {
                        // A fresh exclusion list for each subject. MyData is excluded from the
                        // question copy because it goes to the user's folder below; five more
                        // names are added before the system-folder copy.
                        ArrayList alExFolder = new ArrayList();
                        string str1, strKyokaCode;
                        strKyokaCode = kyokaCodes[i];
                        KyokaID = strKyokaCode;
                        // Builds a pipe-separated list, for example "Math|Chemistry", which is
                        // saved as InstallKyoka.
                        if (strInstallKyoka == "")
                        {
                            strInstallKyoka = strKyokaCode;
                        }
                        else
                        {
                            strInstallKyoka = strInstallKyoka + "|" + strKyokaCode;
                        }

                        //提供データフォルダのコピー
                        oldTkMondaiPath = ClsDB.GetPathNameOld(strKyokaCode, "question");
                        oldTkPrintPath = ClsDB.GetPathNameOld(strKyokaCode, "print");
                        oldMyPrintPath = ClsDB.GetPathNameOld(strKyokaCode, "my_print");

                        // The bundled per-subject data is copied first, and the old question tree
                        // is then copied into its _問題 subfolder. CopyDirectory logs and swallows
                        // its own errors, including a missing source.
                        sourceDirName = exePath + "\\DATA\\TEIKYODATA\\" + strKyokaCode;
                        destDirName = newTkPath + "\\" + strKyokaCode;
                        if (Directory.Exists(destDirName) == false)
                        {
                            Directory.CreateDirectory(destDirName);
                            AddDirectorySecurity(destDirName, strAccount);
                        }
                        CopyDirectory(sourceDirName, destDirName, true);
                        str1 = "MyData";
                        alExFolder.Add(str1);

                        sourceDirName = oldTkMondaiPath;
                        destDirName = newTkPath + "\\" + strKyokaCode + "\\" + strKyokaCode + "_問題";

                        // Counts every subfolder for the [n/total] progress display.
                        // GetDirectories throws here if the old question path is missing.
                        All_Folder_cnt = Directory.GetDirectories(sourceDirName, "*", SearchOption.AllDirectories).Count();
                        // Prefix of the status text shown by both copy helpers.
                        strMess = kyokaNames[i] + "提供問題フォルダ";
                        Folder_cnt = 0;
                        // This throws if the old question path does not exist; the handler below
                        // shows the message and stops the migration.
                        CopyDirectoryEX(sourceDirName, destDirName, true, alExFolder);

                        //新システムフォルダへのコピー
                        sourceDirName = oldSystemPath + "\\SysavelHS\\" + strKyokaCode;
                        destDirName = newSystemPath + "\\SysavelHS\\" + strKyokaCode;
                        if (Directory.Exists(destDirName) == false)
                        {
                            Directory.CreateDirectory(destDirName);
                            AddDirectorySecurity(destDirName, strAccount);
                        }
                        str1 = "myprint";
                        alExFolder.Add(str1);
                        str1 = "myquestion";
                        alExFolder.Add(str1);
                        str1 = strKyokaCode + "_問題";
                        alExFolder.Add(str1);
                        str1 = strKyokaCode + "_プリント";
                        alExFolder.Add(str1);
                        str1 = strKyokaCode + "_マイプリント";
                        alExFolder.Add(str1);

                        CopyDirectoryEX(sourceDirName, destDirName, true, alExFolder);

                        //Repository.sdfをCurrentフォルダへコピー
                        destDirName = newSystemPath + "\\SysavelHS\\" + strKyokaCode;

                        string tempstr;
                        string sourceFileName;
                        string destFileName;
                        // The old Repository.sdf is copied three times: to Current, to the subject
                        // folder, and to the user's folder below.
                        tempstr = destDirName + "\\Current";
                        if (Directory.Exists(tempstr) == false)
                        {
                            Directory.CreateDirectory(tempstr);
                            AddDirectorySecurity(tempstr, strAccount);
                        }
                        sourceFileName = sourceDirName + "\\Repository.sdf";
                        destFileName = tempstr + "\\Repository.sdf";
                        System.IO.File.Copy(sourceFileName, destFileName, true);

                        destFileName = destDirName + "\\Repository.sdf";
                        System.IO.File.Copy(sourceFileName, destFileName, true);
                        string strMyDbPath;
                        // SQL Server Compact connection string with an empty password.
                        // DeleteTeikyoMyDB gets flag 1 for this subject-level copy and 0 for the
                        // user copy below.
                        strMyDbPath = "Data Source=" + destDirName + "\\Repository.sdf;Password=;" +
                                          "Persist Security Info=False";
                        ClsDB.DeleteTeikyoMyDB(strMyDbPath, 1);


                        // Per-user folder inside the subject system folder. It receives the names
                        // and templates folders copied from the subject folder.
                        tempstr = destDirName + "\\" + User_ID;
                        if (Directory.Exists(tempstr) == false)
                        {
                            Directory.CreateDirectory(tempstr);
                            AddDirectorySecurity(tempstr, strAccount);
                        }
                        //names,templatesのコピー
                        destFileName = tempstr + "\\names";
                        sourceFileName = destDirName + "\\names";
                        CopyDirectory(sourceFileName, destFileName, true);

                        destFileName = tempstr + "\\templates";
                        sourceFileName = destDirName + "\\templates";
                        CopyDirectory(sourceFileName, destFileName, true);

                        sourceFileName = sourceDirName + "\\Repository.sdf";
                        destFileName = tempstr + "\\Repository.sdf";
                        System.IO.File.Copy(sourceFileName, destFileName, true);
                        AddFileSecurity(destFileName, strAccount,
                                        System.Security.AccessControl.FileSystemRights.FullControl,
                                        System.Security.AccessControl.AccessControlType.Allow);

                        string strDataPath;
                        strDataPath = "Data Source=" + tempstr + "\\Repository.sdf;Password=;" +
                                          "Persist Security Info=False";
                        ClsDB.DeleteTeikyoMyDB(strDataPath, 0);

                        //マイデータフォルダへのコピー
                        tempstr = newMyDataPath + "\\" + strKyokaCode;
                        if (Directory.Exists(tempstr) == false)
                        {
                            Directory.CreateDirectory(tempstr);
                            AddDirectorySecurity(tempstr, strAccount);
                        }
                        destDirName = tempstr + "\\" + strKyokaCode + "_問題\\MyData";
                        sourceDirName = oldTkMondaiPath + "\\MyData";
                        CopyDirectory(sourceDirName, destDirName, true);
                        destDirName = tempstr + "\\" + strKyokaCode + "_プリント\\MyData";
                        sourceDirName = oldTkPrintPath + "\\MyData";
                        CopyDirectory(sourceDirName, destDirName, true);
                        destDirName = tempstr + "\\" + strKyokaCode + "_マイプリント";
                        sourceDirName = oldMyPrintPath;
                        CopyDirectory(sourceDirName, destDirName, true);
                    }
                }
                // Saved settings take the entered paths, the subject list built above, and B5
                // print templates.
                SetEnv.UserID = User_ID;
                SetEnv.UserName = User_Name;
                SetEnv.LocalPath = strKingName;
                SetEnv.UserPath = OutPath;
                SetEnv.NetworkPath = NetPath;
                SetEnv.CurrentKyoka = KyokaID;
                SetEnv.InstallKyoka = strInstallKyoka;
                SetEnv.PrintTemplate_M = "B5";
                SetEnv.PrintTemplate_S = "B5";
                // A new ID is added; an existing ID keeps its old name in the dictionary.
                if (UsersDic.ContainsKey(User_ID) == false)
                {
                    UsersDic.Add(User_ID, User_Name);
                }
                // The same settings are written twice: to settings.txt and to a file named by the
                // ID, for example "taro.txt".
                ClsDB.SetSettei("settings.txt", NetPath, SetEnv, UsersDic);
                string strUser_FileName;
                strUser_FileName = User_ID + ".txt";
                ClsDB.SetSettei(strUser_FileName, NetPath, SetEnv, UsersDic);


                toolStripStatusLabel1.Text = "旧バージョンデータを取り込み完了！";
                toolStripProgressBar1.Value = 0;
                buttonEnd.Text = "終　了";
                this.Refresh();
            }
            catch (Exception err)
            {
                // Any exception stops the migration where it is. The folders and files copied so
                // far stay in place.
                MessageBox.Show(err.Message);
            }
            finally
            {
                // Runs on success, failure and early return alike, so the install button can be
                // pressed again.
                buttonEnd.Visible = true;
                buttonData.Visible = true;
                button2.Visible = true;
                buttonAddin.Enabled = true;
            }
        }

        /// <summary>
        /// Builds the path of the bundled setup.exe and runs it, then sets IsAddinOK from its exit
        /// code.
        /// </summary>
        private void AddinOnly()
        {
            toolStripStatusLabel1.Text = "青葉書房DBアドインをインストール中です。";
            toolStripProgressBar1.Value = 0;
            this.Refresh();

            string strSubDir;

            strSubDir = InstWordVer;
            strSubDir = strSubDir.Replace(" ", "");

            #region 32・32
            string strSetUp;
            // Example: exePath "C:\Inst", InstWordVer "Word2010", a 64-bit process and 64-bit
            // Office give C:\Inst\Word2010\Setup64\setup.exe. A 32-bit process always uses Setup.
            if (Environment.Is64BitProcess == true)
            {
                if (strOfficeBit == "64")
                {
                    strSetUp = exePath + "\\" + strSubDir + "\\Setup64\\setup.exe";
                }
                else
                {
                    strSetUp = exePath + "\\" + strSubDir + "\\Setup\\setup.exe";
                }
            }
            else
            {
                strSetUp = exePath + "\\" + strSubDir + "\\Setup\\setup.exe";
            }
            #endregion
            try
            {
                // A missing setup.exe throws here and ends up in the catch below, which is the
                // same failure path.
                Process process = System.Diagnostics.Process.Start(strSetUp);
                // This blocks the UI thread until setup exits. A setup that fails or is cancelled
                // exits with a code other than 0, and that counts as a failure.
                process.WaitForExit();
                int intExitCode = process.ExitCode;
                toolStripProgressBar1.Value = 0;
                process.Close();
                process.Dispose();
                if (intExitCode != 0)
                {
                    // A non-zero exit code is turned into an exception so it shares the failure
                    // handling below.
                    throw new Exception();
                }
                IsAddinOK = true;
                toolStripStatusLabel1.Text = "";
                toolStripProgressBar1.Value = 0;

            }
            catch
            {
                MessageBox.Show("青葉書房DBアドインのインストールに失敗しました。");
                LogWrite("青葉書房DBアドインのインストールに失敗しました。");
                IsAddinOK = false;
            }
        }

        /// <summary>
        /// Recursively copies one folder tree. Every step is logged, and each file is tried up to
        /// six times before it is skipped. Any other error is logged and ends this call without
        /// being passed on, so callers continue.
        /// </summary>
        private void CopyDirectory(string stSourcePath, string stDestPath, bool bOverwrite)
        {
            LogWrite("ディレクトリコピーIN");
            LogWrite("元ディレクトリ：" + stSourcePath);
            LogWrite("先ディレクトリ：" + stDestPath);
            try
            {
                //ディレクトリが存在しない場合はフォルダを作成
                if (System.IO.Directory.Exists(stDestPath) == false)
                {
                    LogWrite("ディレクトリ作成");
                    System.IO.Directory.CreateDirectory(stDestPath);

                    //リードオンリーが設定されている場合はその属性を解除
                    LogWrite("リードオンリー解除");
                    // The new directory takes the source directory's attributes with the ReadOnly
                    // bit cleared.
                    System.IO.File.SetAttributes(
                        stDestPath,
                        System.IO.File.GetAttributes(stSourcePath) &
                        ~System.IO.FileAttributes.ReadOnly);

                    //「上書きする」で処理
                    bOverwrite = true;
                }
                //ファイルのコピー
                if (bOverwrite == true)
                {
                    int int_Count;
                    int int_i;
                    int Ret_Count;
                    // Total file count for the "(i/n)" part of the status text.
                    int_Count = System.IO.Directory.GetFiles(stSourcePath).Length;
                    int_i = 0;
                    Ret_Count = 0;
                    bool blnMoji;
                    string strOutFilePath;
                    foreach (string str in System.IO.Directory.GetFiles(stSourcePath))
                    {
                        int_i += 1;
                        strOutFilePath = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(str));
                        Ret_Count = 0;
                        blnMoji = false;
                        // Ret_Count rises by one per attempt, and the loop repeats while it is at
                        // most 5 and the copy failed, so a file that keeps failing is tried six
                        // times.
                        do
                        {
                            try
                            {
                                blnMoji = false;
                                System.IO.File.Copy(str, strOutFilePath, true);
                                toolStripStatusLabel1.Text = strMess +
                                    "コピー中です。（" + int_i.ToString() + "/" + int_Count.ToString() + "）";
                                statusStrip1.Refresh();
                            }
                            catch (Exception ex)
                            {
                                blnMoji = true;
                                LogWrite(ex.Message);
                                LogWrite(str + " のコピーに失敗しました。");
                            }
                            Ret_Count += 1;
                        } while (Ret_Count <= 5 && blnMoji != false);
                        if (blnMoji == true)
                        {
                            LogWrite(str + " のコピーに失敗しました。");
                            continue;
                        }
                        //リードオンリーが設定されている場合はその属性を解除
                        System.IO.FileAttributes attr = System.IO.File.GetAttributes(str);
                        string strSakiFilePath;
                        // The destination path comes from text replacement. For example,
                        // C:\A\x.txt with source C:\A and destination D:\B gives D:\B\x.txt.
                        strSakiFilePath = str.Replace(stSourcePath, stDestPath);
                        // A file whose copy failed was skipped above, so the destination exists.
                        System.IO.File.SetAttributes(strSakiFilePath, attr & ~System.IO.FileAttributes.ReadOnly);
                    }
                }
                //再帰を使用してサブフォルダもコピー
                foreach (string str in System.IO.Directory.GetDirectories(stSourcePath))
                {
                    string str2 = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(str));
                    CopyDirectory(str, str2, true);
                }
            }
            catch (Exception ex)
            {
                // Errors such as a missing source folder are logged here. The caller is not told
                // and carries on.
                LogWrite(ex.Message);
            }
        }

        /// <summary>
        /// Works like CopyDirectory, but skips any file or folder that IsExFolder matches against
        /// ExList. Its status text adds the folder counter, and it lets the window repaint on each
        /// file. A file that still fails after six attempts is logged and also shown in a message
        /// box. Other errors are shown in a message box and end only the current call.
        /// </summary>
        public void CopyDirectoryEX(string stSourcePath, string stDestPath
                                            , bool bOverwrite, ArrayList ExList)
        {
            try
            {
                // Counts this call for the [Folder_cnt/All_Folder_cnt] display, so the top-level
                // call counts too.
                Folder_cnt += 1;
                //ディレクトリが存在しない場合はフォルダを作成
                if (System.IO.Directory.Exists(stDestPath) == false)
                {
                    System.IO.Directory.CreateDirectory(stDestPath);
                    //リードオンリーが設定されている場合はその属性を解除
                    System.IO.File.SetAttributes(
                        stDestPath,
                        System.IO.File.GetAttributes(stSourcePath) &
                        ~System.IO.FileAttributes.ReadOnly);

                    //「上書きする」で処理
                    bOverwrite = true;
                }
                //ファイルのコピー
                if (bOverwrite == true)
                {
                    int int_Count;
                    int int_i;
                    int Ret_Count;
                    int_Count = System.IO.Directory.GetFiles(stSourcePath).Length;
                    int_i = 0;
                    Ret_Count = 0;
                    bool IsMoji;
                    string strOutFilePath;
                    foreach (string str in System.IO.Directory.GetFiles(stSourcePath))
                    {
                        // Files are checked against the same exclusion list as folders, and files
                        // named Thumbs.db are skipped.
                        if (!IsExFolder(str, ExList))
                        {
                            int_i += 1;
                            strOutFilePath = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(str));
                            Ret_Count = 0;
                            IsMoji = false;
                            do
                            {
                                try
                                {
                                    IsMoji = false;
                                    System.IO.File.Copy(str, strOutFilePath, true);
                                    toolStripStatusLabel1.Text = strMess + "［" + Folder_cnt + "/" + All_Folder_cnt + "］をコピー中です。（" +
                                        int_i.ToString() + "/" + int_Count.ToString() + "）";
                                    this.statusStrip1.Refresh();
                                    // Processes pending window messages so the form repaints
                                    // during long copies; the caller hid or disabled the install,
                                    // cancel and folder buttons beforehand.
                                    Application.DoEvents();
                                }
                                catch (Exception)
                                {
                                    IsMoji = true;
                                }
                                Ret_Count += 1;
                            } while (Ret_Count <= 5 && IsMoji != false);
                            if (IsMoji == true)
                            {
                                LogWrite(str + " のコピーに失敗しました。");
                                MessageBox.Show(str + " のコピーに失敗しました。");
                                continue;
                            }
                            //リードオンリーが設定されている場合はその属性を解除
                            System.IO.FileAttributes attr = System.IO.File.GetAttributes(str);
                            string strSakiFilePath;
                            strSakiFilePath = str.Replace(stSourcePath, stDestPath);
                            System.IO.File.SetAttributes(strSakiFilePath, attr & ~System.IO.FileAttributes.ReadOnly);
                        }
                    }
                }
                //再帰を使用してサブフォルダもコピー
                foreach (string str in System.IO.Directory.GetDirectories(stSourcePath))
                {
                    // Excluded subfolders are skipped together with everything below them.
                    if (!IsExFolder(str, ExList))
                    {
                        string str2 = System.IO.Path.Combine(stDestPath, System.IO.Path.GetFileName(str));
                        CopyDirectoryEX(str, str2, true, ExList);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error ends only this level of the copy; the parent call goes on with its
                // remaining subfolders.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the full path contains "Thumbs.db" (case-sensitive), or when the last
        /// path segment matches any list entry without regard to case. For example,
        /// C:\old\Math\MyPrint matches "myprint".
        /// </summary>
        public static bool IsExFolder(string inFolder, ArrayList ExList)
        {
            bool Chk = false;
            if (inFolder.Contains("Thumbs.db"))
            {
                return true;
            }
            string filefolder = Path.GetFileName(inFolder);
            for (int i = 0; i < ExList.Count; i++)
            {
                string strExFolder = (string)ExList[i];
                if (filefolder.ToUpper() == strExFolder.ToUpper())
                {
                    return true;
                }
            }
            return Chk;
        }

        /// <summary>
        /// Deletes every file in the tree and removes all subfolders, but keeps stSourcePath
        /// itself. A file that cannot be deleted is logged. A subfolder that cannot be removed
        /// stops the rest of that level without any message.
        /// </summary>
        private void DeleteDirectory(string stSourcePath)
        {
            try
            {
                //ファイルのみ削除
                foreach (string path in System.IO.Directory.GetFiles(stSourcePath))
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch
                    {
                        LogWrite(path + " の削除に失敗しました。");
                    }
                }
                //再帰を使用してサブフォルダも削除
                foreach (string path in System.IO.Directory.GetDirectories(stSourcePath))
                {
                    DeleteDirectory(path);
                    //削除
                    System.IO.Directory.Delete(path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies one file with overwrite, then gives the copy the source's attributes without
        /// ReadOnly. Any failure is only logged.
        /// </summary>
        private void CopyAFile(string strSorce, string strDest)
        {
            try
            {
                System.IO.File.Copy(strSorce, strDest, true);
                System.IO.FileAttributes attr = System.IO.File.GetAttributes(strSorce);
                System.IO.File.SetAttributes(strDest, attr & ~System.IO.FileAttributes.ReadOnly);
            }
            catch
            {
                LogWrite(strSorce + " のコピーに失敗しました。");
            }
        }

        private void LogWrite(string strLine)
        {
            string filePath;
            // The log goes to the new system root computed in FormInstall_Load, made here if a
            // first install has not made it yet. Any write failure here throws into the caller.
            System.IO.Directory.CreateDirectory(SysRoot);
            // Each call opens the file for appending in Shift_JIS, writes one line and closes it.
            filePath = SysRoot + "\\InstallLOg.txt";
            System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath, true,
                                                System.Text.Encoding.GetEncoding("shift_jis"));
            writer.WriteLine(strLine);
            writer.Close();
        }

        /// <summary>
        /// Moves the bar up by one and wraps from above 99 back to 1, for example 99 to 100 and
        /// then 100 to 1. On the wrap it also activates and repaints the form.
        /// </summary>
        private void ProgressBar()
        {
            if (toolStripProgressBar1.Value > 99)
            {
                toolStripProgressBar1.Value = 1;
                this.Activate();
                this.Refresh();
                System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                toolStripProgressBar1.Value += 1;
            }

        }

        //指定されたファイルにアクセス権を追加する
        public static void AddFileSecurity(string fileName, string account,
                                           FileSystemRights rights,
                                           AccessControlType controlType)
        {
            // Adds an allow or deny rule for the account to the file's existing rules. Any
            // failure, such as an unknown account, is ignored without notice.
            try
            {
                //ファイルのFileSecurityを取得する
                FileSecurity fs = System.IO.File.GetAccessControl(fileName);
                //指定されたアクセス権をユーザに与えるFileSystemAccessRuleを作成する
                FileSystemAccessRule rule =
                               new FileSystemAccessRule(
                                    account,
                                    rights,
                                    controlType
                                    );
                //FileSecurityにアクセス権を追加する
                fs.AddAccessRule(rule);
                //アクセス権をファイルに設定する
                System.IO.File.SetAccessControl(fileName, fs);
            }
            catch (Exception)
            {
            }
        }

        //指定されたディレクトリにアクセス権を追加する
        public static void AddDirectorySecurity(string szPath, string userName)
        {
            // The rule carries container and object inheritance, so files and folders created
            // later under this folder also give the account full control. Failures are ignored.
            try
            {
                //ディレクトリのDirectorySecurityを取得する
                DirectorySecurity ds = Directory.GetAccessControl(szPath, AccessControlSections.All);
                //フルコントロール権を指定ユーザに与えるFileSystemAccessRuleを作成する
                FileSystemAccessRule rule = new FileSystemAccessRule(userName,
                                           FileSystemRights.FullControl,
                                           InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                           PropagationFlags.None,
                                           AccessControlType.Allow);
                //DirectorySecurityにアクセス権を追加する
                ds.AddAccessRule(rule);
                //アクセス権をディレクトリに設定する
                Directory.SetAccessControl(szPath, ds);
            }
            catch (Exception)
            {
            }
        }

        private void FormInstall_Activated(object sender, EventArgs e)
        {
            // Load cannot close the form itself, so Load sets IsAbort and the first activation
            // closes it.
            if (IsAbort)
            {
                this.Close();
            }
        }

        private string GetOSName()
        {
            // Returns the registry ProductName, or an empty string when the key is missing or
            // reading it fails; Load only checks whether it contains "Windows 10".
            const string ExpKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string ret = "";
            try
            {
                Microsoft.Win32.RegistryKey OSKey =
Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ExpKey, false);
                if (OSKey != null)
                {
                    ret = (string)(OSKey.GetValue("ProductName", ""));
                    return ret;
                }
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Fills UsersDic from lines of the form "id|name", for example "taro|Taro" becomes the key
        /// "taro" with the value "Taro". Empty lines are skipped. It returns 0 on success and -1 on
        /// any error, such as a missing file, a line without "|" or a repeated ID. The dictionary
        /// is cleared first, so on failure it holds only the lines read before the error.
        /// </summary>
        private int GetUsers(string filename)
        {
            string str;
            string[] arrs;

            UsersDic.Clear();
            try
            {
                System.IO.StreamReader cReader
                            = new System.IO.StreamReader(filename, System.Text.Encoding.GetEncoding("Shift_JIS"));
                try
                {
                    while ((str = cReader.ReadLine()) != null)
                    {
                        if (str.Length > 0)
                        {
                            arrs = str.Split('|');
                            UsersDic.Add(arrs[0], arrs[1]);
                        }
                    }
                }
                finally
                {
                    if (cReader != null)
                    {
                        ((IDisposable)cReader).Dispose();
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The indexes follow the order of the combo box items. This handler also runs when Load
        /// sets SelectedIndex, and a manual choice overrides what Load detected, including the bit
        /// width.
        /// </summary>
        private void comboBoxWordVer_SelectedIndexChanged(object sender, EventArgs e)
        {
            int intIndex;
            intIndex = comboBoxWordVer.SelectedIndex;
            switch (intIndex)
            {
                case 0:// Word2007
                    WordVer = "2007";
                    InstWordVer = "Word2007";
                    strOfficeBit = "32";
                    break;
                case 1:// Word2010
                    WordVer = "2010";
                    InstWordVer = "Word2010";
                    strOfficeBit = "32";

                    break;
                case 2:// Word2013
                    WordVer = "2013";
                    InstWordVer = "Word2010";
                    strOfficeBit = "32";

                    break;
                case 3:// Word2013(64)
                    WordVer = "2013";
                    InstWordVer = "Word2010";
                    strOfficeBit = "64";
                    break;
                case 4:// Word2016
                    WordVer = "2016";
                    InstWordVer = "Word2010";
                    strOfficeBit = "32";
                    break;
                case 5:// Word2016（64)
                    WordVer = "2016";
                    InstWordVer = "Word2010";
                    strOfficeBit = "64";
                    break;
            }
        }

        private void textBoxUserName_Leave(object sender, EventArgs e)
        {
            string strSystem;
            // The root is read again on each leave, and SetEnv.LocalPath is updated to it.
            strSystem = ClsDB.GetSysavelRoot();

            string strDefaultFolder;
            strDefaultFolder = strSystem + "\\SysavelHS\\" + "デフォルト";
            SetEnv.LocalPath = strSystem;
            // The default my-data path follows the entered user name, for example
            // ...\SysavelHS\デフォルト becomes ...\SysavelHS\Taro. A path the user chose is left
            // alone.
            if (textBoxUserName.Text.Length > 0 && textBoxMyPrint.Text == strDefaultFolder)
            {
                textBoxMyPrint.Text = SetEnv.LocalPath + "\\SysavelHS\\" + textBoxUserName.Text;
            }
        }

        private void buttonData_Click(object sender, EventArgs e)
        {
            DialogResult result;
            string strStartFolder;
            // The placeholder text or an empty box starts the dialog at a fixed folder; otherwise
            // it starts at the current path.
            if (textBoxData.Text == "インストールされていません！" || textBoxData.Text.Length == 0)
            {
                strStartFolder = @"C:\Documents and Settings";
            }
            else
            {
                strStartFolder = textBoxData.Text;
            }
            folderBrowserDialog1.SelectedPath = strStartFolder;
            folderBrowserDialog1.Description = "問題データをインストールするフォルダを選択してください。";
            folderBrowserDialog1.ShowNewFolderButton = true;

            result = folderBrowserDialog1.ShowDialog();

            if (result == DialogResult.OK)
            {
                textBoxData.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult result;
            string strStartFolder;
            // Uses the same rule as buttonData_Click for the folder the dialog starts at.
            if (textBoxMyPrint.Text == "インストールされていません！" || textBoxMyPrint.Text.Length == 0)
            {
                strStartFolder = @"C:\Documents and Settings";
            }
            else
            {
                strStartFolder = textBoxMyPrint.Text;
            }
            folderBrowserDialog1.SelectedPath = strStartFolder;
            folderBrowserDialog1.Description = "マイプリントデータを保存するフォルダを選択してください。";
            folderBrowserDialog1.ShowNewFolderButton = true;

            result = folderBrowserDialog1.ShowDialog();

            if (result == DialogResult.OK)
            {
                string strpath;
                // A chosen folder that already has a マイプリント subfolder is rejected, and the text
                // box keeps its old value.
                strpath = folderBrowserDialog1.SelectedPath + "\\マイプリント";
                if (System.IO.Directory.Exists(strpath))
                {
                    MessageBox.Show("既に別の教科の「マイプリント」フォルダが存在します。" + "\n" +
                                                     "別のフォルダを指定してください！");
                    return;
                }

                textBoxMyPrint.Text = folderBrowserDialog1.SelectedPath;
            }
        }

    }
}
