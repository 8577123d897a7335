/*
 * Copies data from an older installation into the current one. SQL CE methods append rows from an
 * import DataTable to the prints and print_list tables, either skipping keys already present or
 * adding every row, and insert or re-mark rows of series. File methods copy Word files and folders
 * from old data paths to new ones and skip files that fail. buttonExec_Click reads the subjects
 * ticked in six check boxes and asks for confirmation. For each subject it calls OldMydataCopy and
 * then ClsDB.DbMarge, with CurrentKyokaID switched to that subject for the merge, and finally
 * saves the subject list and settings. Progress is shared through prg_cnt, which is raised before
 * each ProgressBar2 call.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using Word = Microsoft.Office.Interop.Word;
using CalriTix.MyClass;

namespace CalriTix.UserForms
{
    public partial class Form_Settings : Form
    {
        /// <summary>
        /// printsのコピー２
        /// </summary>
        private void AddInstallPrint2(string strConnMy, DataTable dtbl1, int sw)
        {
            // Loads the whole prints table into the data set as "Text", appends each import row
            // whose id is not yet present, and writes the additions back with one adapter Update.
            // The import table's columns must line up with prints, because rows are copied by
            // position.
            DataSet ds1 = new DataSet("Update");
            SqlCeDataAdapter ceadp;
            DataTable cetbl = null;
            int cnt1 = 0;
            int addcnt = 0;

            using (SqlCeConnection conn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    conn.Open();
                    string SqlSt = "SELECT * FROM prints";
                    ceadp = new SqlCeDataAdapter(SqlSt, conn);
                    SqlCeCommandBuilder cecmd = new SqlCeCommandBuilder(ceadp);
                    ceadp.Fill(ds1, "Text");
                    cetbl = ds1.Tables["Text"];


                    //インポートテーブルの値をテーブルに追加
                    cnt1 = dtbl1.Rows.Count;
                    for (int i = 0; i < cnt1; i = i + 1)
                    {
                        //行追加処理
                        DataRow drow = cetbl.NewRow();
                        // ItemArray assigns values by column position, so an import row with more
                        // columns than prints makes this setter throw an ArgumentException.
                        drow.ItemArray = dtbl1.Rows[i].ItemArray;
                        //問題番号が登録されていなければ追加
                        string s_count = dtbl1.Rows[i]["id"].ToString();
                        // The id goes into the filter without quotes, so it is compared as a
                        // number: id 105 gives "id = 105". Rows added earlier in this loop are
                        // searched too, so a later import row with the same id is skipped.
                        DataRow[] searchrows = cetbl.Select(string.Format("id = {0}", s_count));
                        if (searchrows.Length == 0)
                        {
                            cetbl.Rows.Add(drow);
                            addcnt++;
                        }
                        // The count advances for every import row, whether it was added or
                        // skipped, so progress follows the size of the import table.
                        prg_cnt++;
                        ProgressBar2();
                    }

                    //追加更新かけて終了
                    try
                    {
                        // Update needs the adapter's command builder to generate the INSERT
                        // statement; a failure here is shown.
                        new SqlCeCommandBuilder(ceadp);
                        // Only rows in the Added state, those appended in the loop, are sent,
                        // because the rows from Fill are Unchanged; AcceptChanges then marks the
                        // new rows Unchanged as well.
                        ceadp.Update(ds1, "Text");
                        cetbl.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }
        /// <summary>
        /// Works like AddInstallPrint2 on print_list, but a row counts as present by its print_id
        /// and question_id pair, and no progress is reported.
        /// </summary>
        private void AddInstallPrintList2(string strConnMy, DataTable dtbl1, int sw)
        {
            DataSet ds1 = new DataSet("Update");
            SqlCeDataAdapter ceadp;
            DataTable cetbl = null;
            int cnt1 = 0;
            int addcnt = 0;

            using (SqlCeConnection conn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    conn.Open();
                    string SqlSt = "SELECT * FROM print_list";
                    ceadp = new SqlCeDataAdapter(SqlSt, conn);
                    SqlCeCommandBuilder cecmd = new SqlCeCommandBuilder(ceadp);
                    ceadp.Fill(ds1, "Text");
                    cetbl = ds1.Tables["Text"];


                    //インポートテーブルの値をテーブルに追加
                    cnt1 = dtbl1.Rows.Count;
                    for (int i = 0; i < cnt1; i = i + 1)
                    {
                        //行追加処理
                        DataRow drow = cetbl.NewRow();
                        drow.ItemArray = dtbl1.Rows[i].ItemArray;
                        string q_key = dtbl1.Rows[i]["question_id"].ToString();
                        string p_key = dtbl1.Rows[i]["print_id"].ToString();

                        // For print_id 3 and question_id 12 the filter is "print_id = 3 AND
                        // question_id = 12". A row is added only when that pair is new, so a print
                        // can hold many questions and a question can appear in many prints.
                        DataRow[] searchrows = cetbl.Select(string.Format("print_id = {0} AND question_id = {1}", p_key, q_key));
                        if (searchrows.Length == 0)
                        {
                            cetbl.Rows.Add(drow);
                            addcnt++;
                        }

                    }
                    //追加更新かけて終了
                    try
                    {
                        new SqlCeCommandBuilder(ceadp);
                        ceadp.Update(ds1, "Text");
                        cetbl.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }


        /// <summary>
        /// print_listのコピー
        /// </summary>
        private static void AddInstallPrintList(string strConnTk, string strConnMy, DataTable dtbl1, int sw)
        {
            // Unlike AddInstallPrintList2, this static version appends every import row without
            // looking for an existing print_id and question_id pair, and it writes the key values
            // back into the caller's table before copying them.
            DataSet ds1 = new DataSet("Update");
            SqlCeDataAdapter ceadp;
            DataTable cetbl = null;
            int cnt1 = 0;
            int addcnt = 0;

            using (SqlCeConnection conn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    conn.Open();
                    string SqlSt = "SELECT * FROM print_list";
                    ceadp = new SqlCeDataAdapter(SqlSt, conn);
                    SqlCeCommandBuilder cecmd = new SqlCeCommandBuilder(ceadp);
                    ceadp.Fill(ds1, "Text");
                    cetbl = ds1.Tables["Text"];


                    //インポートテーブルの値をテーブルに追加
                    cnt1 = dtbl1.Rows.Count;
                    for (int i = 0; i < cnt1; i = i + 1)
                    {
                        DataRow drow = cetbl.NewRow();
                        string s_id = dtbl1.Rows[i]["print_id"].ToString();
                        // Stores the string form of print_id back in the import row, which changes
                        // the caller's DataTable; the new row takes its values from this updated
                        // row.
                        dtbl1.Rows[i]["print_id"] = s_id;
                        string q_id = dtbl1.Rows[i]["question_id"].ToString();

                        // The lookup runs against the second connection string, strConnTk, once
                        // per row. All three branches store q_id unchanged, so the question_id
                        // written is the one read. When the lookup returns false, q_id needs at
                        // least one character for the Substring check.
                        bool kou = ClsDB.IsExistTeikyodata(strConnTk, q_id);
                        if (kou == true)
                        {
                            dtbl1.Rows[i]["question_id"] = q_id;
                        }
                        else if (q_id.Substring(0, 1) == "2")
                        {
                            dtbl1.Rows[i]["question_id"] = q_id;
                        }
                        else
                        {
                            dtbl1.Rows[i]["question_id"] = q_id;
                        }

                        drow.ItemArray = dtbl1.Rows[i].ItemArray;
                        // Every row goes to Update as an insert, including rows whose keys already
                        // exist in print_list. If the database refuses such a row, Update throws
                        // and the catch below shows the message.
                        cetbl.Rows.Add(drow);
                        addcnt++;
                    }

                    //追加更新かけて終了
                    try
                    {
                        new SqlCeCommandBuilder(ceadp);
                        ceadp.Update(ds1, "Text");
                        cetbl.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        private void OldMyWordCopy(string oldPath, string newPath)
        {
            // Copies every file in the old MyData\0000 folder to the same folder under the new
            // path, creating it first. GetFiles lies outside the try, so a missing old folder
            // throws to the caller.
            string oldpath = oldPath + "\\MyData\\0000";
            string newpath = newPath + "\\MyData\\0000";

            if (!Directory.Exists(newpath))
            {
                Directory.CreateDirectory(newpath);
            }

            string[] files = Directory.GetFiles(oldpath, "*.*");

            foreach (string fs in files)
            {
                string fn = Path.GetFileName(fs);
                string  cls = oldpath + "\\" + fn;
                string cinst = newpath + "\\" + fn;
                try
                {
                    // With overwrite set to false, a file already at the target throws and the
                    // empty catch skips it. Only files actually copied advance the progress count.
                    File.Copy(cls, cinst, false);
                    prg_cnt++;
                    ProgressBar2();
                }
                catch
                {

                }
            }
        }


        private void OldTkWordCopyNew(string oldPath, string newPath, Dictionary<string, string> DicG)
        {
            // A missing source folder makes this a no-op. Otherwise the target is created and the
            // whole tree is copied by CopyDirectoryNew, with DicG passed through and a trailing
            // backslash added to both paths. Any exception from the copy is swallowed, so a
            // partial copy goes unreported.
            if (!Directory.Exists(oldPath))
            {
                return;
            }
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }
            try
            {
                CopyDirectoryNew(oldPath + "\\", newPath + "\\", true, DicG);
            }
            catch
            {

            }
        }
        private void OldTkWordCopy(string oldPath, string newPath)
        {
            // Same steps as OldTkWordCopyNew, but the tree is copied with CopyDirectory and no
            // dictionary.
            if (!Directory.Exists(oldPath))
            {
                return;
            }
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }
            try
            {
                CopyDirectory(oldPath + "\\", newPath + "\\", true);
            }
            catch
            {

            }
        }



        private void OldPrintWordCopy(string oldPath, string newPath, string monID)
        {
            string oldfolder;
            string newfolder;
            // A monID longer than six characters maps to "20" plus its first two characters plus
            // the next five. For "1503001A", Substring(0,2) is "15" and Substring(2,5) is "03001",
            // so both folders are "201503001"; characters past the seventh still take part in the
            // file pattern below.
            if (monID.Length > 6)
            {
                oldfolder = "20" + monID.Substring(0, 2) + monID.Substring(2, 5);
                newfolder = oldfolder;
            }
            else if (monID.Substring(0, 1) == "2")
            {
                // A monID of at most six characters that starts with "2" is read from and written
                // to MyData\0000.
                newfolder = "MyData\\0000";
                oldfolder = "MyData\\0000";

            }
            else
            {
                // Any other monID needs at least three characters. A "0" in second place gives the
                // third character plus "000", so "105123" maps to "5000". Otherwise the second and
                // third characters are used, so "115123" maps to "15000".
                if (monID.Substring(1, 1) == "0")
                {
                    oldfolder = monID.Substring(2, 1) + "000";
                }
                else
                {
                    oldfolder = monID.Substring(1, 2) + "000";
                }
                newfolder = oldfolder;
            }

            string oldpath = oldPath + "\\" + oldfolder;
            string newpath = newPath + "\\" + newfolder;

            if (!Directory.Exists(newpath))
            {
                Directory.CreateDirectory(newpath);
            }

            // Only files whose names begin with monID are copied. As in OldMyWordCopy, existing
            // targets stay as they are, failures are skipped, and only successful copies raise
            // prg_cnt.
            string[] targetFiles = Directory.GetFiles(oldpath, monID + "*.*");

            foreach (string fs in targetFiles)
            {
                string fn = Path.GetFileName(fs);
                string cls = oldpath + "\\" + fn;
                string cinst = newpath + "\\" + fn;
                try
                {
                    File.Copy(cls, cinst, false);
                    prg_cnt++;
                    ProgressBar2();
                }
                catch
                {

                }
            }
        }

        private void OldPrintWordCopy(string oldPath, string newPath)
        {
            // Copies the マイプリント tree with CopyDirectory. There is no existence check or catch
            // here, so exceptions from CopyDirectory reach the caller.
            string oldpath = oldPath + "\\マイプリント";
            string newpath = newPath + "\\マイプリント";
            CopyDirectory(oldpath, newpath, true);
        }

        /// <summary>
        /// Held as object so they can be passed by reference to Word interop methods, which take
        /// ref object arguments; Type.Missing stands for an omitted optional argument.
        /// </summary>
        private static object TRUE = true;
        private static object FALSE = false;
        private static object MISSING = System.Type.Missing;
        private static object openFormat = Word.WdOpenFormat.wdOpenFormatDocument;
        private static object documentType = Word.WdDocumentType.wdTypeDocument;

        private void UpdateSeries(string strConn, DataTable dtbl1)
        {
            int cnt = 0;
            int cnt1 = 0;
            // Calls UpdateSeriesNew for each import row whose instal is exactly the string "1",
            // and each call opens its own connection. Rows with any other value leave series
            // untouched. UpdateSeriesNew catches its own SqlCeExceptions, so the handler here
            // mainly sees failures to open this connection.
            using (SqlCeConnection conn = new SqlCeConnection(strConn))
            {
                try
                {
                    conn.Open();
                    cnt = dtbl1.Rows.Count;
                    for (int i = 0; i < cnt; i = i + 1)
                    {
                        string keyid = dtbl1.Rows[i]["keyid"].ToString();
                        string instal = dtbl1.Rows[i]["instal"].ToString();
                        string name = dtbl1.Rows[i]["name"].ToString();
                        string disp = dtbl1.Rows[i]["display"].ToString();
                        if (instal == "1")
                        {
                            UpdateSeriesNew(strConn, dtbl1, i);
                        }
                        cnt1++;
                    }
                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        private void UpdateSeriesNew(string strConnect, DataTable dtbl1, int row)
        {
            using (SqlCeConnection conn = new SqlCeConnection(strConnect))
            {
                try
                {
                    conn.Open();
                    string sort = dtbl1.Rows[row]["sort"].ToString();
                    string name = dtbl1.Rows[row]["name"].ToString();
                    string disp = dtbl1.Rows[row]["display"].ToString();
                    string bunrui = dtbl1.Rows[row]["bunrui"].ToString();
                    string simbol = dtbl1.Rows[row]["simbol"].ToString();
                    string instal = dtbl1.Rows[row]["instal"].ToString();
                    string school = dtbl1.Rows[row]["school"].ToString();
                    string keyid = dtbl1.Rows[row]["keyid"].ToString();
                    // The count of rows with this keyid decides the path. Zero inserts the full
                    // import row. Otherwise only instal is set to 1, and sort, name and the other
                    // stored columns keep their values.
                    string strq = "select count(*) from series Where keyid = @Keyid";

                    var cmd = new SqlCeCommand(strq, conn);
                    var pl = new List<SqlCeParameter>
                    {  // 条件値を指定する場合は必ずSqlParameterを使います
                    new SqlCeParameter("@Keyid", keyid)
                    };
                    foreach (var p in pl)
                    {
                        cmd.Parameters.Add(p);
                    }
                    // COUNT(*) comes back as an Int32, so the scalar is unboxed directly.
                    int n = (int)cmd.ExecuteScalar();
                    if (n == 0)
                    {
                        // Every value is passed as the string from ToString, and the database
                        // converts it to the column type; a DBNull in the import becomes an empty
                        // string.
                        string qsq = @"INSERT INTO series (sort, name, display, bunrui, simbol, instal, school, keyid
) 
                        VALUES (@SORT, @NAME, @DISP, @BUNR, @SIMBO, @INST, @SCHOOL, @KEYID)";
                        var cmdq = new SqlCeCommand(qsq, conn);
                        var plq = new List<SqlCeParameter>
                    {  // 条件値を指定する場合は必ずSqlParameterを使います
                    new SqlCeParameter("@SORT", sort),
                    new SqlCeParameter("@NAME", name),
                    new SqlCeParameter("@DISP", disp),
                    new SqlCeParameter("@BUNR", bunrui),
                    new SqlCeParameter("@SIMBO", simbol),
                    new SqlCeParameter("@INST", instal),
                    new SqlCeParameter("@SCHOOL", school),
                    new SqlCeParameter("@KEYID", keyid)
                };
                        foreach (var p in plq)
                        {
                            cmdq.Parameters.Add(p);
                        }
                        cmdq.ExecuteNonQuery();
                    }
                    else
                    {
                        string sqw = @"UPDATE series  
                        SET instal = 1
                        Where keyid = @KEY";
                        var cmdw = new SqlCeCommand(sqw, conn);
                        var plw = new List<SqlCeParameter>
                    {   // 条件値を指定する場合は必ずSqlParameterを使います
                    new SqlCeParameter("@KEY", keyid)
                    };
                        foreach (var p in plw)
                        {
                            cmdw.Parameters.Add(p);
                        }
                        cmdw.ExecuteNonQuery();
                    }
                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Upper-cases the first character and lower-cases the rest using the current culture:
        /// "mATH" gives "Math", and "x" gives "X". An empty string throws
        /// ArgumentOutOfRangeException from Substring(1).
        /// </summary>
        private string FirstCapital(string strMoji)
        {
            string strAns;
            string strTmp1, strTmp2;
            strTmp1 = strMoji.Substring(1);
            strTmp2 = strMoji.Substring(0, 1);
            strAns = strTmp2.ToUpper() + strTmp1.ToLower();
            return strAns;
        }

        private string GetKyokaName(string strKyoka)
        {
            // Maps the codes used in kyokaCodes of buttonExec_Click to Japanese subject names. The
            // switch is case-sensitive, so "math" or any unknown code returns an empty string.
            string kyokaName = "";
            switch (strKyoka)
            {
                case "Math":
                    kyokaName = "数学";
                    break;
                case "Physical":
                    kyokaName = "物理";
                    break;
                case "Chemistry":
                    kyokaName = "化学";
                    break;
                case "Biology":
                    kyokaName = "生物";
                    break;
                case "Earth":
                    kyokaName = "地学";
                    break;
                case "Human":
                    kyokaName = "科学と人間生活";
                    break;
                default:
                    kyokaName = "";
                    break;
            }
            return kyokaName;
        }

        private void buttonExec_Click(object sender, EventArgs e)
        {
            bool blnSelected = false;
            int iret = 0;

            Err_F = false;

            // One flag per check box, in the order M, P, C, B, E, H, which is also the order of
            // kyokaCodes.
            int[] selectFlags = new int[6];
            string[] kyokaCodes = { "Math", "Physical", "Chemistry", "Biology", "Earth", "Human" };

            //  select checkBox
            if (checkBox_M.Checked)
            {
                selectFlags[0] = 1;
                blnSelected = true;
            }
            if (checkBox_P.Checked)
            {
                selectFlags[1] = 1;
                blnSelected = true;
            }
            if (checkBox_C.Checked)
            {
                selectFlags[2] = 1;
                blnSelected = true;
            }
            if (checkBox_B.Checked)
            {
                selectFlags[3] = 1;
                blnSelected = true;
            }
            if (checkBox_E.Checked)
            {
                selectFlags[4] = 1;
                blnSelected = true;
            }
            if (checkBox_H.Checked)
            {
                selectFlags[5] = 1;
                blnSelected = true;
            }

            // Rebuilds KyokaList from the '|'-separated InstallKyoka and writes it back in the
            // same format after the loop. An empty InstallKyoka yields one empty entry, which
            // joins back to an empty string.
            KyokaList.Clear();
            string[] str = Globals.ThisAddIn.InstallKyoka.Split('|');
            for (int i = 0; i < str.Length; i++)
            {
                KyokaList.Add(str[i]);
            }

            string subjSelect = comboBox_DataSelect.Text;

            // With nothing ticked, or when the user answers No, the handler returns before
            // Run_Flg, the button or any data is touched.
            if (blnSelected)
            {
                string mStr = "旧バージョンのデータをコピーしますか？" + Environment.NewLine;
                mStr += "インストール済みの問題数により10～30分以上かかる場合があります。";
                DialogResult res = MessageBox.Show(mStr, "確認", MessageBoxButtons.YesNo);
                if (res == DialogResult.No)
                    return;
            }
            else
            {
                string mStr = "教科が選択されていません！";
                MessageBox.Show(mStr);
                return;
            }

            // Run_Flg stays true and the button stays disabled while subjects run. Each return
            // below clears Run_Flg and enables the button again.
            Run_Flg = true;
            buttonExec.Enabled = false;
            this.Refresh();
            Cursor.Current = Cursors.WaitCursor;
            // The selectFlags and kyokaCodes arrays share indexes, so a checkbox flag at position i
            // selects the subject name at the same position.
            for (int i = 0; i < kyokaCodes.Length; i++)
            {
                // New_Flg is reset before every subject, whether or not that subject is selected.
                New_Flg = false;
                if (selectFlags[i] == 1)
                {
                    // A negative result stops with an error naming the subject, 9 stops without a
                    // message, and any other value goes on to the merge. Subjects already handled
                    // in earlier iterations stay imported.
                    iret = OldMydataCopy(kyokaCodes[i]);
                    if (iret < 0)
                    {
                        MessageBox.Show(kyokaCodes[i] + "旧バージョンデータはエラーで取り込めませんでした！");
                        buttonExec.Enabled = true;
                        Run_Flg = false;
                        return;
                    }
                    if (iret == 9)
                    {
                        buttonExec.Enabled = true;
                        Run_Flg = false;
                        return;
                    }

                    //パスの切り替え
                    string kyoka = Globals.ThisAddIn.CurrentKyokaID;
                    Globals.ThisAddIn.CurrentKyokaID = kyokaCodes[i];

                    //取り込んだデータをマージさせる
                    string errMess = ClsDB.DbMarge();
                    // On a merge error the button is enabled again, as on the other error paths.
                    if (errMess != "")
                    {
                        MessageBox.Show(errMess);
                        Globals.ThisAddIn.CurrentKyokaID = kyoka;
                        buttonExec.Enabled = true;
                        Run_Flg = false;
                        return;
                    }
                    Globals.ThisAddIn.CurrentKyokaID = kyoka;
                }
            }
            // Reached only when every selected subject has been copied and merged without error.
            Globals.ThisAddIn.MydataUpdate_F = false;
            Cursor.Current = Cursors.Default;
            progressBar2.Visible = false;

            Globals.ThisAddIn.InstallKyoka = string.Join("|",KyokaList.ToArray());

            string userPath = Globals.ThisAddIn.UserID + ".txt";

            // SetSettei is called for settings.txt and then for the file named UserID plus ".txt",
            // after InstallKyoka has been updated.
            ClsDB.SetSettei(@"settings.txt");
            ClsDB.SetSettei(userPath);

            MessageBox.Show("旧バージョンデータを取り込みました！");
            buttonExec.Enabled = true;
            panelOldInport.Visible = false;
            Run_Flg = false;
        }
    }
}
