/*
 * Imports user data from another database and folder tree into the current Kyoka and renumbers it.
 * Records in the id range 200000–299999 are shifted to follow ids reported by the current
 * installation, and files whose names start with those six-digit ids are renamed to match. OldCopy
 * builds the NEW folder tree and copies print and question files through MyFilesCopy. It then
 * copies the old Repository.sdf and has DbConvID shift every id and referencing id inside that
 * copy by the same offsets. DbMargeAdd hands each table of a source database to ClsDB to be added
 * to the current user's Repository.sdf, while the title helpers append "(userid)" to imported
 * titles that already exist in the current database. Each helper that opens a SqlCeConnection here
 * opens its own per call and shows a caught SqlCeException in a message box rather than rethrowing
 * it.
 */
using Ionic.Zip;
using CalriTix.MyClass;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using WinForms = System.Windows.Forms;
using System.IO;
using System.Security.Principal;

namespace CalriTix.UserForms
{
    public partial class Form_Settings : Form
    {
        /// <summary>
        /// Insert into db names/Templets
        /// </summary>
        /// <param name="strConn">DBConnect文字列</param>
        /// <param name="maxid">Add ID</param>
        /// <param name="strTitle">Title</param>
        /// <param name="strPath">Path</param>
        /// <param name="sort">Sort</param>
        /// <param name="sw">1:Templates 2:names</param>
        private void TemplateNameADD(string strConn, int maxid, string strTitle, string strPath, int sort, int sw)
        {
            // Any sw other than 1 selects the names table, so only the value 1 writes to
            // Templates.
            string strTable = "";
            if (sw == 1)
            {
                strTable = "Templates";
            }
            else
            {
                strTable = "names";
            }
            using (SqlCeConnection objdbcon = new SqlCeConnection(strConn))
            {


                try
                {
                    objdbcon.Open();

                    // The table name is joined into the SQL text because a table name can't be a
                    // parameter; it only ever holds one of the two literals chosen above, while
                    // every row value goes in as a parameter.
                    string s_SQL = "INSERT INTO " + strTable + " (id, title, path, sort, created, modified) ";
                    s_SQL += "VALUES (@QID, @TITLE, @PATH, @SORT, @CREATED, @MODIFIED)";
                    SqlCeCommand cmd = new SqlCeCommand(s_SQL, objdbcon);
                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@QID", maxid));
                    parameterList.Add(new SqlCeParameter("@TITLE", strTitle));
                    parameterList.Add(new SqlCeParameter("@PATH", strPath));
                    parameterList.Add(new SqlCeParameter("@SORT", sort));
                    // created and modified each read the clock, so a new row starts with both
                    // stamps set to the insert time.
                    parameterList.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                    parameterList.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));

                    foreach (SqlCeParameter p in parameterList)
                    {
                        cmd.Parameters.Add(p);
                    }
                    // Any SqlCeException from opening or executing is shown below and the method
                    // returns normally, so the caller can't tell whether a row was written.
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
                finally
                {
                    objdbcon?.Close();
                }
            }
        }

