/*
 * Exercises the static ClsDB data layer against a throwaway folder layout prepared by TestRoot,
 * while Answer records the message texts shown during each test. Each test prepares databases or
 * settings files, calls one or more ClsDB methods, then reads the SQLite files back directly
 * through TestRoot.Sql to check what was written. The tests cover the current-subject setting and
 * the subject list, id allocation for templates and names, the settings files round trip, merging
 * a user's own data into Current, merge writes that fail, and a missing Configure.sdf.
 */
using System.Data;
using System.IO;
using System.Text;
using CalriTix;
using CalriTix.MyClass;
using Xunit;

namespace Tests
{
    public class ClsDBTests
    {
        /// <summary>
        /// Settings.txt and Users.txt are read back in Shift_JIS, because that is the encoding
        /// these checks expect ClsDB to write them in.
        /// </summary>
        static readonly Encoding Sjis = Encoding.GetEncoding("Shift_JIS");

        [Fact]
        public void CurrentSubjectIsSavedAndSubjectsRead()
        {
            using (var root = new TestRoot())
            using (var answer = new Answer())
            {
                // The two arguments end up in different stores: GetSettings answers with the code,
                // while the settings row in Configure.sdf holds the title.
                ClsDB.KyokaSave("高校化学", "Chemistry");
                Assert.Equal("Chemistry", ClsDB.GetSettings("CurrentKyoka"));
                Assert.Equal("高校化学", TestRoot.Sql(root.Db("Configure.sdf"), "SELECT contents FROM settings WHERE name = 'CurrentKyoka'"));

                DataTable dt = ClsDB.GetDataSetTextBooks();
                // Six is the number of subjects in the test copy of Configure.sdf. The Math row is
                // looked up by its code to check that the title column comes through.
                Assert.Equal(6, dt.Rows.Count);
                Assert.Equal("高校数学", dt.Select("code = 'Math'")[0]["title"]);
            }
        }

        [Fact]
        public void TemplateAndNameIdsFollowTheRowsAndDeletion()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                string current = root.Db("Math/Current/Repository.sdf");
                // On an empty templates table the next id is 1001. The names table already holds
                // its default row with id 1001, so its next id is 1002.
                Assert.Equal("1001", ClsDB.GetTemplatesID("Math"));
                Assert.Equal("1002", ClsDB.GetNamesID("Math"));   // 指定なし is 1001

                TestRoot.Sql(current, "INSERT INTO templates (id, title, path, sort) VALUES (1001, 'A4', '{root}\\a.docx', 1)");
                TestRoot.Sql(current, "INSERT INTO templates (id, title, path, sort) VALUES (1005, 'B5', '{root}\\b.docx', 2)");
                // The next id is the highest id plus one, not the row count plus one: with 1001
                // and 1005 present, 1005 + 1 = 1006.
                Assert.Equal("1006", ClsDB.GetTemplatesID("Math"));

