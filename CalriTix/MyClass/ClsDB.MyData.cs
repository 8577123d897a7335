/*
 * Moves data between SQL Server Compact database files. It appends rows from in-memory tables into
 * prints and print_list, and imports names and templates rows under new ids, repointing prints
 * rows from the old id to the new one. It also deletes or reads rows split by the id range
 * 200000–299999, and builds connection strings and paths under an older installation root. Each
 * database method opens its own SqlCeConnection in a using block and closes it in finally, and
 * most show a SqlCeException in a MessageBox instead of rethrowing it. The names and templates
 * importers call IsNameTitleExist and an id helper before inserting, and then call CopyWordPing to
 * copy the matching document out of the current user's folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.IO;


namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        /// <summary>
        /// 旧プログラムからprints取り込みファイルを生成
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="dtbl1"></param>
        /// <param name="sw"></param>
        public static void AddInstallPrint2(string strConnMy, DataTable dtbl1, int sw)
        {
            // The adapter fills a DataSet table named "Text", and Update later writes back from
            // that same table name, so the two names must stay in step.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            int k = 0;
            int n = 0;

            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //prints
                    string strSQL = "SELECT * FROM prints";
                    adap = new SqlCeDataAdapter(strSQL, cn);
                    // The command builder derives INSERT, UPDATE and DELETE commands from the
                    // SELECT text, and adap.Update needs those commands to write the added rows
                    // back.
                    SqlCeCommandBuilder cmdb = new SqlCeCommandBuilder(adap);
                    // Fill loads every existing prints row, which also gives dtbl the table's
                    // column schema. The new rows are appended after them, and Update sends only
                    // rows in the Added state, so existing rows are not rewritten.
                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"];

                    k = dtbl1.Rows.Count;
                    for (int i = 0; i < k; i++)
                    {
                        DataRow dR = dtbl.NewRow();
                        // ItemArray assigns values by column position, not by name, so dtbl1 must
                        // have its columns in the same order as prints. A source row with more
                        // values than prints has columns throws an ArgumentException. The id
                        // column is copied as well, so the source ids are inserted unchanged.
                        dR.ItemArray = dtbl1.Rows[i].ItemArray;
                        dtbl.Rows.Add(dR);
                        n++;
                    }

                    try
                    {
                        new SqlCeCommandBuilder(adap);
                        // Update issues one INSERT for each added row. No transaction wraps the
                        // call, so rows inserted before a failing row stay stored when the inner
                        // catch shows the message.
                        adap.Update(ds, "Text");
                        // Rows are accepted only after Update succeeds. If Update throws, the
                        // error is shown.
                        dtbl.AcceptChanges();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException err)
                {
                    // Only SqlCeException is caught here. Other exceptions from Open or Fill, and
                    // a NullReferenceException from a null dtbl1, reach the caller after finally
                    // has closed the connection.
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// 旧プログラムからprintListsの取り込み
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="dtbl1"></param>
        /// <param name="sw"></param>
        public static void AddInstallPrintList2(string strConnMy, DataTable dtbl1, int sw)
        {
            // Follows the same flow as AddInstallPrint2, but for print_list. It loads the existing
            // rows, appends each dtbl1 row by column position, and writes the new rows with a
            // single Update call.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            int k = 0;
            int n = 0;

            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string strSQL = "SELECT * FROM print_list";
                    adap = new SqlCeDataAdapter(strSQL, cn);
                    SqlCeCommandBuilder cmdb = new SqlCeCommandBuilder(adap);
                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"];

                    k = dtbl1.Rows.Count;
                    for (int i = 0; i < k; i++)
                    {
                        DataRow dR = dtbl.NewRow();
                        // As with prints, the source table's column order must match print_list,
                        // because values are placed by position.
                        dR.ItemArray = dtbl1.Rows[i].ItemArray;
                        dtbl.Rows.Add(dR);
                        n++;
                    }

                    try
                    {
                        new SqlCeCommandBuilder(adap);
                        // A failing INSERT leaves the earlier inserted rows in print_list, and the
                        // exception message is shown by the catch below.
                        adap.Update(ds, "Text");
                        dtbl.AcceptChanges();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// 命名規則の取り込み
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="strConnCr"></param>
        /// <param name="dtbl1"></param>
        /// <param name="sw"></param>
        public static void AddInstallNames(string strConnMy, string strConnCr, DataTable dtbl1, int sw)
        {
            // For each source row with no names entry of the same title and path, a names row is
            // inserted under a newly fetched id and sort. Then prints rows in 200000–299999 that
            // still carry the source row's id in name_id or name_ans_id are changed to the new id.
            // Finally the document file is copied.
            int iCount = 0;
            int n = 0;

            iCount = dtbl1.Rows.Count;

            for (int k = 0; k < iCount; k++)
            {
                // The old id is kept as an object, so @OLDID is bound with the source column's own
                // type and compared against name_id without a string conversion.
                var idOld = dtbl1.Rows[k]["id"];

                string strTitle = dtbl1.Rows[k]["title"].ToString();
                string strPath = dtbl1.Rows[k]["path"].ToString();
                // The existence check runs against strConnCr with 2 as its last argument. When it
                // returns true, the whole row is skipped: no insert, no prints repointing and no
                // file copy.
                bool bRec = IsNameTitleExist(strConnCr, strTitle, strPath, 2);

                if (bRec == false)
                {
                    // Both values are fetched before the connection opens and are joined into the
                    // SQL text unquoted, so each must come back as a valid numeric literal for the
                    // INSERT to parse.
                    string strID = GetNamesID2(strConnCr, "id");
                    string strSort = GetNamesID2(strConnCr, "sort");

                    using (SqlCeConnection cn = new SqlCeConnection(strConnCr))
                    {
                        try
                        {
                            cn.Open();

                            // For example, with strID "5" and strSort "3" the text becomes "Insert
                            // into names (id, title, path, sort, created, modified) Values(5,
                            // @TITLE, @PATH, 3, @CREATED, @MODIFIED);".
                            string strSQL = "Insert into names (id, title, path, sort, created, modified)";
                            strSQL += " Values(";
                            strSQL += strID + ", ";
                            strSQL += "@TITLE, ";
                            strSQL += "@PATH, ";
                            strSQL += strSort + ", ";
                            strSQL += "@CREATED, ";
                            strSQL += "@MODIFIED";
                            strSQL += ");";

                            SqlCeCommand cmdP = new SqlCeCommand(strSQL, cn);
                            cmdP.Parameters.Add(new SqlCeParameter("@TITLE", strTitle));
                            cmdP.Parameters.Add(new SqlCeParameter("@PATH", strPath));
                            // created and modified are bound as the ToString text of the source
                            // values. A DBNull source therefore arrives as an empty string, not as
                            // NULL.
                            cmdP.Parameters.Add(new SqlCeParameter("@CREATED", dtbl1.Rows[k]["created"].ToString()));
                            cmdP.Parameters.Add(new SqlCeParameter("@MODIFIED", dtbl1.Rows[k]["modified"].ToString()));
                            cmdP.ExecuteNonQuery();


                            //ドキュメントのnameid更新
                            string strSQL2 = "UPDATE prints Set name_id =" + strID;
                            // The UPDATE runs on the same open connection right after the INSERT.
                            // It touches only prints rows whose id lies in 200000–299999 inclusive
                            // and whose name_id still equals the old id.
                            strSQL2 = strSQL2 + " where (id between 200000 AND 299999) AND name_id = @OLDID;";
                            SqlCeCommand cmdP2 = new SqlCeCommand(strSQL2, cn);
                            cmdP2.Parameters.Add(new SqlCeParameter("@OLDID", idOld));
                            cmdP2.ExecuteNonQuery();

                            //解答カードのnameid更新
                            string strSQL3 = "UPDATE prints Set name_ans_id =" + strID;
                            // name_ans_id is repointed the same way. The command gets its own
                            // @OLDID parameter object carrying the same old id.
                            strSQL3 = strSQL3 + " where (id between 200000 AND 299999) AND name_ans_id = @OLDID;";
                            SqlCeCommand cmdP3 = new SqlCeCommand(strSQL3, cn);
                            cmdP3.Parameters.Add(new SqlCeParameter("@OLDID", idOld));
                            cmdP3.ExecuteNonQuery();

                            //wordのコピー
                            CopyWordPing(strPath, "names");
                        }
                        catch (SqlCeException err)
                        {
                            // A database error is shown and the loop continues with the next
                            // source row. If the error comes after the INSERT, the new names row
                            // stays without the prints updates or the file copy.
                            MessageBox.Show(err.Message);
                        }
                        finally
                        {
                            cn.Close();
                        }
                    }
                }
                n = n + 1;
            }
        }

        /// <summary>
        /// Wordファイルのコピー*.docxのみ
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="kubun"></param>
        public static void CopyWordPing(string strPath, string kubun)
        {
            // Builds two paths under the root returned by GetSysavelRoot. The source sits in the
            // user's own folder under the current kyoka id, and the destination is the same folder
            // one level up, without the user segment. The document is copied first, then, for
            // names only, its preview image.
            string strRoot = GetSysavelRoot();
            strPath.Replace("{root}", strRoot);
            // Only the last segment of strPath is used, so its folders play no part. For example,
            // "{root}\x\a.docx" gives strFileName "a.docx" and strFileName2 "a".
            string strFileName = System.IO.Path.GetFileName(strPath);         //ファイル名
            string strFileName2 = System.IO.Path.GetFileNameWithoutExtension(strPath);     //拡張子除く

            string strDir = "";
            // Any kubun other than "names" selects the templates folder, so a misspelled kubun is
            // treated as a template.
            if (kubun == "names")
            {
                strDir = "\\names\\";
            }
            else
            {
                strDir = "\\templates\\";
            }

            try
            {
                //テンプレートファイルのコピー
                string sYourID = Globals.ThisAddIn.UserID;
                // UserID and CurrentKyokaID are read from Globals.ThisAddIn. A null value
                // concatenates as an empty string, which leaves an empty segment in the path.
                string sKyokaDir = Globals.ThisAddIn.CurrentKyokaID;

                string strFilePath;
                // For example, with root R, kyoka K1, user U1, kubun "names" and file a.docx, the
                // source is R\SysavelHS\K1\U1\names\a.docx and the destination is
                // R\SysavelHS\K1\names\a.docx.
                strFilePath = strRoot + "\\SysavelHS\\" + sKyokaDir + "\\" + sYourID + strDir + strFileName;

                string strFilePathBk;
                strFilePathBk = strRoot + "\\SysavelHS\\" + sKyokaDir + strDir + strFileName;
                // Overwrite is true, so an existing destination file is replaced. A missing source
                // throws, the catch shows the message, and the preview copy below is then skipped.
                File.Copy(strFilePath, strFilePathBk, true);        //離陸用保存

                //プレビューファイルのコピー
                strFilePath = strRoot + "\\SysavelHS\\" + sKyokaDir + "\\" + sYourID + strDir + strFileName2 + "-0.png";
                // The preview name is the document name without its extension plus "-0.png", so
                // a.docx pairs with a-0.png in both the user folder and the destination folder.
                strFilePathBk = strRoot + "\\SysavelHS\\" + sKyokaDir + strDir + strFileName2 + "-0.png";

                // Only names have a preview copied. A failure in either copy is shown.
                if (kubun == "names")
                {
                    File.Copy(strFilePath, strFilePathBk, true);        //離陸用保存
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here rather than thrown, so the importers that call this method
                // carry on with their next row after a failed copy.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 学習資料の取り込み
        /// </summary>
        /// <param name="strConnMy"></param>
        /// <param name="strConnCr"></param>
        /// <param name="dtbl1"></param>
        /// <param name="sw"></param>
        public static void AddInstallTemplates(string strConnMy, string strConnCr, DataTable dtbl1, int sw)
        {
            // Works like AddInstallNames, but for the templates table. It passes 1 to
            // IsNameTitleExist, takes id and sort from GetTemplatesID2, and repoints only
            // prints.template_id before copying the file into the templates folder.
            int iCount = 0;
            int n = 0;

            iCount = dtbl1.Rows.Count;

            for (int k = 0; k < iCount; k++)
            {
                var idOld = dtbl1.Rows[k]["id"];

                string strTitle = dtbl1.Rows[k]["title"].ToString();
                string strPath = dtbl1.Rows[k]["path"].ToString();
                bool bRec = IsNameTitleExist(strConnCr, strTitle, strPath, 1);

                if (bRec == false)
                {
                    // As with names, both values are placed unquoted in the INSERT text, so each
                    // must be a valid numeric literal.
                    string strID = GetTemplatesID2(strConnCr, "id");
                    string strSort = GetTemplatesID2(strConnCr, "sort");

                    using (SqlCeConnection cn = new SqlCeConnection(strConnCr))
                    {
                        try
                        {
                            cn.Open();

                            string strSQL = "Insert into templates (id, title, path, sort, created, modified)";
                            strSQL += " Values(";
                            strSQL += strID + ", ";
                            strSQL += "@TITLE, ";
                            strSQL += "@PATH, ";
                            strSQL += strSort + ", ";
                            strSQL += "@CREATED, ";
                            strSQL += "@MODIFIED";
                            strSQL += ");";

                            SqlCeCommand cmdP = new SqlCeCommand(strSQL, cn);
                            cmdP.Parameters.Add(new SqlCeParameter("@TITLE", strTitle));
                            cmdP.Parameters.Add(new SqlCeParameter("@PATH", strPath));
                            cmdP.Parameters.Add(new SqlCeParameter("@CREATED", dtbl1.Rows[k]["created"].ToString()));
                            cmdP.Parameters.Add(new SqlCeParameter("@MODIFIED", dtbl1.Rows[k]["modified"].ToString()));
                            cmdP.ExecuteNonQuery();

                           
                            //ドキュメントのtemplateid更新
                            string strSQL2 = "UPDATE prints Set  template_id =" + strID;
                            // Only prints rows with an id in 200000–299999 whose template_id
                            // equals the source row's old id are changed. Rows outside that range
                            // keep the old id.
                            strSQL2 = strSQL2 + " where (id between 200000 AND 299999) AND  template_id = @OLDID;";
                            SqlCeCommand cmdP2 = new SqlCeCommand(strSQL2, cn);
                            cmdP2.Parameters.Add(new SqlCeParameter("@OLDID", idOld));
                            cmdP2.ExecuteNonQuery();

                            //wordのコピー
                            CopyWordPing(strPath, "templates");

                        }
                        catch (SqlCeException err)
                        {
                            // The error is shown and the loop moves to the next row. An INSERT
                            // that already succeeded is not undone.
                            MessageBox.Show(err.Message);
                        }
                        finally
                        {
                            cn.Close();
                        }
                    }
                }
                n = n + 1;
            }
        }

        /// <summary>
        /// 指定科目のGridTblを削除
        /// </summary>
        /// <param name="strConnMy"></param>
        public static void DellGridMydata(string strConnMy)
        {
            // between includes both ends, so GridTbl rows with id 200000 and 299999 are deleted,
            // while 199999 and 300000 remain.
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //--------------
                    //グリッドデータ削除
                    //--------------
                    string strSQL;
                    strSQL = "DELETE FROM GridTbl WHERE (id between 200000 AND 299999)";

                    SqlCeCommand cmd2 = new SqlCeCommand(strSQL, cn);
                    cmd2.ExecuteNonQuery();

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// 指定科目のマイデータを削除
        /// </summary>
        /// <param name="strConnMy"></param>
        public static void DellMondaiMydata(string strConnMy)
        {
            // Deletes questions in the same inclusive id range. The matching property_values rows
            // are deleted by DellPropertyMydata, which filters question_id on the same bounds.
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //--------------
                    //設問データ削除
                    //--------------
                    string strSQL;
                    strSQL = "DELETE FROM questions WHERE (id between 200000 AND 299999)";

                    SqlCeCommand cmd2 = new SqlCeCommand(strSQL, cn);
                    cmd2.ExecuteNonQuery();

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// 指定科目のマイデータ属性関連を削除
        /// </summary>
        /// <param name="strConnMy"></param>
        public static void DellPropertyMydata(string strConnMy)
        {
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //--------------
                    //属性データ（設問）削除
                    //--------------
                    string strSQL;
                    // The filter is on question_id, not on the property row's own id, so every
                    // property of a question in the range is removed.
                    strSQL = "DELETE FROM property_values WHERE (question_id between 200000 AND 299999)";

                    SqlCeCommand cmd2 = new SqlCeCommand(strSQL, cn);
                    cmd2.ExecuteNonQuery();


                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// prints
        /// </summary>
        /// <param name="strConnMy"></param>
        public static void DellPrintsMydata(string strConnMy)
        {
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //--------------
                    //ドキュメントの削除
                    //--------------
                    string strSQL;
                    // A prints row is deleted when its my_flg equals the given literal or its id
                    // lies in range. Flagged rows outside 200000–299999 are deleted as well.
                    strSQL = "DELETE FROM prints WHERE (my_flg = N'マイデータ') OR (id between 200000 AND 299999)";

                    SqlCeCommand cmd2 = new SqlCeCommand(strSQL, cn);
                    cmd2.ExecuteNonQuery();

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// print_list
        /// </summary>
        /// <param name="strConnMy"></param>
        public static void DellPrintListMydata(string strConnMy)
        {
            using (SqlCeConnection cn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    //--------------
                    //ドキュメント構成データ削除
                    //--------------
                    string strSQL;
                    // The subquery picks prints rows by the same condition DellPrintsMydata
                    // deletes by, so this method must run before DellPrintsMydata. Once those
                    // prints rows are gone, the subquery matches nothing and their print_list rows
                    // stay.
                    strSQL = "DELETE FROM print_list WHERE print_id in ";
                    strSQL = strSQL + "(SELECT id FROM prints WHERE (my_flg = N'マイデータ') OR (id between 200000 AND 299999))";

                    SqlCeCommand cmd2 = new SqlCeCommand(strSQL, cn);
                    cmd2.ExecuteNonQuery();

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// 旧バージョンのキーリンカンルートパスを取得
        /// </summary>
        /// <returns></returns>
        public static string GetSysavelRootOld()
        {
            string strRet = "";

            string strTemp;
            // The result depends on the machine's CommonApplicationData folder, so the old root is
            // derived fresh on every call rather than stored.
            strTemp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            //"C:\ProgramData"

            if (strTemp.Contains("ProgramData"))
            {
                // Only the folder name is swapped. For example, "C:\ProgramData" becomes
                // "C:\SysavelDB". Without a ProgramData segment the folder is returned unchanged.
                strRet = strTemp.Replace("ProgramData", "SysavelDB");
            }
            else
            {
                strRet = strTemp;
            }

            return strRet;
        }

        /// <summary>
        /// Returns a SQL Server Compact connection string for Configure.sdf under the old root,
        /// with an empty password. GetPathNameOld reads repository paths through it.
        /// </summary>
        public static string GetConnectStringOld()
        {
            string cnnString;

            string sRoot;
            sRoot = GetSysavelRootOld();
            // The database sits under the old root, not under GetSysavelRoot, so it can be read
            // while the new installation exists.
            cnnString = "Data Source=" + sRoot + @"\SysavelHS\Configure.sdf;Password=;Persist Security Info=False";

            return cnnString;
        }

        /// <summary>
        /// kyokaID becomes a folder name. For example, "K1" gives a data source of
        /// old-root\SysavelHS\K1\Repository.sdf.
        /// </summary>
        public static string GetConnectStringKyokaOld(string kyokaID)
        {
            string cnnString;

            string sRoot;
            sRoot = GetSysavelRootOld();
            cnnString = "Data Source=" + sRoot + @"\SysavelHS\" + kyokaID + @"\Repository.sdf;Password=;Persist Security Info=False";

            return cnnString;
        }

        /// <summary>
        /// Uses the current root from GetSysavelRoot and a fixed TEMP folder. GetSeriesTableAll
        /// falls back to this string when it is given an empty connection string.
        /// </summary>
        public static string GetConnectStringTemp()
        {
            string cnnString;

            string sRoot;
            sRoot = GetSysavelRoot();
            cnnString = "Data Source=" + sRoot + @"\SysavelHS\TEMP\Repository.sdf;Password=;Persist Security Info=False";

            return cnnString;
        }

        /// <summary>
        /// 旧バージョンのパス名
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetPathNameOld(string kyokaID, string id)
        {
            // Reads one path column from the repositories row whose code equals kyokaID in the old
            // Configure.sdf, then expands {root} to the old root.
            object rslt;
            string path = "";

            string strConnectionString = GetConnectStringOld();
            using (SqlCeConnection cn = new SqlCeConnection(strConnectionString))
            {
                try
                {
                    cn.Open();

                    string sql = "Select ";

                    // id picks the column name. An id not listed leaves "Select  From repositories
                    // ...", which fails to parse, so the catch below returns null.
                    switch (id)
                    {
                        case "question":
                            sql = sql + "question_path";
                            break;

                        case "my_question":
                            sql = sql + "my_question_path";
                            break;
                        case "print":
                            sql = sql + "print_path";
                            break;
                        case "my_print":
                            sql = sql + "my_print_path";
                            break;
                        case "image":
                            sql = sql + "image_path";
                            break;

                        default:
                            break;
                    }


                    sql = sql + " From repositories Where code = @KYOKA";

                    SqlCeCommand cmdGet = new SqlCeCommand(sql, cn);

                    var paramList = new List<SqlCeParameter>();
                    paramList.Add(new SqlCeParameter("@KYOKA", kyokaID));

                    foreach (var param in paramList)
                    {
                        cmdGet.Parameters.Add(param);
                    }

                    // ExecuteScalar returns null when no row matches, and the cast then yields
                    // null. A DBNull column value is turned into null explicitly, so both cases
                    // return null.
                    rslt = cmdGet.ExecuteScalar();
                    if (rslt == DBNull.Value)
                    {
                        path = null;
                    }
                    else
                    {
                        path = (string)rslt;
                    }
                }
                catch
                {
                    // Every exception type is caught here, and null is returned without a message.
                    // finally still closes the connection.
                    return null;
                }
                finally
                {
                    cn.Close();
                }
            }

            //{root} をキーリンカンのルート名に置き換える
            if (!string.IsNullOrEmpty(path))
            {
                string strRoot;
                strRoot = GetSysavelRootOld();
                // For example, "{root}\SysavelHS\q" becomes "C:\SysavelDB\SysavelHS\q" when the
                // old root is "C:\SysavelDB". The old root is used here, to match the database
                // that was read.
                path = path.Replace("{root}", strRoot);
            }


            return path;
        }


        /// <summary>
        /// Returns true only when the questions row with this id has a non-empty filename. A
        /// missing row, a NULL filename, an empty string or a shown database error all give false.
        /// </summary>
        public static bool IsExistTeikyodata(string cnnString, string questID)
        {
            string strPath = "";
            object rslt;

            using (SqlCeConnection cn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cn.Open();

                    // questID is placed in the SQL text unquoted, so it must be a numeric id
                    // string.
                    string strSQL = "SELECT filename FROM questions Where id =" + questID;

                    SqlCeCommand cmd5 = new SqlCeCommand(strSQL, cn);
                    rslt = cmd5.ExecuteScalar();
                    if (rslt == null || rslt == DBNull.Value)
                    {
                        strPath = "";
                    }
                    else
                    {
                        strPath = rslt.ToString();
                    }
                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            if (strPath == "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Checks whether any row in the table chosen by sw has exactly this filename. sw 2 means
        /// prints, 3 means GridTbl, and 1 or any other value means questions.
        /// </summary>
        public static bool IsExistFileTeikyodata(string cnnString, string fileName,int sw)
        {
            string strPath = "";
            object rslt;

            using (SqlCeConnection cn = new SqlCeConnection(cnnString))
            {
                try
                {
                    string strSQL = "";
                    cn.Open();

                    switch (sw)
	                {
                        case 1:
                            strSQL = "SELECT filename FROM questions Where filename = @FILENAME";
                            break;
                        case 2:
                            strSQL = "SELECT filename FROM prints Where filename = @FILENAME";
                            break;
                        case 3:
                            strSQL = "SELECT filename FROM GridTbl Where filename = @FILENAME";
                            break;
                        default:
                            strSQL = "SELECT filename FROM questions Where filename = @FILENAME";
                            break;
                    }


                    SqlCeCommand cmd5 = new SqlCeCommand(strSQL, cn);
                    // A null fileName is sent as an empty string. Even if a row with an empty
                    // filename matches, the result is false, because the value found is also "".
                    cmd5.Parameters.Add(new SqlCeParameter("@FILENAME", fileName ?? ""));
                    rslt = cmd5.ExecuteScalar();
                    if (rslt == null || rslt == DBNull.Value)
                    {
                        strPath = "";
                    }
                    else
                    {
                        strPath = rslt.ToString();
                    }
                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            if (strPath == "")
            {
                return false;
            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// テーブルの取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>

        public static DataTable GetSeriesTableAll(string strConn)
        {

            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            // Only an exact empty string switches to the TEMP database. A null strConn is not
            // treated as empty here.
            if (strConn == "")
            {
                strConn = GetConnectStringTemp();
            }


            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();

                    string strSQL = "SELECT * FROM series";

                    adap = new SqlCeDataAdapter(strSQL, cn);

                    // Fill creates the "Text" table and loads every series row. The caller
                    // receives this table, detached from any open connection.
                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            // dtbl stays null when Open or Fill throws, so callers must handle a null table as
            // well as an empty one.
            return dtbl;

        }




        /// <summary>
        /// マイデータのテーブル取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <param name="sw"></param>
        /// <returns></returns>
        public static DataTable GetMondaiMydata(string strConn, int sw)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();

                    string strSQL;

                    // sw 0 returns questions outside 200000–299999, and any other value returns
                    // those inside it. The two calls therefore split the table by id, though a row
                    // with a NULL id appears in neither.
                    if (sw == 0)
                    {
                        strSQL = "SELECT * FROM questions WHERE (id < 200000 OR id > 299999)";
                    }
                    else
                    {
                        strSQL = "SELECT * FROM questions WHERE (id between 200000 AND 299999)";
                    }
                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }

        public static DataTable GetMondaiMydataCheked(string strConn)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();

                    string strSQL;
                    strSQL = "SELECT * FROM questions ";
                    // The filter looks at uppdate only, so rows from both id ranges are returned.
                    // The Cheked readers for properties and grids filter on the same two values
                    // through a join.
                    strSQL += "WHERE (uppdate = 10 or uppdate = 12)";


                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }



        /// <summary>
        /// 属性情報を取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <param name="sw"></param>
        /// <returns></returns>
        public static DataTable GetPropertyMydata(string strConn, int sw)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSQL;
                    // Splits on question_id in the same way as GetMondaiMydata splits on id, so sw
                    // 0 and nonzero together cover every property row with a non-NULL question_id.
                    if (sw == 0)
                    {
                        strSQL = "SELECT * FROM property_values WHERE (question_id < 200000 OR question_id > 299999)";
                    }
                    else
                    {
                        strSQL = "SELECT * FROM property_values WHERE (question_id between 200000 AND 299999)";
                    }

                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }

        public static DataTable GetPropertyMydataCheked(string strConn)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSQL;

                    // The inner join keeps only properties whose question exists with uppdate 10
                    // or 12. Ordering by question and then by type keeps each question's rows next
                    // to each other.
                    strSQL = @"SELECT property_values.* FROM property_values INNER JOIN questions ON property_values.question_id = questions.id
                                    WHERE (questions.uppdate = 10 OR questions.uppdate = 12)
                                    ORDER BY property_values.question_id, property_values.type_id";

                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }


        /// <summary>
        /// 指定科目とマイデータのドキュメントテーブルを取得
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPrintsMydata(string strConn, int sw)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSQL;

                    // Unlike DellPrintsMydata, this filter ignores my_flg. With sw 0, a flagged
                    // print outside the range is still returned.
                    if (sw == 0)
                    {
                        strSQL = "SELECT * FROM prints WHERE (id < 200000 OR id > 299999)";
                    }
                    else
                    {
                        strSQL = "SELECT * FROM prints WHERE (id between 200000 AND 299999)";
                    }
                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }


        /// <summary>
        /// GridTbl全体を取得
        /// </summary>
        /// <returns></returns>
        public static DataTable GetGridTableMydata(string strConn, int sw)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSQL;

                    // The same id split as the questions reader: sw 0 gives ids outside
                    // 200000–299999, and any other sw gives ids inside it, inclusive.
                    if (sw == 0)
                    {
                        strSQL = "SELECT * FROM GridTbl WHERE (id < 200000 OR id > 299999)";
                    }
                    else
                    {
                        strSQL = "SELECT * FROM GridTbl WHERE (id between 200000 AND 299999)";
                    }
                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }

        public static DataTable GetGridTableMydataCheked(string strConn)
        {
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adap;
            DataTable dtbl = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();

                    string strSQL;
                    // GridTbl rows are matched to questions by equal id, so a grid row is returned
                    // only when a question with that same id has uppdate 10 or 12.
                    strSQL = @"SELECT GridTbl.* FROM GridTbl INNER JOIN questions ON GridTbl.id = questions.id
                                WHERE (questions.uppdate = 10 OR questions.uppdate = 12)";

                    adap = new SqlCeDataAdapter(strSQL, cn);

                    adap.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"]; //結果のテーブルを取得

                }
                catch (SqlCeException err)
                {
                    MessageBox.Show(err.Message);
                }
                finally
                {
                    cn.Close();
                }
            }

            return dtbl;
        }
    }
}
