/*
 * Opens the settings dialog on a temporary root and checks how it fills its controls, saves the
 * chosen subject and lists, and unlocks the administrator menu. Template puts rows straight into a
 * subject's Current database. The tests then read the dialog's private controls through
 * AddIn.Field and press buttons through AddIn.Click. Unlock answers the password form from a timer
 * started before the administrator handler runs, so the form is filled while that handler is still
 * in its call.
 */
using System.Windows.Forms;
using CalriTix;
using CalriTix.UserForms;
using Xunit;

namespace Tests
{
    public class SettingsDialogTests
    {
        static void Template(TestRoot root, string subject, int id, string title, int sort)
        {
            // The values bind in order to @p0 through @p3 in TestRoot.Sql. The path keeps a {root}
            // placeholder and names the file by its title in the subject's templates folder.
            TestRoot.Sql(root.Db(subject + "/Current/Repository.sdf"), "INSERT INTO templates (id, title, path, sort) VALUES (@p0, @p1, @p2, @p3)", id, title, "{root}\\SysavelHS\\" + subject + "\\templates\\" + title + ".docx", sort);
        }

        [Fact]
        public void StartOpensTheDialogFilledFromTheDatabases()
        {
            using (var root = new TestRoot("Biology", "Math"))
            using (var answer = new Answer())
            {
                // The rows are inserted with sort 2 and then 1. A first row of A4横 shows the grid
                // orders by sort, not by id or by insert order.
                Template(root, "Biology", 1001, "B5縦", 2);
                Template(root, "Biology", 1002, "A4横", 1);
                using (Form_Settings form = AddIn.Open(root))
                {
                    Assert.Equal("SysavelHS", Globals.ThisAddIn.CurrentGakkouID);
                    Assert.False(Globals.Ribbons.Ribbon1.button_KanriMenu.Visible);
                    Assert.True(form.Visible);
                    // The combo starts on the first subject given to TestRoot.
                    Assert.Equal("Biology", AddIn.Field<ComboBox>(form, "comboBox_DataSelect").SelectedValue);
                    Assert.Equal("山田", AddIn.Field<TextBox>(form, "textBoxUser").Text);
                    Assert.Equal(root.Net, AddIn.Field<Label>(form, "labelTeikyouNow").Text);
                    Assert.Equal(root.Out, AddIn.Field<Label>(form, "labelMydataNow").Text);
                    var grid1 = AddIn.Field<DataGridView>(form, "dataGridView1");
                    Assert.Equal(2, grid1.RowCount);
                    Assert.Equal("A4横", grid1.Rows[0].Cells[1].Value);
                    Assert.Equal("指定なし", AddIn.Field<DataGridView>(form, "dataGridView2").Rows[0].Cells[1].Value);
                    // Opening the dialog showed no message box.
                    Assert.Empty(answer.Texts);
                }
            }
        }

        [Fact]
        public void ChoosingAnotherSubjectSavesItAndReloadsTheGrids()
        {
            using (var root = new TestRoot("Biology", "Math"))
            using (var answer = new Answer())
            {
                Template(root, "Math", 1001, "数学用", 1);
                using (Form_Settings form = AddIn.Open(root))
                {
                    // Setting SelectedValue alone switches the subject, with no button pressed.
                    AddIn.Field<ComboBox>(form, "comboBox_DataSelect").SelectedValue = "Math";
                    Assert.Equal("Math", Globals.ThisAddIn.CurrentKyokaID);
                    Assert.Equal("Math", TestRoot.Sql(root.Db("Configure.sdf"), "SELECT value FROM settings WHERE name = 'CurrentKyoka'"));
                    // The test never writes this contents value, so it comes from the subject's
                    // entry in the shipped Configure.sdf.
                    Assert.Equal("高校数学", TestRoot.Sql(root.Db("Configure.sdf"), "SELECT contents FROM settings WHERE name = 'CurrentKyoka'"));
                    var grid1 = AddIn.Field<DataGridView>(form, "dataGridView1");
                    Assert.Equal(1, grid1.RowCount);
                    Assert.Equal("数学用", grid1.Rows[0].Cells[1].Value);

                    // The lists now save into the chosen subject's databases.
                    grid1.Rows[0].Cells[1].Value = "数学用2";
                    AddIn.Click(form, "button_OK1");
                    // OK1 writes the edited list into both of Math's databases, including u01,
                    // which had no template row before.
                    Assert.Equal("数学用2", TestRoot.Sql(root.Db("Math/Current/Repository.sdf"), "SELECT title FROM templates"));
                    Assert.Equal("数学用2", TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "SELECT title FROM templates"));
                    // Biology's Current has no template row, so ExecuteScalar yields null.
                    Assert.Null(TestRoot.Sql(root.Db("Biology/Current/Repository.sdf"), "SELECT title FROM templates"));
                }
            }
        }

        [Fact]
        public void AdministratorMenuOpensOnlyForTheRightPassword()
        {
            using (var root = new TestRoot("Math"))
            using (Form_Settings form = AddIn.Open(root))
            {
                var kanrisha = AddIn.Field<Button>(form, "buttonKanrisha");
                // The administrator button is hidden, which is why Unlock calls its handler
                // directly.
                Assert.False(kanrisha.Visible);
                // No password is shipped: nothing unlocks.
                Unlock(form, "");
                Assert.False(Globals.Ribbons.Ribbon1.button_KanriMenu.Visible);

                // The password is stored as a settings row in Configure.sdf, ready for the next
                // attempts.
                TestRoot.Sql(root.Db("Configure.sdf"), "INSERT INTO settings (name, value) VALUES ('KanriPassWord', 'secret')");
                Unlock(form, "wrong");
                Assert.False(Globals.Ribbons.Ribbon1.button_KanriMenu.Visible);
                Assert.False(Globals.ThisAddIn.KanrishaMode);

                // This Answer records the box shown after the right password, and the test checks
                // it for its text.
                using (var answer = new Answer())
                {
                    Unlock(form, "secret");
                    Assert.Contains("管理メニュー", answer.All);
                }
                Assert.True(Globals.Ribbons.Ribbon1.button_KanriMenu.Visible);
                Assert.True(Globals.ThisAddIn.KanrishaMode);
            }
        }

        /// <summary>Presses the administrator button and enters a password in the dialog it opens.</summary>
        static void Unlock(Form_Settings form, string password)
        {
            // A WinForms timer ticks on this thread's message loop, so it can fill the password
            // form while the handler invoked below has not yet returned.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Only a visible password form is filled. Ticks that find none do nothing.
                    if (!(f is Form_KanriPassWord) || !f.Visible) continue;
                    // Controls.Find searches direct children only, and [0] throws if the control
                    // is missing.
                    f.Controls.Find("textBoxPassWord", false)[0].Text = password;
                    // Any box shown while OK is pressed is answered OK.
                    using (new Answer(DialogResult.OK))
                        ((Button)f.Controls.Find("buttonOK", false)[0]).PerformClick();
                    return;
                }
            };
            timer.Start();
            // The private Click handler is invoked by reflection with a null sender, so the hidden
            // button's state does not matter.
            typeof(Form_Settings).GetMethod("buttonKanrisha_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { null, System.EventArgs.Empty });
            // Disposing stops the timer once the handler has returned.
            timer.Dispose();
        }
    }
}
