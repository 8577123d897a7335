/*
 * Settings-form members that rewrite and merge question data held in SQL Server Compact databases.
 * ChangeCategory maps category properties using a pipe-separated file that ReadCategoryFile loads
 * into aryCategory and maxAry and GetCategory searches. DbMargeAddMydata copies questions and
 * prints that the user's Repository.sdf lacks from a WORK database, giving each a new id. It then
 * uses the Get and Add helpers to carry over their GridTbl, property_values and print_list rows
 * and files. Each helper opens its own connection and shows SqlCe errors in a message box instead
 * of throwing.
 */
namespace CalriTix.UserForms
{
    public partial class Form_Settings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reads every question, looks up its category_code in the mapping file, and writes the
        /// mapped values into GridTbl K1017 to K1019 and the property_values rows of types 1017 to
        /// 1019. Codes without a mapping line are left as they are. The statements share one
        /// connection but no transaction, so an error part-way through keeps the updates already
        /// made.
        /// </summary>
        private void ChangeCategory(string cnnString, string kyoka)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(cnnString))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT id, category_code, filename FROM questions";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    // リソースのカウント
                    int ndtCount = dt.Rows.Count;

                    string strMonid = "";
                    string strCode = "";
                    string strZerobu = "";
                    string strKyokaPath = "";
                    string strSqlQ = "";

                    // The comparison is exact and case-sensitive, e.g. "Math" is not equal to
                    // "MATH" and takes the science file and SCIENCE branch.
                    if (kyoka == "MATH")
                    {
                        strKyokaPath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyoka + "\\数学カテゴリ変更.TXT";
                        strZerobu = "MATH";
                    }
                    else
                    {
                        strKyokaPath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyoka + "\\理科カテゴリ変更.TXT";
                        strZerobu = "SCIENCE";
                    }
                    // カテゴリファイルのロード
                    ReadCategoryFile(strKyokaPath);

                    // 教科の各リソースのループ
                    for (int i = 0; i < ndtCount; i++)
                    {
                        strMonid = dt.Rows[i]["id"].ToString();
                        strCode = dt.Rows[i]["category_code"].ToString();
                        // -1 means the code has no line in the mapping file.
                        int ad = GetCategory(strCode);
                        // 該当の有無
                        if (ad > -1)
                        {
                            // Column 1 is always written. Columns 2 and 3 are "" when the line had
                            // fewer fields, e.g. the line "1-2|A" gives lr "A", m1 "" and m2 "".
                            string lr = aryCategory[ad, 1];
                            string m1 = "";
                            if (aryCategory[ad, 2].Length > 0)
                            {
                                m1 = aryCategory[ad, 2];
                            }
                            else
                            { m1 = ""; }
                            string m2 = "";
                            if (aryCategory[ad, 3].Length > 0)
                            {
                                m2 = aryCategory[ad, 3];
                            }
                            else
                            { m2 = ""; }

                            // GidTbl
                            strSqlQ = "UPDATE GridTbl SET K1017 = @LR,";
                            strSqlQ = strSqlQ + " K1018 = @M1, ";
                            strSqlQ = strSqlQ + " K1019 = @M2";
                            strSqlQ = strSqlQ + " Where id = @ID";
                            // The same lr, m1 and m2 go to GridTbl and to property_values, so both
                            // places hold equal values for this question.
                            System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@LR", lr);
                            cmd.Parameters.AddWithValue("@M1", m1);
                            cmd.Parameters.AddWithValue("@M2", m2);
                            cmd.Parameters.AddWithValue("@ID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // property_values
                            // Type 1017
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            // Only existing rows change: a question with no type 1017 row gets no
                            // new row.
                            strSqlQ = strSqlQ + " Where type_id = 1017 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", lr);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // Type 1018
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            strSqlQ = strSqlQ + " Where type_id = 1018 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", m1);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // Type 1019
                            strSqlQ = "UPDATE property_values SET value = @VALUE";
                            strSqlQ = strSqlQ + " Where type_id = 1019 AND question_id = @QID";
                            cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                            cmd.Parameters.AddWithValue("@VALUE", m2);
                            cmd.Parameters.AddWithValue("@QID", strMonid);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                    }

                    // Runs once after the loop, only for SCIENCE, on every matching row of both
                    // tables, whatever the mapping file contains. Each call shifts the codes
                    // again, e.g. two calls move a row from 2-3-2 to 2-3-4.
                    if (strZerobu == "SCIENCE")
                    {
                        // その他設定  ２－３－３ALL

                        // GridTbl
                        strSqlQ = "UPDATE GridTbl SET category_code = '2-3-4' Where category_code = '2-3-3'";
                        // Order matters: 2-3-3 moves to 2-3-4 before 2-3-2 moves to 2-3-3. Done
                        // the other way round, a row starting at 2-3-2 would end at 2-3-4 and the
                        // two groups would merge.
                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // GridTbl
                        strSqlQ = "UPDATE GridTbl SET category_code = '2-3-3' Where category_code = '2-3-2'";
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // questions
                        strSqlQ = "UPDATE questions SET category_code = '2-3-4' Where category_code = '2-3-3'";
                        // questions gets the same two-step shift so its category_code stays equal
                        // to the GridTbl code for the same rows.
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        // questions
                        strSqlQ = "UPDATE questions SET category_code = '2-3-3' Where category_code = '2-3-2'";
                        cmd = new System.Data.SqlServerCe.SqlCeCommand(strSqlQ, cn);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                    }


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    // Only SqlCeException is caught. Any other exception type leaves the method
                    // after the connection is closed.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the first maxAry rows of aryCategory for an exact match in column 0. It
        /// returns the first matching index or -1. Rows past maxAry, left from a longer earlier
        /// file, are not searched. With duplicate codes the earlier line wins, e.g. "1-1|A" then
        /// "1-1|B" maps 1-1 to A.
        /// </summary>
        private int GetCategory(string strCode)
        {
            int Ret = -1;

            for (int i = 0; i < maxAry; i++)
            {
                if (aryCategory[i, 0] == strCode)
                {
                    Ret = i;
                    return Ret;
                }
            }

            return Ret;
        }


        /// <summary>
        /// Loads the mapping file, read in the system's default ANSI code page, into aryCategory.
        /// Each line is split on '|' into a code and up to three values, and absent values are
        /// stored as "". Reading stops at end of file, and maxAry is set to the number of lines
        /// stored.
        /// </summary>
        private void ReadCategoryFile(string strFileName)
        {
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(strFileName, System.Text.Encoding.Default);
                string strReader;
                string[] str = null;
                int ia = 0;

                while ((strReader = sr.ReadLine()) != null)
                {
                    // A blank line ends the list, so any lines after it are ignored even if they
                    // hold data.
                    if (strReader.Length < 1)
                    {
                        break;
                    }

                    // A line with no '|' gives one field, so str[1] throws and the catch leaves
                    // maxAry at 0. A line past the array's last row throws the same way. Fields
                    // after the fourth are ignored.
                    str = strReader.Split('|');
                    aryCategory[ia, 0] = str[0];
                    aryCategory[ia, 1] = str[1];

                    if (str.Length > 2)
                    {
                        aryCategory[ia, 2] = str[2];
                    }
                    else
                    {
                        aryCategory[ia, 2] = "";
                    }

                    if (str.Length > 3)
                    {
                        aryCategory[ia, 3] = str[3];
                    }
                    else
                    {
                        aryCategory[ia, 3] = "";
                    }

                    ia++;
                }
                maxAry = ia;
                sr.Close();

            }
            catch
            {
                // No categories from a file that can't be read, not those of an earlier call.
                maxAry = 0;
                System.Windows.Forms.MessageBox.Show("カテゴリ変換ファイルが読めません！");
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Merges a WORK database (strConnWK) into the user's Repository.sdf under LocalPath.
        /// Questions go first, because AddMyPrintList later copies print_list.question_id values
        /// that the question pass has already changed to the new ids. Rows for which
        /// IsExistFileTeikyodata returns true are skipped, type 1 for questions and 2 for prints.
        /// Files are copied from strDataFolder\DATA\UserID to UserPath\SysavelDB\UserID, with the
        /// old id in each file name replaced by the new one.
        /// </summary>
        private string DbMargeAddMydata(string strConnWK, string strKyoka, string strDataFolder)
        {
            string ConnectionString = "";
            string strUser = Globals.ThisAddIn.UserID;
            string strFolderpath = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + strKyoka + "\\" + strUser;
            string strConnMy = "Data Source=" + strFolderpath + "\\Repository.sdf;Password=;Persist Security Info=False";

            // リソースのロード
            System.Data.DataTable dtbl = CalriTix.MyClass.ClsDB.GetMondaiMydata(strConnWK);
            // The WORK print_list takes each new id negated, so a later question whose old id
            // equals it does not move those rows again; the signs are turned back after the loop.
            System.Collections.Generic.List<int> newIDs = new System.Collections.Generic.List<int>();
            if (dtbl != null)
            {
                int ndtCount = dtbl.Rows.Count;
                for (int i = 0; i < ndtCount; i++)
                {
                    string strFilename = dtbl.Rows[i]["filename"].ToString();
                    string strMonid = dtbl.Rows[i]["id"].ToString();

                    // チェック リソースが teikyodata にファイル名が無ければ
                    bool boIsExist = CalriTix.MyClass.ClsDB.IsExistFileTeikyodata(strConnMy, strFilename, 1);
                    if (!boIsExist)
                    {
                        // The new id is one above GetMaxQID's result, fetched again for each
                        // question after the previous insert.
                        int maxid = GetMaxQID(strConnMy) + 1;
                        // リソースをアドイン用にインストールする
                        System.Data.DataRow dtro = dtbl.Rows[i];
                        AddInstallMyMondai(strConnMy, dtro, maxid);
                        // リソースに対応する GridTbl
                        System.Data.DataTable dtblGrid = GetGridTableMydata(strConnWK, strMonid);
                        // AddInstallMyGrid sets the id column of the rows in dtblGrid to maxid
                        // before copying them.
                        AddInstallMyGrid(strConnMy, dtblGrid, strMonid, maxid);
                        // e.g. old id 5 with new id 7 is stored as -7, so a later question whose
                        // old id is 7 does not match these rows in its own update.
                        UpdateMyPrintList(strConnWK, strMonid, -maxid);
                        newIDs.Add(maxid);
                        // リソースに対応する property_values
                        System.Data.DataTable dtblPro = GetPropertydata(strConnWK, strMonid);
                        // The inserted property rows carry the new id, while the WORK rows stay
                        // under the old id.
                        AddPropatyValue(strConnMy, dtblPro, maxid);

                        // データフォルダ
                        string strDataSave = strDataFolder + "\\DATA\\" + strUser;

                        // ユーザフォルダ
                        string strUserFolder = Globals.ThisAddIn.UserPath;
                        string strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_問題\\MyData\\0000";
                        string strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_問題\\MyData\\0000";
                        string strFile = strMonid + "*.*";
                        // GetFileSystemEntries throws DirectoryNotFoundException if the source
                        // folder is absent, and nothing here catches it.
                        string[] fileNames = System.IO.Directory.GetFileSystemEntries(strDirectory, strFile);

                        foreach (string n in fileNames)
                        {
                            string nf = System.IO.Path.GetFileName(n);
                            string strFileC = strDirectory + "\\" + nf;
                            // e.g. old id 5 and new id 41 turn 5.docx into 41.docx in the user's
                            // folder.
                            string strFileCSave = strDirectorySave + "\\" + nf.Replace(strMonid, maxid.ToString());

                            System.IO.File.Copy(strFileC, strFileCSave, true);

                        }
                    }
                }
            }
            // e.g. print_list rows stored as -41 are set back to 41.
            foreach (int newID in newIDs)
            {
                UpdateMyPrintList(strConnWK, (-newID).ToString(), newID);
            }

            // プリントのロード
            System.Data.DataTable dtblP = CalriTix.MyClass.ClsDB.GetPrintsMydata(strConnWK);

            if (dtblP != null)
            {
                // プリントのカウント
                int ndtpCount = dtblP.Rows.Count;
                for (int i = 0; i < ndtpCount; i++)
                {
                    string strFilename = dtblP.Rows[i]["filename"].ToString();
                    string strPrintid = dtblP.Rows[i]["id"].ToString();

                    // チェック リソースが teikyodata にファイル名が無ければ
                    bool boIsExist = CalriTix.MyClass.ClsDB.IsExistFileTeikyodata(strConnMy, strFilename, 2);
                    if (!boIsExist)
                    {
                        // As with questions, the print id is one above GetMaxPID's result, fetched
                        // again for each print.
                        int maxpid = GetMaxPID(strConnMy) + 1;
                        // リソースをアドイン用にインストールする
                        System.Data.DataRow dtrop = dtblP.Rows[i];
                        AddInstallMyPrint(strConnMy, dtrop, maxpid);
                        // リソースに対応する print_list
                        System.Data.DataTable dtblPg = GetPrintListMydata(strConnWK, strPrintid);
                        // print_list rows go in under the new print id with question_id as WORK
                        // now holds it, which the pass above has already changed to the new
                        // question ids.
                        AddMyPrintList(strConnMy, dtblPg, maxpid);

                        // データフォルダ
                        string strDataSave = strDataFolder + "\\DATA\\" + strUser;

                        // ユーザフォルダ
                        string strUserFolder = Globals.ThisAddIn.UserPath;
                        string strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_プリント\\MyData\\0000";
                        string strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_プリント\\MyData\\0000";
                        string strFile = strPrintid + "*.*";
                        string[] fileNames = System.IO.Directory.GetFileSystemEntries(strDirectory, strFile);

                        foreach (string n in fileNames)
                        {
                            string nf = System.IO.Path.GetFileName(n);
                            string strFileC = strDirectory + "\\" + nf;
                            string strFileCSave = strDirectorySave + "\\" + nf.Replace(strPrintid, maxpid.ToString());

                            System.IO.File.Copy(strFileC, strFileCSave, true);

                        }


                        // データフォルダ
                        strDataSave = strDataFolder + "\\DATA\\" + strUser;
                        // Second copy: the print's own file, found by its filename in the マイプリント
                        // folder, keeps its name under UserPath. GetFiles searches only the top
                        // folder.
                        strDirectorySave = strUserFolder + "\\SysavelDB\\" + strUser + "\\" + strKyoka + "\\" + strKyoka + "_マイプリント\\マイプリント";
                        strDirectory = strDataSave + "\\" + strKyoka + "\\" + strKyoka + "_マイプリント\\マイプリント";
                        string[] Fnames = System.IO.Directory.GetFiles(strDirectory, strFilename);
                        foreach (string p in Fnames)
                        {
                            // e.g. p = <dir>\a.docx gives strLocal "\a.docx" and newPath
                            // <save>\a.docx. Removing the file name leaves <save>\, which is
                            // created if absent.
                            string strLocal = p.Replace(strDirectory, "");
                            string newPath = strDirectorySave + strLocal;
                            string newPathFoler = newPath.Replace(strFilename, "");
                            if (!System.IO.Directory.Exists(newPathFoler))
                            {
                                System.IO.Directory.CreateDirectory(newPathFoler);
                            }
                            System.IO.File.Copy(p, newPath, true);
                        }

                    }
                }
            }
            return ConnectionString;
        }

        /// <summary>
        /// Inserts one questions row into the user's database with id maxid and the other columns
        /// copied from drow as text, with uppdate always NULL. A SqlCe error is shown and not
        /// rethrown, so DbMargeAddMydata goes on with the grid, property and print_list steps
        /// either way.
        /// </summary>
        private void AddInstallMyMondai(string strConnMy, System.Data.DataRow drow, int maxid)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string strSql = @"INSERT INTO questions (id, title, category_code, my_flg, created, modified, filename, uppdate) 
                        VALUES (@ID, @TITLE, @CATEGORY, @MYFLG, @CREATED, @MODIFIED, @FILENAME, @UPPDATE)";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", maxid));
                    // DBNull.ToString() gives "", so a NULL source value is stored as an empty
                    // string.
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TITLE", drow["title"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CATEGORY", drow["category_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MYFLG", drow["my_flg"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", drow["created"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", drow["modified"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@FILENAME", drow["filename"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@UPPDATE", System.DBNull.Value));

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                    cmd.ExecuteNonQuery();

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one prints row under id maxid, copying every column as text. name_col_id and
        /// name_ans_id are the exception: they stay NULL when the source is NULL instead of
        /// becoming "".
        /// </summary>
        private void AddInstallMyPrint(string strConnMy, System.Data.DataRow drow, int maxid)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();

                    string strSql = @"INSERT INTO prints (id, title, directory_code, category_code, template_id, name_id, my_flg, created, modified, filename, name_col_id, name_ans_id) 
                        VALUES (@ID, @TITLE, @DIRECTORY, @CATEGORY, @TEMPLATE, @NAMEID, @MYFLG, @CREATED, @MODIFIED, @FILENAME, @NAMECOL, @NAMEANS)";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@ID", maxid));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TITLE", drow["title"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@DIRECTORY", drow["directory_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CATEGORY", drow["category_code"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TEMPLATE", drow["template_id"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEID", drow["name_id"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MYFLG", drow["my_flg"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", drow["created"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", drow["modified"].ToString()));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@FILENAME", drow["filename"].ToString()));

                    // == against DBNull.Value works because DBNull.Value is the single DBNull
                    // instance. template_id and name_id have no such check, so a NULL there
                    // becomes "".
                    if (drow["name_col_id"] == System.DBNull.Value)
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMECOL", System.DBNull.Value));
                    }
                    else
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMECOL", drow["name_col_id"].ToString()));
                    }

                    if (drow["name_ans_id"] == System.DBNull.Value)
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEANS", System.DBNull.Value));
                    }
                    else
                    {
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@NAMEANS", drow["name_ans_id"].ToString()));
                    }

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                    cmd.ExecuteNonQuery();

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Appends copies of dtbl1's GridTbl rows to the user's GridTbl through an adapter whose
        /// command builder generates the INSERT. The source rows get id Max_id first, so dtbl1
        /// itself is changed.
        /// </summary>
        private void AddInstallMyGrid(string strConnMy, System.Data.DataTable dtbl1, string strMonid, int Max_id)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;
            int ndtCount = 0;
            int Count = 0;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM GridTbl";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    System.Data.SqlServerCe.SqlCeCommandBuilder cb = new System.Data.SqlServerCe.SqlCeCommandBuilder(da);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                    // A null dtbl1, as GetGridTableMydata returns after an error, throws
                    // NullReferenceException, which neither catch here handles.
                    ndtCount = dtbl1.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        System.Data.DataRow drn = dt.NewRow();
                        dtbl1.Rows[i]["id"] = Max_id;
                        // ItemArray copies values by column position, so the WORK and user GridTbl
                        // must have the same columns in the same order.
                        drn.ItemArray = dtbl1.Rows[i].ItemArray;
                        dt.Rows.Add(drn);
                        Count++;
                    }
                    // Errors of any type from Update are caught and shown here. The outer catch
                    // covers SqlCe errors from opening and loading.
                    try
                    {
                        System.Data.SqlServerCe.SqlCeCommandBuilder cb1 = new System.Data.SqlServerCe.SqlCeCommandBuilder(da);
                        da.Update(ds, "Text");
                        // After a successful update, AcceptChanges marks the added rows as
                        // Unchanged.
                        dt.AcceptChanges();
                    }
                    catch (System.Exception exUp)
                    {
                        System.Windows.Forms.MessageBox.Show(exUp.Message);
                    }


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }

        }

        /// <summary>
        /// Returns the WORK GridTbl rows whose id equals monid: an empty table if there are none,
        /// or null after a SqlCe error.
        /// </summary>
        private System.Data.DataTable GetGridTableMydata(string strConnWK, string monid)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM GridTbl WHERE id = @ID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@ID", monid);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Sets question_id to Max_id on every print_list row whose question_id equals strMonid, in
        /// the WORK database. It is first called with a negative Max_id, then once more with the
        /// sign turned back.
        /// </summary>
        private void UpdateMyPrintList(string strConnWK, string strMonid, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();

                    // Every print that uses the question is updated, not just one row.
                    string strSql = @"Update print_list set question_id = @QID where question_id = @QIDOLD";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                    var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", Max_id));
                    parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QIDOLD", strMonid));

                    foreach (var parameter in parms)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    cmd.ExecuteNonQuery();


                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Loads all property_values rows of one WORK question, or returns null after a SqlCe
        /// error.
        /// </summary>
        private System.Data.DataTable GetPropertydata(string strConnWK, string MonId)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM property_values WHERE question_id = @QID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@QID", MonId);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Inserts one property_values row per source row, replacing question_id with Max_id and
        /// copying type_id, value, created and modified as text. A failing row stops the loop, and
        /// rows inserted before it stay.
        /// </summary>
        private void AddPropatyValue(string strConnMy, System.Data.DataTable dtpropaty, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    int ndtCount = dtpropaty.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        string strSql = @"INSERT INTO property_values (question_id, type_id, value , created, modified) 
                        VALUES (@QID, @TYPE, @VALUE, @CREATED, @MODIFIED)";

                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                        var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", Max_id));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@TYPE", dtpropaty.Rows[i]["type_id"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@VALUE", dtpropaty.Rows[i]["value"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", dtpropaty.Rows[i]["created"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", dtpropaty.Rows[i]["modified"].ToString()));
                        foreach (var parameter in parms)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }



        /// <summary>
        /// Returns the WORK print_list rows of one print, or null after a SqlCe error. With no
        /// ORDER BY the row order is not fixed, but sort is carried as a value.
        /// </summary>
        private System.Data.DataTable GetPrintListMydata(string strConnWK, string strPrintid)
        {
            System.Data.DataSet ds = new System.Data.DataSet("Update");
            System.Data.SqlServerCe.SqlCeDataAdapter da;
            System.Data.DataTable dt = null;

            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnWK))
            {
                try
                {
                    cn.Open();
                    //   CEテーブルのロード
                    string strSql = "SELECT * FROM print_list WHERE print_id = @PID";
                    da = new System.Data.SqlServerCe.SqlCeDataAdapter(strSql, cn);
                    da.SelectCommand.Parameters.AddWithValue("@PID", strPrintid);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];

                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Inserts the given print_list rows under print id Max_id, copying sort and question_id
        /// exactly as read without remapping.
        /// </summary>
        private void AddMyPrintList(string strConnMy, System.Data.DataTable dtpl, int Max_id)
        {
            using (System.Data.SqlServerCe.SqlCeConnection cn = new System.Data.SqlServerCe.SqlCeConnection(strConnMy))
            {
                try
                {
                    cn.Open();
                    int ndtCount = dtpl.Rows.Count;
                    for (int i = 0; i < ndtCount; i++)
                    {
                        string strSql = @"INSERT INTO print_list (print_id, sort, question_id,  created, modified) 
                        VALUES (@PID, @SORT, @QID, @CREATED, @MODIFIED)";

                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(strSql, cn);
                        var parms = new System.Collections.Generic.List<System.Data.SqlServerCe.SqlCeParameter>();

                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@PID", Max_id));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@SORT", dtpl.Rows[i]["sort"].ToString()));
                        // question_id already holds the new question id, because the question pass
                        // in DbMargeAddMydata rewrote the WORK rows first.
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@QID", dtpl.Rows[i]["question_id"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@CREATED", dtpl.Rows[i]["created"].ToString()));
                        parms.Add(new System.Data.SqlServerCe.SqlCeParameter("@MODIFIED", dtpl.Rows[i]["modified"].ToString()));
                        foreach (var parameter in parms)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (System.Data.SqlServerCe.SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
        }

        // -----------------------------------
        private void buttonOldVer_Click(object sender, System.EventArgs e)
        {
            // Does nothing while Run_Flg is set. Otherwise it shows panelOldInport and enables and
            // ticks the check box of each code GetDataSetInstallKyoka returns. Boxes for codes not
            // returned are left as they were.
            if (Run_Flg)
            {
                return;
            }

            panelOldInport.Visible = true;

            System.Data.DataTable dt = CalriTix.MyClass.ClsDB.GetDataSetInstallKyoka();
            int iCount = dt.Rows.Count;

            for (int i = 0; i < iCount; i++)
            {
                string strData = dt.Rows[i]["code"].ToString();

                // Matching is exact and case-sensitive, and codes not listed here are skipped.
                switch (strData)
                {
                    case "Math":
                        checkBox_M.Enabled = true;
                        checkBox_M.Checked = true;
                        break;
                    case "Physical":
                        checkBox_P.Enabled = true;
                        checkBox_P.Checked = true;
                        break;
                    case "Chemistry":
                        checkBox_C.Enabled = true;
                        checkBox_C.Checked = true;
                        break;
                    case "Biology":
                        checkBox_B.Enabled = true;
                        checkBox_B.Checked = true;
                        break;
                    case "Earth":
                        checkBox_E.Enabled = true;
                        checkBox_E.Checked = true;
                        break;
                    case "Human":
                        checkBox_H.Enabled = true;
                        checkBox_H.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// True when Repository.sdf exists at &lt;root&gt;\SysavelHS\&lt;strKyokaID&gt;, where
        /// &lt;root&gt; is what ClsDB.GetSysavelRootOld returns, e.g. ID MATH checks
        /// &lt;root&gt;\SysavelHS\MATH\Repository.sdf.
        /// </summary>
        private bool IsExsistOldMydata()
        {
            bool Ret = false;
            // 教科
            string strOld = "";
            string strCur = "";
            string strFolder = "";

            strOld = CalriTix.MyClass.ClsDB.GetSysavelRootOld();

            strCur = strOld + "\\SysavelHS\\" + strKyokaID;
            strFolder = strCur + "\\Repository.sdf";

            if (System.IO.File.Exists(strFolder))
            {
                Ret = true;
            }
            else
            {
                Ret = false;
            }

            return Ret;
        }
    }
}
