/*
 * Reads and writes the print rows of SQL Server Compact databases: prints, each print's ordered
 * question list in print_list, and the templates and names lookup tables. Every method opens its
 * own SqlCeConnection inside a using block, binds its values as parameters, runs one statement and
 * disposes the connection, so calls share no connection or state. The connection string comes from
 * GetConnectStringKyoka or GetConnectStringTeikyo, picked by the sw argument where a method takes
 * one, from GetConnectString in KyokaSave, or from the caller in DeletTemplates_Names. Only
 * SqlCeException is caught; it is either shown in a MessageBox or swallowed, and the method then
 * falls back to a sentinel such as null, 0, -1 or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;

namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        //印刷登録pintKyoサブフォーム

        public static System.Data.DataTable GetPrintDataSetTag(string kyokaID, string strTag)
        {
            // Always reads the kyoka database; unlike the methods that take sw, there is no way to
            // pick the teikyo one.
            string strConnection = GetConnectStringKyoka(kyokaID);

            // Fill adds a table named "Print" to this DataSet, and only that table is returned;
            // the DataSet around it is not.
            DataSet pds = new DataSet("Prints");
            SqlCeDataAdapter pda;
            DataTable mtpDt = null;
            // The using block disposes the connection on every exit, including the early return
            // from the catch.
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();
                    string sqlText = "SELECT * FROM prints ";
                    //フォルダーID使用じゃないとき
                    sqlText += " WHERE directory_code = @TAG";
                    sqlText += " ORDER by title";
                    pda = new SqlCeDataAdapter(sqlText, con);
                    // A null tag is bound as an empty string, so it matches rows whose
                    // directory_code is empty and never rows where it is NULL, since SQL equality
                    // with NULL is not true.
                    pda.SelectCommand.Parameters.Add(new SqlCeParameter("@TAG", strTag ?? ""));
                    // A query with no matching rows still yields an empty table, not null; null is
                    // returned only after a SqlCeException.
                    pda.Fill(pds, "Print");

                    mtpDt = pds.Tables["Print"];
                }
                catch (SqlCeException ex)
                {
                    // The MessageBox is modal, so this thread waits for the user while the
                    // connection is still open inside the using block.
                    MessageBox.Show(ex.Message);
                    // Callers must treat null as the failure signal, distinct from an empty table.
                    return null;
                }
            }
            return mtpDt;
        }

        public static System.Data.DataTable GetPrintDataSetArengGrid(string kyokaID, string printID)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);

            DataSet pds = new DataSet("Prints");
            SqlCeDataAdapter pda;
            DataTable mtpDt = null;
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();
                    // Each row is one entry of the print's list together with GridTbl fields of
                    // the linked question; entries whose question_id has no GridTbl row are
                    // dropped by the inner join.
                    string sqlText = "SELECT GridTbl.title, GridTbl.my_flg, GridTbl.K1022, print_list.question_id";
                    sqlText += " FROM print_list INNER JOIN GridTbl ON print_list.question_id = GridTbl.id";
                    sqlText += " WHERE print_list.print_id = @PID";
                    // Rows come back in stored sort order, e.g. entries with sort 2, 0, 1 are
                    // returned as 0, 1, 2.
                    sqlText += " ORDER BY print_list.sort";
                    pda = new SqlCeDataAdapter(sqlText, con);
                    // A null printID is bound as DBNull, and print_id = NULL matches no row, so
                    // the result is an empty table rather than an error.
                    pda.SelectCommand.Parameters.Add(new SqlCeParameter("@PID", (object)printID ?? DBNull.Value));
                    pda.Fill(pds, "Print");

                    mtpDt = pds.Tables["Print"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
            return mtpDt;
        }

        public static System.Data.DataTable GetPrintListData(string kyokaID, string printID)
        {
            DataSet pds = new DataSet("Prints");
            SqlCeDataAdapter pda;
            DataTable mtpDt = null;

            // This reads through the teikyo connection, where GetPrintDataSetArengGrid uses the
            // kyoka one.
            string strConnection = GetConnectStringTeikyo(kyokaID);

            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();
                    string sqlText = "SELECT print_list.question_id, questions.title";
                    // Joins questions instead of GridTbl; list entries whose question is missing
                    // from questions are not returned.
                    sqlText += " FROM print_list INNER JOIN questions ON print_list.question_id = questions.id";
                    sqlText += " WHERE print_list.print_id = @PID";
                    sqlText += " ORDER BY print_list.sort";
                    pda = new SqlCeDataAdapter(sqlText, con);
                    pda.SelectCommand.Parameters.Add(new SqlCeParameter("@PID", (object)printID ?? DBNull.Value));
                    pda.Fill(pds, "Print");

                    mtpDt = pds.Tables["Print"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
            return mtpDt;
        }

        public static int GetPrintListCount(string kyokaID, string printID)
        {
            // Counts in the kyoka database only, whatever connection the list rows were written
            // through.
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    string Csql = "SELECT Count(*) FROM print_list ";
                    Csql += " WHERE print_id = @ID";

                    SqlCeCommand cmd = new SqlCeCommand(Csql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    // printID is bound as given, without the DBNull substitution used by the read
                    // methods above.
                    argList.Add(new SqlCeParameter("@ID", printID));

                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    // The unboxing cast requires ExecuteScalar to return an Int32; a value of
                    // another type throws InvalidCastException, which the catch below does not
                    // handle.
                    int i = (int)cmd.ExecuteScalar();
                    return i;

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // 0 is returned both after a database error and for a print with no list
                    // entries; only the MessageBox tells them apart.
                    return 0;
                }
            }
        }

        /// <summary>
        /// settings テーブルのcontentsとvalueの値を登録変更する。
        /// </summary>
        /// <param name="strDisp"></param>
        /// <param name="strCode"></param>
        public static void KyokaSave(string strDisp, string strCode)
        {
            // Only empty strings stop the update here; null values pass this check and go on to
            // the database.
            if (strDisp == "" || strCode == "") return;
            // Uses GetConnectString rather than a per-kyoka connection string, so the settings row
            // lives in whatever database that string names.
            string strConnection = GetConnectString();

            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Only the settings row named CurrentKyoka is changed; if that row is absent
                    // the UPDATE affects zero rows, raises no error, and nothing inserts it.
                    string Csql = "UPDATE settings SET contents = @DISPNAME, value = @CONTENT Where name = 'CurrentKyoka'";

                    SqlCeCommand cmd = new SqlCeCommand(Csql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@DISPNAME", strDisp));
                    argList.Add(new SqlCeParameter("@CONTENT", strCode));

                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// テンプレートと書庫の削除
        /// </summary>
        /// <param name="cnnString"></param>
        /// <param name="strID"></param>
        /// <param name="strTabl">名前はname、テンプレートはtemplate</param>
        public static void DeletTemplates_Names(string cnnString, string strID, string strTabl)
        {
            // The caller supplies the connection string, so the caller decides which database is
            // touched.
            using (SqlCeConnection con = new SqlCeConnection(cnnString))
            {
                try
                {
                    con.Open();
                    string sql = "DELETE FROM ";
                    // SQL parameters cannot name a table, so strTabl is spliced into the statement
                    // text as given and must be an exact table name; only the id value is bound.
                    sql += strTabl;
                    sql += " Where id = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@ID", strID));

                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    // The affected row count is ignored, so an id that matches nothing completes
                    // silently.
                    cmd.ExecuteNonQuery();

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }


        public static string GetNamesPath(string kyokaID, string inID)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection kcon = new SqlCeConnection(strConnection))
            {
                try
                {
                    kcon.Open();

                    string strSql = "SELECT path FROM names ";
                    strSql += " WHERE id = @ID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, kcon);
                    // A null inID is bound as DBNull and matches no row.
                    iCmd.Parameters.Add(new SqlCeParameter("@ID", (object)inID ?? DBNull.Value));
                    // ExecuteScalar returns null when no row matches and DBNull when the row's
                    // path is NULL; both end as a null result, because the string cast of null is
                    // null.
                    object idObject = iCmd.ExecuteScalar();
                    string strGetPath;

                    if (idObject == DBNull.Value)
                    {
                        strGetPath = null;
                    }
                    else
                    {
                        strGetPath = (string)idObject;

                    }

                    // GetSysavelRoot is called only for a non-empty path; an empty stored path is
                    // returned as an empty string, not null.
                    if (!string.IsNullOrEmpty(strGetPath))
                    {
                        string strRootPath = ClsDB.GetSysavelRoot();
                        // Stored paths hold a "{root}" token. For example, "{root}\names\a.xls"
                        // becomes the GetSysavelRoot value followed by "\names\a.xls". Replace is
                        // case-sensitive and swaps every occurrence.
                        strGetPath = strGetPath.Replace("{root}", strRootPath);
                    }
                    return strGetPath;
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }



        /// <summary>
        /// 要素テーブルに該当テンプレートがあるか
        /// </summary>
        /// <param name="pintTemplate"></param>
        /// <param name="sw">開催なら 1　提供なら２</param>
        /// <returns></returns>
        public static string GetQTemplatePath(string kyokaID, string pintTemplate, int sw)
        {
            string strConnection = "";
            // Any sw other than 1, not only 2, selects the teikyo connection.
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }


            using (SqlCeConnection Scon = new SqlCeConnection(strConnection))
            {
                try
                {
                    Scon.Open();

                    // If several templates share a title, ExecuteScalar returns the path of
                    // whichever row the engine yields first, as the query has no ORDER BY.
                    string Ssql = "SELECT path FROM templates WHERE title = @TITLE";

                    SqlCeCommand Scmd = new SqlCeCommand(Ssql, Scon);
                    // A null title is bound as an empty string and so matches only templates whose
                    // title is empty.
                    Scmd.Parameters.Add(new SqlCeParameter("@TITLE", pintTemplate ?? ""));
                    object obj = Scmd.ExecuteScalar();
                    string strPath;
                    // No matching row gives null from ExecuteScalar, which the cast below keeps as
                    // null, the same result as a NULL path.
                    if (obj == DBNull.Value)
                    {
                        strPath = null;
                    }
                    else
                    {
                        strPath = (string)obj;

                    }

                    if (!string.IsNullOrEmpty(strPath))
                    {
                        string strRootPath = ClsDB.GetSysavelRoot();
                        // Same {root} substitution as in GetNamesPath, using the root from
                        // GetSysavelRoot.
                        strPath = strPath.Replace("{root}", strRootPath);
                    }
                    return strPath;
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }


        public static string GetQNameColumnPath(string kyokaID, string pintNameColumn, int sw)
        {
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }

            using (SqlCeConnection Scon = new SqlCeConnection(strConnection))
            {
                try
                {
                    Scon.Open();

                    // Same lookup as GetQTemplatePath, but against the names table; the sw switch
                    // and the {root} handling work the same way.
                    string Ssql = "SELECT path FROM names WHERE title = @TITLE";

                    SqlCeCommand Scmd = new SqlCeCommand(Ssql, Scon);
                    Scmd.Parameters.Add(new SqlCeParameter("@TITLE", pintNameColumn ?? ""));
                    object obj = Scmd.ExecuteScalar();
                    string strPath;
                    if (obj == DBNull.Value)
                    {
                        strPath = null;
                    }
                    else
                    {
                        strPath = (string)obj;

                    }


                    if (!string.IsNullOrEmpty(strPath))
                    {
                        string strRootPath = ClsDB.GetSysavelRoot();
                        strPath = strPath.Replace("{root}", strRootPath);
                    }
                    return strPath;
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }

        public static string GetPNamesID(string kyokaID, string printNameColumn, int sw)
        {
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Returns the id as text, e.g. an id of 42 comes back as "42".
                    string strSql = "SELECT id FROM names WHERE title = @TITLE";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@TITLE", printNameColumn ?? ""));
                    object idObject = iCmd.ExecuteScalar();

                    // null covers a title with no matching row; DBNull covers a row whose id is
                    // NULL.
                    if (idObject == System.DBNull.Value || idObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        // The cast requires the id to come back as an Int32; another type throws
                        // InvalidCastException, which the catch does not handle.
                        int intGetKeyPlBy = (int)idObject;
                        return intGetKeyPlBy.ToString();
                    }
                }
                catch (SqlCeException)
                {
                    // The error is swallowed without a message, so null here means either no such
                    // name or a database error.
                    return null;
                }
            }
        }

        public static string GetPNamesName(string kyokaID, string printNameColumnID)
        {
            // Always reads the kyoka database; there is no sw argument, unlike GetPNamesID.
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    string strSql = "SELECT title FROM names ";
                    strSql += " WHERE id = @ID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@ID", (object)printNameColumnID ?? DBNull.Value));
                    object titleObject = iCmd.ExecuteScalar();

                    if (titleObject == DBNull.Value || titleObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        // ToString is used rather than a cast, so a non-string title still comes
                        // back as text.
                        string strGetTitle = titleObject.ToString();
                        return strGetTitle;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }





        public static string GetPTemplateID(string kyokaID, string printTemplate, int sw)
        {
            //sw　開催なら 1　提供なら２
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Same pattern as GetPNamesID against templates: the id of the first row with
                    // this title, returned as a string, or null.
                    string strSql = "SELECT id FROM templates WHERE title = @TITLE";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@TITLE", printTemplate ?? ""));
                    object idObject = iCmd.ExecuteScalar();

                    if (idObject == System.DBNull.Value || idObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        int intGetKeyPlBy = (int)idObject;
                        return intGetKeyPlBy.ToString();
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }

        }

        public static string GetPTemplateName(string kyokaID, string printTemplateID)
        {
            // Reverse lookup of GetPTemplateID, always on the kyoka connection.
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    string strSql = "SELECT title FROM templates ";
                    strSql += " WHERE id = @ID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@ID", (object)printTemplateID ?? DBNull.Value));
                    object titleObject = iCmd.ExecuteScalar();

                    if (titleObject == DBNull.Value || titleObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        string strGetTitle = titleObject.ToString();
                        return strGetTitle;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }

        }



        //印刷WRITE

        public static int WritePrintList(string kyokaID, string printID, string questionID, int sort, int sw)
        {
            // 0 means the insert ran; -1 means a SqlCeException was caught and shown.
            int iWrite = 0;
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // No check for an existing entry is made, so calling this twice with the same
                    // print and question adds two rows; the caller chooses the sort value that the
                    // list queries above order by.
                    string Csql = @"INSERT INTO print_list (print_id, sort, question_id, created, modified) 
                    VALUES (@PID, @SORT, @QID, @CREATED, @MODIFIED)";

                    SqlCeCommand cmd = new SqlCeCommand(Csql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@PID", printID));
                    argList.Add(new SqlCeParameter("@SORT", sort));
                    argList.Add(new SqlCeParameter("@QID", questionID));
                    // DateTime.Now is read separately for created and modified, so the two stamps
                    // can differ slightly.
                    argList.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                    argList.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));


                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    iWrite = -1;
                }
            }
            return iWrite;
        }

        public static int DeletePrint(string kyokaID, string printID, int sw)
        {
            int iWrite = 0;
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Removes only the prints row; its print_list entries remain until
                    // DeletePrintList is called for the same printID.
                    string Csql = @"DELETE FROM prints  
                        WHERE id = @PID";

                    SqlCeCommand cmd = new SqlCeCommand(Csql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@PID", printID));

                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    // Returns 0 even when no print had this id, because the affected row count is
                    // ignored.
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    iWrite = -1;
                }
            }
            return iWrite;
        }

        public static int DeletePrintList(string kyokaID, string printID, int sw)
        {
            int iWrite = 0;
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Deletes every list entry of the print in one statement; a print with no
                    // entries completes without error and returns 0.
                    string Csql = @"DELETE FROM print_list  
                        WHERE print_id = @PID";

                    SqlCeCommand cmd = new SqlCeCommand(Csql, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@PID", printID));

                    foreach (SqlCeParameter pr in argList)
                    {
                        cmd.Parameters.Add(pr);
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    iWrite = -1;
                }
            }
            return iWrite;
        }

        //印刷モード
        /// <summary>
        /// 印刷名から.txtを取った文字列のIDを取得。
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="printTitle"></param>
        /// <returns></returns>
        public static string GetPrintIDFromTitle(string kyokaID, string printTitle)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // The title must match the stored value exactly; a null title is bound as an
                    // empty string.
                    string strSql = "SELECT id FROM prints WHERE title = @TITLE";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@TITLE", printTitle ?? ""));
                    object idObject = iCmd.ExecuteScalar();

                    if (idObject == DBNull.Value || idObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        // The id comes back as text, e.g. 7 becomes "7"; null means no match, a
                        // NULL id, or a swallowed database error.
                        int intGetPrintID = (int)idObject;
                        return intGetPrintID.ToString();
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }





        public static int UpdatePrintDirectoryCode(string strKyokaID, string strDirCode, string strID)
        {
            int iWrite = 0;
            // Empty strings return -1 before any connection is opened, the same value as a
            // database error; null values are not stopped by this check.
            if (strDirCode == "" || strID == "") return -1;

            string strConnection = GetConnectStringKyoka(strKyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    string strAssig = "UPDATE prints SET directory_code = @DCODE ";
                    strAssig += "Where id = @ID";

                    SqlCeCommand Cmd = new SqlCeCommand(strAssig, con);

                    List<SqlCeParameter> argList = new List<SqlCeParameter>();
                    argList.Add(new SqlCeParameter("@DCODE", strDirCode));
                    // A null strID becomes DBNull, which matches no row, and the method still
                    // returns 0.
                    argList.Add(new SqlCeParameter("@ID", (object)strID ?? DBNull.Value));

                    foreach (SqlCeParameter pr in argList)
                    {
                        Cmd.Parameters.Add(pr);
                    }
                    // 0 is reported even when no print has this id, since the affected count is
                    // not checked.
                    Cmd.ExecuteNonQuery();

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    iWrite = -1;
                }
            }
            return iWrite;
        }

        public static string GetPrintTitleFromID(string kyokaID, string printID)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Reads the filename column of the print with this id, not its title column.
                    string strSql = "SELECT filename FROM prints WHERE id = @ID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@ID", (object)printID ?? DBNull.Value));
                    object titleObject = iCmd.ExecuteScalar();

                    if (titleObject == DBNull.Value || titleObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        string strGetTitle = titleObject.ToString();
                        return strGetTitle;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }

        public static string GetPrintCategoryCodeFromID(string kyokaID, string printID)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    string strSql = "SELECT category_code FROM prints WHERE id = @ID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@ID", (object)printID ?? DBNull.Value));
                    object catObject = iCmd.ExecuteScalar();

                    if (catObject == DBNull.Value || catObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        // category_code is returned through ToString, so a non-string column still
                        // comes back as its text form.
                        string strGetCatCode = catObject.ToString();
                        return strGetCatCode;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }

        public static string IsPrintTitleDuplicat(string kyokaID, string printTitle)
        {
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // A non-null result is the stored filename of a print that already uses this
                    // title, so non-null means the title is taken; null means no such print or a
                    // swallowed database error.
                    string strSql = "SELECT filename FROM prints WHERE title = @TITLE";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@TITLE", printTitle ?? ""));
                    object fileObject = iCmd.ExecuteScalar();

                    if (fileObject == DBNull.Value || fileObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        // The direct cast requires filename to be a string; another type throws
                        // InvalidCastException, which the catch does not handle.
                        string strGetFileName = (string)fileObject;
                        return strGetFileName;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }

        public static bool IsQuestionUsedInPrints(string kyokaID, string QuestionID, int sw)
        {
            string strConnection = "";
            if (sw == 1)
            {
                strConnection = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnection = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Counts list entries in any print that reference the question; a count of 3
                    // returns true, a count of 0 returns false.
                    string strSql = "SELECT Count(*) FROM print_list WHERE question_id = @QID";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@QID", (object)QuestionID ?? DBNull.Value));
                    object countObject = iCmd.ExecuteScalar();

                    if (countObject == DBNull.Value || countObject == null)
                    {
                        return false;
                    }
                    else
                    {
                        int intCount = (int)countObject;
                        return intCount > 0;
                    }
                }
                catch (SqlCeException)
                {
                    // A database error also returns false, so it reads the same as "not used".
                    return false;
                }
            }
        }



        public static string IsQuestionTitleDuplicat(string kyokaID, string strTitle)
        {
            // Always checks the questions table in the kyoka database, unlike
            // IsQuestionUsedInPrints, which can use either connection.
            string strConnection = GetConnectStringKyoka(kyokaID);
            using (SqlCeConnection con = new SqlCeConnection(strConnection))
            {
                try
                {
                    con.Open();

                    // Same contract as IsPrintTitleDuplicat: the filename of an existing question
                    // with this title, or null when there is none or on error.
                    string strSql = "SELECT filename FROM questions WHERE title = @TITLE";

                    SqlCeCommand iCmd = new SqlCeCommand(strSql, con);
                    iCmd.Parameters.Add(new SqlCeParameter("@TITLE", strTitle ?? ""));
                    object fileObject = iCmd.ExecuteScalar();

                    if (fileObject == DBNull.Value || fileObject == null)
                    {
                        return null;
                    }
                    else
                    {
                        string strGetFileName = (string)fileObject;
                        return strGetFileName;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }




    }
}
