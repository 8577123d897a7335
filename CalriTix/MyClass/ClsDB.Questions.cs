/*
 * Static helpers read and change questions, prints, property values and the GridTbl grid table in
 * SQL Server Compact databases, and also find CD-ROM or removable drives. Most database methods
 * resolve a connection string from an ID: sw == 1 picks GetConnectStringKyoka and other values
 * pick GetConnectStringTeikyo. Each database method opens its own short-lived connection, catches
 * SqlCeException, and then returns null, -1 or false, usually after showing the message.
 * AddGridTbl rebuilds GridTbl rows for questions flagged uppdate = 1 and uses IsKomokuExistGridtbl
 * to keep only K-prefixed columns that exist. Ids in the range 200000 to 299999 mark the rows that
 * the my-data methods select or delete.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Windows.Forms;
using Ionic.Zip;
using System.IO;

namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        // 20140731 add start
        /// <summary>問題文から問題IDを取得する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="questionTitle">問題文字列</param>
        /// <returns>問題文の問題ID</returns>
        public static string GetQuestionIDFromTitle(string kyokaID, string questionTitle)
        {
            // The ID is always resolved through the Kyoka connection helper, so this lookup never
            // reads the Teikyo store.
            string strConn = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    string sql = "SELECT id FROM questions WHERE title = @TITLE";
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // A null title is bound as an empty string, so it matches rows whose title is
                    // empty instead of matching nothing.
                    cmd.Parameters.Add(new SqlCeParameter("@TITLE", questionTitle ?? ""));
                    // ExecuteScalar returns the first column of the first row. If several
                    // questions share a title, the id of whichever row comes back first is used.
                    // No matching row gives null.
                    object getVal = cmd.ExecuteScalar();
                    if ((getVal == DBNull.Value) || (getVal == null))
                    {
                        return null;
                    }
                    else
                    {
                        // The cast expects the id column to come back as an int; another type
                        // throws InvalidCastException, which the SqlCeException handler does not
                        // catch. Example: an id of 200015 returns the string "200015".
                        int num = (int)getVal;
                        return num.ToString();
                    }
                }
                catch (SqlCeException)
                {
                    // A database error gives the same null as "no such title", and no message is
                    // shown, so callers cannot tell the two apart.
                    return null;
                }
            }
        }

        /// <summary>共有dbから問題文を取得する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="QuestionID">問題ID</param>
        /// <returns>問題文</returns>
        public static string GetQuestionTitle(string kyokaID, string QuestionID)
        {
            // Like the title lookup, this reads only the Kyoka store.
            string strConn = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    string sql = "SELECT title FROM questions WHERE id = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // A null ID is bound as DBNull. In SQL "id = NULL" is never true, so no row
                    // comes back and the method returns null.
                    cmd.Parameters.Add(new SqlCeParameter("@ID", (object)QuestionID ?? DBNull.Value));
                    object getVal = cmd.ExecuteScalar();
                    if ((getVal == DBNull.Value) || (getVal == null))
                    {
                        return null;
                    }
                    else
                    {
                        // The direct cast expects the title column to be a string; any other
                        // non-null type throws instead of returning null.
                        return (string)getVal;
                    }
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }
        }
        // 20140731 add end

        // 20150816 add start
        /// <summary>教師用共有DBから対象問題IDを削除する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="QuestionID">問題ID</param>
        /// <param name="sw">データベースフラグ</param>
        /// <returns>通常: 0 異常: -1</returns>
        public static int DeleteQuestion(string kyokaID, string QuestionID, int sw)
        {
            int ret = 0;
            string strConn = "";

            // Only sw == 1 selects the Kyoka store; every other value, such as 0, 2 or -1, falls
            // through to the Teikyo store.
            if (sw == 1)
            {
                strConn = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConn = GetConnectStringTeikyo(kyokaID);
            }

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    //SQL作成
                    string sql1 = @"DELETE FROM questions  
                        WHERE id = @PID";
                    // 実行SQLの作成
                    SqlCeCommand cmd = new SqlCeCommand(sql1, con);
                    //パラメータ
                    List<SqlCeParameter> param = new List<SqlCeParameter>();
                    // The parameter is bound by name to @PID in the DELETE text above.
                    param.Add(new SqlCeParameter("@PID", QuestionID));
                    foreach (SqlCeParameter p in param)
                    {
                        cmd.Parameters.Add(p);
                    }
                    // DeleteQuery（削除処理）を実行
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // Only a SqlCeException gives -1. Deleting an id that has no row still returns
                    // 0, because the affected-row count is not checked.
                    ret = -1;
                }
            }
            return ret;
        }

        /// <summary>共有DBから対象問題IDを削除する(グリッド表専用)</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="QuestionID">問題ID</param>
        /// <param name="sw">データベースフラグ</param>
        /// <returns>通常: 0 異常: -1</returns>
        public static int DeleteQuestionList(string kyokaID, string QuestionID, int sw)
        {
            int ret = 0;
            string strConn = "";

            if (sw == 1)
            {
                // The store is chosen by sw exactly as in DeleteQuestion.
                strConn = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConn = GetConnectStringTeikyo(kyokaID);
            }

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    //SQL作成
                    string sql1 = @"DELETE FROM GridTbl  
                        WHERE id = @PID";
                    // 実行SQLの作成
                    SqlCeCommand cmd = new SqlCeCommand(sql1, con);
                    //パラメータ
                    List<SqlCeParameter> param = new List<SqlCeParameter>();
                    // This removes the question's GridTbl row and, below, its property_values
                    // rows. The questions row itself is left in place.
                    param.Add(new SqlCeParameter("@PID", QuestionID));
                    foreach (SqlCeParameter p in param)
                    {
                        cmd.Parameters.Add(p);
                    }
                    // DeleteQuery（削除処理）を実行
                    cmd.ExecuteNonQuery();

                    {
                        //SQL作成
                        string sql2 = @"DELETE FROM property_values  
                        WHERE question_id = @PID";
                        // 実行SQLの作成
                        SqlCeCommand cmd2 = new SqlCeCommand(sql2, con);
                        //パラメータ
                        List<SqlCeParameter> param2 = new List<SqlCeParameter>();
                        // The second DELETE runs on the same connection with no transaction. If it
                        // fails, the GridTbl row is already gone and the method still returns -1.
                        param2.Add(new SqlCeParameter("@PID", QuestionID));
                        foreach (SqlCeParameter p in param2)
                        {
                            cmd2.Parameters.Add(p);
                        }

                        // DeleteQuery（削除処理）を実行
                        cmd2.ExecuteNonQuery();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // A failure in either DELETE ends up here and shows the message; whatever ran
                    // before the failure stays deleted.
                    ret = -1;
                }
            }
            return ret;
        }
        // 20150816 add end

        // 20150714 add start
        /// <summary>共有DBからマイデータ問題チェック</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="mondaiID">問題</param>
        /// <param name="sw">データベースフラグ</param>
        /// <returns>マイデータ問題: true マイデータ問題以外:falase</returns>
        public static bool IsMyMondai(string kyokaID, string mondaiID, int sw)
        {
            // The value "10001" survives only when a SqlCeException skips the assignments. It is
            // not "マイデータ", so the error path returns false.
            string myFlg = "10001";
            object getVal;
            string strConn = "";

            if (sw == 1)
            {
                strConn = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConn = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    string sql = "SELECT my_flg FROM questions Where ID = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // A null mondaiID becomes DBNull, matches no row, sets myFlg to "", and so
                    // yields false.
                    cmd.Parameters.Add(new SqlCeParameter("@ID", (object)mondaiID ?? DBNull.Value));
                    getVal = cmd.ExecuteScalar();
                    if ((getVal == DBNull.Value) || (getVal == null))
                    {
                        myFlg = "";
                    }
                    else
                    {
                        // ToString lets a numeric or text my_flg column both be compared as text
                        // below.
                        myFlg = getVal.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // This is an exact, case-sensitive string match. A value with extra spaces or any
            // other text returns false.
            if (myFlg == "マイデータ")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>共有DBからマイデータプリントチェック</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="printID">プリントID</param>
        /// <param name="sw">データベースフラグ</param>
        /// <returns>マイデータプリント: true マイデータプリント以外:falase</returns>
        public static bool IsMyPrint(string kyokaID, string printID, int sw)
        {
            // Starting empty means the error path, like the no-row path, returns false.
            string myFlg = "";
            object getVal;
            string strConn = "";

            if (sw == 1)
            {
                strConn = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConn = GetConnectStringTeikyo(kyokaID);
            }
            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // This reads the prints table rather than questions, but the decision rule is
                    // the same as in IsMyMondai.
                    string sql = "SELECT my_flg FROM prints Where ID = @ID";
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    cmd.Parameters.Add(new SqlCeParameter("@ID", (object)printID ?? DBNull.Value));
                    getVal = cmd.ExecuteScalar();
                    if ((getVal == DBNull.Value) || (getVal == null))
                    {
                        myFlg = "";
                    }
                    else
                    {
                        myFlg = getVal.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            if (myFlg == "マイデータ") //マイデータ指定
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        // 20150714 add end

        // 20150704 add start
        /// <summary>共有配布ドライブ取得</summary>
        /// <returns>ドライブ</returns>
        public static string GetDrive()
        {
            string ret = null;
            // GetLogicalDrives returns root paths such as "D:\\"; Substring(0, 1) keeps only the
            // drive letter, which DriveInfo accepts.
            string[] driveNames = Environment.GetLogicalDrives();
            foreach (string driveName in driveNames)
            {
                System.IO.DriveInfo di = new System.IO.DriveInfo(driveName.Substring(0, 1));
                // There is no break, so each later match overwrites ret. The last CD-ROM or
                // removable drive in enumeration order wins. Example: D is a CD-ROM and E is
                // removable, so the result is "E". With neither present, the result is null.
                if (di.DriveType == System.IO.DriveType.CDRom || di.DriveType == System.IO.DriveType.Removable)
                {
                    ret = driveName.Substring(0, 1);
                }
            }
            return ret;
        }

        /// <summary>共有配布ドライブ取得(メディアドライブのみ)</summary>
        /// <returns>ドライブ</returns>
        public static ArrayList GetDriveAll()
        {
            ArrayList ret = new ArrayList();

            string[] driveNames = Environment.GetLogicalDrives();
            foreach (string driveName in driveNames)
            {
                System.IO.DriveInfo di = new System.IO.DriveInfo(driveName.Substring(0, 1));
                // Only optical drives are collected; removable drives, which GetDrive accepts, are
                // skipped here.
                if (di.DriveType == System.IO.DriveType.CDRom)
                {
                    ret.Add(driveName.Substring(0, 1));
                }
            }

            // The list holds drive-letter strings in the order GetLogicalDrives reports them, and
            // it is empty when no CD-ROM drive exists.
            return ret;
        }

        /// <summary>教師用共有DBのグリッド表に指定項目が存在するかチェックする</summary>
        /// <param name="kyokaID">DB接続文字列ID</param>
        /// <param name="komokuMei">項目名</param>
        /// <returns>存在する: true 存在しない: false</returns>
        public static bool IsKomokuExistGridtbl(string kyokaID, string komokuMei)
        {
            bool ret = false;
            //データセットとデータテーブルを作成
            DataSet StrDS = new DataSet("gridtbls");
            // The Teikyo store is always used; this method takes no sw flag.
            string strConn = GetConnectStringTeikyo(kyokaID);

            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "Select * FROM GridTbl WHERE (id < 10100)";
                    //各行を読み込む
                    dataAdapter = new SqlCeDataAdapter(strSql, con);//接続
                    // Fill also builds the table's columns from the query's SELECT *, so the
                    // column set is available even when no row passes the id filter.
                    dataAdapter.Fill(StrDS, "gridtbl");
                    StrDt = StrDS.Tables["gridtbl"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // A database error gives false, the same answer as a missing column, after the
                    // message is shown.
                    ret = false;
                }
            }

            // The column names are compared whatever rows the filter yields.
            if (StrDt != null)
            {
                foreach (DataColumn dc in StrDt.Columns)
                {
                    // The == comparison is ordinal and case-sensitive, so "k1005" does not match a
                    // column named "K1005".
                    if (komokuMei == dc.ColumnName)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>システム系列を取得する</summary>
        /// <param name="kyokaID">DB接続文字列ID</param>
        /// <param name="swScholl">学校区分フラグ</param>
        /// <returns>システム系列データ</returns>
        public static DataTable GetDataSetSeriesPropaty(string kyokaID, string swScholl)
        {
            // Series are read from the Kyoka store.
            string strConn = GetConnectStringKyoka(kyokaID);
            DataSet StrDS = new DataSet("Propatys");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    // The built text is "SELECT * FROM series  WHERE school = @SCHOOL AND instal =
                    // 1 ORDER BY sort". It returns installed series for the given school, in sort
                    // order.
                    string strSql = "SELECT * FROM series ";
                    strSql = strSql + " WHERE school = @SCHOOL";
                    strSql = strSql + " AND instal = 1";
                    strSql = strSql + " ORDER BY sort";

                    // レコード抽出
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    // A null school flag is bound as an empty string rather than DBNull.
                    dataAdapter.SelectCommand.Parameters.Add(new SqlCeParameter("@SCHOOL", swScholl ?? ""));
                    dataAdapter.Fill(StrDS, "Propaty");
                    StrDt = StrDS.Tables["Propaty"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // The result is null when a SqlCeException occurred, and an empty table when no series
            // match.
            return StrDt;
        }

        /// <summary>教師用共有DBのグリッド表データを更新する(登録処理)</summary>
        /// <param name="kyokaID">DB接続文字列ID</param>
        /// <returns>通常: 0 エラーの場合は-1</returns>
        public static int AddGridTbl(string kyokaID)
        {
            int ret = 0;
            int intCount = 0;
            // There are four steps, all on the Teikyo store. First delete GridTbl rows of flagged
            // questions, then load the flagged questions, then insert one GridTbl row per
            // question, and finally clear the flags.
            string strConn = GetConnectStringTeikyo(kyokaID);

            //データセットとデータテーブルを作成
            DataSet StrDS = new DataSet("Propatys");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDtQuestion = null;
            DataTable StrDtProperty = null;

            // 20150818 add start 最終更新差分対応
            // 差分更新対応するためグリッド表を削除
            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                // Open is outside the try, so a failure to open here propagates as an exception
                // rather than returning -1.
                con.Open();
                try
                {
                    // SQL文の作成
                    string sql = "DELETE FROM GridTbl WHERE id IN (SELECT id FROM questions WHERE uppdate = 1)";

                    // SQLの実行
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // Removing the old GridTbl rows first lets each flagged question be inserted
                    // again without a duplicate id. Because the flags stay set until the end, a
                    // rerun after a mid-way failure also clears any rows that run already
                    // inserted.
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return -1;
                }
            }
            // 20150818 add end

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    // SQL文の作成
                    string strSql = "SELECT * FROM questions Where uppdate = 1";
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    // This snapshot fixes which questions are rebuilt. Rows flagged after this
                    // point are not in this pass, but the final UPDATE still clears their flags.
                    dataAdapter.Fill(StrDS, "Question");

                    StrDtQuestion = StrDS.Tables["Question"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return -1;
                }
            }
            // With no flagged questions the loop is skipped, the final UPDATE touches nothing, and
            // 0 is returned.
            intCount = StrDtQuestion.Rows.Count;

            for (int i = 0; i < intCount; i++)
            {
                // The id is passed as a string and bound to question_id to load this question's
                // property rows.
                string idnum = StrDtQuestion.Rows[i]["id"].ToString();

                using (SqlCeConnection con = new SqlCeConnection(strConn))
                {
                    try
                    {
                        con.Open();
                        // SQL文の作成
                        string strSql = "SELECT * FROM property_values WHERE question_id = @QID";
                        dataAdapter = new SqlCeDataAdapter(strSql, con);
                        dataAdapter.SelectCommand.Parameters.Add(new SqlCeParameter("@QID", idnum));
                        DataSet ds = new DataSet();
                        dataAdapter.Fill(ds, "Propertyv");

                        StrDtProperty = ds.Tables["Propertyv"];

                        // 変数セット
                        string insCol = "INSERT INTO GridTbl (id, title, category_code, my_flg, filename, created, modified";
                        List<SqlCeParameter> insParam = new List<SqlCeParameter>();

                        int dataCount = StrDtProperty.Rows.Count;
                        string komocd = "";
                        for (int j = 0; j < dataCount; j++)
                        {
                            // Example: a type_id of 1005 gives the column name "K1005".
                            komocd = "K" + StrDtProperty.Rows[j]["type_id"].ToString();
                            // IsKomokuExistGridtbl opens its own connection and reloads GridTbl on
                            // each call. It runs twice per property row, here and in the value
                            // loop, so the column list and value list apply the same test in the
                            // same order.
                            if (IsKomokuExistGridtbl(kyokaID, komocd))
                            {
                                insCol = insCol + ", " + komocd;
                            }
                        }
                        // Example: properties with type_id 1005 and 1010, where only K1005 exists,
                        // give "INSERT INTO GridTbl (id, title, category_code, my_flg, filename,
                        // created, modified, K1005) VALUES (@ID,...,@MODIFIED,@V0".
                        insCol = insCol + ") VALUES (";
                        insCol = insCol + "@ID";
                        // Every value is bound as a string via ToString; a DBNull field becomes
                        // "", and the dates are text in the current culture's format.
                        insParam.Add(new SqlCeParameter("@ID", StrDtQuestion.Rows[i]["id"].ToString()));
                        insCol = insCol + ",@TITLE";
                        insParam.Add(new SqlCeParameter("@TITLE", StrDtQuestion.Rows[i]["title"].ToString()));
                        insCol = insCol + ",@CATEGORY";
                        insParam.Add(new SqlCeParameter("@CATEGORY", StrDtQuestion.Rows[i]["category_code"].ToString()));
                        insCol = insCol + ",@MYFLG";
                        insParam.Add(new SqlCeParameter("@MYFLG", StrDtQuestion.Rows[i]["my_flg"].ToString()));
                        insCol = insCol + ",@FILENAME";
                        insParam.Add(new SqlCeParameter("@FILENAME", StrDtQuestion.Rows[i]["filename"].ToString()));
                        insCol = insCol + ",@CREATED";
                        insParam.Add(new SqlCeParameter("@CREATED", StrDtQuestion.Rows[i]["created"].ToString()));
                        insCol = insCol + ",@MODIFIED";
                        insParam.Add(new SqlCeParameter("@MODIFIED", StrDtQuestion.Rows[i]["modified"].ToString()));

                        for (int j = 0; j < dataCount; j++)
                        {
                            komocd = "K" + StrDtProperty.Rows[j]["type_id"].ToString();
                            if (IsKomokuExistGridtbl(kyokaID, komocd))
                            {
                                // The parameter suffix is the property row index j, so names can
                                // skip numbers, such as @V0 and @V2. They still line up with the
                                // columns because both loops walk the same j sequence.
                                insCol = insCol + ",@V" + j;
                                insParam.Add(new SqlCeParameter("@V" + j, StrDtProperty.Rows[j]["value"].ToString()));
                            }
                        }

                        insCol = insCol + ")";
                        // The insert runs on a second connection while con is still open. Each
                        // question is inserted by its own command with no enclosing transaction.
                        using (SqlCeConnection con2 = new SqlCeConnection(strConn))
                        {
                            try
                            {
                                con2.Open();

                                // SQLの実行
                                SqlCeCommand cmdW = new SqlCeCommand(insCol, con2);
                                foreach (SqlCeParameter p in insParam)
                                {
                                    cmdW.Parameters.Add(p);
                                }
                                cmdW.ExecuteNonQuery();
                            }
                            catch (SqlCeException ex)
                            {
                                MessageBox.Show(ex.Message);
                                // An early -1 leaves the rows already inserted and all uppdate
                                // flags set; the delete at the start of the next call removes
                                // those rows again.
                                return -1;
                            }
                        }
                    }
                    catch (SqlCeException ex)
                    {
                        MessageBox.Show(ex.Message);
                        // Failures while loading properties also return -1 without clearing flags,
                        // so the same questions are retried next time.
                        return -1;
                    }
                }
            }

            // 20150818 add start 最終更新差分対応
            // 全て差分更新処理終了後に教師用共有DBの場合だけ更新フラグをクリアする
            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    // The flags are cleared only after every question was inserted without error.
                    // They are set to NULL, not 0, so later runs no longer select them.
                    con.Open();

                    // SQL文の作成
                    string sql = "UPDATE questions SET uppdate = Null WHERE uppdate =1";
                    // SQLの実行
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return -1;
                }
            }
            // 20150818 add end
            return ret;
        }

        /// <summary>パラメータデータベースファイルからテーブルを削除する</summary>
        /// <param name="dbFileneme">パラメータデータベース接続文字列</param>
        public static void DeleteTables(string dbFileneme)
        {
            // The connection string is built straight from the file path with an empty password,
            // not from a store ID.
            string strConn = "Data Source=" + dbFileneme + ";Password=;Persist Security Info=False";

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    // SQL文の作成
                    string sql = "delete from GridTbl";
                    // SQLの実行
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // The five DELETEs run in sequence with no transaction. If one fails, the
                    // tables already emptied stay empty and the rest are skipped.
                    cmd.ExecuteNonQuery();

                    // SQL文の作成
                    string sql2 = "delete from property_values";
                    // SQLの実行
                    SqlCeCommand cmd2 = new SqlCeCommand(sql2, con);
                    cmd2.ExecuteNonQuery();

                    // SQL文の作成
                    string sql3 = "delete from questions";
                    // SQLの実行
                    SqlCeCommand cmd3 = new SqlCeCommand(sql3, con);
                    // The questions table is emptied after GridTbl and property_values.
                    cmd3.ExecuteNonQuery();

                    // SQL文の作成
                    string sql4 = "delete from print_list";
                    // SQLの実行
                    SqlCeCommand cmd4 = new SqlCeCommand(sql4, con);
                    cmd4.ExecuteNonQuery();

                    // SQL文の作成
                    string sql5 = "delete from prints";
                    // SQLの実行
                    SqlCeCommand cmd5 = new SqlCeCommand(sql5, con);
                    // The prints table is emptied last, after print_list.
                    cmd5.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>搬送用配布パッケージDBのマイデータを削除する</summary>
        /// <param name="strConn">DB接続文字列</param>
        /// <param name="sw">削除フラグ</param>
        public static void DeleteTeikyoMyDB(string strConn, int sw)
        {
            // strConn is a full connection string, not a store ID, so any database file can be
            // targeted.
            string delDB = "";
            string delDBValue = "";
            string delDBPrint = "";

            //sw=1:マイデータ削除
            if (sw == 1)
            {
                // BETWEEN is inclusive. With sw = 1, id 200000, 250000 and 299999 are deleted,
                // while 199999 and 300000 remain.
                delDB = "Where id BETWEEN 200000 AND 299999";
                delDBValue = "Where question_id BETWEEN 200000 AND 299999";
                delDBPrint = "Where print_id BETWEEN 200000 AND 299999";
            }
            else //マイデータ以外削除
            {
                // Any sw other than 1 deletes the complement: every id below 200000 or above
                // 299999.
                delDB = "Where id < 200000 OR id > 299999";
                delDBValue = "Where question_id < 200000 OR question_id > 299999";
                delDBPrint = "Where print_id < 200000 OR print_id > 299999";
            }

            // DB接続
            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string sql = "Delete from questions " + delDB;
                    // SQLの実行
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    // All five DELETEs share one connection and no transaction; a failure stops
                    // the rest and keeps earlier deletions.
                    cmd.ExecuteNonQuery();

                    // SQL文の作成
                    sql = "Delete from GridTbl " + delDB;
                    // SQLの実行
                    cmd = new SqlCeCommand(sql, con);
                    cmd.ExecuteNonQuery();

                    // SQL文の作成
                    sql = "Delete from property_values " + delDBValue;
                    // SQLの実行
                    cmd = new SqlCeCommand(sql, con);
                    cmd.ExecuteNonQuery();

                    // SQL文の作成
                    sql = "Delete from prints " + delDB;
                    // SQLの実行
                    cmd = new SqlCeCommand(sql, con);
                    // prints is filtered by its id column with the same clause as questions, while
                    // print_list below is filtered by print_id.
                    cmd.ExecuteNonQuery();

                    // SQL文の作成
                    sql = "Delete from print_list " + delDBPrint;
                    // SQLの実行
                    cmd = new SqlCeCommand(sql, con);
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>教師用共有DBから対象問題のデータを取得する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="mondaiID">問題ID</param>
        /// <returns>取得データ</returns>
        public static DataTable GetDataSetQuestions(string kyokaID, string mondaiID)
        {
            // Question rows are always read from the Teikyo store.
            string strConn = GetConnectStringTeikyo(kyokaID);
            DataSet StrDS = new DataSet("Grids");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "SELECT * FROM questions ";
                    strSql = strSql + " WHERE id = @ID";
                    // レコード抽出
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    // A null mondaiID becomes DBNull and yields an empty table rather than null.
                    dataAdapter.SelectCommand.Parameters.Add(new SqlCeParameter("@ID", (object)mondaiID ?? DBNull.Value));
                    dataAdapter.Fill(StrDS, "Grid");
                    StrDt = StrDS.Tables["Grid"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // The result is null only on a SqlCeException; a missing question gives an
                    // empty table.
                    return null;
                }
            }
            return StrDt;
        }

        /// <summary>教師用共有DBから対象問題のデータを取得する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="mondaiID">問題ID</param>
        /// <returns>取得データ</returns>
        public static DataTable GetDataSetProperty(string kyokaID, string mondaiID)
        {
            // Property rows are read from the Teikyo store.
            string strConn = GetConnectStringTeikyo(kyokaID);
            DataSet StrDS = new DataSet("Grids");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "SELECT * FROM property_values ";
                    strSql = strSql + " WHERE question_id = @QID";
                    // レコード抽出
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    // Each returned row is one property value of the question; a null ID gives an
                    // empty table.
                    dataAdapter.SelectCommand.Parameters.Add(new SqlCeParameter("@QID", (object)mondaiID ?? DBNull.Value));
                    dataAdapter.Fill(StrDS, "Grid");
                    StrDt = StrDS.Tables["Grid"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // The result is null on error, matching GetDataSetQuestions.
                    return null;
                }
            }
            return StrDt;
        }

        /// <summary>教師用共有DBの差分分類（質問）を更新する</summary>
        /// <param name="kyokaID">DB接続文字列</param>
        /// <param name="mojiretu">設定文字列</param>
        public static void UpdateSashibunrui(string kyokaID, string mojiretu)
        {
            // The update goes to the Teikyo store only.
            string strConn = GetConnectStringTeikyo(kyokaID);

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "UPDATE property_types SET input_option = @OPTION WHERE id = 1005";
                    // Only the property_types row with id 1005 is changed; its input_option is
                    // overwritten with mojiretu.
                    SqlCeCommand cmd = new SqlCeCommand(strSql, con);
                    // A null mojiretu is stored as an empty string instead of NULL.
                    cmd.Parameters.Add(new SqlCeParameter("@OPTION", mojiretu ?? ""));
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>教師用共有DBから指定項目の最終更新年月日を更新する</summary>
        /// <param name="strKyokaID">DB接続文字列ID</param>
        /// <param name="strQuestionID">問題ID</param>
        public static void KoshinbiUpdate(string strKyokaID, string strQuestionID)
        {
            // Only empty strings stop the update early; null IDs pass this check.
            if (strKyokaID == "" || strQuestionID == "")
            {
                return;
            }
            string strConn = GetConnectStringTeikyo(strKyokaID);

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();

                    //SQL作成
                    string sql = @"UPDATE GridTbl SET modified = @MODIFI Where id = @ID";
                    // 実行SQLの作成
                    SqlCeCommand cmd = new SqlCeCommand(sql, con);
                    //パラメータ
                    List<SqlCeParameter> param = new List<SqlCeParameter>();
                    // DateTime.Now is read separately for each statement, so the GridTbl and
                    // questions timestamps can differ slightly.
                    param.Add(new SqlCeParameter("@MODIFI", System.DateTime.Now));
                    // The question id is bound as a string against the id columns of both tables.
                    param.Add(new SqlCeParameter("@ID", strQuestionID));
                    foreach (SqlCeParameter p in param)
                    {
                        cmd.Parameters.Add(p);
                    }
                    // UpdateQuery（更新処理）を実行
                    cmd.ExecuteNonQuery();

                    //SQL作成
                    string sql2 = @"UPDATE questions SET modified = @MODIFI Where id = @ID";
                    // 実行SQLの作成
                    SqlCeCommand cmd2 = new SqlCeCommand(sql2, con);
                    //パラメータ
                    List<SqlCeParameter> param2 = new List<SqlCeParameter>();
                    param2.Add(new SqlCeParameter("@MODIFI", System.DateTime.Now));
                    // The second UPDATE reuses the open connection. Without a transaction, a
                    // failure here leaves GridTbl updated but questions unchanged.
                    param2.Add(new SqlCeParameter("@ID", strQuestionID));
                    foreach (SqlCeParameter p in param2)
                    {
                        cmd2.Parameters.Add(p);
                    }
                    // UpdateQuery（更新処理）を実行
                    cmd2.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    // If the first UPDATE fails, the second is skipped; either way only the
                    // message is shown.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>共有DBのマイデータのグリッド表データを取得する</summary>
        /// <param name="strConn">DB接続文字列</param>
        /// <returns>取得データ エラーの場合はnull</returns>
        public static DataTable GetGridTableMydata(string strConn)
        {
            //データセットとデータテーブルを作成
            DataSet StrDS = new DataSet("Update");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "SELECT * FROM GridTbl WHERE (id between 200000 AND 299999)";
                    // Only GridTbl rows with id from 200000 to 299999, both ends included, are
                    // loaded.
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    dataAdapter.Fill(StrDS, "Text");
                    StrDt = StrDS.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // The result is null after a SqlCeException and an empty table when no row is in
            // range.
            return StrDt;
        }

        /// <summary>共有DBのマイデータの問題データを取得する</summary>
        /// <param name="strConn">DB接続文字列</param>
        /// <returns>取得データ エラーの場合はnull</returns>
        public static DataTable GetMondaiMydata(string strConn)
        {
            //データセットとデータテーブルを作成
            DataSet StrDS = new DataSet("Update");
            SqlCeDataAdapter dataAdapter;
            DataTable StrDt = null;

            using (SqlCeConnection con = new SqlCeConnection(strConn))
            {
                try
                {
                    con.Open();
                    // SQL文の作成
                    string strSql = "SELECT * FROM questions WHERE (id between 200000 AND 299999)";
                    // The same inclusive id range is applied to questions, matching
                    // GetGridTableMydata.
                    dataAdapter = new SqlCeDataAdapter(strSql, con);
                    dataAdapter.Fill(StrDS, "Text");
                    StrDt = StrDS.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // The result is null on error, so callers must check before reading rows.
            return StrDt;
        }

        // 20150704 add end
    }
}
