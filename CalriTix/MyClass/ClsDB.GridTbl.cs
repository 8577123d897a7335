/*
 * Stores per-question property values and reads property type definitions in SQL Server Compact
 * databases. It also builds and maintains GridTbl, a flat table with one row per question and one
 * "K"-prefixed text column per property type. Two databases are reached, one through
 * GetConnectStringTeikyo and one through GetConnectStringKyoka, and several methods pick between
 * them with an sw flag. MakeGridTbl drops and rebuilds GridTbl from property_types, questions and
 * property_values. UppdateGridTbl replaces the row of one question flagged in questions.uppdate,
 * and GetDataSetGrid and GetPrintDataSetGrid read single GridTbl rows or print lists back.
 * Database errors are shown in a MessageBox and reported as -1 or null; GetCategoryTag and
 * SearchNode walk an XML tree to put a matching node's Tag attribute into strTag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.Xml;

namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        /// <summary>
        /// コンポ問題情報（ｽｷﾙ、難易度、ﾘﾝｸ）　登録
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <param name="typeID"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public static int PropertySave(string kyokaID, string mondaiID, string typeID, string property)
        {

            // Stays 0 unless a SqlCeException is caught, so the caller sees 0 both for a saved
            // value and for an empty property, and -1 only for a database error.
            int nRecord = 0;

            //プロパティが空の場合何もしない
            if (property == null || property == "")
            {
                // Null and "" both mean nothing to save, so this method never clears a stored
                // value and does not open the database in that case.
                return 0;
            }

            // Targets the database from GetConnectStringTeikyo; PropertySave2 runs the same steps
            // against GetConnectStringKyoka.
            string strConnect = GetConnectStringTeikyo(kyokaID);

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {
                try
                {
                    cn.Open();
                    string sql;

                    //プロパティデータベースに対象の問題情報が存在するかチェック
                    sql = @"SELECT Count(*) FROM property_values Where question_id = @QID and type_id = @TYPEID";
                    // The row count for the (question_id, type_id) pair decides between INSERT and
                    // UPDATE, so repeated saves for one pair act as an upsert keyed on that pair.
                    SqlCeCommand cmd = new SqlCeCommand(sql, cn);
                    List<SqlCeParameter> parametersResults = new List<SqlCeParameter>();
                    parametersResults.Add(new SqlCeParameter("@QID", mondaiID));
                    parametersResults.Add(new SqlCeParameter("@TYPEID", typeID));

                    foreach (SqlCeParameter p in parametersResults)
                    {
                        cmd.Parameters.Add(p);
                    }

                    // SQL Server Compact returns COUNT(*) as an int, so the direct cast holds; any
                    // count above zero takes the UPDATE path, which rewrites every row matching
                    // the pair.
                    int count = (int)cmd.ExecuteScalar();
                    if (count == 0)
                    {
                        // First save for the pair: created and modified are both set to local time
                        // from two separate DateTime.Now calls.
                        sql = @"INSERT INTO property_values (question_id, type_id, value, created, modified) 
                        VALUES (@QID, @TYPEID, @VALUE, @CREATED, @MODIFIED)";

                        SqlCeCommand cmd1 = new SqlCeCommand(sql, cn);
                        List<SqlCeParameter> parametersResults1 = new List<SqlCeParameter>();
                        parametersResults1.Add(new SqlCeParameter("@QID", mondaiID));
                        parametersResults1.Add(new SqlCeParameter("@TYPEID", typeID));
                        parametersResults1.Add(new SqlCeParameter("@VALUE", property));
                        parametersResults1.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                        parametersResults1.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                        foreach (SqlCeParameter p in parametersResults1)
                        {
                            cmd1.Parameters.Add(p);
                        }
                        cmd1.ExecuteNonQuery();

                    }
                    else
                    {
                        // Existing pair: only value and modified change, so created keeps the time
                        // of the first save.
                        sql = @"UPDATE property_values  
                        SET value = @VALUE, modified = @MODIFIED
                        Where question_id = @QID and type_id = @TYPEID";

                        SqlCeCommand cmd2 = new SqlCeCommand(sql, cn);

                        List<SqlCeParameter> parametersResults2 = new List<SqlCeParameter>();
                        parametersResults2.Add(new SqlCeParameter("@QID", mondaiID));
                        parametersResults2.Add(new SqlCeParameter("@TYPEID", typeID));
                        parametersResults2.Add(new SqlCeParameter("@VALUE", property));
                        parametersResults2.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                        foreach (SqlCeParameter p in parametersResults2)
                        {
                            cmd2.Parameters.Add(p);
                        }
                        cmd2.ExecuteNonQuery();
                    }

                }
                catch (SqlCeException ex)
                {
                    // Only SqlCeException is caught here; any other exception leaves the method
                    // and reaches the caller.
                    MessageBox.Show(ex.Message);
                    nRecord = -1;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }
            return nRecord;
        }

        /// <summary>
        /// コンポ問題情報（ｽｷﾙ、難易度、ﾘﾝｸ）　登録　教科書ファイルに対して
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID"></param>
        /// <param name="typeID"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public static int PropertySave2(string kyokaID, string mondaiID, string typeID, string property)
        {

            int nRecord = 0;

            //プロパティが空の場合何もしない
            if (property == null || property == "")
            {
                return 0;
            }

            // Same check-then-insert-or-update on property_values as PropertySave, but in the
            // database from GetConnectStringKyoka.
            string strConnect = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {
                try
                {
                    cn.Open();
                    string sql;

                    //プロパティデータベースに対象の問題情報が存在するかチェック
                    sql = @"SELECT Count(*) FROM property_values Where question_id = @QID and type_id = @TYPEID";
                    SqlCeCommand cmd = new SqlCeCommand(sql, cn);
                    List<SqlCeParameter> parametersResults = new List<SqlCeParameter>();
                    parametersResults.Add(new SqlCeParameter("@QID", mondaiID));
                    parametersResults.Add(new SqlCeParameter("@TYPEID", typeID));

                    foreach (SqlCeParameter p in parametersResults)
                    {
                        cmd.Parameters.Add(p);
                    }

                    // A count of 0 inserts a new row with created and modified set; otherwise the
                    // matching rows get the new value and modified time.
                    int count = (int)cmd.ExecuteScalar();
                    if (count == 0)
                    {
                        sql = @"INSERT INTO property_values (question_id, type_id, value, created, modified) 
                        VALUES (@QID, @TYPEID, @VALUE, @CREATED, @MODIFIED)";

                        SqlCeCommand cmd1 = new SqlCeCommand(sql, cn);
                        List<SqlCeParameter> parametersResults1 = new List<SqlCeParameter>();
                        parametersResults1.Add(new SqlCeParameter("@QID", mondaiID));
                        parametersResults1.Add(new SqlCeParameter("@TYPEID", typeID));
                        parametersResults1.Add(new SqlCeParameter("@VALUE", property));
                        parametersResults1.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                        parametersResults1.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                        foreach (SqlCeParameter p in parametersResults1)
                        {
                            cmd1.Parameters.Add(p);
                        }
                        cmd1.ExecuteNonQuery();
                    }
                    else
                    {
                        sql = @"UPDATE property_values  
                        SET value = @VALUE, modified = @MODIFIED
                        Where question_id = @QID and type_id = @TYPEID";

                        SqlCeCommand cmd2 = new SqlCeCommand(sql, cn);

                        List<SqlCeParameter> parametersResults2 = new List<SqlCeParameter>();
                        parametersResults2.Add(new SqlCeParameter("@QID", mondaiID));
                        parametersResults2.Add(new SqlCeParameter("@TYPEID", typeID));
                        parametersResults2.Add(new SqlCeParameter("@VALUE", property));
                        parametersResults2.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));
                        foreach (SqlCeParameter p in parametersResults2)
                        {
                            cmd2.Parameters.Add(p);
                        }
                        cmd2.ExecuteNonQuery();
                    }

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // Return value follows PropertySave: 0 for saved or empty input, -1 after a
                    // SqlCeException.
                    nRecord = -1;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }
            return nRecord;
        }


        /// <summary>
        /// 問題の項目から階層の値を取得する
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="category"></param>
        private static void GetCategoryTag(string xmlFile,string category)
        {
            try
            {
                //XML ﾌｧｲﾙ読込
                XmlDocument xmlDoc = new XmlDocument();
                // xmlFile is handed to XmlDocument.Load, and the whole tree is read before the
                // search starts.
                xmlDoc.Load(xmlFile);

                //取得する階層
                string TargetCategory = category;
                // SearchNode joins Text attributes with the full-width '＞', so an ASCII '>' in the
                // category is converted first, and one trailing separator is dropped; for example
                // "A>B>" becomes "A＞B".
                TargetCategory = TargetCategory.Replace(">", "＞");
                if (TargetCategory.EndsWith("＞"))
                {
                    TargetCategory = TargetCategory.Substring(0, TargetCategory.Length - 1);
                }

                //再帰的に行う場合は以下のようにする
                SearchNode(xmlDoc.DocumentElement, "", TargetCategory);
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// 階層に該当するタグ名を取得する
        /// </summary>
        /// <param name="inXmlNode"></param>
        /// <param name="inText"></param>
        /// <param name="inCategory"></param>
        private static void SearchNode(XmlNode inXmlNode, string inText, string inCategory)
        {
            //リスト
            XmlNodeList nodeList;

            //テキストの組み立て
            string Categoryname;
            // Holds each child's Text attribute; GetAttribute gives "" when the attribute is
            // absent, so such a node adds an empty segment to the path.
            string wkText;

            //再帰的に行う場合は以下のようにする
            if (inXmlNode.HasChildNodes)
            {
                // Paths start at the children of the node passed in; for the call from
                // GetCategoryTag the document element's own Text is never part of a path, because
                // inText starts as "".
                nodeList = inXmlNode.ChildNodes;

                //該当する昔の属性の最後をタグ名で抽出

                for (int i = 0; i <= nodeList.Count - 1; i++)
                {
                    // Each child is read through an XmlElement cast to get its Text and Tag
                    // attributes.
                    XmlNode targetNode = inXmlNode.ChildNodes[i];

                    //カテゴリ名取得
                    wkText = ((XmlElement)targetNode).GetAttribute("Text");

                    //テキストの組み立て
                    if (inText == "")
                    {
                        // Top-level child: the path is just its Text, for example "A".
                        Categoryname = wkText;
                    }
                    else
                    {
                        // Deeper child: parent path plus '＞' plus its Text, so a child "B" under
                        // "A" gives "A＞B", which equals a category of "A>B" after GetCategoryTag's
                        // conversion.
                        Categoryname = inText + "＞" + wkText;
                    }

                    //該当する昔の属性の最後をタグ名
                    if (inCategory == Categoryname)
                    {
                        //該当するタグ名を取得
                        strTag =((XmlElement)targetNode).GetAttribute("Tag");
                    }
                    //最終ではない場合は下の階層を取得するため再帰呼出
                    else
                    {
			            //ノードの再帰的な捜索
                        SearchNode(targetNode, Categoryname, inCategory);
                    }
                }
                // On a match the child's Tag goes into strTag and that child is not searched
                // further; the loop still continues, so a later sibling or descendant match
                // overwrites strTag and the last match in document order wins. The code after this
                // return runs only for a node without children and compares inText + '＞' + its
                // Text with inCategory.
                return;
            }

            //カテゴリ名取得
            wkText = ((XmlElement)inXmlNode).GetAttribute("Text");

            //テキストの組み立て
            Categoryname = inText + "＞" + wkText;

            //該当する昔の属性の最後をタグ名
            if (inCategory == Categoryname)
            {
                //該当するタグ名を取得
                strTag = ((XmlElement)inXmlNode).GetAttribute("Tag");
            }
        }


        #region DataGridView作成


        /// <summary>
        /// 画面専用　プロパティ情報　データベースから取得する
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <returns></returns>
        public static DataTable GetDataSetPropatys(string kyokaID)
        {
            // Property types for this screen are read from the GetConnectStringTeikyo database.
            string strConnect = GetConnectStringTeikyo(kyokaID);

            DataSet Ds = new DataSet("Propatys");

            SqlCeDataAdapter Da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {

                try
                {
                    cn.Open();

                    // SQL文の生成
                    string strSQL = "SELECT id, name, input_method, input_option, auth, memo, seq, regist, search, grid FROM property_types ";
                    // Only types with seq above 0 are returned, in seq order; rows whose seq is 0,
                    // negative or NULL are left out, since NULL > 0 is not true in SQL.
                    strSQL += " WHERE (seq > 0) ORDER BY seq";

                    // DataAdapter作成
                    Da = new SqlCeDataAdapter(strSQL, cn);

                    // SQLで取得した内容をセット
                    Da.Fill(Ds, "Propaty");

                    dt = Ds.Tables["Propaty"];

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }

            // null when the query failed after the message box, otherwise the filled table, which
            // can have zero rows.
            return dt;
        }


        /// <summary>
        /// DataViewを作るためのテーブル作成(教材一覧で使用する)
        /// </summary>
        public static int MakeGridTbl(string kyokaID)
        {

            // iRet is never changed: success returns 0, and every caught SqlCeException returns -1
            // right after its message box.
            int iRet = 0;
            // All reads and writes in this method use the GetConnectStringKyoka database, so
            // GridTbl is rebuilt there.
            string strConnect = GetConnectStringKyoka(kyokaID);

            DataSet Ds = new DataSet("Propatys");

            SqlCeDataAdapter Da;
            DataTable propaties = null;
            DataTable Dt = null;


            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {

                try
                {
                    cn.Open();

                    // SQL文の生成
                    string strSQL = "SELECT * FROM property_types ORDER BY id";

                    // DataAdapter作成
                    Da = new SqlCeDataAdapter(strSQL, cn);

                    // SQLで取得した内容をセット
                    Da.Fill(Ds, "Propaty");
                    // property_types rows ordered by id fix the order of the K columns in the new
                    // table.
                    propaties = Ds.Tables["Propaty"];


                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // Returning here skips table creation entirely; the finally and the using
                    // block still close the connection.
                    return -1;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }

            //プロパティ数
            int nPropertyCount = propaties.Rows.Count;

            {
                /////////////////////////////////////////////////////////////
                // テーブル作成
                /////////////////////////////////////////////////////////////

                //基本テーブル
                string sqlCreate = "CREATE TABLE GridTbl (";

                // The fixed columns mirror fields copied from questions; each ends with ", " so
                // the K columns can follow directly.
                sqlCreate += "id int NOT NULL, ";
                sqlCreate += "title nvarchar(100), ";
                sqlCreate += "category_code nvarchar(100), ";
                sqlCreate += "my_flg nvarchar(50), ";
                sqlCreate += "filename nvarchar(200), ";
                sqlCreate += "created datetime, ";
                sqlCreate += "modified datetime, ";

                //プロパティフィールド
                for (int i = 0; i < nPropertyCount; i++)
                {
                    // One nvarchar(300) column per property type, named "K" + id; ids 1, 2 and 5
                    // give "K1 nvarchar(300) , K2 nvarchar(300) , K5 nvarchar(300) " with no
                    // separator after the last one.
                    sqlCreate += "K" + propaties.Rows[i]["id"] + " nvarchar(300) ";
                    if(i < nPropertyCount-1)
                    {
                        sqlCreate += ", ";
                    }
                }

                // With no property types the fixed columns' last ", " is dropped here.
                sqlCreate = sqlCreate.TrimEnd(',', ' ') + ")";


                /////////////////////////////////////////////////////////////
                // テーブル作成
                /////////////////////////////////////////////////////////////
                {

                    {
                        // SQLの実行
                        SqlCeCommand cmd;
                        // Table creation uses its own connection and finishes before any row is
                        // read or inserted.
                        using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                        {

                            try
                            {
                                cn.Open();

                                try
                                {
                                    //古いテーブルを削除する(あれば)
                                    cmd = new SqlCeCommand("DROP TABLE GridTbl", cn);
                                    cmd.ExecuteNonQuery();
                                }
                                catch
                                {
                                    //古いテーブルがない場合にはエラーになるみたい
                                }

                                // CREATE runs even when DROP failed; if GridTbl still exists at
                                // this point the CREATE raises a SqlCeException and the method
                                // returns -1.
                                cmd = new SqlCeCommand(sqlCreate, cn);
                                cmd.ExecuteNonQuery();
                            }
                            catch (SqlCeException ex)
                            {
                                MessageBox.Show(ex.Message);
                                return -1;
                            }
                            finally
                            {
                                if (cn != null) cn.Close();
                            }
                        }
                        {
                            // SQLの実行
                            string sql;
                            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                            {
                                try
                                {
                                    cn.Open();

                                    // All question rows are filled into the same DataSet as a
                                    // second table, "Question", and propaties now refers to the
                                    // questions, not to the property types.
                                    sql = "SELECT * FROM questions ";
                                    // DataAdapter作成
                                    Da = new SqlCeDataAdapter(sql, cn);

                                    // SQLで取得した内容をセット
                                    Da.Fill(Ds, "Question");
                                    propaties = Ds.Tables["Question"];

                                }
                                catch (SqlCeException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    return -1;
                                }
                                finally
                                {
                                    if (cn != null) cn.Close();
                                }
                            }

                            //問題数
                            nPropertyCount = propaties.Rows.Count;

                            /////////////////////////////////////////////////////////////
                            // 値の挿入
                            /////////////////////////////////////////////////////////////

                            // SQLの作成
                            {


                                {

                                    // One pass per question, because nPropertyCount now holds the
                                    // question count; zero questions leave GridTbl created but
                                    // empty and return 0.
                                    for (int i = 0; i < nPropertyCount; i++)
                                    {
                                        // The question id as text is bound to @QID to load every
                                        // property_values row for that question.
                                        string sqlQuestionID = propaties.Rows[i]["id"].ToString();
                                        //問題データの取得
                                        using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                                        {
                                            try
                                            {
                                                cn.Open();

                                                sql = "SELECT * FROM property_values WHERE question_id = @QID";
                                                // DataAdapter作成
                                                Da = new SqlCeDataAdapter(sql, cn);
                                                Da.SelectCommand.Parameters.Add(new SqlCeParameter("@QID", sqlQuestionID));

                                                DataSet Dset = new DataSet();

                                                // SQLで取得した内容をセット
                                                Da.Fill(Dset, "Propertyv");
                                                // Dt holds all property values of this one question,
                                                // which may be none; in that case the INSERT carries
                                                // only the seven base columns.
                                                Dt = Dset.Tables["Propertyv"];
                                            }
                                            catch (SqlCeException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                                return -1;
                                            }
                                            finally
                                            {
                                                if (cn != null) cn.Close();
                                            }
                                        }

                                        //基本値の作成
                                        string strGridSQL;
                                        // The column list and the value list are built in two
                                        // passes over Dt with the same IsKomokuExistGridtbl test,
                                        // so the nth K column lines up with the nth @V parameter.
                                        strGridSQL = "INSERT INTO GridTbl (id, title, category_code, my_flg, filename, created, modified";
                                        List<SqlCeParameter> gridParams = new List<SqlCeParameter>();

                                        int nRecordCount = Dt.Rows.Count;

                                        string strType;
                                        //プロパティフィールド名
                                        for (int j = 0; j < nRecordCount; j++)
                                        {
                                            // Column name for a value row is "K" + type_id, and
                                            // the column is added only when
                                            // IsKomokuExistGridtbl(kyokaID, strType) returns true;
                                            // rows it rejects are skipped in both passes.
                                            strType = "K" + Dt.Rows[j]["type_id"];

                                            if (IsKomokuExistGridtbl(kyokaID, strType))
                                            {
                                                strGridSQL += ", " + strType;
                                            }
                                        }
                                        strGridSQL += ") VALUES (";

                                        //基本値を取る
                                        strGridSQL += "@ID, @TITLE, @CATEGORY, @MYFLG, @FILENAME, @CREATED, @MODIFIED";
                                        // id keeps its database type, while the other six base
                                        // fields are bound as strings, so created and modified are
                                        // stored as the text from ToString, and DBNull becomes "".
                                        gridParams.Add(new SqlCeParameter("@ID", propaties.Rows[i]["id"]));
                                        gridParams.Add(new SqlCeParameter("@TITLE", propaties.Rows[i]["title"].ToString()));
                                        gridParams.Add(new SqlCeParameter("@CATEGORY", propaties.Rows[i]["category_code"].ToString()));
                                        gridParams.Add(new SqlCeParameter("@MYFLG", propaties.Rows[i]["my_flg"].ToString()));
                                        gridParams.Add(new SqlCeParameter("@FILENAME", propaties.Rows[i]["filename"].ToString()));
                                        gridParams.Add(new SqlCeParameter("@CREATED", propaties.Rows[i]["created"].ToString()));
                                        gridParams.Add(new SqlCeParameter("@MODIFIED", propaties.Rows[i]["modified"].ToString()));

                                        //プロパティ値を取る

                                        for (int j = 0; j < nRecordCount; j++)
                                        {
                                            strType = "K" + Dt.Rows[j]["type_id"];

                                            if (IsKomokuExistGridtbl(kyokaID, strType))
                                            {
                                                // Parameter names use the row index j, so skipped
                                                // rows only leave gaps: Dt rows with type_id 3, 9,
                                                // 4, where K9 is rejected, give columns K3, K4 and
                                                // parameters @V0, @V2.
                                                strGridSQL += ", @V" + j;
                                                gridParams.Add(new SqlCeParameter("@V" + j, Dt.Rows[j]["value"].ToString()));
                                            }
                                        }

                                        strGridSQL += ")";

                                        //SQLの実行
                                        using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                                        {
                                            try
                                            {
                                                cn.Open();

                                                cmd = new SqlCeCommand(strGridSQL, cn);
                                                foreach (SqlCeParameter p in gridParams)
                                                {
                                                    cmd.Parameters.Add(p);
                                                }
                                                // Each question is inserted on a fresh connection; a
                                                // failure stops the loop with -1 and keeps the rows
                                                // already inserted.
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (SqlCeException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                                return -1;
                                            }
                                            finally
                                            {
                                                if (cn != null) cn.Close();
                                            }
                                        }
                                    }

                                    // Reached only after every question has been inserted.
                                    return iRet;
                                }

                            }
                        }
                    }
                }
            }
           
        }


        /// <summary>
        /// Gridテーブルのアップデート（転送済の問題の修正）
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="strQuestionID"> </param>
        /// <param name="sw"></param> 0:教科書、1:教材ファイル
        /// <returns></returns>
        public static int UppdateGridTbl(string kyokaID, string strQuestionID, int sw)
        {

            // Stays 0; the method returns -1 straight from any caught SqlCeException.
            int iRet = 0;
            string strConnect="";

            // sw 1 selects the GetConnectStringKyoka database and every other value selects
            // GetConnectStringTeikyo, matching the 0/1 meaning in the doc comment.
            if ( sw == 1)
            {
                strConnect = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnect = GetConnectStringTeikyo(kyokaID);
            }

            DataSet Ds = new DataSet("Propatys");

            SqlCeDataAdapter Da;
            DataTable propaties = null;
            DataTable Dt = null;

            //該当する過去のレコードを削除する

            SqlCeCommand cmd;


            //削除SQLの作成
            {
                // Deleting the question's row first makes the later INSERT act as a replace; when
                // no row exists the DELETE simply affects nothing.
                string sqlDel = "DELETE FROM GridTbl WHERE id = @ID";

                // SQLの実行
                using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                {
                    //接続を開く
                    cn.Open();

                    // This transaction covers only the DELETE and is committed before the
                    // questions are read.
                    SqlCeTransaction tr = cn.BeginTransaction();

                    try
                    {
                        try
                        {
                            // SqlCeCommand
                            cmd = new SqlCeCommand(sqlDel, cn);
                            // A null strQuestionID is bound as DBNull; id = NULL is never true in
                            // SQL, so nothing is deleted.
                            cmd.Parameters.Add(new SqlCeParameter("@ID", (object)strQuestionID ?? DBNull.Value));
                            cmd.ExecuteNonQuery();

                        }
                        catch (SqlCeException ex)
                        {
                            // The inner catch rolls back and returns, so the outer catch is
                            // reached only by a failing Commit.
                            tr.Rollback();
                            MessageBox.Show(ex.Message);

                            return -1;
                        }

                        // トランザクション確定
                        tr.Commit();
                    }
                    catch (SqlCeException ex)
                    {
                        tr.Rollback();
                        MessageBox.Show(ex.Message);
                        return -1;
                    }
                    finally
                    {
                        if (cn != null) cn.Close();
                    }
                }
            }

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {

                try
                {
                    cn.Open();

                    // SQL文の生成
                    string strSQL = "SELECT * FROM questions WHERE uppdate = 1";

                    // DataAdapter作成
                    Da = new SqlCeDataAdapter(strSQL, cn);

                    // SQLで取得した内容をセット
                    Da.Fill(Ds, "Question");
                    // Only questions whose uppdate flag is 1 are loaded, and only the one matching
                    // strQuestionID is rebuilt below.
                    propaties = Ds.Tables["Question"];


                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return -1;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }

            //アップデート項目数
            int nCount = propaties.Rows.Count;

            for (int i = 0; i < nCount; i++)
            {
                string sqlQuestionID;

                sqlQuestionID = propaties.Rows[i]["id"].ToString();
                // Ordinal string comparison of id.ToString() with strQuestionID: id 42 matches
                // "42" but not "042". When the question is not flagged, nothing is inserted and
                // its GridTbl row stays deleted.
                if (sqlQuestionID == strQuestionID)
                {

                    /////////////////////////////////////////////////////////////
                    // テーブル作成
                    /////////////////////////////////////////////////////////////

                    //問題データの取得
                    using (SqlCeConnection cn = new SqlCeConnection(strConnect))
                    {

                        cn.Open();

                        // トランザクション
                        SqlCeTransaction tr = cn.BeginTransaction();

                        try
                        {

                            // Reads run on cn while tr is open on it.
                            string sql = "SELECT * FROM property_values WHERE question_id = @QID";
                            // DataAdapter作成
                            Da = new SqlCeDataAdapter(sql, cn);
                            Da.SelectCommand.Parameters.Add(new SqlCeParameter("@QID", sqlQuestionID));

                            DataSet Dset = new DataSet();

                            // SQLで取得した内容をセット
                            Da.Fill(Dset, "Propertyv");
                            Dt = Dset.Tables["Propertyv"];


                            //基本値の作成
                            string strGridSQL;
                            // The row is built as in MakeGridTbl: K columns filtered by
                            // IsKomokuExistGridtbl, with @V parameters named by row index so
                            // columns and values stay paired.
                            strGridSQL = "INSERT INTO GridTbl (id, title, category_code, my_flg, filename, created, modified";
                            List<SqlCeParameter> gridParams = new List<SqlCeParameter>();

                            //問題データのレコード数
                            int nRecordCount = Dt.Rows.Count;

                            string strType = "";
                            //プロパティフィールド名
                            for (int j = 0; j < nRecordCount; j++)
                            {
                                strType = "K" + Dt.Rows[j]["type_id"];

                                if (IsKomokuExistGridtbl(kyokaID, strType))
                                {
                                    strGridSQL += ", " + strType;
                                }
                            }
                            strGridSQL += ") VALUES (";

                            //基本値を取る
                            strGridSQL += "@ID, @TITLE, @CATEGORY, @MYFLG, @FILENAME, @CREATED, @MODIFIED";
                            gridParams.Add(new SqlCeParameter("@ID", propaties.Rows[i]["id"]));
                            gridParams.Add(new SqlCeParameter("@TITLE", propaties.Rows[i]["title"].ToString()));
                            gridParams.Add(new SqlCeParameter("@CATEGORY", propaties.Rows[i]["category_code"].ToString()));
                            gridParams.Add(new SqlCeParameter("@MYFLG", propaties.Rows[i]["my_flg"].ToString()));
                            gridParams.Add(new SqlCeParameter("@FILENAME", propaties.Rows[i]["filename"].ToString()));
                            gridParams.Add(new SqlCeParameter("@CREATED", propaties.Rows[i]["created"].ToString()));
                            gridParams.Add(new SqlCeParameter("@MODIFIED", propaties.Rows[i]["modified"].ToString()));

                            //プロパティ値を取る

                            for (int j = 0; j < nRecordCount; j++)
                            {
                                strType = "K" + Dt.Rows[j]["type_id"];

                                //該当項目は、台帳に値を作成する
                                if (IsKomokuExistGridtbl(kyokaID, strType))
                                {
                                    strGridSQL += ", @V" + j;
                                    gridParams.Add(new SqlCeParameter("@V" + j, Dt.Rows[j]["value"].ToString()));
                                }
                            }

                            strGridSQL += ")";

                            //SQLの実行
                            using (SqlCeConnection cn1 = new SqlCeConnection(strConnect))
                            {
                                try
                                {
                                    // cn1 is a separate connection, so this INSERT and the flag
                                    // reset below commit on their own, apart from tr.
                                    cn1.Open();

                                    cmd = new SqlCeCommand(strGridSQL, cn1);
                                    foreach (SqlCeParameter p in gridParams)
                                    {
                                        cmd.Parameters.Add(p);
                                    }
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SqlCeException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    return -1;
                                }
                                finally
                                {
                                    if (cn1 != null) cn1.Close();
                                }
                            }

                            //アップデート済みFlagのOFF作業
                            using (SqlCeConnection cn1 = new SqlCeConnection(strConnect))
                            {
                                try
                                {
                                    cn1.Open();

                                    // The flag is set to NULL rather than 0, which is enough to
                                    // keep the question out of the uppdate = 1 query on later
                                    // calls.
                                    sql = "UPDATE questions SET uppdate = Null WHERE id = @ID";

                                    // SqlCeCommand
                                    cmd = new SqlCeCommand(sql, cn1);
                                    cmd.Parameters.Add(new SqlCeParameter("@ID", strQuestionID));
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SqlCeException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    return -1;
                                }
                                finally
                                {
                                    if (cn1 != null) cn1.Close();
                                }
                            }

                            // トランザクション確定
                            tr.Commit();
                        }
                        catch (SqlCeException ex)
                        {
                            tr.Rollback();
                            MessageBox.Show(ex.Message);
                            return -1;
                        }
                        finally
                        {
                            if (cn != null) cn.Close();
                        }
                    }
                }
            }
            // 0 also when no flagged question matched strQuestionID.
            return iRet;
        }

        /// <summary>
        /// 画面専用　問題一覧取得
        /// </summary>
        /// <param name="kyokaID"></param>
        /// <param name="mondaiID">A～Dの場合はnull</param>
        /// <param name="sw"></param> 1:教材ファイル、0:教科書ファイル
        /// <returns></returns>
        public static DataTable GetDataSetGrid(string kyokaID,string mondaiID, int sw)
        {
            string strConnect = "";

            // sw 1 reads the GetConnectStringKyoka database; any other value reads
            // GetConnectStringTeikyo.
            if (sw == 1)
            {
                strConnect = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnect = GetConnectStringTeikyo(kyokaID);
            }

            DataSet Ds = new DataSet("Grids");

            SqlCeDataAdapter Da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {

                try
                {
                    cn.Open();

                    // SQL文の生成
                    string strSQL = "SELECT * FROM GridTbl ";
                    strSQL += " WHERE id = @ID";

                    // DataAdapter作成
                    Da = new SqlCeDataAdapter(strSQL, cn);
                    // A null mondaiID, the documented case for A～D, is bound as DBNull; id = NULL
                    // matches no row, so the caller gets an empty table that still has GridTbl's
                    // columns.
                    Da.SelectCommand.Parameters.Add(new SqlCeParameter("@ID", (object)mondaiID ?? DBNull.Value));

                    // SQLで取得した内容をセット
                    Da.Fill(Ds, "Grid");

                    dt = Ds.Tables["Grid"];


                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // null signals a database error, as distinct from an empty table.
                    return null;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }

            return dt;
        }

        /// <summary>
        /// プリントデータベースから、目次対象のデータのみ取得する(プリント印刷で使用)
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPrintDataSetGrid(string kyokaID, string printID, int sw)
        {
            // "ment" is a mode word, not an id: it is moved to strMode and printID is cleared, so
            // the list query runs with the extra my_flg filter.
            string strMode = "";
            //自作の一時目次のための行き先
            if (printID == "ment")
            {
                strMode = printID;
                printID = null;
            }

            string strConnect = "";
            if (sw == 1)
            {
                strConnect = GetConnectStringKyoka(kyokaID);
            }
            else
            {
                strConnect = GetConnectStringTeikyo(kyokaID);
            }

            DataSet Ds = new DataSet("Prints");

            SqlCeDataAdapter Da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConnect))
            {

                try
                {
                    cn.Open();

                    // SQL文の生成
                    string strSQL = "SELECT * FROM prints ";
                    // A non-null printID selects one print by id; otherwise a list of prints is
                    // built that leaves out table-of-contents categories.
                    if (printID != null)
                    {
                        strSQL = strSQL + " WHERE id = @ID";
                    }
                    else
                    {
                        //目次は除く 英語も 算数、数学は対象コード違う
                        if (kyokaID.ToUpper() == "MATH")
                        {
                            // For kyokaID "MATH" in any letter case, only category_code exactly
                            // '1' is excluded: "1" is dropped and "12" is kept.
                            strSQL += " WHERE category_code != N'1'";
                        }
                        else
                        {
                            // Other subjects drop any code starting with 1 to 4, so "2-05" is
                            // excluded and "5-01" is kept; in both branches rows with a NULL
                            // category_code drop out as well, because the comparison yields NULL.
                            strSQL += " WHERE SUBSTRING(category_code, 1, 1) NOT IN (N'1', N'2', N'3', N'4')";
                        }

                        //自作の一時目次
                        if (strMode == "ment")
                        {
                            // Added only in "ment" mode, after the category filter, so the list is
                            // narrowed to rows whose my_flg equals that literal.
                            strSQL += " AND my_flg = '収録データ'";
                        }
                    }
                    // Both the single-id and the list query are sorted by title.
                    strSQL += " ORDER by title";

                    // DataAdapter作成
                    Da = new SqlCeDataAdapter(strSQL, cn);
                    if (printID != null)
                    {
                        // The parameter is added only when the WHERE id = @ID clause was written,
                        // which keeps placeholders and parameters in step.
                        Da.SelectCommand.Parameters.Add(new SqlCeParameter("@ID", printID));
                    }

                    // SQLで取得した内容をセット
                    Da.Fill(Ds, "Print");
                    dt = Ds.Tables["Print"];


                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
                finally
                {
                    if (cn != null) cn.Close();
                }
            }

            // null after a database error, otherwise the table, which may be empty.
            return dt;
        }
        #endregion
    }
}
