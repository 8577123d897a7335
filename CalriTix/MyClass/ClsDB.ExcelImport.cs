/*
 * Imports spreadsheet rows for one subject into SQL Server Compact databases. The ID helpers work
 * out the next free question or print ID by taking Max(id) inside a numeric band and adding one,
 * with a fixed start value when the band is empty. ExcelQuestionSave and ExcelPrintSave count rows
 * with the given ID and then insert or update the questions or prints row. They take the category
 * code from the shared strTag field after GetCategoryTag runs. ExcelPropertySave walks the row's
 * columns, turns symbols into stored text through ConvertItemValue and saves each value under the
 * property type ID that GetTypeID finds, skipping any type it cannot find. Every database method
 * opens and closes its own connection, catches SqlCeException, shows the message in a MessageBox
 * and returns a default or error value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.Text.RegularExpressions;


namespace CalriTix.MyClass
{
    /// <summary>
    /// クラス名:clsSch
    /// クラス概要：各種検索
    /// /// </summary>
    public sealed partial class ClsDB
    {

        #region 問題のID取得・印刷物のIDを取得


        /// <summary>
        /// 問題のID取得　MyFlag=1自作　=2県のみ
        /// </summary>
        /// <returns></returns>
        public static String GetMondaiID2(string kyokaID, int myFlag, int sw)
        {
            // The next question ID comes from Max(id) within one band. An sw of 1 reads the
            // GetConnectStringKyoka database and any other sw reads GetConnectStringTeikyo. A
            // myFlag of 2 searches 200000–299999; any other value searches ids of 1000000 and up
            // or below 200000.
            String sdb="";
            if (sw == 1)
            {
                sdb = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                sdb = GetConnectStringTeikyo(kyokaID);
            }

            // This starting value is also what the method returns after a caught SqlCeException,
            // because the catch only shows the message and leaves it unchanged.
            String mondaiID="1800001";

            // The using block disposes the connection; the explicit Close in finally runs first,
            // so the connection is closed on both the normal and the exception path.
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;

                    if (myFlag == 2)
                    {
                        sql = "SELECT Max(id) FROM questions Where (id between 200000 AND 299999)";
                    }
                    else
                    {
                        sql = "SELECT Max(id) FROM questions Where (id >= 1000000 OR id < 200000)";
                    }

                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //コマンドを実行して最大のCodeを取得
                    object maxId = cm.ExecuteScalar();

                    // Max over no rows gives DBNull, so an empty band falls back to a fixed start.
                    // A myFlag of 1 gives 1800001 and any other value gives 200001, including
                    // flags other than 1 and 2 that searched the outer band.
                    if (maxId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        if (myFlag == 1)
                        {
                            mondaiID = "1800001";
                        }
                        else
                        {
                            mondaiID = "200001";

                        }
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)maxId + 1;
                        // The cast above needs Max(id) to come back as an int. For example, a band
                        // maximum of 200045 gives "200046".
                        mondaiID = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return mondaiID;
        }


        /// <summary>
        /// 問題のID取得　準拠用　新規用
        /// </summary>
        /// <returns></returns>
        public static String GetMondaiID_New(string kyokaID, int myFlag)
        {
            // Search bands and start values match GetMondaiID2 with sw fixed at 1, so this method
            // always reads the GetConnectStringKyoka database.
            String sdb = GetConnectStringKyoka(kyokaID);
            String mondaiID = "1800001";

            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;

                    if (myFlag == 2)
                    {
                        sql = "SELECT Max(id) FROM questions Where (id between 200000 AND 299999)";
                    }
                    else
                    {
                        sql = "SELECT Max(id) FROM questions Where (id >= 1000000 OR id < 200000)";
                    }

                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //コマンドを実行して最大のCodeを取得
                    object maxId = cm.ExecuteScalar();

                    // An empty band gives 1800001 for myFlag 1 and 200001 otherwise. A found
                    // maximum gives the maximum plus one, for example 1800010 becomes "1800011".
                    if (maxId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        if (myFlag == 1)
                        {
                            mondaiID = "1800001";
                        }
                        else
                        {
                            mondaiID = "200001";

                        }
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)maxId + 1;
                        mondaiID = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return mondaiID;
        }




        /// <summary>
        /// 問題のID取得　準拠用　指定用　
        /// </summary>
        /// <returns></returns>
        public static String GetMondaiIDSitei(string kyokaID, string startID)
        {
            String sdb = "";
           // Reads the GetConnectStringTeikyo database. The band is every id at or above startID,
           // with no upper bound.
           sdb = GetConnectStringTeikyo(kyokaID);
            // startID is both the result for an empty band and the value returned after a caught
            // SqlCeException.
            String mondaiID = startID;

            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;

                    sql = "SELECT Max(id) FROM questions Where id >= @STARTID";
                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);
                    // A null startID is sent as DBNull. Comparing with NULL matches no row, so Max
                    // is DBNull and the method returns startID, which is then null.
                    cm.Parameters.Add(new SqlCeParameter("@STARTID", (object)startID ?? System.DBNull.Value));

                    //コマンドを実行して最大のCodeを取得
                    object maxId = cm.ExecuteScalar();

                    if (maxId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        mondaiID = startID;
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)maxId + 1;
                        // For example, startID "500000" with a highest id of 500012 gives
                        // "500013".
                        mondaiID = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return mondaiID;
        }



        /// <summary>
        /// 印刷物のID取得 myFlag=1自作作成　=2指定
        /// </summary>
        /// <returns></returns>
        public static String GetPrintID2(string kyokaID, int myFlag, int sw)
        {
            // The next print ID is read from the prints table. An sw of 1 picks
            // GetConnectStringKyoka and any other sw picks GetConnectStringTeikyo.
            String sdb = "";
            if (sw == 1)
            {
                sdb = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                sdb = GetConnectStringTeikyo(kyokaID);
            }
            // The method returns this value if a SqlCeException is caught before a result is set.
            String printID = "200001";

            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql = "SELECT Max(id) FROM prints";

                    // A myFlag of 1 searches ids below 200000 and every other value searches
                    // 200000–299999. The query assigned just above is always replaced here.
                    if (myFlag == 1)
                    {
                        sql = "SELECT Max(id) FROM prints Where id < 200000";
                    }
                    else
                    {
                        sql = "SELECT Max(id) FROM prints Where (id between 200000 AND 299999)";
                    }

                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //コマンドを実行して最大のCodeを取得
                    object maxId = cm.ExecuteScalar();

                    // An empty range starts at 10001 for myFlag 1, as GetPrintID does, and at 200001
                    // otherwise.
                    if (maxId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        if (myFlag == 1)
                        {
                            printID = "10001";
                        }
                        else
                        {
                            printID = "200001";

                        }
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)maxId + 1;
                        // For example, a low-band maximum of 10050 gives "10051". A low-band
                        // maximum of 199999 gives 200000, which lies in the other band's range.
                        printID = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return printID;
        }


        /// <summary>
        /// 印刷物のID取得
        /// </summary>
        /// <returns></returns>
        public static String GetPrintID(string kyokaID)
        {
            // Unlike GetPrintID2, this takes Max over the whole prints table with no band, and it
            // always reads the GetConnectStringKyoka database.
            String sdb = GetConnectStringKyoka(kyokaID);
            String printID = "10001";

            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql = "SELECT Max(id) FROM prints";

                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //コマンドを実行して最大のCodeを取得
                    object maxId = cm.ExecuteScalar();

                    // An empty table starts at 10001. That is also the value returned after a
                    // caught SqlCeException.
                    if (maxId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        printID = "10001";
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)maxId + 1;
                        printID = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return printID;
        }



        public static int ExcelQuestionSave(string kyokaID,string mondaiID, string[] fields)
        {
            // Returns 0 on success and -1 after a caught SqlCeException. The column list below
            // reaches index 14, so fields needs at least 15 entries.
            int ret = 0;
            string strDaimon=null;
            string strKazoku = null;
            string strHyosho = null;
            //教科区分0、教科Code1、収録冊子年度2、冊子分類3、冊子名称4、学年区分5、学年Code6、
            //問題ページ7、問題種別8、問題名9、問題番号10、フォルダー11、著作権12、ﾀｲﾄﾙ13、区分14
            if (kyokaID.ToUpper() == "MATH" )
            {
                // For MATH, which is compared case-insensitively through ToUpper, the title comes
                // from column 13 and the file name from column 12. Other subjects read one column
                // earlier for each, columns 12 and 11. Column 14 feeds the category lookup in both
                // cases.
                strDaimon = fields[13];
                strKazoku = fields[14];
                strHyosho = fields[12];
            }
            else
            {
                strDaimon = fields[12];
                strKazoku= fields[14];
                strHyosho = fields[11];
            }
            // Both the existence check and the write go to the subject's GetConnectStringTeikyo
            // database on one open connection.
            string sdb = GetConnectStringTeikyo(kyokaID);
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;
                    string strMyGyo;

                    //取得レコードの件数取得
                    sql = "SELECT Count(*) FROM questions Where id = @ID";

                    SqlCeCommand cmd = new SqlCeCommand(sql, cn);

                    //パラメータを使用してSQL文をつくる
                    List<SqlCeParameter> pms = new List<SqlCeParameter>() ;
                    pms.Add(new SqlCeParameter("@ID", mondaiID));

                    //パラメータは必ず追加しておく
                    foreach (SqlCeParameter p in pms)
                    {
                        cmd.Parameters.Add(p);
                    }

                    // The Count(*) result decides between INSERT and UPDATE. The check and the
                    // write are separate commands.
                    int cnt = (int)cmd.ExecuteScalar();

                    //バスの取得
                    string strDir = ClsDB.GetSysavelRoot();
                    // The category file path is built from GetSysavelRoot plus \SysavelHS\, the
                    // subject ID and question_category.xml.
                    string strDir2 = strDir + "\\SysavelHS\\" + kyokaID;
                    string strCateFile = strDir2 + "\\question_category.xml";
                    // strTag is not a local variable. It is cleared here, GetCategoryTag's return
                    // value is discarded, and strTag is read later as the category code. The reset
                    // must therefore come before the lookup, and the lookup before the writes.
                    strTag = "";
                    ClsDB.GetCategoryTag(strCateFile, fields[14]);      //区分

                    //自作教材で県のみ使用とする
                    strMyGyo = "収録データ";

                    // A new row gets created, modified and uppdate set to 1. An existing row keeps
                    // its created value, gets a fresh modified time and also has uppdate set to 1.
                    if (cnt == 0)
                    {
                        //INSERT文
                        sql = "INSERT INTO questions (id, title, category_code, my_flg, created, modified, filename, uppdate) \r\n"
                        + "                        VALUES (@ID, @TITLE, @CATEGORY, @MYFLG, @CREATED, @MODIFIED, @FILENAME, @UPPDATE)";

                        //コマンドを作る準備 
                        SqlCeCommand cm = new SqlCeCommand(sql, cn);
                        //パラメータを使用してSQL文をつくる
                        List<SqlCeParameter> prms = new List<SqlCeParameter>();

                        //自作教材で県のみ使用とする
                        strMyGyo = "収録データ";


                        prms.Add(new SqlCeParameter("@ID", mondaiID));
                        prms.Add(new SqlCeParameter("@TITLE", strDaimon));
                        prms.Add(new SqlCeParameter("@CATEGORY", strTag));
                        prms.Add(new SqlCeParameter("@MYFLG", strMyGyo));
                        prms.Add(new SqlCeParameter("@CREATED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@MODIFIED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@FILENAME", strHyosho));
                        prms.Add(new SqlCeParameter("@UPPDATE", 1));
                        

                        //パラメータは必ず追加しておく
                        foreach (SqlCeParameter p in prms)
                        {
                            cm.Parameters.Add(p);
                        }

                        cm.ExecuteNonQuery();
                    }
                    else
                    {
                        //UPDATE文
                        sql = "UPDATE questions  \r\n";
                        // Both branches write the same fixed my_flg text, whatever the row held
                        // before.
                        sql += "                        SET title = @TITLE, category_code = @CATEGORY, uppdate = 1, \r\n";
                        sql += "                            my_flg = @MYFLG, modified = @MODIFIED, filename = @FILENAME\r\n";
                        sql += "                        Where id = @ID";

                        //コマンドを作る準備 
                        SqlCeCommand cm = new SqlCeCommand(sql, cn);
                        //パラメータを使用してSQL文をつくる
                        List<SqlCeParameter> prms = new List<SqlCeParameter>();

                        //自作教材で県のみ使用とする
                        strMyGyo = "収録データ";


                        prms.Add(new SqlCeParameter("@ID", mondaiID));
                        prms.Add(new SqlCeParameter("@TITLE", strDaimon));
                        prms.Add(new SqlCeParameter("@CATEGORY", strTag));
                        prms.Add(new SqlCeParameter("@MYFLG", strMyGyo));
                        prms.Add(new SqlCeParameter("@MODIFIED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@FILENAME", strHyosho));

                        //パラメータは必ず追加しておく
                        foreach (SqlCeParameter p in prms)
                        {
                            cm.Parameters.Add(p);
                        }

                        cm.ExecuteNonQuery();
                    }


                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // The exception is not rethrown, so the -1 return is the only failure signal
                    // to the caller.
                    ret = -1;
                }
                finally
                {
                    cn.Close();
                }
            }
            return ret;
        }
        #endregion




        public static int ExcelPrintSave(string kyokaID, string printID, string[] fields)
        {
            // Follows the same count-then-insert-or-update flow as ExcelQuestionSave, but for the
            // prints table, with the same 0 or -1 result. The title is column 1, the category
            // symbol column 2, the template column 3 and the display name column 4.
            int ret = 0;

            string sdb = GetConnectStringTeikyo(kyokaID);
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;
                    string strMyGyo;
                    string tTempID;
                    string tNamesID;

                    //取得レコードの件数取得
                    sql = "SELECT Count(*) FROM prints Where id = @ID";

                    SqlCeCommand cmd = new SqlCeCommand(sql, cn);

                    //パラメータを使用してSQL文をつくる
                    List<SqlCeParameter> pms = new List<SqlCeParameter>();
                    pms.Add(new SqlCeParameter("@ID", printID));

                    //パラメータは必ず追加しておく
                    foreach (SqlCeParameter p in pms)
                    {
                        cmd.Parameters.Add(p);
                    }

                    int cnt = (int)cmd.ExecuteScalar();

                    //バスの取得
                    string strDir = ClsDB.GetSysavelRoot();
                    string strDir2 = strDir + "\\SysavelHS\\" + kyokaID;
                    // The category comes from print_category.xml in the same subject folder, using
                    // column 2. The code lands in the shared strTag, which was cleared just
                    // before.
                    string strCateFile = strDir2 + "\\print_category.xml";
                    strTag = "";
                    ClsDB.GetCategoryTag(strCateFile, fields[2]);      //区分

                    //自作教材で県のみ使用とする
                    strMyGyo = "収録データ";

                    // Every imported print gets directory "default" and a file name of column 1
                    // plus .docx. For example, "P0123" gives "P0123.docx".
                    string strDirectory = "default";
                    string strFilename = fields[1] + ".docx";


                    //追加（20121103）
                    //テンプレートパターンIDとテンプレート名称IDの取得
                    //テンプレートパターン
                    tTempID = ClsDB.GetPTemplateID(kyokaID, fields[3],1);

                    //表示名称
                    tNamesID = ClsDB.GetPNamesID(kyokaID, fields[4], 1);
                    // Only the name lookup has a fallback. An unknown name shows a message naming
                    // the print and uses "1000". The template ID is passed on as GetPTemplateID
                    // returned it.
                    if (tNamesID == null)
                    {
                        //デフォルトの値を入れる
                        MessageBox.Show( fields[1] + " の タイトル・名前欄「" +  fields[4] + "」は登録されていません！" );
                        tNamesID = "1000";
                    }

                    // Unlike questions, prints have no uppdate column. The UPDATE branch rewrites
                    // every imported column except created.
                    if (cnt == 0)
                    {
                        //INSERT文
                        sql = "INSERT INTO prints (id, title, directory_code, category_code, template_id, name_id, my_flg, created, modified, filename) \r\n"
                        + "                        VALUES (@ID, @TITLE, @DIRECTORY, @CATEGORY, @TEMPLATEID, @NAMEID, @MYFLG, @CREATED, @MODIFIED, @FILENAME)";

                        //コマンドを作る準備 
                        SqlCeCommand cm = new SqlCeCommand(sql, cn);
                        //パラメータを使用してSQL文をつくる
                        List<SqlCeParameter> prms = new List<SqlCeParameter>();

                        //自作教材で県のみ使用とする
                        strMyGyo = "収録データ";

                        prms.Add(new SqlCeParameter("@ID", printID));
                        prms.Add(new SqlCeParameter("@TITLE", fields[1]));
                        prms.Add(new SqlCeParameter("@DIRECTORY", strDirectory));
                        prms.Add(new SqlCeParameter("@CATEGORY", strTag));
                        prms.Add(new SqlCeParameter("@TEMPLATEID", tTempID));
                        prms.Add(new SqlCeParameter("@NAMEID", tNamesID));

                        prms.Add(new SqlCeParameter("@MYFLG", strMyGyo));
                        prms.Add(new SqlCeParameter("@CREATED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@MODIFIED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@FILENAME", strFilename));



                        //パラメータは必ず追加しておく
                        foreach (SqlCeParameter p in prms)
                        {
                            cm.Parameters.Add(p);
                        }

                        cm.ExecuteNonQuery();
                    }
                    else
                    {
                        //UPDATE文
                        sql = "UPDATE prints  \r\n";
                        sql += "                        SET title = @TITLE, directory_code = @DIRECTORY, category_code = @CATEGORY,\r\n";
                        sql += "                            template_id = @TEMPLATEID, name_id = @NAMEID,\r\n";
                        sql += "                            my_flg = @MYFLG, modified = @MODIFIED, filename = @FILENAME\r\n";
                        sql += "                        Where id = @ID";

                        //コマンドを作る準備 
                        SqlCeCommand cm = new SqlCeCommand(sql, cn);
                        //パラメータを使用してSQL文をつくる
                        List<SqlCeParameter> prms = new List<SqlCeParameter>();

                        //自作教材で県のみ使用とする
                        strMyGyo = "収録データ";


                        prms.Add(new SqlCeParameter("@ID", printID));
                        prms.Add(new SqlCeParameter("@TITLE", fields[1]));
                        prms.Add(new SqlCeParameter("@DIRECTORY", strDirectory));
                        prms.Add(new SqlCeParameter("@CATEGORY", strTag));

                        prms.Add(new SqlCeParameter("@TEMPLATEID", tTempID));
                        prms.Add(new SqlCeParameter("@NAMEID", tNamesID));

                        prms.Add(new SqlCeParameter("@MYFLG", strMyGyo));
                        prms.Add(new SqlCeParameter("@MODIFIED", System.DateTime.Now));
                        prms.Add(new SqlCeParameter("@FILENAME", strFilename));

                        //パラメータは必ず追加しておく
                        foreach (SqlCeParameter p in prms)
                        {
                            cm.Parameters.Add(p);
                        }

                        cm.ExecuteNonQuery();
                    }


                }
                catch (SqlCeException ex)
                {
                    // As with questions, a caught SqlCeException shows its message and the method
                    // reports it only through -1.
                    MessageBox.Show(ex.Message);
                    ret = -1;
                }
                finally
                {
                    cn.Close();
                }
            }
            return ret;
        }




        #region 教材各種情報(Excel)
        /// <summary>
        /// 教材各種情報（プロパティ）を更新
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static int ExcelPropertySave(string kyokaID, string mondaiID, string[] fields)
        {
            // ret is overwritten by each PropertySave call, so the method returns the result of
            // the last save that ran, or 0 if no type was found. Results of earlier saves are not
            // kept.
            int ret = 0;
            //問題 登録 　教材各種情報
            string strKigo;     //記号
            string strValue;     //値
            string strPro = "";
            string strKyoka = "";
            string strGaku = "";
            string strTypeID;

            //教科
            strKigo = fields[0];
            // ConvertItemValue returns "<column 4>|<column 3>" or null. Substring(2) drops the
            // first two characters, so "X|abc" becomes "abc". This works only when the part before
            // | is one character.
            strValue = ConvertItemValue("教科・科目", strKigo);

            if (strValue !=null )
            {  
                strValue = strValue.Substring(2);
                // strKyoka holds the raw column 0 symbol and is set only when that symbol
                // converts. Later branches compare it with "M" to choose the column layout, so an
                // unconverted symbol takes the non-math layout.
                strKyoka = fields[0];
            }
            strTypeID = GetTypeID(kyokaID, "教科・科目");
            if (strTypeID != null)
            {
                // If the type exists but the symbol did not convert, strValue is null and is still
                // passed to PropertySave.
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //学校種
            strKigo = fields[1];
            strValue = ConvertItemValue("学校種", strKigo);

            if (strValue != null)
            {  
                strValue = strValue.Substring(2);
                // strGaku keeps the converted school-type text, which the booklet-name step
                // compares with "JH". The problem-type switch later reuses the same variable.
                strGaku = strValue;
            }
            strTypeID = GetTypeID(kyokaID, "学校種");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }

                       
            
            //収録冊子（年度）
            strValue = fields[2];
            // The year column is saved as typed, with no symbol conversion.
            strTypeID = GetTypeID(kyokaID, "収録冊子（年度）");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //収録冊子（分類）  配信小分類
            
            strKigo = fields[3];
            // Unlike subject and school type, an unconverted classification keeps the raw column 3
            // text instead of becoming null.
            strValue = ConvertItemValue("収録冊子（分類）", strKigo);
            if (strValue != null)
            {
                strValue = strValue.Substring(2);
            }
            else
            {
                strValue = fields[3];
            }
            strTypeID = GetTypeID(kyokaID, "収録冊子（分類）");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }





            //冊子名称
            if (strKyoka == "M")
            {
                if (strGaku == "JH")
                    {
                        // For math the booklet name joins raw columns 3, 4 and 5 when the school
                        // type converted to "JH". Otherwise it joins columns 3 and 4 and replaces
                        // every "EX" with "CP".
                        strValue = fields[3] + fields[4] + fields[5];
                    }
                    else
                    {
                        strValue = fields[3] + fields[4];
                        strValue = strValue.Replace("EX", "CP"); ;
                    }
            }
            else
            {
                // For non-math subjects the booklet name is column 4 with its first five
                // characters removed; a shorter cell gives "". The result "Se4" is stored as
                // "Se4H".
                strValue = fields[4].Length > 5 ? fields[4].Substring(5) : "";
                if (strValue == "Se4")
                {
                    strValue = "Se4H";
                }  
            }
            strTypeID = GetTypeID(kyokaID, "収録冊子（名称）");
            if (strTypeID != null)
            {
                // SetSeriesBunrui runs only when the booklet-name type exists, and it receives the
                // same name just saved.
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
                //冊子名称の属性は、bunruiとして
                SetSeriesBunrui(kyokaID, strValue);
            }

            //学年・教科
            if (strKyoka == "M")
            {
                // Only math has the grade-and-subject column 5. Its symbol converts through 教科 and
                // falls back to the raw text when there is no match.
                strKigo = fields[5];
                strValue = ConvertItemValue("教科", strKigo);

                if (strValue != null)
                {
                    strValue = strValue.Substring(2);
                }
                else
                {
                    strValue = fields[5];
                }
                strTypeID = GetTypeID(kyokaID, "学年・教科");
                if (strTypeID != null)
                {
                    ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
                }
            }


            //ページ
            if (strKyoka == "M")
            {
                strValue = fields[6];               
            }
            else
            {
                strValue = fields[5];
            }
            strTypeID = GetTypeID(kyokaID, "ページ");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //配置名称　問題表示
            //数学・中学数学は、strMondaiの値を変更する

            string strMondai = "1";
            string strNaiyo;
            string strYosin;
            if (strKyoka == "M")
            {
                strNaiyo = fields[7];
                strYosin = fields[8];
            }
            else
            {
                strNaiyo = fields[6];
                strYosin = fields[7];
            }

            strKigo = strNaiyo;
            // The problem-type symbol comes from the naiyo column. The column after it (strYosin)
            // supplies the values that fill placeholders below.
            strValue = ConvertItemValue("問題種", strKigo);

            if (strValue != null)
            {
                // The first character of the converted value becomes strMondai. It stays "1" when
                // the symbol does not convert, so the substitution switch never runs on a null
                // strValue.
                strMondai = strValue.Substring(0, 1);
                strValue = strValue.Substring(2);
            }

            //中学数学・講座・総花的　の場合　定義ファイルの規定値をプロパティに登録
            if (strMondai == "2" || strMondai == "3")
            {
                // Types 2 and 3 carry placeholders in their stored text. Every lowercase n is
                // replaced by the tail of strYosin, and for Sy and Su every lowercase m as well.
                // StA to StE drop three leading characters and Sm and Bu drop two. For example,
                // StA with "StA3" turns n into "3".
                switch (strNaiyo)
                {
                	case "StA":
                        strGaku = strYosin.Substring(3);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "StB":
                        strGaku = strYosin.Substring(3);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "StC": 
                        strGaku = strYosin.Substring(3);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "StD": 
                        strGaku = strYosin.Substring(3);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "StE": 
                        strGaku = strYosin.Substring(3);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "Sm": 
                        strGaku = strYosin.Substring(2);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "Bu": 
                        strGaku = strYosin.Substring(2);
                            strValue = strValue.Replace("n", strGaku);						
						break;
					case "Sy": 
                        // Sy and Su split what follows the first two characters at the first '-'.
                        // For example, "Sy2-5" gives n = "2" and m = "5". A value without '-'
                        // makes Substring throw ArgumentOutOfRangeException, and this method has
                        // no catch.
                        string strWks=strYosin.Substring(2);
                        strGaku=strWks.Substring(0,strWks.IndexOf("-"));
                        strWks = strWks.Substring(strWks.IndexOf("-")+1);

                        strValue = strValue.Replace("n", strGaku);
                            strValue = strValue.Replace("m", strWks);						
						break;
					case "Su": 
                        strWks = strYosin.Substring(2);
                        strGaku = strWks.Substring(0, strWks.IndexOf("-"));
                        strWks = strWks.Substring(strWks.IndexOf("-") + 1);

                        strValue = strValue.Replace("n", strGaku);
                            strValue = strValue.Replace("m", strWks);
						break;
					default:       
						break;
				}
            }
            
            strTypeID = GetTypeID(kyokaID, "問題種");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }

            //番号
            if (strKyoka == "M")
            {
            strKigo = fields[9];
            }
            else
            {
            strKigo = fields[8];
            }

            string strNumstr = strKigo;

            // A blank number becomes "999".
            if (String.IsNullOrEmpty(strNumstr))
                {
                    strNumstr = "999";
                }

            string strNum999 = "";

            // Up to three digits are zero-padded to three: "7" gives "007" and "42" gives "042".
            // Anything longer or non-numeric, such as "1234" or "12a", is stored as "999". The
            // pattern also matches an empty string, but the step above has already replaced it, so
            // int.Parse never sees one.
            if (Regex.IsMatch(strNumstr, "^[0-9]{0,3}$"))
            {
                int iInt32;

                iInt32 = int.Parse(strNumstr);
                strNum999 = iInt32.ToString("000");
            }
            else
            {
                strNum999 = "999";
            }

            strTypeID = GetTypeID(kyokaID, "問題番号");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strNum999);
            }

            //学年対象
            if (strKyoka == "M")
            {
            strValue =fields[10];
            }
            else
            {
            strValue = fields[9];
            }
            // This column is saved under 学年. The first segment of the unit path below is saved
            // under the same type name afterwards.
            strTypeID = GetTypeID(kyokaID, "学年");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


 
            //著作権
            if (strKyoka == "M")
            {
            strKigo = fields[11];
            }
            else
            {
            strKigo = fields[10];
            }
            strValue = ConvertItemValue("著作権", strKigo);

            if (strValue != null)
            {
                strValue = strValue.Substring(2);
            }

            strTypeID = GetTypeID(kyokaID, "著作権");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }





            //大単元
            int intCnt = 0;
            // Column 14 holds a path of names joined by the full-width ＞. Both branches split it
            // the same way.
            string strcom = fields[14];

            string[] daitango;
            if (strKyoka == "M")
            {
            daitango = strcom.Split('＞');
            }
            else
            {
            daitango = strcom.Split('＞');
            }


            // Segments map by position: 1 to 学年, 2 to 章名 for math or 単元名 otherwise, 3 to 節名 or 章名,
            // and 4 to 項名 or 節名. A fifth or later segment is ignored, and a path with no ＞ saves
            // only segment 1.
            foreach (string f in daitango)
            {
                intCnt++;

                switch (intCnt)
                {
                    case 1:
                        strPro = "学年";
                        strTypeID = GetTypeID(kyokaID, strPro);

                        if (strTypeID != null)
                        {
                            ret = PropertySave(kyokaID, mondaiID, strTypeID, f);
                        }
                        break;
                    case 2:
                        if (strKyoka == "M")
                        {
                        strPro = "章名";
                        }
                        else
                        {
                        strPro = "単元名";
                        }

                        strTypeID = GetTypeID(kyokaID, strPro);

                        if (strTypeID != null)
                        {
                            ret = PropertySave(kyokaID, mondaiID, strTypeID, f);
                        }
                        break;
                    case 3:
                        if (strKyoka == "M")
                        {
                        strPro = "節名";
                        }
                        else
                        {
                        strPro = "章名";
                        }
                        
                        strTypeID = GetTypeID(kyokaID, strPro);

                        if (strTypeID != null)
                        {
                            ret = PropertySave(kyokaID, mondaiID, strTypeID, f);
                        }
                        break;
                    case 4:
                        if (strKyoka == "M")
                        {
                        strPro = "項名";
                        }
                        else
                        {
                        strPro = "節名";
                        }
                        strTypeID = GetTypeID(kyokaID, strPro);

                        if (strTypeID != null)
                        {
                            ret = PropertySave(kyokaID, mondaiID, strTypeID, f);
                        }
                        break;
                    default:
                        break;
                }
            }



            //型
            if (strKyoka == "M")
            {
            // Columns 15 to 23 are read at the same index for every subject, so each branch pair
            // here is identical. Columns 18 and 19 are not read.
            strValue = fields[15];
            }
            else
            {
            strValue = fields[15];
            }


            strTypeID = GetTypeID(kyokaID, "型");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //備考
            if (strKyoka == "M")
            {
            strValue = fields[16];
            }
            else
            {
            strValue = fields[16];
            }

            strTypeID = GetTypeID(kyokaID, "備考");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }

            //難易度
            strValue = "";
            if (strKyoka == "M")
            {
                strKigo = fields[17];
                strValue = ConvertItemValue("難易度", strKigo);
            }
            else
            {
                strKigo = fields[17];
                strValue = ConvertItemValue("難易度", strKigo);
            }

            if (strValue != null)
            {
                strValue = strValue.Substring(2);
            }

            strTypeID = GetTypeID(kyokaID, "難易度");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //問題著作者
            if (strKyoka == "M")
            {
            strValue = fields[20];
            }
            else
            {
            strValue = fields[20];
            }

            strTypeID = GetTypeID(kyokaID, "問題著作者");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);           
            }
            

            //著作権備考
            if (strKyoka == "M")
            {
            strValue = fields[21];
            }
            else
            {
            strValue = fields[21];
            }

            strTypeID = GetTypeID(kyokaID, "著作権備考");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }

            //データ入力者
            if (strKyoka == "M")
            {
            strValue = fields[22];
            }
            else
            {
            strValue = fields[22];
            }
            strTypeID = GetTypeID(kyokaID, "データ入力者");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            //図版・写真作成者
            if (strKyoka == "M")
            {
            strValue = fields[23];
            }
            else
            {
            strValue = fields[23];
            }
            strTypeID = GetTypeID(kyokaID, "図版・写真作成者");
            if (strTypeID != null)
            {
                ret = PropertySave(kyokaID, mondaiID, strTypeID, strValue);
            }


            return ret;
        }


        /// <summary>
        /// 属性（property）記号->値
        /// </summary>
        /// <param name="strBunrui">属性種別</param>
        /// <param name="strKigo">記号</param>
        /// <returns>変換値</returns>
        private static String ConvertItemValue(string strBunrui, string strKigo)
        {
            // Looks up PropertyConv by category name and symbol in the GetConnectString database,
            // not a per-subject one. Null arguments are sent as empty strings.
            string sret = null;
            // 教師用のDBから登録済みのIDを取得
            String sdb = GetConnectString();
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    DataSet ds = new DataSet("Propertys");

                    //データソースに接続
                    cn.Open();
                    string sql;

                    sql = "SELECT * FROM PropertyConv Where bunrui = @BUNRUI and kigo = @KIGO";

                    //コマンドを作る準備
                    SqlCeCommand cm1 = new SqlCeCommand(sql, cn);
                    cm1.Parameters.Add(new SqlCeParameter("@BUNRUI", strBunrui ?? ""));
                    cm1.Parameters.Add(new SqlCeParameter("@KIGO", strKigo ?? ""));

                    //データ取得用アダプタ
                    SqlCeDataAdapter da = new SqlCeDataAdapter(cm1);

                    //データ取得
                    da.Fill(ds, "Property");
                    DataTable dt = null;
                    // The adapter fills a table named Property inside the DataSet, and the table
                    // is read back by that name.
                    dt = ds.Tables["Property"];

                    if (dt.Rows.Count > 0)
                    {
                        // Only the first matching row is used. Columns are taken by position from
                        // SELECT *, so the result depends on the table's column order: column 4, a
                        // | separator, then column 3.
                        sret = dt.Rows[0][4].ToString() + "|" +  dt.Rows[0][3].ToString();
                        
                    }
                    else
                    {
                        sret = null;
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // No match and a caught SqlCeException both give null, which callers treat as
                    // an unconverted symbol.
                    sret = null;
                }
                finally
                {
                    cn.Close();
                }
            }
            return sret;
        }


        /// <summary>
        /// Property_TypeのIDを取得
        /// </summary>
        /// <param name="kyokaID">教科ID</param>
        /// <param name="typename">Property_Typeの名称</param>
        /// <returns></returns>
        public static String GetTypeID(string kyokaID, string typename)
        {
            //DB名取得
            string sdb = GetConnectStringTeikyo(kyokaID);

            // Looks up property_types.id by exact name in the subject's GetConnectStringTeikyo
            // database.
            string ret = "";
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {
                    //データソースに接続
                    cn.Open();
                    string sql;

                    sql = "SELECT id FROM property_types Where name = @NAME";

                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //パラメータを使用してSQL文をつくる
                    List<SqlCeParameter> pms = new List<SqlCeParameter>();
                    pms.Add(new SqlCeParameter("@NAME", typename));

                    //パラメータは必ず追加しておく
                    foreach (SqlCeParameter p in pms)
                    {
                        cm.Parameters.Add(p);
                    }

                    //IDを取得
                    object valId = cm.ExecuteScalar();

                    // ExecuteScalar gives null when no row matches, so both null and DBNull mean
                    // the type is missing. Callers skip the save when the result is null.
                    if (valId == null || valId == System.DBNull.Value)
                    {
                        // IDが取得できない 
                        ret = null;
                    }
                    else
                    {
                        // IDが取得できる 
                        int id = (int)valId;
                        // With duplicate names, only the first row ExecuteScalar returns is used.
                        ret = id.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // A caught SqlCeException also yields null, so callers handle it like a
                    // missing type.
                    ret = null;
                }
                finally
                {
                    cn.Close();
                }
            }
            return ret;
        }



        /// <summary>
        /// 分類の区切りを取得
        /// </summary>
        /// <param name="kyokaID">教科ID</param>
        /// <returns></returns>
        public static String GetSashiBunrui(string kyokaID)
        {
            //DB名取得
            string sdb = GetConnectStringTeikyo(kyokaID);

            // Reads input_option from the fixed property_types row in the subject's
            // GetConnectStringTeikyo database.
            string ret = null;
            using (SqlCeConnection cn = new SqlCeConnection(sdb))
            {
                try
                {

                    //データソースに接続
                    cn.Open();
                    string sql;

                    //入力オプション　参考書・単元名に利用

                    sql = "SELECT input_option FROM property_types ";
                    sql += " WHERE (id = 1005)";


                    //コマンドを作る準備
                    SqlCeCommand cm = new SqlCeCommand(sql, cn);

                    //IDを取得
                    ret = (string)cm.ExecuteScalar();
                }
                catch (SqlCeException ex)
                {
                    // After a caught SqlCeException the method returns the initial null.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cn.Close();
                }
            }
            return ret;
        }

        #endregion

    }
}
