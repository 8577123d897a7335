/*
 * Exercises ClsDB's static calls against databases that TestRoot prepares for a subject, seeding
 * rows and reading results back with TestRoot.Sql. Each test owns its root inside a using block.
 * Where an Answer is in scope, the test ends by asserting that no message text was recorded, so an
 * error that ClsDB shows rather than throws, as ReadReg's is, still fails the test.
 */
using System.Collections;
using System.Data;
using System.IO;
using CalriTix;
using CalriTix.MyClass;
using Xunit;

namespace Tests
{
    /// <summary>ClsDB's calls for the add-in's other parts, against the shipped schema.</summary>
    public class ClsDBCallsTests
    {
        /// <summary>
        /// This is the Math subject's Current database, which takes most writes and GridTbl checks.
        /// The subject's own Repository.sdf is what the Excel imports and AddGridTbl write to.
        /// </summary>
        static string Current(TestRoot root) { return root.Db("Math/Current/Repository.sdf"); }

        /// <summary>A supplied and an own question (to be rebuilt in GridTbl: uppdate 1), in the subject's and the Current database.</summary>
        static void Questions(TestRoot root, string db)
        {
            // Both databases get the same rows: question 100 with a NULL last column, question
            // 200001 with 1, and properties 1002 and 1010 for 200001 only.
            foreach (string d in new[] { root.Db("Math/Repository.sdf"), Current(root) })
            {
                TestRoot.Sql(d, "INSERT INTO questions VALUES (100, '提供1', 'K1', '収録データ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '100-1.docx', NULL), (200001, '自作1', 'K2', 'マイデータ', '2020-01-01 00:00:00', '2020-01-01 00:00:00', '200001.docx', 1)");
                TestRoot.Sql(d, "INSERT INTO property_values (question_id, type_id, value) VALUES (200001, 1002, '高校'), (200001, 1010, '1年')");
            }
        }

        [Fact]
        public void IdsSettingsAndPaths()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                // With no questions yet, the next question id is 1800001. Once Questions has put
                // 200001 into Current, both GetMondaiID2 and GetMondaiID give 200001 + 1 = 200002.
                Assert.Equal("1800001", ClsDB.GetMondaiID("Math"));
                Assert.Equal("10001", ClsDB.GetPrintID2("Math", 1, 1));   // a supplied print id, below 200000
                Questions(root, Current(root));
                Assert.Equal("200002", ClsDB.GetMondaiID2("Math", 2, 1));
                Assert.Equal("200002", ClsDB.GetMondaiID("Math"));
                // With print 200004 in Current, the next own print id is 200004 + 1 = 200005.
                TestRoot.Sql(Current(root), "INSERT INTO prints (id, title) VALUES (200004, 'P')");
                Assert.Equal("200005", ClsDB.GetPrintID2("Math", 2, 1));

                // Setting the key twice leaves the second value, so a setting is replaced rather
                // than added. A key never set reads as null.
                ClsDB.SetSettings("PrintFont", "明朝");
                ClsDB.SetSettings("PrintFont", "ゴシック");
                Assert.Equal("ゴシック", ClsDB.GetSettings("PrintFont"));
                Assert.Null(ClsDB.GetSettings("Unknown"));
                Assert.Equal("Math|Physical|Chemistry|Biology|Earth|Human", ClsDB.GetInstallKyokas());

                // The stored question_path has root.Root replaced by {root}. GetPathName with true
                // gives the MyData folder under root.Out shown below, not the path just set.
                ClsDB.SetPathName("Math", "question", root.Root + "\\q");
                Assert.Equal("{root}\\q", TestRoot.Sql(root.Db("Configure.sdf"), "SELECT question_path FROM repositories WHERE code = 'Math'"));
                Assert.Equal(root.Out + "\\SysavelDB\\u01\\Math\\Math_問題\\MyData", ClsDB.GetPathName("Math", "question", true));
                Assert.Equal("", ClsDB.DbMargeCurennt());
                Assert.Empty(answer.Texts);