        /// <summary>
        /// Copies one name or template file from the import folder strPath into both the per-user
        /// and the shared Kyoka folders under LocalPath\SysavelHS, overwriting existing copies.
        /// With sw 2 it also copies the image whose name adds "-0.png" to the base name. Example:
        /// "{root}\names\abc.docx" with sw 2 copies strPath\names\abc.docx and
        /// strPath\names\abc-0.png. File.Copy errors are not caught here and reach the caller.
        /// </summary>
        private void CopyNameWordPng(string strPath, string strFileName, string strKyokaID, int sw)
        {


            string strRoot = Globals.ThisAddIn.LocalPath;
            string strUserID = Globals.ThisAddIn.UserID;
            // Removing "{root}" and prefixing LocalPath only serves to take the file name and base
            // name from the result; the directory part is not used further.
            string strCopyFilePath = strFileName.Replace("{root}", "");
            strCopyFilePath = strRoot + strCopyFilePath;
            string strFileName2 = Path.GetFileNameWithoutExtension(strCopyFilePath);
            string extension = Path.GetFileName(strCopyFilePath);

            string FilePath = "";
            if (sw == 1)
            {
                FilePath = "Templates";
            }
            else
            {
                FilePath = "names";
            }
            //元データのパス
            var mototemp = strPath + "\\" + FilePath;


            // The same file goes to two places: one under the UserID folder and one directly under
            // the Kyoka folder. Both folders must already exist, because File.Copy doesn't create
            // directories.
            string TargetFolder = strRoot + "\\SysavelHS\\" + strKyokaID + "\\" + strUserID + "\\" + FilePath;
            string TargetFolder2 = strRoot + "\\SysavelHS\\" + strKyokaID + "\\" + FilePath;
            //takeout file name
            extension = Path.GetFileName(strCopyFilePath);
            //file path
            var CopyFromPath = mototemp + "\\" + extension;
            //output path
            var CopyTargetPath = TargetFolder + "\\" + extension;
            File.Copy(CopyFromPath, CopyTargetPath, true);

            var CopyTargetPath2 = TargetFolder2 + "\\" + extension;
            File.Copy(CopyFromPath, CopyTargetPath2, true);

            // Only sw 2 copies the image; sw 1 and any other value skip it.
            if (sw == 2)
            {
                //問題内画像形式用のコピー
                extension = strFileName2 + "-0.png";
                //file path
                CopyFromPath = mototemp + "\\" + extension;
                //output path
                CopyTargetPath = TargetFolder + "\\" + extension;
                File.Copy(CopyFromPath, CopyTargetPath, true);

                CopyTargetPath2 = TargetFolder2 + "\\" + extension;
                File.Copy(CopyFromPath, CopyTargetPath2, true);

            }
        }
        /// <summary>
        /// Wordデータのインポート
        /// </summary>
        /// <param name="motopath">取込フォルダ</param>
        /// <param name="sakiPath">取込先フォルダ</param>
        /// <param name="maxid">追加項目のマックスCID</param>
        /// <returns></returns>
         private string CopyWordPng(string motopath, string sakiPath, int maxid)
        {
            // Copies every top-level file of motopath into sakiPath and renumbers the six-digit id
            // at the start of its name by maxid - 200000. Files whose first six characters don't
            // parse as an int are skipped. A name shorter than six characters throws inside the
            // try, so the message is returned and files copied so far stay in place. An empty
            // string means every file was copied or skipped.
            string ret ="";
            try
            {
                string dn = "";
                string dn2 = "";
                string sw = "";
                string strid = "";
                // Subtracting 200000 maps source id 200001 to maxid + 1. Example: maxid 200150
                // gives nID 150, so "200003_x.png" becomes "200153_x.png".
                int nID = maxid - 200000;
                IEnumerable<string> fileNames = System.IO.Directory.GetFiles(motopath, "*", SearchOption.TopDirectoryOnly);
                foreach (string fileName in fileNames)
                {
                    dn = fileName;
                    dn = System.IO.Path.GetFileName(dn);
                    sw = dn.Substring(0, 6);

                    int nids;
                    
                    if (int.TryParse(sw, out nids))
                    {
                        nids += nID;
                        strid = nids.ToString();
                        // Replace changes every occurrence of the six characters in the name, not
                        // only the leading one.
                        dn2 = dn.Replace(sw, strid);

                        var fromFile = motopath + "\\" + dn;
                        var outFile = sakiPath + "\\" + dn2;
                        File.Copy(fromFile, outFile, true);
                    }
                }
            }
            catch(Exception ex)
            {
                return ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// 追加問題のタイトルに追加
        /// </summary>
        /// <param name="incnn"></param>
        private void UpdateQTitle(string userid, string incnn, string crcnn)
        {
            // Reads every question id and title from the import database incnn and counts rows
            // with the same title in the current database crcnn. Each clash is renamed in incnn by
            // appending the user id in brackets, so "Fractions" with user "u01" becomes
            // "Fractions(u01)". The comparison is exact, and a renamed title is not checked again
            // against crcnn. The rows are held in the DataSet, so the loop runs after the
            // connection is disposed and each lookup and update opens its own connection.
            DataSet dst = new DataSet("mondai");
            SqlCeDataAdapter adp;
            DataTable MyTbl = null;
            using (SqlCeConnection incn = new SqlCeConnection(incnn))
            {
                try
                {
                    incn.Open();
                    string s_SQL01 = "SELECT id, Title FROM questions";
                    adp = new SqlCeDataAdapter(s_SQL01, incn);
                    adp.Fill(dst, "Question");
                    MyTbl = dst.Tables["Question"];

                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }

            int MyMax = MyTbl.Rows.Count;
            for(int i = 0; i < MyMax;i++)
            {
                var reid = MyTbl.Rows[i]["id"].ToString();
                // The query selects "Title" but the row is read as "title"; DataTable column
                // lookup falls back to a case-insensitive match, so both name the same column.
                var retitle = MyTbl.Rows[i]["title"].ToString();
                int rett = GetQSameTitle(crcnn, retitle);
                if (rett > 0)
                {
                    var retitle2 = retitle + "(" + userid + ")";
                    QTitleUpdate(incnn, reid, retitle2);
                }
            }

        }

        /// <summary>
        /// 追加プリントのタイトルを変更
        /// </summary>
        /// <param name="incnn"></param>
        private void UpdatePTitle(string userid, string incnn, string crcnn)
        {
            // Same rename pass as UpdateQTitle over the prints table: imported print titles
            // already present in crcnn's prints get "(userid)" appended in incnn.
            DataSet dst = new DataSet("purint");
            SqlCeDataAdapter adp;
            DataTable MyTbl = null;
            using (SqlCeConnection incn = new SqlCeConnection(incnn))
            {
                try
                {
                    incn.Open();
                    string s_SQL01 = "SELECT id, Title FROM prints";
                    adp = new SqlCeDataAdapter(s_SQL01, incn);
                    adp.Fill(dst, "Prints");
                    MyTbl = dst.Tables["Prints"];

                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }

            int MyMax = MyTbl.Rows.Count;
            for (int i = 0; i < MyMax; i++)
            {
                var reid = MyTbl.Rows[i]["id"].ToString();
                var retitle = MyTbl.Rows[i]["title"].ToString();
                int rett = GetPSameTitle(crcnn, retitle);
                if (rett > 0)
                {
                    var retitle2 = retitle + "(" + userid + ")";
                    PTitleUpdate(incnn, reid, retitle2);
                }
            }

        }

        /// <summary>
        /// 追加基礎問題のタイトルを変更
        /// </summary>
        /// <param name="incnn"></param>
        private void UpdateGTitle(string userid, string incnn, string crcnn)
        {
            // Same rename pass as UpdateQTitle over GridTbl, comparing against crcnn's GridTbl
            // titles.
            DataSet dst = new DataSet("gurid");
            SqlCeDataAdapter adp;
            DataTable MyTbl = null;
            using (SqlCeConnection incn = new SqlCeConnection(incnn))
            {
                try
                {
                    incn.Open();
                    string s_SQL01 = "SELECT id, Title FROM GridTbl";
                    adp = new SqlCeDataAdapter(s_SQL01, incn);
                    adp.Fill(dst, "GridTbl");
                    MyTbl = dst.Tables["GridTbl"];

                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }

            int MyMax = MyTbl.Rows.Count;
            for (int i = 0; i < MyMax; i++)
            {
                var reid = MyTbl.Rows[i]["id"].ToString();
                var retitle = MyTbl.Rows[i]["title"].ToString();
                int rett = GetGSameTitle(crcnn, retitle);
                if (rett > 0)
                {
                    var retitle2 = retitle + "(" + userid + ")";
                    GTitleUpdate(incnn, reid, retitle2);
                }
            }

        }

        private void QTitleUpdate(string strConn, string qid, string qtitle)
        {
            // Sets the title of one row in questions of strConn. If no row has that id, the update
            // changes nothing and raises no error.
            using (SqlCeConnection objdbcon = new SqlCeConnection(strConn))
            {

                try
                {
                    objdbcon.Open();
                    string sqlstadd = "UPDATE questions SET title = @TITLE Where id = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstadd, objdbcon);
                    cmd.Parameters.AddWithValue("@TITLE", qtitle);
                    cmd.Parameters.AddWithValue("@ID", qid);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
                finally
                {
                    objdbcon?.Close();
                }
            }
        }

        private void PTitleUpdate(string strConn, string pid, string ptitle)
        {
            // Same single-row title update as QTitleUpdate, on the prints table.
            using (SqlCeConnection objdbcon = new SqlCeConnection(strConn))
            {

                try
                {
                    objdbcon.Open();
                    string sqlstadd = "UPDATE prints SET title = @TITLE Where id = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstadd, objdbcon);
                    cmd.Parameters.AddWithValue("@TITLE", ptitle);
                    cmd.Parameters.AddWithValue("@ID", pid);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
                finally
                {
                    objdbcon?.Close();
                }
            }
        }

        private void GTitleUpdate(string strConn, string gid, string gtitle)
        {
            // Same single-row title update as QTitleUpdate, on GridTbl.
            using (SqlCeConnection objdbcon = new SqlCeConnection(strConn))
            {

                try
                {
                    objdbcon.Open();
                    string sqlstadd = "UPDATE GridTbl SET title = @TITLE Where id = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstadd, objdbcon);
                    cmd.Parameters.AddWithValue("@TITLE", gtitle);
                    cmd.Parameters.AddWithValue("@ID", gid);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
                finally
                {
                    objdbcon?.Close();
                }
            }
        }

        /// <summary>
        /// 問題200000-299999間での一番大きいID
        /// </summary>
        /// <param name="cnnString"></param>
        /// <returns></returns>
        private int GetMaxQID(string cnnString)
        {
            // Returns the largest question id within 200000–299999, or 200000 when that range is
            // empty or the query fails. Example: ids 150, 200001, 200045 and 300010 give 200045.
            int Maxid = 200000;
            object maxcount;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();
                    string SQLst = "SELECT Max(id) FROM questions Where id between 200000 AND 299999";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    // MAX over no rows yields NULL, which ExecuteScalar returns as DBNull.Value.
                    // The cast below needs the id column to come back as int.
                    maxcount = cmd.ExecuteScalar();
                    if (maxcount == System.DBNull.Value)
                    {
                        Maxid = 200000;
                    }
                    else
                    {
                        Maxid = (int)maxcount;
                    }

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
            return Maxid;
        }

        /// <summary>
        ///  プリント200000-299999間での一番大きいID
        /// </summary>
        /// <param name="cnnString"></param>
        /// <returns></returns>
        private int GetMaxPID(string cnnString)
        {
            // Same as GetMaxQID for the prints table: largest id in 200000–299999, or 200000 when
            // there is none or on error.
            int Maxid = 200000;
            object maxcount;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {

                    cnn.Open();
                    string SQLst = "SELECT Max(id) FROM prints  Where id between 200000 AND 299999";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    maxcount = cmd.ExecuteScalar();
                    if (maxcount == System.DBNull.Value)
                    {
                        Maxid = 200000;
                    }
                    else
                    {
                        Maxid = (int)maxcount;
                    }

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
            return Maxid;
        }

        private int GetQSameTitle(string cnnString, string title)
        {
            // Counts rows in questions whose title equals title exactly, with the title sent as a
            // parameter. A result of 0 means no clash; 0 is also returned when the query fails.
            object maxcount;
            int ret = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {

                    cnn.Open();
                    string SQLst = "SELECT count(title) FROM questions Where title = @TITLE";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.Parameters.AddWithValue("@TITLE", title);
                    maxcount = cmd.ExecuteScalar();
                    if (maxcount == System.DBNull.Value)
                    {
                        ret = 0;
                    }
                    else
                    {
                        
                        ret = (int)maxcount;
                    }

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
            return ret;
        }

        private int GetPSameTitle(string cnnString, string title)
        {
            // Same exact-title count as GetQSameTitle, on prints.
            object maxcount;
            int ret = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {

                    cnn.Open();
                    string SQLst = "SELECT count(title) FROM prints Where title = @TITLE";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.Parameters.AddWithValue("@TITLE", title);
                    maxcount = cmd.ExecuteScalar();
                    if (maxcount == System.DBNull.Value)
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (int)maxcount;
                    }

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
            return ret;
        }

        private int GetGSameTitle(string cnnString, string title)
        {
            // Same exact-title count as GetQSameTitle, on GridTbl.
            object maxcount;
            int ret = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {

                    cnn.Open();
                    string SQLst = "SELECT count(title) FROM GridTbl Where title = @TITLE";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.Parameters.AddWithValue("@TITLE", title);
                    maxcount = cmd.ExecuteScalar();
                    if (maxcount == System.DBNull.Value)
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = (int)maxcount;
                    }

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
            return ret;
        }
        /// <summary>
        /// Table内の数値を指定量追加する
        /// </summary>
        /// <param name="strconn"></param>
        /// <param name="strtable"></param>
        /// <param name="addvalue"></param>
        private void AddidTabele(string strconn, string strtable, int addvalue)
        {
            // Adds addvalue to every id in strtable within 200000–299999. It fills a DataTable,
            // changes each row in memory and writes all rows back in one adapter Update.
            // SqlCeCommandBuilder builds the UPDATE commands from the SELECT, so id must be the
            // table's key or a unique column for the builder to locate each row.
            DataSet dst = new DataSet("Update");
            SqlCeDataAdapter adp;
            DataTable MyTbl = null;

            using (SqlCeConnection conn = new SqlCeConnection(strconn))
            {
                try
                {
                    conn.Open();

                    // Descending order lets Update, which sends rows in table order, move the
                    // largest id first. Example: ids 200001 and 200002 with addvalue 1 become
                    // 200003, then 200002, so no row is moved onto an id another row still holds.
                    string s_SQL = "SELECT id FROM " + strtable + " Where id between 200000 AND 299999 Order by id DESC";
                    adp = new SqlCeDataAdapter(s_SQL, conn);
                    new SqlCeCommandBuilder(adp);
                    adp.Fill(dst, "Text");

                    MyTbl = dst.Tables["Text"];
                    {
                        int dataRows = MyTbl.Rows.Count;
                        for (int i = 0; i < dataRows; i++)
                        {
                            // Each id is parsed from text and the sum is stored back as a string,
                            // which the DataTable converts to the column type; the sum must stay
                            // within int.
                            int new_value = int.Parse(MyTbl.Rows[i]["id"].ToString()) + addvalue;
                            MyTbl.Rows[i]["id"] = new_value.ToString();
                        }
                        try
                        {
                            new SqlCeCommandBuilder(adp);
                            // A failure while writing back is shown, as errors during open or fill
                            // are.
                            adp.Update(dst, "Text");
                            // AcceptChanges runs only after a successful Update; an exception
                            // skips it.
                            MyTbl.AcceptChanges();
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }
                }
                catch (SqlCeException e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
                finally
                {
                    conn?.Close();
                }
            }
        }

        /// <summary>
        /// 旧データの取込
        /// </summary>
        /// <param name="targetFolder"></param>
        /// <param name="kyoka"></param>
        /// <returns></returns>
        private int OldVerInport(string targetFolder, string kyoka)
        {
            // Runs OldCopy for the given folder and Kyoka and returns its result, which is always
            // 0.
            int ret = 0;

            ret = OldCopy(targetFolder, kyoka);

            return ret;
        }

        private int OldCopy(string targetFolder, string Kyoka)
        {
            // Builds targetFolder\NEW\DATA\UserID\Kyoka and targetFolder\NEW\DB\Kyoka\UserID and
            // fills them from targetFolder\Kyoka_退避. Print and question files are renumbered by
            // MyFilesCopy from the ids ClsDB.GetPrintID2 and GetMondaiID2 return. The マイプリント
            // folder goes through CopyDirectory. The old Repository.sdf is copied and then
            // renumbered by DbConvID. Nothing is caught here, so a missing source folder or file
            // stops the method and leaves folders and copies made so far in place.
            int ret = 0;
            string UserID = Globals.ThisAddIn.UserID;
            string LocalPath = Globals.ThisAddIn.LocalPath;


            string folder1 = targetFolder + "\\NEW";
            if (Directory.Exists(folder1) == false)
            {
                Directory.CreateDirectory(folder1);
            }
            string folder2 = folder1 + "\\DATA";
            if (Directory.Exists(folder2) == false)
            {
                Directory.CreateDirectory(folder2);
            }
            string folder3 = folder2 + "\\" + UserID;
            if (Directory.Exists(folder3) == false)
            {
                Directory.CreateDirectory(folder3);
            }
            string folder4 = folder3 + "\\" + Kyoka;
            if (Directory.Exists(folder4) == false)
            {
                Directory.CreateDirectory(folder4);
            }
            string folder5 = folder4 + "\\DB_BACK";
            if (Directory.Exists(folder5) == false)
            {
                Directory.CreateDirectory(folder5);
            }

            string folder6 = folder4 + "\\" + Kyoka + "_プリント\\MyData\\0000";
            if (Directory.Exists(folder6) == false)
            {
                Directory.CreateDirectory(folder6);
            }

            string folder7 = targetFolder + "\\" + Kyoka + "_退避";
            string folder8 = folder7 + "\\プリント\\MyData\\0000";
            // DbConvID makes the same ClsDB.GetPrintID2(Kyoka, 2, 1) call, so file names and print
            // ids in the copied database move by the same offset as long as both calls return the
            // same value.
            string strPID = ClsDB.GetPrintID2(Kyoka, 2, 1);
            MyFilesCopy(folder8, folder6, strPID);

            string folder14 = folder4 + "\\" + Kyoka + "_マイプリント\\マイプリント";
            if (Directory.Exists(folder14) == false)
            {
                Directory.CreateDirectory(folder14);
            }

            string folder15 = folder7 + "\\マイプリント";
            CopyDirectory(folder15, folder14, true);

            string folder9 = folder4 + "\\" + Kyoka + "_問題\\MyData\\0000";
            if (Directory.Exists(folder9) == false)
            {
                Directory.CreateDirectory(folder9);
            }

            string folder10 = folder7 + "\\問題\\MyData\\0000";
            // Question files follow the same rule through ClsDB.GetMondaiID2(Kyoka, 2, 1), which
            // DbConvID also calls.
            string strMID = ClsDB.GetMondaiID2(Kyoka, 2, 1);
            MyFilesCopy(folder10, folder9, strMID);

            string folder11 = folder1 + "\\DB";
            if (Directory.Exists(folder11) == false)
            {
                Directory.CreateDirectory(folder11);
            }
            string folder12 = folder11 + "\\" + Kyoka;
            if (Directory.Exists(folder12) == false)
            {
                Directory.CreateDirectory(folder12);
            }
            string folder13 = folder12 + "\\" + UserID;
            if (Directory.Exists(folder13) == false)
            {
                Directory.CreateDirectory(folder13);
            }
            string folder18 = folder7 + "\\" + Kyoka;
            var file1 = folder18 + "\\Repository.sdf";
            string repofile = folder13 + "\\Repository.sdf";
            // The copy must exist before DbConvID runs, because DbConvID edits this copy at
            // repofile, not the Repository.sdf in the backup folder.
            File.Copy(file1, repofile, true);

            //コピーしたデータベース内のID付番処理
            string strtotconn0 = "Data Source=" + repofile + ";Password=;Persist Security Info=False";
            // A SqlCeException inside DbConvID is shown there, and OldCopy still goes on to create
            // the remaining folders and return 0.
            DbConvID(strtotconn0, Kyoka);

            // BACK, names and templates are created empty; no files are copied into them here.
            string folder16 = folder13 + "\\BACK";
            if (Directory.Exists(folder16) == false)
            {
                Directory.CreateDirectory(folder16);
            }

            string folder17 = folder13 + "\\names";
            if (Directory.Exists(folder17) == false)
            {
                Directory.CreateDirectory(folder17);
            }

            string folder18b = folder13 + "\\templates";
            if (Directory.Exists(folder18b) == false)
            {
                Directory.CreateDirectory(folder18b);
            }
            return ret;
        }

        private void MyFilesCopy(string folder1, string folder2, string maxid)
        {
            // Copies .png, .xml and .docx files from folder1 to folder2 and renumbers the
            // six-digit id at the start of each base name. The rest of the base name and the
            // extension are kept.
            string dn2 = "";
            string dn3 = "";
            string dn4 = "";
            string ext = "";
            string sw = "";
            int ctn;

            int nmaxid = int.Parse(maxid);
            // Subtracting 200001 maps id 200001 to maxid itself, whereas CopyWordPng maps it to
            // maxid + 1. Example: maxid "200120" gives nID 119, so "200001-0.png" becomes
            // "200120-0.png" and "200005.docx" becomes "200124.docx".
            int nID = nmaxid - 200001;
            IEnumerable<string> fileNames = System.IO.Directory.GetFiles(folder1, "*.*");
            foreach (string fileName in fileNames)
            {

                //Extension
                ext = System.IO.Path.GetExtension(fileName);
                //Name Only
                dn2 = System.IO.Path.GetFileNameWithoutExtension(fileName);
                // Parsing runs before the extension test, so every file in folder1 of any type
                // needs a base name of at least six characters whose first six are digits.
                // Otherwise Substring or int.Parse throws, and the uncaught exception stops the
                // copy partway.
                sw = dn2.Substring(6);
                dn2 = dn2.Substring(0, 6);
                ctn = int.Parse(dn2) + nID;
                //file copy
                if (ext == ".png" || ext == ".xml" || ext == ".docx")
                {
                    // Reached only for the exact lower-case extensions; a file ending in ".PNG" or
                    // ".DOCX" is not copied.
                    dn3 = ctn.ToString() + sw + ext;
                    dn4 = folder2 + "\\" + dn3;
                    if (!Directory.Exists(folder2))
                    {
                        Directory.CreateDirectory(folder2);
                    }
                    File.Copy(fileName, dn4, true);
                }
            }
        }

        /// <summary>
        /// 旧データのIDを変更して新DBへ追加
        /// </summary>
        /// <returns></returns>
        private string DbMargeAdd(string strConn)
        {
            // Reads each kind of data from the database strConn through ClsDB and adds it to the
            // current user's Repository.sdf under LocalPath\SysavelHS\CurrentKyokaID\UserID. The
            // order is questions, properties, grid rows, prints, print lists, names, then
            // templates. A null table from a reader skips only that kind. Names and templates also
            // receive strConn besides the destination. The return value is always an empty string.
            string ret = "";
            //追加先のユーザーID
            string Kyoka = Globals.ThisAddIn.CurrentKyokaID;
            string UID = Globals.ThisAddIn.UserID;

            string folder18, strsc;
            folder18 = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + Kyoka + "\\" + UID;
            strsc = "Data Source=" + folder18 + "\\Repository.sdf;Password=;Persist Security Info=False";



            DataTable prdt1 = ClsDB.GetMondaiMydata(strConn);
            if (prdt1 != null) { ClsDB.AddInstallMondai2(strsc, prdt1, 0); }

            DataTable prdt2 = ClsDB.GetPropertyMydata(strConn);
            if (prdt2 != null) { ClsDB.AddInstallPropaty2(strsc, prdt2, 0); }

            DataTable prdt3 = ClsDB.GetGridTableMydata(strConn);
            if (prdt3 != null) { ClsDB.AddInstallGrid2(strsc, prdt3, 0); }

            DataTable prdt4 = ClsDB.GetPrintsMydata(strConn);
            if (prdt4 != null) { ClsDB.AddInstallPrint2(strsc, prdt4, 0); }

            DataTable prdt5 = ClsDB.GetPrintListMydata(strConn);
            if (prdt5 != null) { ClsDB.AddInstallPrintList2(strsc, prdt5, 0); }

            DataTable namedt = ClsDB.GetNamesdata(strConn);
            if (namedt != null) { ClsDB.AddInstallNames(strConn, strsc, namedt, 0); }


            DataTable tempdt = ClsDB.GetTemplatesdata(strConn);
            if (tempdt != null) { ClsDB.AddInstallTemplates(strConn, strsc, tempdt, 0); }

            return ret;
        }
        private void DbConvID(string strconn, string Kyoka)
        {
            // Renumbers the ids in the copied database to follow the ids ClsDB reports for Kyoka.
            // questions, GridTbl, property_values.question_id and print_list.question_id move by
            // startMID; prints and print_list.print_id move by startPID. Example: mID "200050"
            // gives startMID 49, so question 200001 becomes 200050 and every reference to it in
            // property_values and print_list moves with it.
            string pID = ClsDB.GetPrintID2(Kyoka, 2, 1);
            string mID = ClsDB.GetMondaiID2(Kyoka, 2, 1);
            int myPID = int.Parse(pID);
            // Subtracting 200001 maps the first id 200001 onto the reported id itself, the same
            // rule MyFilesCopy applies to file names.
            int startPID = myPID - 200001;
            int myMID = int.Parse(mID);
            int startMID = myMID - 200001;

            using (SqlCeConnection cnn = new SqlCeConnection(strconn))
            {
                try
                {
                    // All statements share one connection with no transaction. A SqlCeException
                    // stops at the failing statement, leaves earlier deletes and shifts applied,
                    // and is only shown in a message box.
                    cnn.Open();
                    string SQLst = "";
                    // In each table, rows outside 200000–299999 are deleted before the shift. If
                    // the shift ran first, shifted ids above 299999 (e.g. 299990 + 49 = 300039)
                    // would then be deleted.
                    SQLst = "DELETE From GridTbl Where id < 200000 OR id > 299999";
                    SqlCeCommand cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    // GridTbl ids move by the question offset startMID, not the print offset.
                    SQLst = "UPDATE GridTbl SET id = id + " + startMID + "  Where id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "DELETE From questions Where id < 200000 OR id >299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "UPDATE questions SET id = id + " + startMID + "  Where id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "DELETE FROM property_values Where question_id < 200000 OR question_id >299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "UPDATE  property_values SET question_id = question_id + " + startMID + "  Where question_id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "DELETE FROM prints Where id < 200000 OR id >299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "UPDATE  prints SET id = id + " + startPID + "  Where id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    SQLst = "DELETE FROM print_list Where print_id < 200000 OR print_id >299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    // print_list loses only rows whose print_id is out of range; rows with an
                    // out-of-range question_id are kept, and only in-range question ids are
                    // shifted below.
                    SQLst = "UPDATE  print_list SET print_id = print_id + " + startPID + "  Where print_id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    SQLst = "UPDATE  print_list SET question_id = question_id + " + startMID + "  Where question_id Between 200000 AND 299999";
                    cmd = new SqlCeCommand(SQLst, cnn);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                }
                catch (SqlCeException e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    cnn?.Close();
                }
            }
        }
    }
}
