/*
 * Copies rows between SQL Server Compact databases, counts rows by key, pads page numbers in
 * titles to three digits, and builds folder paths for subject data. DbMarge copies the subject's
 * local Repository.sdf into a Current folder, then reads each table from the user's downloaded
 * database and appends the rows to Current through the AddInstall* helpers. DbMargeCurennt runs
 * the other way: it backs up the user's database, calls the Dell* helpers, then appends rows read
 * from Current. Each database method opens and closes its own connection and shows a
 * SqlCeException in a message box instead of throwing it. After such an error, readers return
 * null, counts return 0 and IsInstalProperty returns false.
 */
#region Using ステートメント
using System;
using System.Data;
using System.Data.SqlServerCe;
#endregion

namespace CalriTix.MyClass
{
    /// <summary>
    /// DB Upp用関数
    /// </summary>
    public sealed partial class ClsDB
    {
        /// <summary>
        /// property_values　マイライブラリデータ取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static DataTable GetPropertyMydata(string strConn)
        {
            // Reads every property_values row whose question_id falls in the range 200000 to
            // 299999 into a table named "Text". If opening the connection or filling the table
            // raises SqlCeException, a message box shows it and null is returned. DbMarge and
            // DbMargeCurennt test for null and skip that table. A query that matches nothing
            // returns an empty table, not null.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl1 = null;
            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {
                try
                {
                    cnn.Open();

                    // BETWEEN includes both ends, so ids 200000 and 299999 are both selected.
                    string sqlstr = "SELECT * FROM property_values WHERE (question_id between 200000 AND 299999)";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl1 = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Close runs whether or not the fill succeeded, and the using block then
                    // disposes the connection. The filled table stays usable after the connection
                    // closes.
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return dtbl1;
        }

        /// <summary>
        /// prints　マイライブラリデータ取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static DataTable GetPrintsMydata(string strConn)
        {
            // Works like GetPropertyMydata, but filters prints on its own id with the same
            // inclusive range. It returns null after a SqlCeException and an empty table when no
            // row matches.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl1 = null;
            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM prints WHERE (id between 200000 AND 299999)";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl1 = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return dtbl1;
        }
        /// <summary>
        /// print_list　マイライブラリデータ取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static DataTable GetPrintListMydata(string strConn)
        {
            // Works like GetPropertyMydata, but filters print_list on print_id with the same
            // inclusive range. A print's list rows are selected by the print they belong to, not
            // by their question_id.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl1 = null;
            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM print_list WHERE (print_id between 200000 AND 299999)";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl1 = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return dtbl1;
        }
        
        /// <summary>
        /// questionsデータ数取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <returns></returns>
        public static int GetQuestionsCount(string kyokaID,string mondaiID)
        {
            // Gets the connection string for the subject from GetConnectStringKyoka, then counts
            // questions rows whose id equals mondaiID. A null mondaiID is bound as DBNull, and "id
            // = NULL" matches no row, so the result is 0. The method returns 0 both when nothing
            // matches and when the query raises SqlCeException.
            string cnnString = GetConnectStringKyoka(kyokaID);

            object rtVal;
            int count = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT Count(*) FROM questions ";
                    sqlstr = sqlstr + " WHERE id = @id";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    // AddWithValue cannot take a plain null, so the cast to object and the ?? turn
                    // a missing id into DBNull.Value.
                    cmd.Parameters.AddWithValue("@id", (object)mondaiID ?? DBNull.Value);
                    rtVal = cmd.ExecuteScalar();
                    // COUNT(*) returns a number even when no row matches, so the DBNull branch
                    // only guards the cast.
                    if (rtVal == DBNull.Value)
                    {
                        count = 0;
                    }
                    else
                    {
                        // The unboxing cast needs a boxed Int32. Any other boxed type would throw
                        // InvalidCastException, which the SqlCeException catch below does not
                        // handle.
                        count = (int)rtVal;
                    }
                    // Returning from inside try still runs the finally block, so the connection is
                    // closed before the count reaches the caller.
                    return count;
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return 0;
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// GridTblデータ数取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <returns></returns>
        public static int GetGridTblCount(string kyokaID, string mondaiID)
        {
            // Works like GetQuestionsCount, but counts GridTbl rows whose id equals mondaiID. A
            // null id gives 0.
            string cnnString = GetConnectStringKyoka(kyokaID);

            object rtVal;
            int count = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT Count(*) FROM GridTbl ";
                    sqlstr = sqlstr + " WHERE id = @id";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@id", (object)mondaiID ?? DBNull.Value);
                    rtVal = cmd.ExecuteScalar();
                    if (rtVal == DBNull.Value)
                    {
                        count = 0;
                    }
                    else
                    {
                        count = (int)rtVal;
                    }
                    return count;
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return 0;
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// printsデータ数取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="printID"></param>
        /// <returns></returns>
        public static int GetPrintsCount(string kyokaID, string printID)
        {
            // Works like GetQuestionsCount, but counts prints rows whose id equals printID. A null
            // printID gives 0.
            string cnnString = GetConnectStringKyoka(kyokaID);

            object rtVal;
            int count = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT Count(*) FROM prints ";
                    sqlstr = sqlstr + " WHERE id = @id";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@id", (object)printID ?? DBNull.Value);
                    rtVal = cmd.ExecuteScalar();
                    if (rtVal == DBNull.Value)
                    {
                        count = 0;
                    }
                    else
                    {
                        count = (int)rtVal;
                    }
                    return count;
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return 0;
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// property_valuesデータ数取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public static int GetPropertyCount(string kyokaID, string mondaiID, string typeID)
        {
            // Counts property_values rows where question_id and type_id both match. If either
            // argument is null it is bound as DBNull, nothing matches, and the result is 0. For
            // example, a question with three property rows, only one of them of the given type,
            // gives 1.
            string cnnString = GetConnectStringKyoka(kyokaID);

            int cnt = 0;
            object rtVal;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT Count(*) FROM property_values";
                    sqlstr = sqlstr + " WHERE question_id = @question_id";
                    sqlstr = sqlstr + " AND type_id = @type_id";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@question_id", (object)mondaiID ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@type_id", (object)typeID ?? DBNull.Value);
                    rtVal = cmd.ExecuteScalar();
                    if (rtVal == DBNull.Value)
                    {
                        cnt = 0;
                    }
                    else
                    {
                        cnt = (int)rtVal;
                    }
                    return cnt;
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return 0;
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// print_listデータ数取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="printID"></param>
        /// <param name="mondaiID"></param>
        /// <returns></returns>
        public static int GetPrintListCount(string kyokaID, string printID,string mondaiID)
        {
            // Counts print_list rows that link printID to mondaiID, with both conditions required.
            // Passing the same pair again returns the same count, so callers can use a result
            // above 0 to find a link that already exists.
            string cnnString = GetConnectStringKyoka(kyokaID);

            int cnt = 0;
            object rtVal;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT Count(*) FROM print_list";
                    sqlstr = sqlstr + " WHERE print_id = @print_id";
                    sqlstr = sqlstr + " AND question_id = @question_id";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@print_id", (object)printID ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@question_id", (object)mondaiID ?? DBNull.Value);
                    rtVal = cmd.ExecuteScalar();
                    if (rtVal == DBNull.Value)
                    {
                        cnt = 0;
                    }
                    else
                    {
                        cnt = (int)rtVal;
                    }
                    return cnt;
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    return 0;
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// シリーズ分類の設定に伴う　seriesテーブルを更新   Instal を１に
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="strBunrui"></param>
        public static void SetSeriesBunrui(string kyokaID, string strBunrui)
        {
            // A blank or "0" classification returns at once and never opens the database. A null
            // strBunrui passes this test and is bound as "" below. The UPDATE sets instal to 1 on
            // every series row whose keyid matches. If no row matches, nothing changes and no
            // error is raised.
            if (strBunrui == "" || strBunrui == "0") return;
            string cnnString = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {

                try
                {
                    cnn.Open();

                    string sqlstr = "UPDATE series SET instal = 1 Where keyid = @keyid";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@keyid", strBunrui ?? "");
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }

        public static string GetSaveFolder(string mondaiID)
        {

            string folderstr;
            // The length picks the layout. A value over six characters gives a two-level path, and
            // a shorter one gives a single folder name.
            int keta = mondaiID.Length;
            if (keta > 6)
            {
                // For example, "1504123" gives "20" + "15" + "\" + "04" + "000", which is
                // "2015\04000".
                folderstr = "20" + mondaiID.Substring(0, 2) + "\\" + mondaiID.Substring(2, 2) + "000";
            }
            else
            {
                // Here the second character decides how many digits to take. "105123" has "0"
                // there, so only the third character is used: "5" + "000" gives "5000". "112345"
                // gives "12" + "000", which is "12000".
                if (mondaiID.Substring(1, 1) == "0")
                {
                    folderstr = mondaiID.Substring(2, 1) + "000";
                }
                else
                {
                    // A value shorter than three characters makes Substring throw
                    // ArgumentOutOfRangeException, and a null mondaiID throws
                    // NullReferenceException at the Length check. Neither is caught here.
                    folderstr = mondaiID.Substring(1, 2) + "000";
                }
            }
            return folderstr;
        }
        /// <summary>
        /// Returns the same string as GetSaveFolder for every input, and it throws for the same
        /// inputs. The starting value is always overwritten before the return.
        /// </summary>
        public static string GetSaveFolder_New(string mondaiID)
        {

            string folderstr="";
            int keta = mondaiID.Length;
            if (keta > 6)
            {
                folderstr = "20" + mondaiID.Substring(0, 2) + "\\" + mondaiID.Substring(2, 2) + "000";
            }
            else
            {
                if (mondaiID.Substring(1, 1) == "0")
                {
                    folderstr = mondaiID.Substring(2, 1) + "000";
                }
                else
                {
                    folderstr = mondaiID.Substring(1, 2) + "000";
                }
            }
            return folderstr;
        }
        /// <summary>
        /// 3ケタのページ番号問題を修正    
        /// </summary>
        /// <param name="kyokaID"></param>
        public static void Title3ketaQuestions(string kyokaID)
        {
            // Reads id and title for every questions row. A title is rewritten only when the text
            // after its last underscore is shorter than three characters and parses as an int, and
            // that number is then padded to three digits. For example, "abc_7" becomes "abc_007"
            // and "abc_12" becomes "abc_012". "abc_123", "abc_x" and "abc_" stay as they are.
            string cnnString = GetConnectStringKyoka(kyokaID);


            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl = null;
            string strpage = "";
            int intpage = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT id, title FROM questions";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"];
                    int intRowCount = dtbl.Rows.Count;
                    string strID="";
                    string strnTitle="";
                    string strnn="";
                    string strnsql = "";
                    for (int i = 0; i < intRowCount; i++)
                    {
                        strID = dtbl.Rows[i]["id"].ToString();
                        strnTitle = dtbl.Rows[i]["title"].ToString();
                        // LastIndexOf means only the final underscore counts. "a_b_9" keeps the
                        // prefix "a_b_" and becomes "a_b_009".
                        int tsw= strnTitle.LastIndexOf("_");
                        // An underscore at index 0, as in "_5", is skipped because tsw must be
                        // above 0. A title with no underscore gives -1 and is skipped too.
                        if(tsw>0)
                        {
                            strpage = strnTitle.Substring(tsw + 1);
                            if (strpage.Length < 3)
                            {
                                // int.TryParse accepts a sign, so "abc_-1" parses to -1 and is
                                // written as "abc_-001". "abc_+5" becomes "abc_005".
                                if (int.TryParse(strpage, out intpage))
                                {
                                    strnn = strnTitle.Substring(0, tsw + 1) + intpage.ToString("000");
                                    strnsql = "UPDATE questions SET title = @title Where id = " + strID;

                                    SqlCeCommand cmd;
                                    cmd = new SqlCeCommand(strnsql, cnn);
                                    cmd.Parameters.AddWithValue("@title", strnn);
                                    // Each changed row is updated at once on the same open
                                    // connection, with no transaction around the loop. A
                                    // SqlCeException partway through ends the loop, and rows
                                    // already updated stay changed.
                                    cmd.ExecuteNonQuery();
                                    cmd.Dispose();

                                }
                            }
                        }
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 3ケタのページ番号問題を修正    
        /// </summary>
        /// <param name="kyokaID"></param>
        public static void Title3ketaGrid(string kyokaID)
        {
            // Applies the same three-digit page padding as Title3ketaQuestions to every title in
            // GridTbl. The skip and rewrite rules are the same, and so is the loss of the
            // remaining rows when an error ends the loop.
            string cnnString = GetConnectStringKyoka(kyokaID);


            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl = null;
            string strpage = "";
            int intpage = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT id, title FROM GridTbl";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl = ds.Tables["Text"];
                    int intRowCount = dtbl.Rows.Count;
                    string strID="";
                    string strnTitle="";
                    string strnn="";
                    string strnsql = "";
                    for (int i = 0; i < intRowCount; i++)
                    {
                        strID = dtbl.Rows[i]["id"].ToString();
                        strnTitle = dtbl.Rows[i]["title"].ToString();
                        int tsw= strnTitle.LastIndexOf("_");
                        if(tsw>0)
                        {
                            strpage = strnTitle.Substring(tsw + 1);
                            if (strpage.Length < 3)
                            {
                                if (int.TryParse(strpage, out intpage))
                                {
                                    strnn = strnTitle.Substring(0, tsw + 1) + intpage.ToString("000");
                                    strnsql = "UPDATE GridTbl SET title = @title Where id = " + strID;

                                    SqlCeCommand cmd;
                                    cmd = new SqlCeCommand(strnsql, cnn);
                                    cmd.Parameters.AddWithValue("@title", strnn);
                                    cmd.ExecuteNonQuery();
                                    cmd.Dispose();

                                }
                            }
                        }
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        ///　property_valuesにデータの有無を判定する
        /// </summary>
        /// <param name="cnnString"></param>
        /// <param name="mondaiID"></param>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public static bool IsInstalProperty(string cnnString, string mondaiID,string typeID)
        {
            // Takes a full connection string rather than a subject ID. It returns true only when
            // the first matching property_values row has an id that is neither null nor empty when
            // converted to text. A null mondaiID is bound as DBNull and matches nothing. A null
            // typeID is bound as an empty string instead. After a SqlCeException the method
            // returns false.
            string tempID = "";
            
            object o;
            using (SqlCeConnection cnn = new SqlCeConnection(cnnString))
            {
                try
                {
                    cnn.Open();
 
                    string sqlstr = "SELECT id FROM property_values Where question_id = @question_id";
                    sqlstr = sqlstr + " AND type_id  = @type_id";

                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cnn);
                    cmd.Parameters.AddWithValue("@question_id", (object)mondaiID ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@type_id", typeID ?? "");
                    o = cmd.ExecuteScalar();
                    // ExecuteScalar returns null when no row matches and DBNull when the first
                    // row's id column is NULL. Both count as absent.
                    if (o == null || o == DBNull.Value)
                    {
                        tempID = "";
                    }
                    else
                    {
                        tempID = o.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            if (tempID == "")
            {
                return false;
            }
            else 
            {
                return true;
            }
        }


        /// <summary>
        /// DB下部フォルダーを取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="id"></param>
        /// <param name="myflg">マイライブラリフォルダー=true</param>
        /// <returns></returns>
        public static string GetPathNameNew(string kyokaID, string id, bool myflg)
        {
            string tempPath = "";
            string setubiName = "";
            // Maps the data kind to the folder name suffix. "question" and "my_question" share the
            // same suffix. Any other id leaves the suffix empty, so the path ends in the subject
            // ID twice, for example "...\K1\K1".
            switch (id)
            {
                case "question":
                    setubiName = "_問題";
                    break;
                case "my_question":
                    setubiName = "_問題";
                    break;
                case "print":
                    setubiName = "_プリント";
                    break;
                case "my_print":
                    setubiName = "_マイプリント";
                    break;
                case "image":
                    setubiName = "_画像集";
                    break;
            }
            //ファイルパス
            string gakkouID = Globals.ThisAddIn.CurrentGakkouID;
            string userId = Globals.ThisAddIn.UserID;
            string networkpath = Globals.ThisAddIn.NetworkPath;
            string userpath = Globals.ThisAddIn.UserPath;
            // The library path is per user. For example, subject "K1" with id "print" gives
            // UserPath\SysavelDB\<user>\K1\K1_プリント\MyData.
            if (myflg)
            {
                tempPath = userpath + "\\SysavelDB\\" + userId + "\\" + kyokaID + "\\" + kyokaID + setubiName;
                // Every personal library kind except "my_print" gets a further MyData level.
                if (id != "my_print")
                {
                    tempPath = tempPath + "\\MyData";
                }

            }
            else
            {
                // The shared path uses the network root and the current school ID, and it never
                // adds MyData, whatever the id.
                tempPath = networkpath + "\\SysavelDB\\" + gakkouID + "\\" + kyokaID + "\\" + kyokaID + setubiName;
            }
            return tempPath;
        }
        /// <summary>
        /// 更新情報ダウンロードDBマージ
        /// </summary>
        /// <returns></returns>
        public static string DbMarge()
        {
            // Merges the user's downloaded database into the subject's Current database. If the
            // first copy throws, its message is returned and no table is merged. After that, the
            // tables are read from the user database and appended to Current in a fixed order:
            // questions, property_values, GridTbl, prints, print_list, names, templates. Every
            // append helper receives 0 as its last argument.
            string strMsg = "";
            //kyokaid
            string kyokaId = Globals.ThisAddIn.CurrentKyokaID;
            string userId = Globals.ThisAddIn.UserID;


            //更新情報DBをカレントにコピー
            string ldbserver = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\Repository.sdf";    //ローカルに保存している対象科目DB
            string ldbcurrent = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\Current\\Repository.sdf";   //コピー先
            try
            {
                // The Current copy must exist before the appends below open it through sdbCurrent,
                // so a failed copy ends the method here.
                CopyAFile(ldbserver, ldbcurrent);
            }
            catch (Exception e)
            {
                strMsg = e.Message;
                return strMsg;
            }
            //サーバからダウンロードしてくるDB     
            string strLocalDB = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\" + userId;
            // The variable named for the server actually points at the user's folder under the
            // subject: LocalPath\SysavelHS\<subject>\<user>\Repository.sdf.
            string sdbServer = "Data Source=" + strLocalDB + "\\Repository.sdf;Password=;Persist Security Info=False";
            //カレントDB    
            string currentFold = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\Current";
            string sdbCurrent = "Data Source=" + currentFold + "\\Repository.sdf;Password=;Persist Security Info=False";
            //問題テーブルマージ
            DataTable dtblmondai = GetMondaiMydata(sdbServer);
            if (dtblmondai != null)
            {
                AddInstallMondai2(sdbCurrent, dtblmondai, 0);
            }
            //プロパティーテーブルマージ
            DataTable dtblprop = GetPropertyMydata(sdbServer);
            if (dtblprop != null)
            {
                AddInstallPropaty2(sdbCurrent, dtblprop, 0);
            }
            //GridTblテーブルマージ
            DataTable dtblgrid = GetGridTableMydata(sdbServer);
            if (dtblgrid != null)
            {
                AddInstallGrid2(sdbCurrent, dtblgrid, 0);
            }
            //printsテーブルマージ
            DataTable dtblprints = GetPrintsMydata(sdbServer);
            if (dtblprints != null)
            {
                AddInstallPrint2(sdbCurrent, dtblprints, 0);
            }
            //print_listテーブルマージ
            DataTable dtblprlist = GetPrintListMydata(sdbServer);
            if (dtblprlist != null)
            {
                AddInstallPrintList2(sdbCurrent, dtblprlist, 0);
            }
            //名称マスターテーブルマージ
            DataTable namesdata = GetNamesdata(sdbServer);
            if (namesdata != null)
            {
                // Unlike the row-copy helpers, the names and templates merges also receive the
                // source connection string, not just the rows read from it.
                AddInstallNames(sdbServer, sdbCurrent, namesdata, 0);
            }
            //テンプレートテーブルマージ
            DataTable templatesdata = GetTemplatesdata(sdbServer);
            if (templatesdata != null)
            {
                AddInstallTemplates(sdbServer, sdbCurrent, templatesdata, 0);
            }
            // Only a failed copy produces a message here. Errors while reading or appending tables
            // appear in message boxes, and the starting message is still returned.
            return strMsg;
        }


        /// <summary>
        /// namesデータ取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static DataTable GetNamesdata(string strConn)
        {
            // Reads every names row sorted by sort, with no id range, unlike the property, prints
            // and print_list readers. It returns null after a SqlCeException.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl1 = null;
            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM names order by sort";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl1 = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return dtbl1;
        }
        /// <summary>
        /// templatesデータ取得
        /// </summary>
        /// <param name="strConn"></param>
        /// <returns></returns>
        public static DataTable GetTemplatesdata(string strConn)
        {
            // Reads every templates row sorted by sort. It returns null after a SqlCeException,
            // and DbMarge then skips the templates merge.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl1 = null;
            using (SqlCeConnection cnn = new SqlCeConnection(strConn))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM templates order by sort";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    adapter.Fill(ds, "Text");
                    dtbl1 = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
            return dtbl1;
        }
        /// <summary>
        /// 最新の教材準備カレントに更新する
        /// </summary>
        /// <returns></returns>
        public static string DbMargeCurennt()
        {
            // Rebuilds the user's library database from Current. It first copies the user's
            // Repository.sdf into a BACK subfolder. Then, for each of five tables, it calls the
            // Dell* helper on the user database, reads the table from Current, and appends the
            // rows with 1 as the last argument. names and templates are not touched. print_list is
            // handled before prints here, the reverse of DbMarge.
            string strMsg = "";
            //kyokaid
            string kyokaId = Globals.ThisAddIn.CurrentKyokaID;
            string userId = Globals.ThisAddIn.UserID;
            //サーバからダウンロードして、マイライブラリにあるDB
            string myfolder = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\" + userId;
            string sdbMyDBdata = "Data Source=" + myfolder + "\\Repository.sdf;Password=;Persist Security Info=False";

            //カレントにある最新のダウンロードさているDB
            string currentfolder = Globals.ThisAddIn.LocalPath + "\\SysavelHS\\" + kyokaId + "\\Current";
            string sdbCurrent = "Data Source=" + currentfolder + "\\Repository.sdf;Password=;Persist Security Info=False";

            string backfolder = myfolder + "\\BACK";
            string oldfile = myfolder + "\\Repository.sdf";
            string newfile = backfolder + "\\Repository.sdf";
            //バックアップフォが無ければ作る。あれば、上書きで
            if (System.IO.Directory.Exists(backfolder) == false)
            {
                System.IO.Directory.CreateDirectory(backfolder);
            }
            //バックアップへファイルコピー
            System.IO.File.Copy(oldfile, newfile, true);

            //テーブルデータの削除
            //問題テーブル
            DellMondaiMydata(sdbMyDBdata);
            DataTable dtblmondai = GetMondaiMydata(sdbCurrent);
            // If the read from Current fails, the user's table is left as the Dell* step left it.
            if (dtblmondai != null)
            {
                AddInstallMondai2(sdbMyDBdata, dtblmondai, 1);
            }
            //プロパティーテーブル
            DellPropertyMydata(sdbMyDBdata);
            DataTable dtblprop = GetPropertyMydata(sdbCurrent);
            if (dtblprop != null)
            {
                AddInstallPropaty2(sdbMyDBdata, dtblprop, 1);
            }
            //GridTblテーブルマージ
            DellGridMydata(sdbMyDBdata);
            DataTable dtblgrid = GetGridTableMydata(sdbCurrent);
            if (dtblgrid != null)
            {
                AddInstallGrid2(sdbMyDBdata, dtblgrid, 1);
            }
            //print_listテーブル
            DellPrintListMydata(sdbMyDBdata);
            DataTable dtblprlist = GetPrintListMydata(sdbCurrent);
            if (dtblprlist != null)
            {
                AddInstallPrintList2(sdbMyDBdata, dtblprlist, 1);
            }
            //printsテーブル
            DellPrintsMydata(sdbMyDBdata);
            DataTable dtblprints = GetPrintsMydata(sdbCurrent);
            if (dtblprints != null)
            {
                AddInstallPrint2(sdbMyDBdata, dtblprints, 1);
            }

            return strMsg;
        }
        /// <summary>
        /// 最新の問題データを教材準備にコピーする
        /// </summary>
        public static void AddInstallMondai2(string strConnMy, DataTable dtbl1,int sw)
        {
            // Loads the whole questions table of the target database and appends each source row
            // to it by column position. The source table's columns must match the target's in
            // count, order and type. Too many values in ItemArray throw ArgumentException, which
            // the outer catch for SqlCeException does not handle. Only the added rows are sent, as
            // INSERTs, so existing target rows are never changed.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl2 = null;
            int intRowCount = 0;
            int intCounter = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM questions";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    // The command builder lets Update generate an INSERT from the SELECT * text.
                    // Without a builder, Update would have no insert command for the added rows.
                    SqlCeCommandBuilder sqb1 = new SqlCeCommandBuilder(adapter);

                    adapter.Fill(ds, "Text");
                    dtbl2 = ds.Tables["Text"];
                    // The loop counts rows in the source table, not the target. An empty source
                    // adds nothing, and the Update below then sends no commands.
                    intRowCount = dtbl1.Rows.Count;

                    for (int i = 0; i < intRowCount; i++)
                    {
                        DataRow dr = dtbl2.NewRow();
                        // Assigning ItemArray copies the values in column order into a new row of
                        // the target's schema. No column is matched by name.
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        dtbl2.Rows.Add(dr);
                        intCounter++;
                    }
                    try
                    {
                        SqlCeCommandBuilder sqb2 = new SqlCeCommandBuilder(adapter);
                        // Update inserts the added rows one at a time and stops at the first
                        // failure, such as a duplicate key. Rows inserted before that stay in the
                        // database, because no transaction is used. The inner catch takes any
                        // exception and shows it in a message box.
                        adapter.Update(ds, "Text");
                        dtbl2.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 最新のプロパティーのデータを教材準備にコピーする
        /// </summary>
        public static void AddInstallPropaty2(string strConnMy, DataTable dtbl1,int sw)
        {
            // Appends the source rows to the target's property_values table by column position and
            // sends only INSERTs. The rules for column match, first-failure stop and partial
            // inserts are the same as in AddInstallMondai2.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl2 = null;
            int intRowCount = 0;
            int intCounter = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM property_values";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    SqlCeCommandBuilder sqb1 = new SqlCeCommandBuilder(adapter);

                    adapter.Fill(ds, "Text");
                    dtbl2 = ds.Tables["Text"];
                    intRowCount = dtbl1.Rows.Count;

                    for (int i = 0; i < intRowCount; i++)
                    {
                        DataRow dr = dtbl2.NewRow();
                        // If the source has a different column layout from the target's
                        // property_values, values land in the wrong columns or the assignment
                        // throws.
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        dtbl2.Rows.Add(dr);
                        intCounter++;
                    }
                    try
                    {
                        SqlCeCommandBuilder sqb2 = new SqlCeCommandBuilder(adapter);
                        // A duplicate property row stops the insert here, and the rows already
                        // sent remain.
                        adapter.Update(ds, "Text");
                        dtbl2.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 最新のグリッドデータを教材準備にコピーする
        /// </summary>
        public static void AddInstallGrid2(string strConnMy, DataTable dtbl1,int sw)
        {
            // Appends the source rows to the target's GridTbl table. It fills the whole target
            // table first, copies each source row into it by position, then inserts the added
            // rows. An error stops at the first failing row, and earlier rows stay inserted.
            DataSet ds = new DataSet("Update");
            SqlCeDataAdapter adapter;
            DataTable dtbl2 = null;
            int intRowCount = 0;
            int intCounter = 0;
            using (SqlCeConnection cnn = new SqlCeConnection(strConnMy))
            {
                try
                {
                    cnn.Open();

                    string sqlstr = "SELECT * FROM GridTbl";
                    adapter = new SqlCeDataAdapter(sqlstr, cnn);
                    SqlCeCommandBuilder sqb1 = new SqlCeCommandBuilder(adapter);

                    adapter.Fill(ds, "Text");
                    dtbl2 = ds.Tables["Text"];
                    intRowCount = dtbl1.Rows.Count;

                    for (int i = 0; i < intRowCount; i++)
                    {
                        DataRow dr = dtbl2.NewRow();
                        // Values are copied by position, so the source GridTbl must have the same
                        // column order as the target.
                        dr.ItemArray = dtbl1.Rows[i].ItemArray;
                        dtbl2.Rows.Add(dr);
                        intCounter++;
                    }
                    try
                    {
                        SqlCeCommandBuilder sqb2 = new SqlCeCommandBuilder(adapter);
                        // Only rows added in the loop reach the database. Rows loaded from the
                        // target are unchanged and send no command.
                        adapter.Update(ds, "Text");
                        dtbl2.AcceptChanges();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
                catch (SqlCeException ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cnn != null)
                    {
                        cnn.Close();
                    }
                }
            }
        }
    }
}