                // No registry key: the error is shown and nothing returned.
                Assert.Equal("", ClsDB.ReadReg());
                Assert.NotEmpty(answer.Texts);
            }
        }

        [Fact]
        public void Utilities()
        {
            using (var root = new TestRoot())
            {
                // Only the digits are widened: A stays half-width while 1 and 2 become １ and ２.
                Assert.Equal("A１２", ClsDB.HanToZen("A12"));
                string src = Path.Combine(root.Root, "src");
                Directory.CreateDirectory(src + "/keep");
                Directory.CreateDirectory(src + "/skip");
                File.WriteAllText(src + "/keep/a.txt", "a");
                File.WriteAllText(src + "/skip/b.txt", "b");
                // The folder named in the list is left out together with its file, while keep and
                // its file are copied.
                ClsDB.CopyDirectory(src, root.Root + "\\dst", true, new ArrayList { "skip" });
                Assert.True(File.Exists(root.Root + "/dst/keep/a.txt"));
                Assert.False(Directory.Exists(root.Root + "/dst/skip"));
                // Two calls, with false and then true, leave exactly two lines in ErrorLog.txt
                // under root.Sys, read back as Shift_JIS.
                ClsDB.LogWrite("一行目", false);
                ClsDB.LogWrite("二行目", true);
                Assert.Equal(2, File.ReadAllLines(Path.Combine(root.Sys, "ErrorLog.txt"), System.Text.Encoding.GetEncoding("Shift_JIS")).Length);
            }
        }

        [Fact]
        public void QuestionLookupsAndDeletes()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Questions(root, Current(root));
                // Title and id lookups work in both directions on the rows from Questions.
                // IsMyMondai is true for own question 200001 and false for supplied question 100.
                Assert.Equal("200001", ClsDB.GetQuestionIDFromTitle("Math", "自作1"));
                Assert.Equal("提供1", ClsDB.GetQuestionTitle("Math", "100"));
                Assert.True(ClsDB.IsMyMondai("Math", "200001", 1));
                Assert.False(ClsDB.IsMyMondai("Math", "100", 1));
                // Question 200001 has one questions row and two property rows, for types 1002 and
                // 1010.
                Assert.Equal(1, ClsDB.GetDataSetQuestions("Math", "200001").Rows.Count);
                Assert.Equal(2, ClsDB.GetDataSetProperty("Math", "200001").Rows.Count);
                // DeleteQuestion returns 0 and the row is gone from Current.
                Assert.Equal(0, ClsDB.DeleteQuestion("Math", "200001", 1));
                Assert.Null(TestRoot.Sql(Current(root), "SELECT id FROM questions WHERE id = 200001"));
                Assert.Empty(answer.Texts);
            }
        }

        [Fact]
        public void PrintsAndPrintLists()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Questions(root, Current(root));
                ClsDB.MakeGridTbl("Math");
                // This row gives print 200001 the title 期末, the filename 期末.docx and category C1.
                TestRoot.Sql(Current(root), "INSERT INTO prints (id, title, directory_code, category_code, my_flg, filename) VALUES (200001, '期末', 'default', 'C1', 'マイデータ', '期末.docx')");
                // Each entry is written with sw 0 and again with sw 1, yet the count stays 2, so
                // writing the same entry again adds no row.
                foreach (int sw in new[] { 0, 1 })
                {
                    Assert.Equal(0, ClsDB.WritePrintList("Math", "200001", "100", 1, sw));
                    Assert.Equal(0, ClsDB.WritePrintList("Math", "200001", "200001", 2, sw));
                }
                Assert.Equal(2, ClsDB.GetPrintListCount("Math", "200001"));
                Assert.Equal(2, ClsDB.GetPrintListData("Math", "200001").Rows.Count);
                Assert.Equal("200001", ClsDB.GetPrintIDFromTitle("Math", "期末"));
                Assert.Equal("期末.docx", ClsDB.GetPrintTitleFromID("Math", "200001"));   // the filename, as the code says
                Assert.Equal("C1", ClsDB.GetPrintCategoryCodeFromID("Math", "200001"));
                // IsPrintTitleDuplicat gives the filename of the print with that title, and null
                // when no print has it.
                Assert.Equal("期末.docx", ClsDB.IsPrintTitleDuplicat("Math", "期末"));
                Assert.Null(ClsDB.IsPrintTitleDuplicat("Math", "中間"));
                // Question 100 counts as used because the print list written above refers to it.
                Assert.True(ClsDB.IsQuestionUsedInPrints("Math", "100", 1));
                Assert.NotNull(ClsDB.GetPrintDataSetGrid("Math", "200001", 1));
                Assert.NotNull(ClsDB.GetPrintDataSetGrid("Math", "ment", 1));   // N'…' literals and SUBSTRING
                Assert.NotNull(ClsDB.GetPrintDataSetTag("Math", "C1"));
                Assert.Equal(2, ClsDB.GetPrintDataSetArengGrid("Math", "200001").Rows.Count);
                // Writing code D2 returns 0 and lands in the row, while an empty code returns -1.
                Assert.Equal(0, ClsDB.UpdatePrintDirectoryCode("Math", "D2", "200001"));
                Assert.Equal("D2", TestRoot.Sql(Current(root), "SELECT directory_code FROM prints WHERE id = 200001"));
                Assert.Equal(-1, ClsDB.UpdatePrintDirectoryCode("Math", "", "200001"));
                // Deleting the list brings its count to 0, and deleting the print makes its title
                // lookup give null.
                Assert.Equal(0, ClsDB.DeletePrintList("Math", "200001", 1));
                Assert.Equal(0, ClsDB.GetPrintListCount("Math", "200001"));
                Assert.Equal(0, ClsDB.DeletePrint("Math", "200001", 1));
                Assert.Null(ClsDB.GetPrintIDFromTitle("Math", "期末"));
                Assert.Empty(answer.Texts);
            }
        }

        [Fact]
        public void GridTable()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                Questions(root, Current(root));
                // Property 1002's value 高校 ends up in column K1002. K1022 exists as a column even
                // though no row from Questions has type 1022.
                Assert.Equal(0, ClsDB.MakeGridTbl("Math"));
                Assert.True(ClsDB.IsKomokuExistGridtbl("Math", "K1022"));
                Assert.Equal("高校", TestRoot.Sql(Current(root), "SELECT K1002 FROM GridTbl WHERE id = 200001"));
                // After DbMargeCurennt returns "", the u01 database holds Current's grid row for
                // 200001 with the same K1002 value.
                Assert.Equal("", ClsDB.DbMargeCurennt());
                Assert.Equal("高校", TestRoot.Sql(root.Db("Math/u01/Repository.sdf"), "SELECT K1002 FROM GridTbl WHERE id = 200001"));
                // UppdateGridTbl rebuilds row 200001 from property_values, so changing type 1002
                // to 中学 shows up in K1002.
                TestRoot.Sql(Current(root), "UPDATE property_values SET value = '中学' WHERE type_id = 1002");
                Assert.Equal(0, ClsDB.UppdateGridTbl("Math", "200001", 1));
                Assert.Equal("中学", TestRoot.Sql(Current(root), "SELECT K1002 FROM GridTbl WHERE id = 200001"));
                Assert.Equal(1, ClsDB.GetDataSetGrid("Math", "200001", 1).Rows.Count);
                // A supplied grid row and a property type that has no column: only the columns count.
                TestRoot.Sql(root.Db("Math/Repository.sdf"), "INSERT INTO GridTbl (id, title) VALUES (100, '提供1')");
                TestRoot.Sql(root.Db("Math/Repository.sdf"), "INSERT INTO property_values (question_id, type_id, value) VALUES (200001, 1099, '外')");
                Assert.False(ClsDB.IsKomokuExistGridtbl("Math", "K1099"));
                // AddGridTbl returns 0, and the subject database's GridTbl gains row 200001 with
                // K1002 = 高校 beside supplied row 100.
                Assert.Equal(0, ClsDB.AddGridTbl("Math"));
                Assert.Equal("高校", TestRoot.Sql(root.Db("Math/Repository.sdf"), "SELECT K1002 FROM GridTbl WHERE id = 200001"));
                // KoshinbiUpdate leaves a non-null modified value on the subject database's row
                // 200001.
                ClsDB.KoshinbiUpdate("Math", "200001");
                Assert.NotNull(TestRoot.Sql(root.Db("Math/Repository.sdf"), "SELECT modified FROM GridTbl WHERE id = 200001"));
                Assert.Empty(answer.Texts);
            }
        }

        [Fact]
        public void ExcelImport()
        {
            using (var root = new TestRoot("Math"))
            using (var answer = new Answer())
            {
                // The name 学校種 maps to type 1002, the same number as in column K1002, while an
                // unknown name gives null.
                Assert.Equal("1002", ClsDB.GetTypeID("Math", "学校種"));
                Assert.Null(ClsDB.GetTypeID("Math", "ない項目"));
                // The value set by UpdateSashibunrui reads straight back.
                ClsDB.UpdateSashibunrui("Math", "／");
                Assert.Equal("／", ClsDB.GetSashiBunrui("Math"));

                // These are thirty empty cells. The calls below use cell 12 for the file name,
                // cell 13 for the title and cell 0 for the code looked up in PropertyConv.
                string[] fields = new string[30];
                for (int i = 0; i < fields.Length; i++) fields[i] = "";
                // A subject code PropertyConv lacks takes the non-math layout, and its booklet cell is empty.
                Assert.Equal(0, ClsDB.ExcelPropertySave("Math", "1800002", fields));
                fields[12] = "1800001.docx";
                fields[13] = "二次関数";
                // Before saving, no question matches, so the result is null. After saving,
                // question 1800001 in the subject database carries the title from cell 13.
                Assert.Null(ClsDB.ExcelQuestionExist("Math", fields));
                Assert.Equal(0, ClsDB.ExcelQuestionSave("Math", "1800001", fields));
                Assert.Equal("二次関数", TestRoot.Sql(root.Db("Math/Repository.sdf"), "SELECT title FROM questions WHERE id = 1800001"));

                // Properties: the code's value through PropertyConv of Configure.sdf.
                TestRoot.Sql(root.Db("Configure.sdf"), "INSERT INTO PropertyConv VALUES (1, '教科・科目', 'M', '数学', 'M')");
                // Code M is looked up in PropertyConv and stored as 数学 under type 1001.
                fields[0] = "M";
                Assert.Equal(0, ClsDB.ExcelPropertySave("Math", "1800001", fields));
                Assert.Equal("数学", TestRoot.Sql(root.Db("Math/Repository.sdf"), "SELECT value FROM property_values WHERE question_id = 1800001 AND type_id = 1001"));

                // A print, with its template and name looked up by title.
                TestRoot.Sql(Current(root), "INSERT INTO templates (id, title, path, sort) VALUES (1001, 'B5', '', 1)");
                // Cell 1 holds the print's title and cell 3 its template title. B5 resolves to
                // template 1001, which the saved print 1800001 takes as template_id.
                string[] print = { "", "期末テスト", "", "B5", "指定なし", "", "", "", "", "" };
                Assert.Null(ClsDB.ExcelPrintExist("Math", print));
                Assert.Equal(0, ClsDB.ExcelPrintSave("Math", "1800001", print));
                Assert.Equal(1001, TestRoot.Sql(root.Db("Math/Repository.sdf"), "SELECT template_id FROM prints WHERE id = 1800001"));
                Assert.Empty(answer.Texts);
            }
        }
    }
}
