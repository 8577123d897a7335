/*
 * Takes an old installation's data in through the settings dialog's old-version panel and checks
 * what the import writes. Each test narrows the installed subjects in the old Configure.sdf, calls
 * OldInstall.Subject for the ones it uses, then opens the dialog and presses buttonOldVer and
 * buttonExec, with an Answer replying Yes.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using CalriTix;
using CalriTix.UserForms;
using Xunit;

namespace Tests
{
    /// <summary>The old version's data taken in from the settings dialog (旧バージョン).</summary>
    public class OldVersionTests
    {
        [Fact]
        public void ATickedSubjectIsTakenInAndOneTheOldVersionLacksStaysUnticked()
        {
            using (var old = new OldInstall())
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                // Only Math and Biology stay installed in the old Configure.sdf, while the new
                // root has Math alone.
                TestRoot.Sql(OldInstall.Old + "/Configure.sdf", "UPDATE repositories SET installed = 0 WHERE code NOT IN ('Math', 'Biology')");
                old.Subject("Math");
                old.Subject("Biology");
                Form_Settings form = AddIn.Open(root);
                AddIn.Field<TabControl>(form, "tabControl1").SelectedIndex = 4;
                AddIn.Click(form, "buttonOldVer");
                Assert.True(AddIn.Field<Panel>(form, "panelOldInport").Visible);
                Assert.True(AddIn.Field<CheckBox>(form, "checkBox_B").Checked);
                Assert.False(AddIn.Field<CheckBox>(form, "checkBox_P").Checked);
                Assert.False(AddIn.Field<CheckBox>(form, "checkBox_P").Enabled);
                AddIn.Field<CheckBox>(form, "checkBox_M").Checked = false;
                AddIn.Field<CheckBox>(form, "checkBox_B").Checked = false;
                // With M and B cleared, Exec only warns, and the exact Texts list below shows that
                // it asked nothing else.
                AddIn.Click(form, "buttonExec");
                AddIn.Field<CheckBox>(form, "checkBox_B").Checked = true;

                AddIn.Click(form, "buttonExec");
                // Texts in order: the warning from the empty run, then the copy question and the
                // done message from the second run, and no other box.
                Assert.Equal(new[] { "教科が選択されていません！", "旧バージョンのデータをコピーしますか？" + System.Environment.NewLine + "インストール済みの問題数により10～30分以上かかる場合があります。", "旧バージョンデータを取り込みました！" }, answer.Texts);
                // Biology is added to InstallKyoka, which AddIn.Open wrote as Math alone.
                Assert.Contains("InstallKyoka＝Math|Biology" + System.Environment.NewLine, File.ReadAllText(Path.Combine(root.Sys, "settings.txt"), Encoding.GetEncoding("Shift_JIS")));
                // TestRoot made databases for Math only, so Biology's user and Current databases
                // checked here come from the import.
                Assert.Equal("自作", TestRoot.Sql(root.Db("Biology/u01/Repository.sdf"), "SELECT title FROM questions WHERE id = 200001"));
                Assert.Equal("自作", TestRoot.Sql(root.Db("Biology/Current/Repository.sdf"), "SELECT title FROM questions WHERE id = 200001"));
                Assert.True(File.Exists(Path.Combine(root.Out, "SysavelDB/u01/Biology/Biology_問題/MyData/0000/200001.docx")));
                form.Dispose();
            }
        }

        [Fact]
        public void AWriteTheOldImportCannotMakeIsShown()
        {
            using (var old = new OldInstall())
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.Yes))
            {
                TestRoot.Sql(OldInstall.Old + "/Configure.sdf", "UPDATE repositories SET installed = 0 WHERE code <> 'Math'");
                old.Subject("Math");
                // A property_values row and a GridTbl row for question 100, with a my_flg other
                // than the own-data one, give the import rows to copy.
                TestRoot.Sql(OldInstall.Old + "/Math/Repository.sdf", "INSERT INTO property_values (question_id, type_id, value, created, modified) VALUES (100, 1001, '数学', '2014-04-01', '2014-04-01'); INSERT INTO GridTbl (id, title, my_flg, filename, created, modified) VALUES (100, '提供', '収録データ', '100-1.docx', '2014-04-01', '2014-04-01')");
                // The trigger is on Math/Repository.sdf, not on the user's database, and refuses
                // every property_values insert.
                TestRoot.Sql(root.Db("Math/Repository.sdf"), "CREATE TRIGGER pv BEFORE INSERT ON property_values BEGIN SELECT RAISE(ABORT, 'property_values refused'); END");
                Form_Settings form = AddIn.Open(root);
                AddIn.Click(form, "buttonOldVer");
                AddIn.Click(form, "buttonExec");
                Assert.Contains("property_values refused", answer.All);
                form.Dispose();
            }
        }
    }
}
