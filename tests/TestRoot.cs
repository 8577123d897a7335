/*
 * Provides the shared fixtures for the settings-dialog tests: a temporary installation,
 * message-box answering and dialog driving. TestRoot lays out folders, copies the shipped
 * databases and replaces the static Globals.ThisAddIn. Because tests share that state, parallel
 * test runs are turned off for the assembly. AddIn.Open writes settings.txt and Users.txt into the
 * root, starts a new add-in and clicks the ribbon's settings button. Answer and Pick then use
 * WinForms timers to reply to the modal boxes and folder dialogs opened on the same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CalriTix;
using Mono.Data.Sqlite;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A root laid out as the installer leaves it, in a temporary folder, from the shipped schema:
    /// SysavelHS\Configure.sdf, settings.txt, Users.txt and, per subject, Repository.sdf in the subject,
    /// Current and user folders. Globals.ThisAddIn points ClsDB's root here.
    /// </summary>
    public sealed class TestRoot : IDisposable
    {
        /// <summary>
        /// The data folder beside the test assembly, found by turning its CodeBase URI into a local
        /// path.
        /// </summary>
        public static readonly string Data = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestRoot).Assembly.CodeBase).LocalPath), "data");

        public readonly string Root, Sys, Net, Out;
        public const string User = "u01";

        public TestRoot(params string[] subjects)
        {
            // A new GUID for each instance gives each test its own root.
            Root = Path.Combine(Path.GetTempPath(), "calritix-" + Guid.NewGuid().ToString("N"));
            Sys = Path.Combine(Root, "SysavelHS");
            Net = Path.Combine(Root, "net");
            Out = Path.Combine(Root, "out");
            Directory.CreateDirectory(Path.Combine(Sys, "TEMP"));
            Directory.CreateDirectory(Path.Combine(Net, "SysavelDB", "SysavelHS"));
            Directory.CreateDirectory(Path.Combine(Out, "SysavelDB", User));
            File.Copy(Path.Combine(Data, "Configure.sdf"), Path.Combine(Sys, "Configure.sdf"));
            // This static instance is what the code under test and the tests read. With no
            // subjects CurrentKyokaID is empty, and InstallKyoka joins the subjects with a bar,
            // for example Math|Biology.
            Globals.ThisAddIn = new ThisAddIn
            {
                LocalPath = Root,
                NetworkPath = Net,
                UserPath = Out,
                UserID = User,
                UserName = "山田",
                CurrentGakkouID = "SysavelHS",
                CurrentKyokaID = subjects.Length > 0 ? subjects[0] : "",
                InstallKyoka = string.Join("|", subjects),
                PrintTemplate_M = "B5",
                PrintTemplate_S = "B5",
            };
            Globals.ThisAddIn.UsersDic.Add(User, "山田");
            foreach (string s in subjects)
            {
                // Each subject gets a Repository.sdf in three places: its Current folder, its own
                // folder and the user's folder, each with templates and names folders.
                foreach (string dir in new[] { s + "/Current", s, s + "/" + User })
                {
                    Directory.CreateDirectory(Path.Combine(Sys, dir, "templates"));
                    Directory.CreateDirectory(Path.Combine(Sys, dir, "names"));
                    File.Copy(Path.Combine(Data, "Repository.sdf"), Path.Combine(Sys, dir, "Repository.sdf"), true);
                }
            }
        }

        public string Db(string relative) { return Path.Combine(Sys, relative); }

        public static string Conn(string file) { return "Data Source=" + file + ";Password=;Persist Security Info=False"; }

        /// <summary>Runs SQL straight on a database file, past the code under test.</summary>
        public static object Sql(string file, string sql, params object[] args)
        {
            // ExecuteScalar returns the first column of the first row, or null when no row comes
            // back, and a COUNT arrives as a long. The tests pass several semicolon-separated
            // statements in one string.
            using (var cn = new SqliteConnection("Data Source=" + file))
            {
                cn.Open();
                var cmd = new SqliteCommand(sql, cn);
                // Arguments bind by position as @p0, @p1 and so on.
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i]));
                return cmd.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // Any failure to delete, such as a file still open, is ignored and leaves the folder
            // behind.
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// Answers the message boxes that the code under test shows on this thread and records their texts.
    /// </summary>
    public sealed class Answer : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        /// <summary>
        /// WinForms timer ticks also run inside the loop a modal box runs. That lets a box be
        /// answered while the code that showed it waits.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly DialogResult reply;

        public Answer(DialogResult reply = DialogResult.Yes)
        {
            this.reply = reply;
            timer.Tick += delegate { Close(); };
            timer.Start();
        }

        private void Close()
        {
            // OpenForms is copied first so that closing forms cannot change the collection during
            // the loop.
            foreach (Form f in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
            {
                // Message boxes here are Forms of a type named MessageBoxForm, and each keeps its
                // text in the private msgbox_text field.
                if (f.GetType().Name != "MessageBoxForm") continue;
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Texts.Add((string)text.GetValue(f));
                // Setting DialogResult on the modal box closes it, and the box returns reply.
                f.DialogResult = reply;
            }
        }

        /// <summary>
        /// The texts are joined with line feeds, for Contains checks and failure messages.
        /// </summary>
        public string All { get { return string.Join("\n", Texts); } }

        public void Dispose() { timer.Dispose(); }
    }
}

namespace Tests
{
    /// <summary>The add-in started as Word starts it, on a TestRoot, and its settings dialog opened from the ribbon.</summary>
    public static class AddIn
    {
        public static CalriTix.UserForms.Form_Settings Open(TestRoot root)
        {
            // settings.txt is written in Shift_JIS, with full-width equals signs and CRLF line
            // ends, from the values TestRoot put in Globals.ThisAddIn.
            File.WriteAllText(Path.Combine(root.Sys, "settings.txt"),
                "UserID＝u01\r\nUserName＝山田\r\nUserPath＝" + root.Out + "\r\nNetworkPath＝" + root.Net + "\r\nLocalPath＝" + root.Root +
                "\r\nCurrentKyoka＝" + Globals.ThisAddIn.CurrentKyokaID + "\r\nInstallKyoka＝" + Globals.ThisAddIn.InstallKyoka + "\r\nPrintTemplate_M＝B5\r\nPrintTemplate_S＝B5\r\n",
                System.Text.Encoding.GetEncoding("Shift_JIS"));
            File.WriteAllText(Path.Combine(root.Sys, "Users.txt"), "u01|山田\r\n", System.Text.Encoding.GetEncoding("Shift_JIS"));
            // The new add-in gets a Word Application object. OnStartup runs before the ribbon's
            // settings button is clicked, and the opened dialog is read back from formSettings.
            var addIn = new ThisAddIn { LocalPath = root.Root, Application = new Microsoft.Office.Interop.Word.Application() };
            addIn.OnStartup();
            Globals.Ribbons.Ribbon1.button_Settings.PerformClick();
            return addIn.formSettings;
        }

        /// <summary>Clicks a button of the dialog as the user does, through its Click event.</summary>
        public static void Click(object form, string button)
        {
            // OnClick raises Click directly, without PerformClick's check that the button can be
            // selected. Buttons on hidden tabs still respond.
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Button>(form, button), new object[] { EventArgs.Empty });
        }

        public static T Field<T>(object form, string name)
        {
            // GetField returns null for an unknown name, so a mistyped name fails here with a
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}

namespace Tests
{
    /// <summary>Answers the next file or folder dialog that the code under test opens with the given path.</summary>
    public sealed class Pick : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;

        public Pick(CommonDialog dialog, string path)
        {
            // For a file dialog, the initial folder is set to the path's directory before the
            // dialog opens.
            if (dialog is FileDialog) ((FileDialog)dialog).InitialDirectory = Path.GetDirectoryName(path);
            timer.Tick += delegate
            {
                // The dialog's private form field is null or hidden until the dialog shows, so
                // ticks before then do nothing.
                Form form = (Form)typeof(CommonDialog).GetField("form", Any).GetValue(dialog);
                if (form == null || !form.Visible) return;
                if (dialog is FileDialog)
                {
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
                }
                else
                {
                    // A folder browser is answered by setting its private selectedPath and closing
                    // its form with OK.
                    typeof(FolderBrowserDialog).GetField("selectedPath", Any).SetValue(dialog, path);
                    form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
        }

        public void Dispose() { timer.Dispose(); }
    }
}
