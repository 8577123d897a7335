/*
 * Drives the settings dialog's own-data, import and folder-move buttons against a temporary root,
 * then checks the databases, files and settings files they leave. OwnData seeds Math's user and
 * Current databases with two own questions and one print, plus their files. Other builds a second
 * user's export folder. Run sets a Pick on the dialog's folder browser for the length of one
 * click, so the browser gets the chosen folder. Each test opens a TestRoot before AddIn.Open,
 * which writes settings into that root, and an Answer that replies to message boxes and records
 * their texts for the assertions.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using CalriTix;
using CalriTix.UserForms;
using Xunit;

namespace Tests
{
    /// <summary>The data folders, and the export and import of the user's own data, in the settings dialog.</summary>
    public class MyDataTests
    {
        /// <summary>Two own questions and a print with their files, in the user's and the Current database.</summary>
        static void OwnData(TestRoot root)
        {
            // The user's database and the Current one get the same rows. Ids 200001 and 200002
            // fall in the 200000 to 299999 range that the restore test counts in Current.
            foreach (string db in new[] { "Math/u01/Repository.sdf", "Math/Current/Repository.sdf" })
            {
                // A positional insert must supply every column, so questions has eight. The
                // filename is the id plus .docx, matching the files written below.
                TestRoot.Sql(root.Db(db), "INSERT INTO questions VALUES (200001, '自作1', 'K1', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200001.docx', NULL), (200002, '自作2', 'K1', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200002.docx', NULL)");
                TestRoot.Sql(root.Db(db), "INSERT INTO GridTbl (id, title, my_flg, filename) VALUES (200001, '自作1', 'マイデータ', '200001.docx'), (200002, '自作2', 'マイデータ', '200002.docx')");
                TestRoot.Sql(root.Db(db), "INSERT INTO prints (id, title, template_id, name_id, my_flg, created, modified, filename) VALUES (200001, 'テスト', 1001, 1001, 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', 'テスト.docx')");
            }
            // Own files live under Out, first in the user's folder and then in the subject's. Math
            // is fixed here, and every caller passes a root whose subjects include Math.
            string q = Path.Combine(root.Out, "SysavelDB/u01/Math/Math_問題/MyData/0000");
            string p = Path.Combine(root.Out, "SysavelDB/u01/Math/Math_プリント/MyData/0000");
            Directory.CreateDirectory(q);
            Directory.CreateDirectory(p);
            File.WriteAllText(q + "/200001.docx", "q1");
            File.WriteAllText(q + "/200002.docx", "q2");
            File.WriteAllText(p + "/200001.docx", "p1");
        }

        /// <summary>Another user's (u02) export of one subject: its database from the shipped schema and its data folders.</summary>
        static string Other(TestRoot root, string s)
        {
            // An export holds DB/<subject>/<user>/Repository.sdf beside DATA/<user>/<subject>, the
            // layout the export test also finds in its backup. The database is a fresh copy of the
            // shipped schema, and the three kind folders start empty.
            string other = Path.Combine(root.Root, "other");
            Directory.CreateDirectory(other + "/DB/" + s + "/u02");
            File.Copy(Path.Combine(TestRoot.Data, "Repository.sdf"), other + "/DB/" + s + "/u02/Repository.sdf");
            foreach (string d in new[] { "_問題/MyData/0000", "_プリント/MyData/0000", "_マイプリント" })
                Directory.CreateDirectory(other + "/DATA/u02/" + s + "/" + s + d);
            return other;
        }

        /// <summary>
        /// Pick's timer gives the folder browser this folder while the click runs. Disposing it
        /// after Click returns stops the timer, so later dialogs are not given this folder.
        /// </summary>
        static void Run(Form_Settings form, string button, string folder)
        {
            using (new Pick(AddIn.Field<FolderBrowserDialog>(form, "folderBrowserDialog1"), folder))
                AddIn.Click(form, button);
        }

        [Fact]
        public void OwnDataIsExportedAndImportedBack()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                OwnData(root);
                // The backup folder is not created here. The assertions below expect the export to
                // make its DATA and DB parts.
                string backup = Path.Combine(root.Root, "backup");
                Form_Settings form = AddIn.Open(root);
                Run(form, "buttonMydataSave", backup);
                Assert.Contains("エクスポート完了しました！", answer.All);
                Assert.True(File.Exists(backup + "/DATA/u01/Math/Math_問題/MyData/0000/200002.docx"));
                Assert.True(File.Exists(backup + "/DB/Math/u01/Repository.sdf"));

                // The data is lost, then taken back from the export.
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "DELETE FROM questions");
                // Current loses all its questions too, so the later count there shows only what
                // the restore wrote back.
                TestRoot.Sql(root.Db("Math/Current/Repository.sdf"), "DELETE FROM questions");
                // Only files are deleted and the folders stay, so the final File.Exists checks a
                // file restored into an existing folder.
                foreach (string f in Directory.GetFiles(Path.Combine(root.Out, "SysavelDB/u01/Math"), "*", SearchOption.AllDirectories)) File.Delete(f);
                Run(form, "buttonMydataFukki", backup);
                // Passing answer.All as the failure message shows every recorded box text when the
                // import reports something else.
                Assert.True(answer.All.Contains("インポート完了しました！"), answer.All);
                // SQLite returns COUNT(*) as a long, hence 2L. Two means both own questions came
                // back to the user's database.
                Assert.Equal(2L, TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "SELECT COUNT(*) FROM questions"));
                // In Current only ids from 200000 to 299999 are counted, the range that OwnData's
                // ids fall in.
                Assert.Equal(2L, TestRoot.Sql(root.Db("Math/Current/Repository.sdf"), "SELECT COUNT(*) FROM questions WHERE id BETWEEN 200000 AND 299999"));
                // The file is found through the restored filename column rather than assumed to be
                // 200002.docx. This holds whether or not the restore renames it.
                string file = (string)TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "SELECT filename FROM questions WHERE title = '自作2'");
                Assert.True(File.Exists(Path.Combine(root.Out, "SysavelDB/u01/Math/Math_問題/MyData/0000", file)));
                form.Dispose();
            }
        }

        [Fact]
        public void AFolderWithoutAnExportIsRefused()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Form_Settings form = AddIn.Open(root);
                // An existing folder with nothing in it is refused with a message that carries the
                // user's name.
                Directory.CreateDirectory(Path.Combine(root.Root, "empty"));
                Run(form, "buttonMydataFukki", Path.Combine(root.Root, "empty"));
                Assert.Contains("[山田]さんの退避データがありません！", answer.All);

                // An export whose subject folder lacks its database.
                string noDb = Path.Combine(root.Root, "nodb");
                // Here both user folders exist and only Repository.sdf is missing. The expected
                // message is the import error.
                Directory.CreateDirectory(noDb + "/DATA/u01");
                Directory.CreateDirectory(noDb + "/DB/Math/u01");
                Run(form, "buttonMydataFukki", noDb);
                Assert.Contains("インポートエラー！", answer.All);
                form.Dispose();
            }
        }

        [Fact]
        public void AnotherUsersExportIsTakenInRenumbered()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                OwnData(root);
                // u02's export: one question with a title that clashes and one without, and their files.
                string other = Path.Combine(root.Root, "other");
                Directory.CreateDirectory(other + "/DB/Math/u02");
                // Copying the user's own database gives u02 the same ids 200001 and 200002 that
                // the user already holds, so both ids clash.
                File.Copy(root.Db("Math/u01/Repository.sdf"), other + "/DB/Math/u02/Repository.sdf");
                // 200001 keeps the title the user also has, while 200002 gets a new title in
                // questions and GridTbl alike. Emptying prints leaves the export with no print.
                TestRoot.Sql(other + "/DB/Math/u02/Repository.sdf", "DELETE FROM prints; UPDATE questions SET title = '他の問題' WHERE id = 200002; UPDATE GridTbl SET title = '他の問題' WHERE id = 200002");
                // An own id of 200000, and a name column with the local one's id and title in another place.
                TestRoot.Sql(other + "/DB/Math/u02/Repository.sdf", "INSERT INTO questions (id, title, my_flg, filename) VALUES (200000, '零', 'マイデータ', '200000.docx'); INSERT INTO names (id, title, path, sort) VALUES (1002, '氏名', '{root}\\u02\\氏名.docx', 2)");
                // The local name row uses the same id 1002 and title, but its path points into the
                // subject's names folder instead of u02's.
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "INSERT INTO names (id, title, path, sort) VALUES (1002, '氏名', '{root}\\SysavelHS\\Math\\names\\氏名.docx', 2)");
                Directory.CreateDirectory(other + "/DB/Math/u02/names");
                File.WriteAllText(other + "/DB/Math/u02/names/氏名.docx", "u02-n");
                File.WriteAllText(other + "/DB/Math/u02/names/氏名-0.png", "u02-p");
                string q = other + "/DATA/u02/Math/Math_問題/MyData/0000";
                Directory.CreateDirectory(q);
                Directory.CreateDirectory(other + "/DATA/u02/Math/Math_プリント/MyData/0000");
                Directory.CreateDirectory(other + "/DATA/u02/Math/Math_マイプリント");
                File.WriteAllText(q + "/200001.docx", "u02-1");
                File.WriteAllText(q + "/200002.docx", "u02-2");

                Form_Settings form = AddIn.Open(root);
                // Both answers run together: the outer one replies Yes and this one OK, so a
                // Yes/No question and an OK/Cancel one can each be accepted. Whichever timer ticks
                // first answers a given box.
                using (var answerOk = new Answer(DialogResult.OK))
                    Run(form, "buttonInport", other);
                Assert.True(answer.All.Contains("インポート完了しました！"), answer.All);
                string user = root.Db("Math/u01/Repository.sdf");
                // Five is the user's two questions plus u02's three (200000, 200001 and 200002),
                // so clashing ids were added, not overwritten.
                Assert.Equal(5L, TestRoot.Sql(user, "SELECT COUNT(*) FROM questions"));
                Assert.Equal(1L, TestRoot.Sql(user, "SELECT COUNT(*) FROM questions WHERE title = '零'"));
                // The name whose id and title clashed is taken in under a title with -2 appended.
                Assert.Equal(1L, TestRoot.Sql(user, "SELECT COUNT(*) FROM names WHERE title = '氏名-2'"));
                // The question whose title clashed keeps it as a prefix with u02 after it, and
                // exactly one row matches.
                Assert.Equal(1L, TestRoot.Sql(user, "SELECT COUNT(*) FROM questions WHERE title LIKE '自作1%u02%'"));
                // Files are found by the id at the start of their names.
                string file = TestRoot.Sql(user, "SELECT id FROM questions WHERE title = '他の問題'") + ".docx";
                // Sql returns the id as an object, which concatenates into a file name. It must
                // differ from 200002 because the user already holds that id.
                Assert.NotEqual("200002.docx", file);
                // The content shows that u02's file followed its question to the new id.
                Assert.Equal("u02-2", File.ReadAllText(Path.Combine(root.Out, "SysavelDB/u01/Math/Math_問題/MyData/0000", file)));
                form.Dispose();
            }
        }

        [Fact]
        public void AnotherUsersExportOfAnotherSubjectIsCheckedAgainstThatSubject()
        {
            using (var root = new TestRoot("Math", "Biology"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                OwnData(root);   // Math, the dialog's subject, holds 200001 as question and print
                string other = Other(root, "Biology");
                // u02's Biology export uses 200001 for a question, a print and a print_list row.
                // Math already holds that id from OwnData, but Biology's databases do not.
                TestRoot.Sql(other + "/DB/Biology/u02/Repository.sdf", "INSERT INTO questions (id, title, my_flg, filename) VALUES (200001, '生物1', 'マイデータ', '200001.docx'); INSERT INTO prints (id, title, my_flg) VALUES (200001, '生物プリント', 'マイデータ'); INSERT INTO print_list VALUES (200001, 1, 200001, NULL, NULL)");
                Form_Settings form = AddIn.Open(root);
                Run(form, "buttonInport", other);   // Yes also passes the OK/Cancel question
                Assert.True(answer.All.Contains("インポート完了しました！"), answer.All);
                string biology = root.Db("Biology/u01/Repository.sdf");
                // The question keeps both its id and its title, so the clash check looked at
                // Biology, the imported subject, not at Math, the dialog's subject.
                Assert.Equal("生物1", TestRoot.Sql(biology, "SELECT title FROM questions WHERE id = 200001"));
                Assert.Equal("生物プリント", TestRoot.Sql(biology, "SELECT title FROM prints WHERE id = 200001"));
                Assert.Equal(1L, TestRoot.Sql(biology, "SELECT COUNT(*) FROM print_list"));
                form.Dispose();
            }
        }

        [Fact]
        public void AnImportWriteThatFailsIsShown()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                string other = Other(root, "Math");
                // u02 brings one question and one print, both 200001. OwnData is not called, so
                // the user holds neither id.
                TestRoot.Sql(other + "/DB/Math/u02/Repository.sdf", "INSERT INTO questions (id, title, my_flg) VALUES (200001, '他1', 'マイデータ'); INSERT INTO prints (id, title, my_flg) VALUES (200001, '他P', 'マイデータ')");
                // RAISE(ABORT) makes every insert into the user's questions and prints fail with
                // its own text.
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "CREATE TRIGGER q BEFORE INSERT ON questions BEGIN SELECT RAISE(ABORT, 'questions refused'); END; CREATE TRIGGER p BEFORE INSERT ON prints BEGIN SELECT RAISE(ABORT, 'prints refused'); END");
                Form_Settings form = AddIn.Open(root);
                Run(form, "buttonInport", other);
                // Both texts appear, so the failed question write does not stop the print write
                // from being tried and reported.
                Assert.Contains("questions refused", answer.All);
                Assert.Contains("prints refused", answer.All);
                form.Dispose();
            }
        }

        [Fact]
        public void RestoringRemapsEachPrintListRowOnce()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                // The user holds 200002, so the export's 200001 becomes 200003, the old id of the next question.
                TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "INSERT INTO questions (id, title, my_flg, filename) VALUES (200002, '手元', 'マイデータ', '200002.docx')");
                // The backup is built by hand in the export layout. Each kind's folder is made
                // both in it and under Out.
                string backup = Path.Combine(root.Root, "backup");
                string data = backup + "/DATA/u01/Math/Math_";
                foreach (string d in new[] { "問題/MyData/0000", "プリント/MyData/0000", "マイプリント/マイプリント" })
                {
                    Directory.CreateDirectory(data + d);
                    Directory.CreateDirectory(Path.Combine(root.Out, "SysavelDB/u01/Math/Math_" + d));
                }
                File.WriteAllText(data + "問題/MyData/0000/200001.docx", "一");
                File.WriteAllText(data + "問題/MyData/0000/200003.docx", "三");
                Directory.CreateDirectory(backup + "/DB/Math/u01");
                File.Copy(Path.Combine(TestRoot.Data, "Repository.sdf"), backup + "/DB/Math/u01/Repository.sdf");
                // Print 200001 lists 200001 at sort 1 and 200003 at sort 2. The print therefore
                // refers to both questions, and both need new ids.
                TestRoot.Sql(backup + "/DB/Math/u01/Repository.sdf", "INSERT INTO questions VALUES (200001, '一', 'K1', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200001.docx', NULL), (200003, '三', 'K1', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200003.docx', NULL); INSERT INTO prints (id, title, my_flg, created, modified, filename) VALUES (200001, 'P', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', 'P.docx'); INSERT INTO print_list VALUES (200001, 1, 200001, '2020-01-01 00:00:00', '2020-01-01 00:00:00'), (200001, 2, 200003, '2020-01-01 00:00:00', '2020-01-01 00:00:00')");
                Form_Settings form = AddIn.Open(root);
                Run(form, "buttonMydataFukki", backup);
                Assert.True(answer.All.Contains("インポート完了しました！"), answer.All);
                string user = root.Db("Math/u01/Repository.sdf");
                // Titles are checked instead of ids. If rows were remapped once per id, the sort 1
                // row would go from 200001 to 200003 and then again to 200003's new id, ending on
                // 三 instead of 一.
                Assert.Equal("一", TestRoot.Sql(user, "SELECT title FROM questions WHERE id = (SELECT question_id FROM print_list WHERE sort = 1)"));
                Assert.Equal("三", TestRoot.Sql(user, "SELECT title FROM questions WHERE id = (SELECT question_id FROM print_list WHERE sort = 2)"));
                form.Dispose();
            }
        }

        [Fact]
        public void MovingTheSuppliedDataLeavesTheRestOfTheOldFolder()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                // The supplied file sits three folders deep under the network path, while
                // other.txt lies at its top.
                Directory.CreateDirectory(Path.Combine(root.Net, "SysavelDB/SysavelHS/Math"));
                File.WriteAllText(Path.Combine(root.Net, "SysavelDB/SysavelHS/Math/q.docx"), "q");
                File.WriteAllText(Path.Combine(root.Net, "other.txt"), "keep");
                string moved = Path.Combine(root.Root, "net2");
                Directory.CreateDirectory(moved);
                Form_Settings form = AddIn.Open(root);
                // Setting the box's text and pressing OK3 starts the move, and the Yes answer
                // accepts its question.
                AddIn.Field<TextBox>(form, "textBox_Questions").Text = moved;
                AddIn.Click(form, "button_OK3");
                Assert.Contains("指定フォルダに提供データを移動しますか？", answer.All);
                Assert.True(File.Exists(moved + "/SysavelDB/SysavelHS/Math/q.docx"));
                Assert.False(File.Exists(Path.Combine(root.Net, "SysavelDB/SysavelHS/Math/q.docx")));
                // other.txt stays while q.docx leaves, so only the tree holding supplied data
                // moves, not the whole old folder.
                Assert.True(File.Exists(Path.Combine(root.Net, "other.txt")));
                Assert.Equal(moved, Globals.ThisAddIn.NetworkPath);
                form.Dispose();
            }
        }

        [Fact]
        public void MovingTheMyDataFolderRewritesTheSettings()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                OwnData(root);
                string moved = Path.Combine(root.Root, "moved");
                Directory.CreateDirectory(moved);
                Form_Settings form = AddIn.Open(root);
                AddIn.Field<TextBox>(form, "textBox_MyPrint").Text = moved;
                AddIn.Click(form, "button_OK3");
                Assert.Contains("指定フォルダにマイデータを移動しますか？", answer.All);
                // The own question file keeps the same relative path under the new folder.
                Assert.True(File.Exists(moved + "/SysavelDB/u01/Math/Math_問題/MyData/0000/200002.docx"));
                Assert.Equal(moved, Globals.ThisAddIn.UserPath);
                // The settings files are Shift_JIS text whose keys and values are joined by a
                // full-width equals sign, as AddIn.Open writes them.
                var sjis = Encoding.GetEncoding("Shift_JIS");
                Assert.Contains("UserPath＝" + moved, File.ReadAllText(Path.Combine(root.Sys, "settings.txt"), sjis));
                // Neither TestRoot nor AddIn.Open writes u01.txt, which is named after the user
                // id. This checks that the move writes the new path there too.
                Assert.Contains("UserPath＝" + moved, File.ReadAllText(Path.Combine(root.Sys, "u01.txt"), sjis));
                form.Dispose();
            }
        }
    }
}