                // The third argument picks the table. Removing 1005 leaves 1001 as the highest
                // template id, so the next template id falls back to 1002. Removing the names row
                // 1001 empties that table, so the next name id is 1001 again.
                ClsDB.DeletTemplates_Names(TestRoot.Conn(current), "1005", "templates");
                ClsDB.DeletTemplates_Names(TestRoot.Conn(current), "1001", "names");
                Assert.Equal("1002", ClsDB.GetTemplatesID("Math"));
                Assert.Equal("1001", ClsDB.GetNamesID("Math"));
            }
        }

        [Fact]
        public void SettingsFilesRoundTrip()
        {
            using (var root = new TestRoot())
            using (var answer = new Answer())
            {
                string settings = Path.Combine(root.Sys, "settings.txt");
                // settings.txt must already stand locally, or nothing is written.
                Assert.Equal("", ClsDB.SetSettei("settings.txt"));
                Assert.False(File.Exists(settings));

                // Once an empty settings.txt exists, the same call does write the file.
                File.WriteAllText(settings, "");
                // SetSettei writes these ThisAddIn values. The user id and name it also writes are
                // not set here, so they come from the state TestRoot prepares.
                Globals.ThisAddIn.CurrentKyokaID = "Biology";
                Globals.ThisAddIn.InstallKyoka = "Math|Biology";
                Globals.ThisAddIn.PrintTemplate_S = "A4";
                Globals.ThisAddIn.UsersDic.Add("u02", "佐藤");
                Assert.Equal("", ClsDB.SetSettei("settings.txt"));
                // Key and value are joined by a full-width equals sign, not an ASCII '='.
                Assert.Contains("UserName＝山田", File.ReadAllText(settings, Sjis));
                // A copy of settings.txt also goes to the network folder under
                // SysavelDB/SysavelHS.
                Assert.True(File.Exists(Path.Combine(root.Net, "SysavelDB", "SysavelHS", "settings.txt")));
                // Users.txt holds one id|name line for each UsersDic entry, each ended by the
                // platform newline.
                Assert.Equal("u01|山田\r\nu02|佐藤\r\n".Replace("\r\n", System.Environment.NewLine), File.ReadAllText(Path.Combine(root.Sys, "Users.txt"), Sjis));
                Assert.Equal("", ClsDB.SetSettei2("u01.txt"));

                // A fresh ThisAddIn knows only the school id and the local path, so every value
                // checked below must have been read back from the files.
                Globals.ThisAddIn = new ThisAddIn { CurrentGakkouID = "SysavelHS", LocalPath = root.Root };
                Assert.Equal("", ClsDB.GetSettei("settings.txt"));
                Assert.Equal("u01", Globals.ThisAddIn.UserID);
                Assert.Equal(root.Out, Globals.ThisAddIn.UserPath);
                Assert.Equal("Math|Biology", Globals.ThisAddIn.InstallKyoka);
                Assert.Equal("A4", Globals.ThisAddIn.PrintTemplate);   // not Math: the _S template
                Assert.Equal("佐藤", Globals.ThisAddIn.UsersDic["u02"]);

                // The name is cleared first, so the check below shows that GetSettei2 restored it
                // from u01.txt.
                Globals.ThisAddIn.UserName = "";
                Assert.Equal("", ClsDB.GetSettei2("u01.txt"));
                Assert.Equal("山田", Globals.ThisAddIn.UserName);

                // A Users.txt line without '|' ends reading with the error's message.
                File.AppendAllText(Path.Combine(root.Sys, "Users.txt"), "broken\r\n", Sjis);
                // The failure is reported through the returned message text, which is therefore
                // non-empty.
                Assert.NotEqual("", ClsDB.GetSettei("settings.txt"));
            }
        }

        [Fact]
        public void MyDataIsMergedIntoCurrent()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                string user = root.Db("Math/u01/Repository.sdf");
                string current = root.Db("Math/Current/Repository.sdf");
                // The user database holds one own question, 200001, and one supplied question,
                // 100.
                TestRoot.Sql(user, "INSERT INTO questions VALUES (200001, '自作1', 'K1', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200001.docx', NULL)");
                TestRoot.Sql(user, "INSERT INTO questions VALUES (100, '提供1', 'K1', '収録データ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '100-1.docx', NULL)");
                TestRoot.Sql(user, "INSERT INTO GridTbl (id, title, my_flg) VALUES (200001, '自作1', 'マイデータ')");
                TestRoot.Sql(user, "INSERT INTO property_values (question_id, type_id, value) VALUES (200001, 1001, '数学')");
                TestRoot.Sql(user, "INSERT INTO prints (id, title, template_id, name_id, my_flg) VALUES (200001, 'テスト', 1001, 1001, 'マイデータ')");
                TestRoot.Sql(user, "INSERT INTO print_list VALUES (200001, 1, 200001, '2020-01-01 00:00:00', '2020-01-01 00:00:00')");
                // Current already holds a row that the user database lacks.
                TestRoot.Sql(current, "INSERT INTO questions (id, title) VALUES (200099, '消える')");

                Assert.Equal("", ClsDB.DbMarge());

                Assert.Equal("自作1", TestRoot.Sql(current, "SELECT title FROM questions WHERE id = 200001"));
                // A count of 1 means that neither the supplied question 100 nor the row already in
                // Current survives the merge. Only the own question 200001 is carried in.
                Assert.Equal(1L, TestRoot.Sql(current, "SELECT COUNT(*) FROM questions"));
                Assert.Equal(1L, TestRoot.Sql(current, "SELECT COUNT(*) FROM GridTbl WHERE id = 200001"));
                Assert.Equal("数学", TestRoot.Sql(current, "SELECT value FROM property_values WHERE question_id = 200001"));
                Assert.Equal("テスト", TestRoot.Sql(current, "SELECT title FROM prints WHERE id = 200001"));
                Assert.Equal(1L, TestRoot.Sql(current, "SELECT COUNT(*) FROM print_list"));
                // A successful merge shows no message.
                Assert.Empty(answer.Texts);
            }
        }

        [Fact]
        public void AMergeWriteThatFailsIsShown()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                // The subject's database already holds the user's question and print under the same keys, and refuses properties.
                foreach (string db in new[] { "Math/Repository.sdf", "Math/u01/Repository.sdf" })
                {
                    TestRoot.Sql(root.Db(db), "INSERT INTO questions (id, title) VALUES (200001, '自作1')");
                    TestRoot.Sql(root.Db(db), "INSERT INTO prints (id, title) VALUES (200001, 'テスト')");
                }
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "INSERT INTO property_values (question_id, type_id, value) VALUES (200001, 1001, '数学')");
                // The trigger makes every insert into property_values of the subject's database
                // abort with the given text.
                TestRoot.Sql(root.Db("Math/Repository.sdf"), "CREATE TRIGGER pv BEFORE INSERT ON property_values BEGIN SELECT RAISE(ABORT, 'property_values refused'); END");
                // Failed writes do not change the return value, which stays empty. They surface
                // only as shown messages.
                Assert.Equal("", ClsDB.DbMarge());
                // Exactly three messages are expected from the two key clashes and the refused
                // properties. If the count differs, answer.All is printed as the failure text.
                Assert.True(answer.Texts.Count == 3, answer.All);

                // The user's print_list and GridTbl refuse rows: rebuilding them from Current is shown too.
                answer.Texts.Clear();
                // Current gets a print_list row and a GridTbl row, so rebuilding the user's tables
                // has rows to copy.
                TestRoot.Sql(root.Db("Math/Current/Repository.sdf"), "INSERT INTO print_list VALUES (200001, 1, 200001, NULL, NULL); INSERT INTO GridTbl (id, title) VALUES (200001, '自作1')");
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "CREATE TRIGGER pl BEFORE INSERT ON print_list BEGIN SELECT RAISE(ABORT, 'print_list refused'); END; CREATE TRIGGER gt BEFORE INSERT ON GridTbl BEGIN SELECT RAISE(ABORT, 'GridTbl refused'); END");
                // As with DbMarge, the refusals leave the return value empty and appear only in
                // the messages.
                Assert.Equal("", ClsDB.DbMargeCurennt());
                Assert.Contains("print_list refused", answer.All);
                Assert.Contains("GridTbl refused", answer.All);
            }
        }

        [Fact]
        public void MissingDatabaseIsReportedByMessage()
        {
            using (var root = new TestRoot())
            using (var answer = new Answer())
            {
                File.Delete(root.Db("Configure.sdf"));
                // Without Configure.sdf the subject list comes back null and the installed
                // subjects come back as an empty string.
                Assert.Null(ClsDB.GetDataSetTextBooks());
                Assert.Equal("", ClsDB.GetInstallKyokas());
                Assert.Contains("Configure.sdf", answer.All);
                // Reading does not recreate the missing database file.
                Assert.False(File.Exists(root.Db("Configure.sdf")));
            }
        }
    }
}
