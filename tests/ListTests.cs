/*
 * Drives the settings dialog Form_Settings through its buttons with the AddIn helpers, while Pick
 * supplies the file that openFileDialog1 returns. The checks compare grid titles, database titles
 * in sort order, and the documents and previews copied into both the subject folder and the user's
 * folder. Word documents are opened through Globals.ThisAddIn.Application and saved to show that
 * the dialog picks them up. Answer records the messages, and with DialogResult.No it refuses the
 * question asked on cancel.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CalriTix;
using CalriTix.UserForms;
using Xunit;

namespace Tests
{
    /// <summary>The templates (書式, grid 1) and names (名前欄, grid 2) lists of the settings dialog.</summary>
    public class ListTests
    {
        /// <summary>
        /// Each document holds its own name as content, so later checks can tell which file was
        /// copied where.
        /// </summary>
        static string Doc(TestRoot root, string name)
        {
            Directory.CreateDirectory(Path.Combine(root.Root, "in"));
            string path = Path.Combine(root.Root, "in", name);
            File.WriteAllText(path, name);
            return path;
        }

        static void AddFile(Form_Settings form, string button, string file)
        {
            // Pick sets what the dialog returns only for the one button click inside the using
            // block.
            using (new Pick(AddIn.Field<OpenFileDialog>(form, "openFileDialog1"), file))
                AddIn.Click(form, button);
        }

        /// <summary>
        /// Column 1 holds the title, and the current cell's row is the row that the buttons act on.
        /// </summary>
        static void Select(DataGridView grid, int row) { grid.CurrentCell = grid[1, row]; }

        static List<string> Titles(DataGridView grid)
        {
            var list = new List<string>();
            foreach (DataGridViewRow r in grid.Rows) list.Add((string)r.Cells[1].Value);
            return list;
        }

        /// <summary>
        /// Ordering by sort means the checks verify the persisted order, not just which titles were
        /// stored.
        /// </summary>
        static List<string> Saved(string db, string table)
        {
            var list = new List<string>();
            using (var cn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + db))
            {
                cn.Open();
                var r = new Mono.Data.Sqlite.SqliteCommand("SELECT title FROM " + table + " ORDER BY sort", cn).ExecuteReader();
                while (r.Read()) list.Add(r.GetString(0));
            }
            return list;
        }

        [Fact]
        public void TemplatesAreAddedMovedRenamedDeletedAndSaved()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Form_Settings form = AddIn.Open(root);
                var grid = AddIn.Field<DataGridView>(form, "dataGridView1");
                AddFile(form, "button_New", Doc(root, "a.docx"));
                AddFile(form, "button_New", Doc(root, "b.docx"));
                AddFile(form, "button_New", Doc(root, "c.docx"));
                // Each added file becomes a row at the end, titled by its file name without the
                // extension.
                Assert.Equal(new[] { "a", "b", "c" }, Titles(grid));

                // Trace: starting from a,b,c, moving row 1 up gives b,a,c; moving the new row 1
                // down gives b,c,a; renaming row 0 gives B改,c,a; deleting row 1 leaves B改,a.
                Select(grid, 1);
                AddIn.Click(form, "button_UP");
                Select(grid, 1);
                AddIn.Click(form, "button_Down");
                grid.Rows[0].Cells[1].Value = "B改";
                Select(grid, 1);
                AddIn.Click(form, "button_Delete");
                Assert.Equal(new[] { "B改", "a" }, Titles(grid));
                // Saving writes both Current and the user's database, and copies the documents
                // into both templates folders.
                AddIn.Click(form, "button_OK1");
                Assert.Contains("設定情報を保存しました。", answer.All);

                foreach (string db in new[] { "Math/Current/Repository.sdf", "Math/u01/Repository.sdf" })
                    Assert.Equal(new[] { "B改", "a" }, Saved(root.Db(db), "templates"));
                Assert.True(File.Exists(root.Db("Math/templates/b.docx")));
                Assert.True(File.Exists(root.Db("Math/u01/templates/b.docx")));
                form.Dispose();

                // Reopening the dialog shows the saved order.
                form = AddIn.Open(root);
                Assert.Equal(new[] { "B改", "a" }, Titles(AddIn.Field<DataGridView>(form, "dataGridView1")));
                form.Dispose();
            }
        }
    
        [Fact]
        public void NamesAreAddedWithPreviewsAndDuplicated()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Form_Settings form = AddIn.Open(root);
                var grid = AddIn.Field<DataGridView>(form, "dataGridView2");
                AddFile(form, "button7", Doc(root, "氏名.docx"));
                // Adding a name creates a -0.png preview in both names folders.
                Assert.True(File.Exists(root.Db("Math/names/氏名-0.png")));
                Assert.True(File.Exists(root.Db("Math/u01/names/氏名-0.png")));
                // Row 0 is the fixed default row. Duplicating row 1 adds a row whose title carries
                // "(2)" and a file whose name carries the _複製 suffix.
                Select(grid, 1);
                AddIn.Click(form, "button3");
                Assert.Equal(new[] { "指定なし", "氏名", "氏名(2)" }, Titles(grid));
                Assert.True(File.Exists(root.Db("Math/names/氏名_複製.docx")));
                Assert.True(File.Exists(root.Db("Math/u01/names/氏名_複製-0.png")));
                AddIn.Click(form, "button_OK2");
                Assert.Equal(new[] { "指定なし", "氏名", "氏名(2)" }, Saved(root.Db("Math/Current/Repository.sdf"), "names"));

                var templates = AddIn.Field<DataGridView>(form, "dataGridView1");
                AddFile(form, "button_New", Doc(root, "期末.docx"));
                Select(templates, 0);
                AddIn.Click(form, "button_Copy");
                // Copying a template follows the same naming as duplicating a name.
                Assert.Equal(new[] { "期末", "期末(2)" }, Titles(templates));
                Assert.True(File.Exists(root.Db("Math/u01/templates/期末_複製.docx")));
                form.Dispose();
            }
        }

        [Fact]
        public void DocumentsMadeOrEditedInWordComeBackOnSave()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Form_Settings form = AddIn.Open(root);
                var word = Globals.ThisAddIn.Application;

                // button_New1 opens a new Word document saved in a file. Saving it copies the file
                // into both templates folders and adds a row titled by its file name.
                AddIn.Click(form, "button_New1");
                string temp = word.ActiveDocument.FullName;
                Assert.True(File.Exists(temp));
                word.ActiveDocument.Save();
                string name = Path.GetFileName(temp);
                Assert.True(File.Exists(root.Db("Math/templates/" + name)));
                Assert.True(File.Exists(root.Db("Math/u01/templates/" + name)));
                Assert.Equal(Path.GetFileNameWithoutExtension(name), AddIn.Field<DataGridView>(form, "dataGridView1").Rows[0].Cells[1].Value);

                // Editing a name: Word's save is copied back over the chosen file.
                string original = Doc(root, "名前.docx");
                File.Copy(original, root.Db("Math/names/名前.docx"));
                AddFile(form, "button7", original);
                var names = AddIn.Field<DataGridView>(form, "dataGridView2");
                Select(names, 1);
                AddIn.Click(form, "button2");
                var edited = word.ActiveDocument;
                // OldWordName records the file chosen for editing. Separators are normalised
                // because the two paths are built differently.
                Assert.Equal(root.Db("Math/names/名前.docx").Replace('/', '\\'), Globals.ThisAddIn.OldWordName.Replace('/', '\\'));
                // The file is overwritten and the preview deleted, so the checks after Save prove
                // that the save copied the document back and remade the preview.
                File.WriteAllText(root.Db("Math/names/名前.docx"), "old");
                File.Delete(root.Db("Math/names/名前-0.png"));
                edited.Save();
                Assert.Equal("名前.docx", File.ReadAllText(root.Db("Math/names/名前.docx")));
                Assert.True(File.Exists(root.Db("Math/names/名前-0.png")));

                // A new name after that edit is a new document, not the edited one.
                AddIn.Click(form, "button1");
                word.ActiveDocument.Save();
                // The edited file still holds its earlier content.
                Assert.Equal("名前.docx", File.ReadAllText(root.Db("Math/names/名前.docx")));
                string newName = Path.GetFileNameWithoutExtension(word.ActiveDocument.FullName);
                Assert.True(File.Exists(root.Db("Math/names/" + newName + "-0.png")));
                Assert.True(File.Exists(root.Db("Math/u01/names/" + newName + ".docx")));
                Assert.True(File.Exists(root.Db("Math/u01/names/" + newName + "-0.png")));
                Assert.Equal(newName, names.Rows[names.RowCount - 1].Cells[1].Value);
                form.Dispose();
            }
        }

        [Fact]
        public void RefusalsAndCancel()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer(DialogResult.No))
            {
                Form_Settings form = AddIn.Open(root);
                var names = AddIn.Field<DataGridView>(form, "dataGridView2");
                // Edit, duplicate and delete are all refused for the default row, so the row count
                // stays at 1.
                Select(names, 0);
                AddIn.Click(form, "button2");
                AddIn.Click(form, "button3");
                AddIn.Click(form, "button4");
                Assert.Contains("「指定なし」は編集できません！", answer.All);
                Assert.Contains("「指定なし」は複製できません！", answer.All);
                Assert.Contains("「指定なし」は削除できません！", answer.All);
                Assert.Equal(1, names.RowCount);

                // Nothing is selected in the templates grid, so the delete is refused.
                AddIn.Click(form, "button_Delete");
                Assert.Contains("削除する書式を選択してください", answer.All);

                // A changed list asks before cancel; No keeps the dialog open.
                AddFile(form, "button_New", Doc(root, "a.docx"));
                // Cancel asks first because the list changed. Answering No keeps the dialog open,
                // and nothing is saved, so the query finds no row and returns null.
                AddIn.Click(form, "button11");
                Assert.Contains("データが変更されてますがキャンセルしますか？", answer.All);
                Assert.False(form.IsDisposed);
                Assert.Null(TestRoot.Sql(root.Db("Math/Current/Repository.sdf"), "SELECT title FROM templates"));
                form.Dispose();
            }
        }
    }
}
