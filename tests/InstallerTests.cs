/*
 * Drives the installer form FormInstall in-process. Start opens the form and points its private
 * exePath at the installer's build output, Fill types the user fields, and clicking buttonAddin
 * runs the migration. OldInstall lays out an old installation under fixed /usr/share paths and
 * deletes the old tree, the new tree and a temp folder on Dispose, so two tests using it at once
 * would clash. The checks then read the new SQLite databases, settings files and copied documents,
 * together with the messages Answer records.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The installer reads the old installation under CommonApplicationData (/usr/share under Mono) and
    /// sets up the new one in /usr/share/SysavelDB: these tests lay both out and remove them.
    /// </summary>
    public sealed class OldInstall : IDisposable
    {
        /// <summary>
        /// Old and New are fixed absolute paths shared by every test. Only Work is unique to each
        /// instance, and it holds the network and output folders.
        /// </summary>
        public const string Old = "/usr/share/SysavelHS", New = "/usr/share/SysavelDB";
        public readonly string Work = Path.Combine(Path.GetTempPath(), "calritix-inst-" + Guid.NewGuid().ToString("N"));

        public OldInstall()
        {
            // Stale trees from an aborted run are removed first. Otherwise File.Copy would throw
            // because Configure.sdf already exists.
            Dispose();
            Directory.CreateDirectory(Old);
            File.Copy(Path.Combine(TestRoot.Data, "Configure.sdf"), Old + "/Configure.sdf");
        }

        /// <summary>An old subject: Repository.sdf with a supplied and an own question, their files, its folders.</summary>
        public void Subject(string s)
        {
            string dir = Old + "/" + s;
            // Folder names carry the subject code as a prefix.
            foreach (string d in new[] { "names", "templates", s + "_問題/MyData/0000", s + "_問題/0001", s + "_プリント/MyData/0000", s + "_マイプリント" })
                Directory.CreateDirectory(dir + "/" + d);
            File.Copy(Path.Combine(TestRoot.Data, "Repository.sdf"), dir + "/Repository.sdf");
            // Question 100 is supplied data with its file under 0001. Question 200001 is own data
            // with its file under MyData/0000.
            TestRoot.Sql(dir + "/Repository.sdf", "INSERT INTO questions VALUES (100, '提供', 'K1', '収録データ', '2014-04-01', '2014-04-01', '100-1.docx', NULL), (200001, '自作', 'K1', 'マイデータ', '2014-04-01', '2014-04-01', '200001.docx', NULL)");
            File.WriteAllText(dir + "/" + s + "_問題/0001/100-1.docx", "q");
            File.WriteAllText(dir + "/" + s + "_問題/MyData/0000/200001.docx", "my");
            File.WriteAllText(dir + "/templates/B5.docx", "t");
        }

        public void Dispose()
        {
            foreach (string d in new[] { Old, New, Work })
                if (Directory.Exists(d)) Directory.Delete(d, true);
        }
    }

    public class InstallerTests
    {
        static readonly Encoding Sjis = Encoding.GetEncoding("Shift_JIS");
        /// <summary>
        /// The path climbs from the test data folder to the installer project's Debug net48 output,
        /// so it depends on the repository layout.
        /// </summary>
        static readonly string Medium = Path.GetFullPath(Path.Combine(TestRoot.Data, "../../../../../WindowsFormsApplication1/bin/Debug/net48"));

        /// <summary>
        /// Find searches nested controls and takes the first match; it throws if no control has
        /// that name.
        /// </summary>
        static T Get<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

        /// <summary>Starts the installer as its Main does, on its medium.</summary>
        static FormInstall Start()
        {
            var form = new FormInstall();
            form.Show();
            // exePath is private, so it is set by reflection. The field name must match the
            // form's, or GetField returns null and SetValue throws.
            typeof(FormInstall).GetField("exePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Medium);
            return form;
        }

        static void Fill(FormInstall form, string id, string net, string output)
        {
            Get<TextBox>(form, "textBoxUserID").Text = id;
            Get<TextBox>(form, "textBoxUserName").Text = "山田";
            Get<TextBox>(form, "textBoxData").Text = net;
            Get<TextBox>(form, "textBoxMyPrint").Text = output;
        }

        [Fact]
        public void InstallTakesInTheOldSubjectsAndAStartFindsIt()
        {
            using (var old = new OldInstall())
            using (var answer = new Answer())
            {
                // Math is not installed; of the others only Biology has its Repository.sdf. A seventh subject has no slot.
                TestRoot.Sql(OldInstall.Old + "/Configure.sdf", "UPDATE repositories SET installed = 0 WHERE code = 'Math'");
                // Geology is an additional installed subject, which the existing comment says has
                // no slot.
                TestRoot.Sql(OldInstall.Old + "/Configure.sdf", "INSERT INTO repositories (code, title, installed) VALUES ('Geology', '高校地質', 1)");
                old.Subject("Biology");
                string net = old.Work + "/net", output = old.Work + "/out";
                using (var form = Start())
                {
                    Fill(form, "u01", net, output);
                    // PerformClick runs the whole install before returning, so the results can be
                    // checked as soon as the form is closed.
                    Get<Button>(form, "buttonAddin").PerformClick();
                }

                string sys = OldInstall.New + "/SysavelHS";
                // Biology's questions are split three ways: Current keeps both, the subject
                // database keeps only the supplied 100, and the user database keeps only the own
                // 200001.
                Assert.Equal(new object[] { 100, 200001 }, Ids(sys + "/Biology/Current/Repository.sdf"));
                Assert.Equal(new object[] { 100 }, Ids(sys + "/Biology/Repository.sdf"));
                Assert.Equal(new object[] { 200001 }, Ids(sys + "/Biology/u01/Repository.sdf"));
                // The old template is copied into the user's templates folder.
                Assert.True(File.Exists(sys + "/Biology/u01/templates/B5.docx"));
                // Question files are not kept under the system folder. Supplied files go to the
                // network folder, while own files go under the output folder, below the user id.
                Assert.False(Directory.Exists(sys + "/Biology/Biology_問題"));
                Assert.True(File.Exists(net + "/SysavelDB/SysavelHS/Biology/Biology_問題/0001/100-1.docx"));
                Assert.False(Directory.Exists(net + "/SysavelDB/SysavelHS/Biology/Biology_問題/MyData"));
                Assert.True(File.Exists(output + "/SysavelDB/u01/Biology/Biology_問題/MyData/0000/200001.docx"));
                // Human has no Repository.sdf, so no folder is made for it and its installed flag
                // becomes 0.
                Assert.False(Directory.Exists(sys + "/Human"));
                Assert.Equal(0, TestRoot.Sql(sys + "/Configure.sdf", "SELECT installed FROM repositories WHERE code = 'Human'"));
                Assert.Equal(1, TestRoot.Sql(sys + "/Configure.sdf", "SELECT installed FROM repositories WHERE code = 'Biology'"));
                string settings = File.ReadAllText(sys + "/settings.txt", Sjis);
                // The trailing newline shows that Biology is the only subject listed.
                Assert.Contains("InstallKyoka＝Biology" + Environment.NewLine, settings);
                // The template setting takes the old template's file name without its extension.
                Assert.Contains("PrintTemplate_M＝B5", settings);
                // The per-user u01.txt is an exact copy of settings.txt.
                Assert.Equal(settings, File.ReadAllText(sys + "/u01.txt", Sjis));
                Assert.Equal("u01|山田", File.ReadAllText(sys + "/Users.txt", Sjis).Trim());
                Assert.True(File.Exists(net + "/SysavelDB/SysavelHS/settings.txt"));
                Assert.DoesNotContain(answer.Texts, t => t.Contains("インストールに失敗しました"));

                answer.Texts.Clear();
                // A second start finds the new installation, disables the install button and
                // refills the fields from what was saved.
                using (var form = Start())
                {
                    Assert.Contains("既に新高校DBシステムがインストールされています", answer.All);
                    Assert.False(Get<Button>(form, "buttonAddin").Enabled);
                    Assert.Equal("u01", Get<ComboBox>(form, "comboBoxUserID").SelectedItem);
                    Assert.Equal("山田", Get<TextBox>(form, "textBoxUserName").Text);
                    Assert.Equal(net, Get<TextBox>(form, "textBoxData").Text);
                }
            }
        }

        [Fact]
        public void FirstStartShowsTheDefaultFoldersAndMyDataFollowsTheUserName()
        {
            using (new OldInstall())
            using (new Answer())
            using (var form = Start())
            {
                // Expected folders are joined with backslashes, so they must match the text the
                // form builds rather than a native path.
                string sys = WindowsFormsApplication1.MyClass.ClsDB.GetSysavelRoot() + "\\SysavelHS\\";
                Assert.Equal(sys + "提供データ", Get<TextBox>(form, "textBoxData").Text);
                Assert.Equal(sys + "デフォルト", Get<TextBox>(form, "textBoxMyPrint").Text);
                // OnLeave is protected, so it is invoked by reflection to raise Leave without
                // moving focus.
                MethodInfo leave = typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance);
                Get<TextBox>(form, "textBoxUserName").Text = "山田";
                leave.Invoke(Get<TextBox>(form, "textBoxUserName"), new object[] { EventArgs.Empty });
                // The default print folder is renamed after the user name.
                Assert.Equal(sys + "山田", Get<TextBox>(form, "textBoxMyPrint").Text);

                // A folder the user picked is left alone.
                Get<TextBox>(form, "textBoxMyPrint").Text = "/tmp/picked";
                leave.Invoke(Get<TextBox>(form, "textBoxUserName"), new object[] { EventArgs.Empty });
                Assert.Equal("/tmp/picked", Get<TextBox>(form, "textBoxMyPrint").Text);
            }
        }

        [Fact]
        public void AMissingOldQuestionFolderStopsTheMigrationWithAMessage()
        {
            using (var old = new OldInstall())
            using (var answer = new Answer())
            {
                old.Subject("Biology");
                Directory.Delete(OldInstall.Old + "/Biology/Biology_問題", true);
                using (var form = Start())
                {
                    Fill(form, "u01", old.Work + "/net", old.Work + "/out");
                    Get<Button>(form, "buttonAddin").PerformClick();
                    Assert.Contains("Biology_問題", answer.All);
                    // The install button stays enabled, so the install can be tried again.
                    Assert.True(Get<Button>(form, "buttonAddin").Enabled);
                }
                // Settings.txt is not written when the migration stops.
                Assert.False(File.Exists(OldInstall.New + "/SysavelHS/settings.txt"));
            }
        }

        [Fact]
        public void EmptyUserIdAndMissingOldVersionAreRefused()
        {
            using (var old = new OldInstall())
            using (var answer = new Answer())
            {
                // Without the old Configure.sdf, no old version is found.
                File.Delete(OldInstall.Old + "/Configure.sdf");
                using (var form = Start())
                {
                    Fill(form, "", old.Work + "/net", old.Work + "/out");
                    Get<Button>(form, "buttonAddin").PerformClick();
                    // An empty user id is refused before the old version is looked for.
                    Assert.Contains("使用者IDを登録してください！", answer.All);

                    Fill(form, "u01", old.Work + "/net", old.Work + "/out");
                    Get<Button>(form, "buttonAddin").PerformClick();
                    Assert.Contains("旧バージョンがインストールされていません！", answer.All);
                }
                // Neither refusal creates the new system folder.
                Assert.False(Directory.Exists(OldInstall.New + "/SysavelHS"));
            }
        }

        /// <summary>
        /// Ids returns the question ids in ascending order, boxed as the provider returns them, so
        /// the expected arrays must use the same boxed type.
        /// </summary>
        static object[] Ids(string db)
        {
            var ids = new System.Collections.Generic.List<object>();
            using (var cn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + db))
            {
                cn.Open();
                var r = new Mono.Data.Sqlite.SqliteCommand("SELECT id FROM questions ORDER BY id", cn).ExecuteReader();
                while (r.Read()) ids.Add(r.GetValue(0));
            }
            return ids.ToArray();
        }
    }
}
