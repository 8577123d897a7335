/*
 * Static helpers for the add-in's SQL Server Compact databases. They work out a root folder, build
 * connection strings for a settings database (Configure.sdf) and for per-subject Repository.sdf
 * files, and run one parameterised statement per call against them. Every query method opens its
 * own connection inside a using block and closes it in finally. On a SqlCeException the method
 * falls back to a default result such as null, an empty string or a seed ID, and all but
 * IsNameTitleExist also show the message in a message box. Folder locations come from
 * Globals.ThisAddIn on every call and are never cached here, so changes made elsewhere take effect
 * at the next call. The ID helpers compute max + 1 for the caller to insert with, and nothing
 * reserves that value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace CalriTix.MyClass
{
    public sealed partial class ClsDB
    {
        public static String strTag;
        // ルートフォルダ戻す////////////////////////////////
        public static String GetSysavelRoot()
        {
           
            string strRootDir = "";
            // Example: with CommonApplicationData at C:\ProgramData, the default root is
            // C:\ProgramData\SysavelDB. Every connection string, the folders returned by
            // GetSettings and the "{root}" token in SetPathName are all derived from this value.
            string dsk = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (dsk.Contains("ProgramData"))
            {
                strRootDir = dsk + "\\SysavelDB";
            }
            else
            {
                strRootDir = dsk + "\\SysavelDB";
            }
            // This check runs after the default is built, so a non-empty LocalPath replaces the
            // whole root. No "\SysavelDB" is appended to it, so LocalPath must already point at
            // the folder that contains SysavelHS.
            if (Globals.ThisAddIn.LocalPath != "")
            {
                strRootDir = Globals.ThisAddIn.LocalPath;
            }     
            return strRootDir;
        }
        // DB接続文字列戻す////////////////////////////////
        public static String GetConnectString()
        {
            String strConn;

           // The root is re-read on every call, so a LocalPath set after start-up redirects the
           // next connection with no other change.
           string strRootDir = GetSysavelRoot();
            // Example: root "C:\ProgramData\SysavelDB" gives Data
            // Source=C:\ProgramData\SysavelDB\SysavelHS\Configure.sdf. This file holds the
            // settings and repositories tables.
            strConn = "Data Source=" + strRootDir + "\\SysavelHS\\Configure.sdf;Password=;Persist Security Info=False";

            return strConn;
        }
        // DB接続文字列戻す////////////////////////////////
        public static String GetConnectStringTeikyo(String kyokaID)
        {
            String strConn;

            string strRootDir = GetSysavelRoot();
            // This database sits directly in the subject folder, while GetConnectStringKyoka adds
            // "\Current". For "MATH" the two paths are ...\SysavelHS\MATH\Repository.sdf and
            // ...\SysavelHS\MATH\Current\Repository.sdf. kyokaID is inserted as given, with no
            // case change.
            strConn = "Data Source=" + strRootDir + "\\SysavelHS\\" + kyokaID + "\\Repository.sdf;Password=;Persist Security Info=False";

            return strConn;
        }

        // DB接続文字列戻す////////////////////////////////
        public static String GetConnectStringKyoka(String kyokaID)
        {
            String strConn;
           
                string strRootDir = GetSysavelRoot();
                // This "Current" database is the one the questions, names and templates queries
                // below use, and prints when GetPIDFromFilename gets sw 1. For kyokaID "MATH" it
                // resolves to ...\SysavelHS\MATH\Current\Repository.sdf.
                strConn = "Data Source=" + strRootDir + "\\SysavelHS\\" + kyokaID + "\\Current\\Repository.sdf;Password=;Persist Security Info=False";
          
            return strConn;
        }
      
        // DB接続文字列戻す////////////////////////////////
        public static String GetConnectStringUser(String kyokaID, String userID)
        {
            String strConn;

            string strRootDir = GetSysavelRoot();
            string dbfolder = strRootDir + "\\SysavelHS\\" + kyokaID + "\\" + userID;
          
                 strConn = "Data Source=" + dbfolder + "\\Repository.sdf;Password=;Persist Security Info=False";
          
            return strConn;
        }
        //インストール教科取得//////////////////////
        public static DataTable GetDataSetInstallKyoka()
        {
            // This runs the same installed-subjects query as GetDataSetTextBooks, but through the
            // connection string that GetConnectStringOld returns. If the open or the fill throws a
            // SqlCeException, the message is shown and null is returned, so callers must test for
            // null before reading Rows.
            string strConn = ClsDB.GetConnectStringOld();
            DataSet ds = new DataSet("TextBook");
            SqlCeDataAdapter da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSql = "SELECT code, title FROM repositories  Where installed = 1";

                    //DataAdapterを取得
                    da = new SqlCeDataAdapter(strSql, cn);
                    // Fill creates a table named "Text" inside ds and loads the code and title
                    // columns. dt is then taken from the DataSet by that name, so the two names
                    // must match.
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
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
        //環境設定を更新////////////
        public static void SetSettings(string strName, string strValue)
        {
            String strConn = ClsDB.GetConnectString();
            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    // The setting is saved as an upsert in two steps on one open connection. The
                    // first step counts the rows named strName, and the second either inserts a
                    // new row or updates the existing ones.
                    cn.Open();
                    //SQLを作成
                    string sqlstr = "SELECT Count(*) FROM settings Where name = @NAME";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@NAME", strName));

                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    // Count(*) comes back as an int, so the direct cast holds. Any count above
                    // zero, including duplicate names, takes the update branch, and that branch
                    // rewrites every row with this name.
                    int ret = (int)cmd.ExecuteScalar();
                    if (ret == 0)   ///nameなければインサート
                    {
                        sqlstr = "INSERT INTO settings (name, value, created, modified) \r\n                        VALUES (@NAME, @VALUE, @CREATED, @MODIFIED)";
                        cmd = new SqlCeCommand(sqlstr, cn);

                        parameterList = new List<SqlCeParameter>();
                        parameterList.Add(new SqlCeParameter("@NAME", strName));
                        parameterList.Add(new SqlCeParameter("@VALUE", strValue));
                        // On insert, created and modified both come from the local clock. The
                        // update branch sets only value and modified, so created keeps the time of
                        // the first save.
                        parameterList.Add(new SqlCeParameter("@CREATED", DateTime.Now));
                        parameterList.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));

                        foreach (SqlCeParameter parameter in parameterList)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }
                    else     ///nameあればアップデート
                    {

                        sqlstr = "UPDATE settings  \r\n                        SET value = @VALUE, modified = @MODIFIED\r\n                        Where name = @NAME";
                        cmd = new SqlCeCommand(sqlstr, cn);

                        parameterList = new List<SqlCeParameter>();
                        parameterList.Add(new SqlCeParameter("@NAME", strName));
                        parameterList.Add(new SqlCeParameter("@VALUE", strValue));
                        parameterList.Add(new SqlCeParameter("@MODIFIED", DateTime.Now));

                        foreach (SqlCeParameter parameter in parameterList)
                        {
                            cmd.Parameters.Add(parameter);
                        }

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (SqlCeException ex)
                {
                    // A failed open, count, insert or update is shown and then swallowed, so the
                    // caller gets no signal that the setting was not saved.
                    MessageBox.Show(ex.Message);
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
        //環境設定を取得//////////////////////
        public static string GetSettings(string strName)
        {
            string strRet = null;
            string strRootDir = GetSysavelRoot();

            string appPath = strRootDir + "\\SysavelHS";
            string tempPath = strRootDir + "\\SysavelHS\\TEMP";

            // "RootFolder" and "TempFolder" are answered from the root path without opening the
            // database, so a settings row with either name is never read here. With root
            // C:\ProgramData\SysavelDB they return C:\ProgramData\SysavelDB\SysavelHS and
            // C:\ProgramData\SysavelDB\SysavelHS\TEMP.
            if (strName == "RootFolder")
            {
                return (appPath);
            }
            else if (strName == "TempFolder")
            {
                return (tempPath);
            }

            String strConn = ClsDB.GetConnectString();
            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSql = "SELECT value FROM settings Where name = @NAME";
                    SqlCeCommand cmd = new SqlCeCommand(strSql, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@NAME", strName));

                    foreach (SqlCeParameter parameter in parameterList)
                    
                        cmd.Parameters.Add(parameter);


                    // ExecuteScalar returns null when no row matches, so an unknown name gives
                    // null. If several rows share the name, the value of the first row returned is
                    // used.
                    strRet = (string)cmd.ExecuteScalar();
                 

                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            // After a SqlCeException strRet is still null, so callers get the same result as for a
            // missing setting.
            return strRet;
        }
        /////今、open中の教科名を返す///////////////
        public static String GetKyoka()
        {
            String strRet = "";

            string strCurrent = Globals.ThisAddIn.CurrentKyokaID;
            // The ID is upper-cased before the switch, so "math", "Math" and "MATH" all match the
            // same case. Any ID outside the seven cases gives an empty display name.
            switch( strCurrent.ToUpper())
            {
                case "MATH":
                    strRet = "数学";
                    break;
                case "SCIENCE":
                    strRet = "理科";
                    break;
                case "PHYSICAL":
                    strRet = "物理";
                    break;
                case "CHEMISTRY":
                    strRet = "化学" ;
                    break;
                case "BIOLOGY":
                    strRet  = "生物";
                    break;
                case "EARTH":
                    strRet = "地学";
                    break;
                case "HUMAN":
                    strRet = "科学と人間生活";
                    break;
                default:
                    strRet = ""  ; 
                    break;
            }

        return strRet;
        }
       /////今、open中の教科IDを返す///////////////
        public static String GetKyokaID()
        {
            String strRet = "";

            strRet = Globals.ThisAddIn.CurrentKyokaID;
                
        // Returns the current subject ID in upper case, for example "math" becomes "MATH". That is
        // the form GetKyoka's cases and the MATH test in ExcelQuestionExist compare against.
        return strRet.ToUpper();
        }

        //教科取得(addcenterで使用//////////////////////
        public static DataTable GetDataSetTextBooks()  ///自分の教科を出す
        {
            // This reads repositories from Configure.sdf, the same database SetKyokaInstalled
            // updates. A row marked there therefore shows up here on the next call. Returns null
            // if the open or the fill fails.
            string strConn = GetConnectString();
            DataSet ds = new DataSet("TextBook");
            SqlCeDataAdapter da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string strSql = "SELECT code, title FROM repositories Where installed = 1";

                    da = new SqlCeDataAdapter(strSql, cn);
                    da.Fill(ds, "Text");
                    dt = ds.Tables["Text"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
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

        //Install教科を取得////////
        public static string GetInstallKyokas()
        {
            string strRet = "";

           // Codes are joined with "|" in table order, e.g. rows MATH and SCIENCE give
           // "MATH|SCIENCE". One row gives just its code, and no rows or a failed read give "".
           DataTable dt = GetDataSetTextBooks();
           // The null check covers a failed read in GetDataSetTextBooks, which returns null
           // instead of an empty table.
           int count = dt == null ? 0 : dt.Rows.Count;

           for (int i = 0; i < count ; i++)
           {
               if (i == 0)
               {
                   strRet = dt.Rows[i]["code"].ToString();
               }
               else
               {
                   strRet = strRet + "|" + dt.Rows[i]["code"].ToString();
               }
               
           }
            return strRet;
        }
        //Install教科設定////////
        public static void SetKyokaInstalled(string strKyokaID)
        {
            String strConn = ClsDB.GetConnectString();

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    string sqlstr = "UPDATE repositories SET installed = 1 Where code = @KYOKA";  
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);
                    // A null ID is sent as an empty string so the parameter always has a value. An
                    // UPDATE that matches no code changes nothing and raises no error. This method
                    // only sets installed to 1 and never clears it.
                    cmd.Parameters.Add(new SqlCeParameter("@KYOKA", strKyokaID ?? ""));
                    cmd.ExecuteNonQuery( );
                  }
                  catch (SqlCeException ex)
                {
                     MessageBox.Show(ex.Message);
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

        //フォルダパス設定//////////////
        public static void SetPathName(string kyokaID, string id, string strPath)  ///path
        {
            string strhenkan = GetSysavelRoot();
            // The root prefix is swapped for the literal token "{root}" before storing, so a saved
            // path does not depend on where the databases live. For example, with root
            // "C:\ProgramData\SysavelDB", "C:\ProgramData\SysavelDB\img" is stored as
            // "{root}\img". Replace is case-sensitive and replaces every occurrence. Whatever
            // reads these columns back must substitute the root for the token.
            strPath = strPath.Replace(strhenkan,"{root}");    //パス変換
            String strConn = ClsDB.GetConnectString();

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    string sqlstr = "UPDATE repositories ";
                    // id chooses which of the five path columns is written. The "my_" variants are
                    // separate columns from their plain counterparts, so saving "print" leaves
                    // my_print_path unchanged.
                    switch (id)
                    {
                        case "question":
                            sqlstr = sqlstr + "SET question_path = @PATH";
                            break;
                        case "my_question":
                            sqlstr = sqlstr + "SET my_question_path = @PATH";
                            break;
                        case "print":
                            sqlstr = sqlstr + "SET print_path = @PATH";
                            break;
                        case "my_print":
                            sqlstr = sqlstr + "SET my_print_path = @PATH";
                            break;
                        case "image":
                            sqlstr = sqlstr + "SET image_path = @PATH";
                            break;
                    }
                    // The update is keyed on code = kyokaID. It changes every repositories row
                    // with that code, or none if the code is absent.
                    sqlstr = sqlstr + " Where code = @KYOKA";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@PATH",strPath));
                    parameterList.Add(new SqlCeParameter("@KYOKA",kyokaID));
                    
                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    // The stored value is the token form made above. For example "{root}\img" goes
                    // into image_path, and the folder named by the path is not created or checked.
                    cmd.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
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
        // パス戻す(mydataのパスも作る)////////////
        public static string GetPathName(string kyokaID, string id, bool myflg)
        {
            string strDir = "";
            string strDir2 = "";

            string folderkind = null;
            if (myflg == true)
            {
                string myPath = Globals.ThisAddIn.UserPath;
                // With myflg the base is UserPath\SysavelDB\UserID\kyokaID; otherwise it is
                // NetworkPath\SysavelDB\SysavelHS\kyokaID. The kyokaID then appears again in the
                // folder name. With kyokaID "MATH" and id "print", the non-my result is
                // NetworkPath\SysavelDB\SysavelHS\MATH\MATH_プリント. With myflg and "my_print" the
                // result is UserPath\SysavelDB\UserID\MATH\MATH_マイプリント\MyData.
                strDir = myPath + "\\SysavelDB\\" + Globals.ThisAddIn.UserID +"\\" + kyokaID;
 
            }
            else
            {
              String networkroot = Globals.ThisAddIn.NetworkPath;
              strDir = networkroot + "\\SysavelDB\\SysavelHS\\" + kyokaID ;
            }

            // "question" and "my_question" get the same suffix, so only the base folder and the
            // MyData leaf tell them apart. An id outside the five cases leaves folderkind null,
            // which concatenates as nothing. For "MATH" that gives ...\MATH\MATH.
            switch (id)
            {
                case "question":
                    folderkind = "_問題";
                    break;
                case "my_question":
                    folderkind = "_問題";
                    break;
                case "print":
                    folderkind = "_プリント";
                    break;
                case "my_print":
                    folderkind = "_マイプリント";
                    break;
                case "image":
                    folderkind = "_画像集";
                    break;
            }
            strDir2 = strDir + "\\" + kyokaID + folderkind;
            // MyData is appended whenever myflg is true, whatever id was passed. A call with myflg
            // false and "my_print" therefore returns a network path with no MyData leaf.
            if (myflg == true)
            {
                strDir2 = strDir2 + "\\" + "MyData";
            }
            return strDir2;
        }
        //templatesをデータテーブル（DataTable）に読み込み////

        public static DataTable GetDataSetTemplates(string kyokaID, int bunrui)  
        {
            // This reads the Current repository of kyokaID. bunrui 1 selects the templates table,
            // and any other value, including 0 or a negative number, selects names. Both tables
            // must have id, title, path and sort columns, and rows come back ordered by sort.
            // Returns null if the query fails.
            string strConn = GetConnectStringKyoka(kyokaID);
            string strSql;
            DataSet ds = new DataSet("Templates");
            SqlCeDataAdapter da;
            DataTable dt = null;

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    strSql = "SELECT id, title, path ";
                    if (bunrui == 1)   //templates
                    {
                        strSql = strSql + " FROM Templates ";
                    }
                    else  //names
                    {
                        strSql = strSql + " FROM names ";
                    }
                    strSql = strSql + " Order By sort";
                    //DataAdapterを取得
                    da = new SqlCeDataAdapter(strSql, cn);
                    da.Fill(ds, "Template");
                    dt = ds.Tables["Template"];
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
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

        ////////////////////Excel用//////////////////

        // Excel取込用 問題の存在チェック//////////////
        public static string ExcelQuestionExist(string kyokaID, string[] fields)
        {
            string strid = null;
            string strPath;

            // The filename column moves with the subject. A MATH row, compared after ToUpper,
            // carries it at index 12, and other subjects at index 11. fields must have at least 13
            // or 12 elements, otherwise the index throws before the database is opened.
            if (kyokaID.ToUpper() == "MATH")
            {
                strPath = fields[12];
            }
            else
            {
                strPath = fields[11];
            }
 
            String strConn = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {

                    cn.Open();
                    //SQLを作成
                    string sqlstr = "SELECT id FROM questions Where filename = @FILENAME";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@FILENAME", strPath));

                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    // ExecuteScalar gives null when no question has this filename, and the result
                    // is then null. Otherwise the int id of the first matching row is returned as
                    // text, for example 1800005 becomes "1800005".
                    object ret = cmd.ExecuteScalar();

                    if (ret == null)  //見つからないとき
                    {
                        strid = null;
                    }
                    else   ///あったとき
                    {
                        Int32 nowValue = (int)ret;
                        strid = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    // A failed query also returns null, so callers cannot tell "not found" from
                    // "could not check".
                    strid = null;
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return strid;
        }
        //ファイル名から問題テーブルのIDを戻す///////////////////
        public static string GetQIDFromFilename(string kyokaID, string fileName)  
        {
            string strid = null;
            String strConn = GetConnectStringKyoka(kyokaID);

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    string strSQL = "SELECT id FROM questions Where filename = @FILENAME";
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    // This is the same lookup as ExcelQuestionExist, but it takes the filename
                    // directly instead of picking it from an import row. The result is null for no
                    // match or a failure, otherwise the first id as text.
                    parameterList.Add(new SqlCeParameter("@FILENAME", fileName));

                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    object ret = cmd.ExecuteScalar();

                    if (ret == null)  //見つからないとき
                    {
                        strid = null;
                    }
                    else   ///あったとき
                    {
                        Int32 nowValue = (int)ret;
                        strid = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    strid = null;
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return strid;
        }

        //ファイル名から プリントテーブルのIDを戻す///////////////////
        public static string GetPIDFromFilename(string kyokaID, string fileName, int sw)
        {
            string strid = null;

            string strConn = "";
            // sw 1 searches prints in the Current repository. Any other value searches the
            // repository file that sits directly in the subject folder. The same filename can
            // therefore give different ids, or null in one place and an id in the other, depending
            // on sw.
            if (sw == 1)   //Repositoryからの検索
            {
                strConn = ClsDB.GetConnectStringKyoka(kyokaID);
            }
            else    //被配布先の検索
            {
                strConn = ClsDB.GetConnectStringTeikyo(kyokaID);
            }

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    string strSQL = "SELECT id FROM prints Where filename = @FILENAME";
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    parameterList.Add(new SqlCeParameter("@FILENAME", fileName));

                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    object ret = cmd.ExecuteScalar();

                    if (ret == null)  //見つからないとき
                    {
                        strid = null;
                    }
                    else   ///あったとき
                    {
                        // The id column is cast straight to int before it is turned into text.
                        // With several prints sharing a filename, the first row returned decides
                        // the result.
                        Int32 nowValue = (int)ret;
                        strid = nowValue.ToString();
                    }
             
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    strid = null;
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return strid;
        }

        // Excel取込用 プリントの存在チェック//////////////
        public static string ExcelPrintExist(string kyokaID, string[] fields)  
        {
            string strid = null;
            // Prints are checked in the repository that sits directly in the subject folder, which
            // GetPIDFromFilename only uses when sw is not 1. Questions in ExcelQuestionExist are
            // checked in Current instead.
            String strConn = GetConnectStringTeikyo(kyokaID);

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {  
                    cn.Open();
                    //SQLを作成
                    string sqlstr = "SELECT id FROM prints Where filename = @FILENAME";
                    SqlCeCommand cmd = new SqlCeCommand(sqlstr, cn);

                    List<SqlCeParameter> parameterList = new List<SqlCeParameter>();
                    // The stored filename is built from the second field plus ".docx". For
                    // example, fields[1] "unit01" looks up "unit01.docx".
                    string strFilename = fields[1] +".docx";
                    parameterList.Add(new SqlCeParameter("@FILENAME", strFilename));

                    foreach (SqlCeParameter parameter in parameterList)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    object ret = cmd.ExecuteScalar();

                    if (ret == null)  //見つからないとき
                    {
                        strid = null;
                    }
                    else   ///あったとき
                    {
                        Int32 nowValue = (int)ret;
                        strid = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                    strid = null;
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return strid;
        }
        //名前の最大ID取得
        public static string GetNamesID(string kyokaID)
        {
            string strConn = GetConnectStringKyoka(kyokaID);
            string strSQL;
            string strRet = "1001";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    strSQL = "SELECT Max(id) FROM names";
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    object ret = cmd.ExecuteScalar();
                    // Max over an empty names table returns DBNull, which gives the seed 1001.
                    // Otherwise the next ID is max + 1, for example a max of 1012 gives "1013".
                    // The ID is only computed here and only becomes used when the caller inserts a
                    // row with it.
                    if (ret == System.DBNull.Value)
                    {
                        strRet = "1001";
                    }
                    else
                    {
                        int nowValue = (int)ret + 1;
                        strRet = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            // strRet starts as "1001", so a failed open or query also returns the seed.
            return strRet;
        }
        //名前の最大ID取得
        public static string GetNamesID2(string strConn, string strKubun)
        {
            string strRet = "1001";
            object ret;
            int nowValue;
            string initValue = "1";
            string strSQL = "";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    // The caller passes a full connection string, so this works on any repository
                    // file, not only the Current one of a subject.
                    cn.Open();
                    //SQLを作成
                    if (strKubun == "id")
                    {
                        strSQL = "SELECT Max(id) FROM names";
                        // strKubun "id" gives the next id, seeded at 1001. Any other value gives
                        // the next sort position, seeded at 1, for example a max sort of 7 gives
                        // "8".
                        initValue = "1001";
                    }
                    else
                    {
                        strSQL = "SELECT Max(sort) FROM names";
                        initValue = "1";
                    }
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);
                    ret = cmd.ExecuteScalar();
                    if (ret == System.DBNull.Value)
                    {
                        strRet = initValue;
                    }
                    else
                    {
                        nowValue = (int)ret + 1;
                        strRet = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            // If the open or query fails, the initial "1001" is returned whatever strKubun was,
            // since initValue is applied only after a successful query.
            return strRet;
        }

        //名前テーブルの存在チェック
        static public bool IsNameTitleExist(string strConn, string strTitle, string strFname, int sw)
        {
            object ret;
            int nowValue;
            bool flg = false;

            string strSQL="";

            // The title "指定なし" is reported as already present without any query, so callers skip
            // it the same way they skip a real match.
            if (strTitle == "指定なし")
            {
                return true;
            }
            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    if (sw == 1)  //template targetPath
                    {
                        strSQL = "SELECT Count(*) FROM templates WHERE title = @TITLE AND path = @PATH";
                    }
                    else    //shochitaijyou
                    {
                        strSQL = "SELECT Count(*) FROM names WHERE title = @TITLE AND path = @PATH";
                    }
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);
                    cmd.Parameters.Add(new SqlCeParameter("@TITLE", strTitle ?? ""));
                    cmd.Parameters.Add(new SqlCeParameter("@PATH", strFname ?? ""));
                    ret = cmd.ExecuteScalar();
                    // Count(*) always yields one row, so these two checks only guard the cast. A
                    // count of one or more gives true, and zero gives false.
                    if (ret == System.DBNull.Value || ret == null)
                    {
                        flg = false;
                    }
                    else
                    {
                        nowValue = (int)ret;
                        if (nowValue > 0)
                        {
                            flg = true;
                        }
                        else
                        {
                            flg = false;
                        }
                    }
                }
                catch (SqlCeException )
                {
                    // Here errors are swallowed without a message box and read as "not present". A
                    // caller could therefore go on to add an entry even though the check failed.
                    flg = false;
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return flg;
        }

        //テンプレート取り込み用IDMAX取得
        public static string GetTemplatesID(string kyokaID)
        {
            string strConn = GetConnectStringKyoka(kyokaID);
            string strSQL;
            string strRet = "1001";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    strSQL = "SELECT Max(id) FROM templates";
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    object ret = cmd.ExecuteScalar();
                    // This uses the same max + 1 scheme as GetNamesID, but over templates. Both
                    // tables seed at 1001, so their IDs are numbered independently and can overlap
                    // in value.
                    if (ret == System.DBNull.Value)
                    {
                        strRet = "1001";
                    }
                    else
                    {
                        // Example: an existing max id of 1004 returns "1005". Like every helper
                        // here, the value is only reserved once the caller inserts a row with it.
                        int nowValue = (int)ret + 1;
                        strRet = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            return strRet;
        }

        //テンプレート取り込み用IDMAX取得
        public static string GetTemplatesID2(string strConn, string strKubun)
        {
            string strRet = "1001";
            string initValue = "1";
            object ret;
            int nowValue;
            string strSQL = "";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    if (strKubun == "id")
                    {
                        strSQL = "SELECT Max(id) FROM templates";
                        initValue = "1001";
                    }
                    else
                    {
                        strSQL = "SELECT Max(sort) FROM templates";
                        initValue = "1";
                    }
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    ret = cmd.ExecuteScalar();
                    if (ret == System.DBNull.Value)
                    {
                        strRet = initValue;
                    }
                    else
                    {
                        nowValue = (int)ret + 1;
                        strRet = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            // If the query fails, the initial "1001" comes back even when a sort value was asked
            // for.
            return strRet;
        }

        //問題取り込み用IDMAX取得
        public static string GetMondaiID(string kyokaID)
        {
            string strConn = GetConnectStringKyoka(kyokaID);
            string strSQL;
            string strRet = "1800001";

            using (SqlCeConnection cn = new SqlCeConnection(strConn))
            {
                try
                {
                    cn.Open();
                    //SQLを作成
                    strSQL = "SELECT Max(id) FROM questions";
                    SqlCeCommand cmd = new SqlCeCommand(strSQL, cn);

                    object ret = cmd.ExecuteScalar();
                    // Question IDs use their own seed of 1800001. An empty questions table gives
                    // "1800001", and a max of 1800041 gives "1800042".
                    if (ret == System.DBNull.Value)
                    {
                        strRet = "1800001";
                    }
                    else
                    {
                        int nowValue = (int)ret + 1;
                        strRet = nowValue.ToString();
                    }
                }
                catch (SqlCeException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if (cn != null)
                    {
                        cn.Close();
                    }
                }
            }
            // As in the other ID helpers, a failed query falls back to the seed, here "1800001",
            // after the message box.
            return strRet;
        }
    }
}
