/*
 * Runs SQL Server commands for a web application and turns their results into string arrays,
 * DataTables or a live reader. Each public query method calls CreateConnection to open or reuse a
 * connection, then builds the command in CommandCore as either text or a stored procedure,
 * executes it, and disposes the shared _SqlCmd field. In the default mode the connection is stored
 * in HttpContext.Current.Items under "DbConnection", so instances in that mode share one
 * connection per request until DBClose removes it. When IsThis is true, each instance keeps its
 * own connection instead. A transaction begun with BeginTrans is attached to every command
 * CommandCore builds until CommitTrans or RollBackTrans clears it. Query errors are caught rather
 * than thrown: the method returns an empty, -1 or null result and either appends an HTML message
 * to Err or, when RedirectPageErr is set, rolls back and hands off to an error page.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using ixdavan.Utility;


namespace ixdavan.DataProvider
{
    /// <summary>
    /// 数据库操作类。
    /// </summary>
    public sealed class SqlClient : Utility.Sql
    {
        #region 首次增加

        /// <summary>
        /// SQL错误信息。
        /// </summary>
        private string[] _Err = { "", "", "" };
        /// <summary>
        /// 数据库类型。(默认为SqlServer)
        /// </summary>
        private DbType _DbType = DbType.SqlServer;
        /// <summary>
        /// 数据库操作类。
        /// </summary>
        private Utility.DBHelper _DBHelper;
        /// <summary>
        /// 启用数据访问日记。(默认启用)
        /// </summary>
        private bool _EnableLog = true;
        /// <summary>
        /// 使用当前数据库访问对象。(默认为单独创建访问新实例)
        /// </summary>
        private bool _IsThis = false;

        /// <summary>
        /// 专门为数据库连接分配空间。
        /// </summary>
        private SqlConnection _Connection = null;
        /// <summary>
        /// 专门为数据库事务处理分配。
        /// </summary>
        private SqlTransaction _Transaction = null;
        /// <summary>
        /// SqlClient命令执行。
        /// </summary>
        private SqlCommand _SqlCmd = null;

        /// <summary>
        /// 构造函数。
        /// </summary>
        internal SqlClient()
        {
            // Pairs the SqlServer type with a SqlServerHelper instance; the query methods below
            // talk to SqlConnection directly rather than through these two members.
            this.DbType = DbType.SqlServer;
            this.DBHelper = new SqlServerHelper();
        }
        #endregion

        #region 去掉没用的

        private AcDb _AcDb = AcDb.Main;
        public AcDb AcDb
        {
            get { return _AcDb; }
            set { _AcDb = value; }
        }

        /// <summary>
        /// 数据库类型。(默认为SqlServer)
        /// </summary>
        public DbType DbType
        {
            get { return _DbType; }
            set { _DbType = value; }
        }

        /// <summary>
        /// 数据库操作类。
        /// </summary>
        public DBHelper DBHelper
        {
            get { return _DBHelper; }
            set { _DBHelper = value; }
        }

        /// <summary>
        /// SQL错误信息。
        /// </summary>
        public string Err
        {
            // Slot 0 of the three-slot _Err array. The query methods append to it rather than
            // replace it, so messages pile up across calls until a caller assigns a new value.
            get { return _Err[0]; }
            set { _Err[0] = value; }
        }

        /// <summary>
        /// 是否存在SQL错误。
        /// </summary>
        public bool IsErr
        {
            get
            {
                // Any appended message makes this true; only the initial empty string, or an
                // explicit reset to "", reads as no error.
                if (_Err[0].Length == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// SQL提示信息。
        /// </summary>
        public string Info
        {
            // Slot 1 of _Err; nothing in this class writes it.
            get { return _Err[1]; }
            set { _Err[1] = value; }
        }

        /// <summary>
        /// 当出现SQL错误时的重定向页面。
        /// </summary>
        public string RedirectPageErr
        {
            // Slot 2 of _Err. When non-empty, every query method's catch block switches from
            // recording into Err to RollBackTrans_Redirect, so failures then leave Err unchanged.
            get { return _Err[2]; }
            set { _Err[2] = value; }
        }

        /// <summary>
        /// 启用数据访问日记。
        /// </summary>
        public bool EnableLog
        {
            // Checked only after a command succeeds, so failed commands never reach
            // Global.WriteSQL.
            get { return _EnableLog; }
            set { _EnableLog = value; }
        }

        /// <summary>
        /// 使用当前数据库访问对象。
        /// </summary>
        public bool IsThis
        {
            // Decides where _SqlConnection looks for the connection. Set it before the first
            // query: after a switch, a connection already opened in the other place is no longer
            // seen, reused or closed by DBClose.
            get { return _IsThis; }
            set { _IsThis = value; }
        }

        #endregion

        #region 数据库连接

        /// <summary>
        /// 获取数据库连接对象。
        /// </summary>
        private SqlConnection _SqlConnection
        {
            get
            {
                // Instance mode returns the private field, which is null before CreateConnection
                // and again after DBClose.
                if (this.IsThis)
                    return _Connection;

                // Request mode needs a current HTTP request; the Items entry is shared by every
                // default-mode instance used during that request.
                if (System.Web.HttpContext.Current.Items.Contains("DbConnection"))
                    return (SqlConnection)System.Web.HttpContext.Current.Items["DbConnection"];

                return null;
            }
        }

        /// <summary>
        /// 创建并打开数据库连接。
        /// </summary>
        private void CreateConnection()
        {
            // Creates the connection lazily from Config.DB_CONN[2], storing it in the field or in
            // the request items according to IsThis.
            if (this._SqlConnection == null)
            {
                if (this.IsThis)
                {
                    _Connection = new SqlConnection(Config.DB_CONN[2]);
                }
                else
                {
                    System.Web.HttpContext.Current.Items.Add("DbConnection", new SqlConnection(Config.DB_CONN[2]));
                }
            }

            // Only a "Closed" state triggers Open, so an already open shared connection is reused
            // as is, and other states are left untouched.
            if (this._SqlConnection.State.ToString() == "Closed")
                this._SqlConnection.Open();
        }

        /// <summary>
        /// 关闭当前正在使用的数据库连接。
        /// </summary>
        public void DBClose()
        {
            // Acts only on an "Open" connection; a connection in any other state stays where it
            // is.
            if (_SqlConnection != null)
            {
                if (_SqlConnection.State.ToString() == "Open")
                {
                    _SqlConnection.Close();
                    _SqlConnection.Dispose();

                    // Removing the Items key (or nulling the field) makes the next
                    // CreateConnection build a new connection instead of returning the disposed
                    // one.
                    if (!this.IsThis)
                        System.Web.HttpContext.Current.Items.Remove("DbConnection");
                    else
                        _Connection = null;
                }
            }
        }

        #endregion

        #region 数据库共用类型转换

        /// <summary>
        /// 字符串类型转换。把共用DataBase类型转换为DataProvider.SqlClient类型。
        /// </summary>
        /// <param name="DataType">共用类型编号。</param>
        /// <returns>转换后的数据库类型。</returns>
        private SqlDbType _DbTypeConvert(int DataType)
        {
            // Maps the numeric type codes carried in slot 1 of each parameter entry: 1 Int, 2
            // BigInt, 3 NVarChar, 4 NText, 5 DateTime. Any other code, including 0, falls back to
            // Int.
            switch (DataType)
            {
                case 1:
                    return SqlDbType.Int;
                case 2:
                    return SqlDbType.BigInt;
                case 3:
                    return SqlDbType.NVarChar;
                case 4:
                    return SqlDbType.NText;
                case 5:
                    return SqlDbType.DateTime;
                default:
                    return SqlDbType.Int;
            }
        }

        #endregion

        #region 创建命令行执行对象

        /// <summary>
        /// 执行语句，设定参数，创建命令行执行对象。
        /// </summary>
        /// <param name="Command">命令行对象。</param>
        /// <param name="s">sql语句。</param>
        /// <param name="Parameter">参数设置。</param>
        /// <param name="StoredProcedure">存储过程名称。</param>
        private void CommandCore(ref SqlCommand Command, string s, object[][] Parameter, string StoredProcedure)
        {
            //如果传送StoredProcedure参数值,则使用存储过程方式。如未传送StoredProcedure参数值,则使用传统sql语句方式。
            if (StoredProcedure.Length > 0)
            {
                //构造存储过程方式。
                Command = new SqlCommand(StoredProcedure, this._SqlConnection);
                // A non-empty procedure name wins over the sql text, which is then ignored.
                // StoredProcedure must be non-null because its Length is read; callers pass "" for
                // plain text.
                Command.CommandType = CommandType.StoredProcedure;
            }
            else
            {
                //传统语句方式。
                Command = new SqlCommand(s, this._SqlConnection);
                // Command is a ref argument, so the caller's _SqlCmd field is replaced on every
                // call; only one command per instance is tracked at a time.
                Command.CommandType = CommandType.Text;
            }

            //对事务赋值。
            Command.Transaction = this._Transaction;

            // A null or empty parameter list leaves the command without parameters, but the
            // transaction is still attached.
            if (null == Parameter || Parameter.Length <= 0)
                return;

            // Each parameter entry is [name, type code, value], and slot 1 must hold a boxed int
            // for the cast to succeed.
            if (StoredProcedure.Length > 0)
            {
                //遍历存储过程参数。
                for (int j = 0; j < Parameter.Length; j++)
                {
                    // In procedure mode every entry is added, and for a duplicate name the first
                    // entry wins because later ones are skipped by Contains.
                    if (!Command.Parameters.Contains(Parameter[j][0].ToString()))
                        Command.Parameters.Add(Parameter[j][0].ToString(), this._DbTypeConvert((int)Parameter[j][1])).Value = Parameter[j][2];
                }
            }
            else
            {
                //只添加sql语句中出现的参数。
                MatchCollection ParamCollection = kCode.R_sql.Matches(s);
                // In text mode only names matched by kCode.R_sql in the SQL are bound, so extra
                // entries are ignored and placeholders without an entry stay unbound. For example,
                // with "@id" appearing twice and entries for @id and @name, @id is added once and
                // @name never is.
                for (int i = 0; i < ParamCollection.Count; i++)
                {
                    if (Command.Parameters.Contains(ParamCollection[i].ToString()))
                        continue;

                    //遍历传送的参数值。
                    for (int j = 0; j < Parameter.Length; j++)
                    {
                        // Names are compared with ordinal string equality against the matched
                        // text, so an entry's name must match the captured placeholder exactly,
                        // including case and any prefix the pattern captures.
                        if (Parameter[j][0].ToString() == ParamCollection[i].ToString())
                        {
                            Command.Parameters.Add(Parameter[j][0].ToString(), this._DbTypeConvert((int)Parameter[j][1])).Value = Parameter[j][2];
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region 单行数据集方式查询 query_single

        /// <summary>
        /// 单行数据集方式查询 query_single 如果存在异常
        ///将返回一个长度为0的string[]数组。
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>string[]数组</returns>
        public string[] query_single(string sql, object[][] Parameter, string StoredProcedure)
        {
            // CreateConnection sits outside the try, so connection failures reach the caller as
            // exceptions instead of being recorded in Err. The other query methods follow the same
            // pattern.
            this.CreateConnection();

            // A zero-length array is returned both when no row exists and on error; IsErr tells
            // the two apart, unless RedirectPageErr is set.
            string[] arr = new string[0];
            SqlDataReader reader = null;

            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);
                reader = _SqlCmd.ExecuteReader();
                // Only the first row is read and any further rows are ignored. Values go through
                // ToString, so a DBNull field becomes "".
                if (reader.Read())
                {
                    arr = new string[reader.FieldCount];
                    for (int i = 0; i < arr.Length; i++)
                        arr[i] = reader[i].ToString();
                }
                // The reader is closed before logging so the shared connection is free for the
                // next command.
                reader.Close();

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                if (reader != null)
                    reader.Close();
                arr = new string[0];
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_single @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";
            }

            // Only the command is disposed; the connection stays open for later calls until
            // DBClose.
            _SqlCmd.Dispose();
            return arr;

        }


        /// <summary>
        /// 单行数据集方式查询(重写)
        /// </summary>
        public string[] query_single(string sql, string StoredProcedure, params object[][] Parameter)
        {
            // Same query with the argument order changed, so parameter entries can be listed last
            // as params.
            return this.query_single(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region 无结果集方式查询 query_none

        /// <summary>
        /// 无结果集方式查询 query_none 如果存在异常则返回-1
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>如果异常则将返回-1,否则返回数量</returns>
        public int query_none(string sql, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            int i = 0;
            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);
                // The result is the number of rows affected. ExecuteNonQuery itself returns -1 for
                // statements that affect no rows, such as DDL, which is the same value as the
                // failure path, so check IsErr to detect failure.
                i = _SqlCmd.ExecuteNonQuery();

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                // -1 marks failure.
                i = -1;
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_none @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";
            }

            _SqlCmd.Dispose();
            return i;

        }

        /// <summary>
        /// 无结果集方式查询(重写)
        /// </summary>
        public int query_none(string sql, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_none(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region 数据库读取器 query_reader

        /// <summary>
        /// 数据库读取器 query_reader 如果存在异常则返回null
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Parameter">参数信息</param>
        /// <returns>System.Data.IDataReader</returns>
        public IDataReader query_reader(string sql, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            SqlDataReader dr = null;
            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);
                // The reader is left open on the shared connection. The caller must close it
                // before any other command runs on that connection, because SQL Server allows one
                // open reader per connection by default.
                dr = _SqlCmd.ExecuteReader();

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);

                // Returning inside the try skips the _SqlCmd.Dispose below, so on success the
                // command is not disposed here.
                return dr;
            }
            catch (Exception E)
            {
                // On failure the method falls through and returns null, so callers must null-check
                // the reader.
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_reader @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";
            }

            _SqlCmd.Dispose();
            return null;

        }

        /// <summary>
        /// 数据库读取器(重写)
        /// </summary>
        public IDataReader query_reader(string sql, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_reader(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region 当发生错误时重定向页面
        /// <summary>
        /// 当发生错误时重定向页面
        /// </summary>
        private void RollBackTrans_Redirect()
        {
            // The rollback comes first so an open transaction is undone before Global._ERR_Page
            // receives the configured page name with a fixed prefix.
            this.RollBackTrans();
            ixdavan.Utility.Global._ERR_Page("<><><>" + this.RedirectPageErr);
        }
        #endregion

        #region 事务处理

        /// <summary>
        /// Opens or reuses the connection and stores a single transaction in _Transaction. The
        /// transaction belongs to this instance even when the connection is shared per request, so
        /// commands from another instance on that connection carry no transaction.
        /// </summary>
        public void BeginTrans()
        {
            this.CreateConnection();
            _Transaction = _SqlConnection.BeginTransaction();
        }

        /// <summary>
        /// Does nothing without a transaction, and clears the field either way so later commands
        /// run outside a transaction. The connection stays open.
        /// </summary>
        public void CommitTrans()
        {
            if (_Transaction != null)
                _Transaction.Commit();

            _Transaction = null;
        }

        /// <summary>
        /// Also called by the error redirect path. Clearing the field afterwards makes a second
        /// call a no-op.
        /// </summary>
        public void RollBackTrans()
        {
            if (_Transaction != null)
                _Transaction.Rollback();

            _Transaction = null;
        }

        public bool IsInTrans
        {
            // True from BeginTrans until the next CommitTrans or RollBackTrans.
            get { return (_Transaction == null ? false : true); }
        }
        #endregion

        #region 多行结果集DataTable方式查询 query_multiline_DataTable

        /// <summary>
        /// 多行结果集DataTable方式查询 query_multiline_datatable
        /// 如果发生异常,返回值为一个空行的DataTable对象,请进行空记录判断
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>System.Xml.DataTable</returns>
        public DataTable query_multiline_DataTable(string sql, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            SqlDataReader sdr = null;
            //构建数据集表格对象。
            DataTable dt = new DataTable();
            //构建架构表格对象。
            DataTable schemaTable = new DataTable();

            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);
                //数据库读取器。
                sdr = _SqlCmd.ExecuteReader();

                //获取表格架构信息。
                schemaTable = sdr.GetSchemaTable();

                // Each schema row describes one result column. Its "DataType" value is a
                // System.Type whose ToString gives a full name such as "System.Int32", which
                // Type.GetType resolves back for core types.
                foreach (DataRow schemaRow in schemaTable.Rows)
                {
                    //构建字段并增加到数据集表格对象中。
                    string columnName = schemaRow["ColumnName"].ToString();
                    string dataTypeName = schemaRow["DataType"].ToString();
                    // Two result columns with the same name make Columns.Add throw a duplicate
                    // name exception, which sends the whole query to the error path.
                    dt.Columns.Add(new DataColumn(columnName, System.Type.GetType(dataTypeName)));
                }

                //遍历表格行irow,为记录集赋值。
                while (sdr.Read())
                {
                    DataRow drow = dt.NewRow();
                    foreach (DataRow schemaRow in schemaTable.Rows)
                    {
                        // Values are copied by column name, and DBNull is kept as DBNull in the
                        // DataTable.
                        string colName = schemaRow["ColumnName"].ToString();

                        //为表格行的字段赋值。
                        drow[colName] = sdr[colName];
                    }
                    dt.Rows.Add(drow);
                }

                sdr.Close();

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                if (sdr != null)
                    sdr.Close();
                // On error the result is a new DataTable with no columns and no rows.
                dt = new DataTable();
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_multiline_DataTable @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";
            }

            _SqlCmd.Dispose();
            return dt;

        }

        /// <summary>
        /// 多行结果集DataTable方式查询(重写)
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_multiline_DataTable(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region 多行结果集方式查询 query_multiline

        /// <summary>
        /// 多行结果集方式查询 query_multiline
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>System.String[][]</returns>
        public string[][] query_multiline(string sql, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            ArrayList objAL = new ArrayList();
            string[][] a = new string[0][];

            SqlDataReader sdr = null;
            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);

                //数据库读取器。
                sdr = _SqlCmd.ExecuteReader();

                // GetValues copies every field of the current row into a new object array, and the
                // arrays are collected before conversion.
                while (sdr.Read())
                {
                    object[] objAR = new object[sdr.FieldCount];
                    sdr.GetValues(objAR);
                    objAL.Add(objAR);
                }
                sdr.Close();

                //二维数组
                a = new string[objAL.Count][];

                for (int i = 0; i < objAL.Count; i++)
                {
                    int j = 0;
                    a[i] = new string[((object[])objAL[i]).Length];
                    foreach (object Temp in (object[])objAL[i])
                    {
                        // Each value is converted with ToString, so a DBNull field becomes "".
                        a[i][j] = Temp.ToString();
                        j++;
                    }
                }


                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                // An empty outer array is returned on error, the same as a query with no rows.
                a = new string[0][];
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_multiline @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";

            }

            _SqlCmd.Dispose();
            return a;

        }

        /// <summary>
        /// 多行结果集方式查询(重写)
        /// </summary>
        public string[][] query_multiline(string sql, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_multiline(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region 多行结果集[分页显示] query_multiline_DataTable

        /// <summary>
        /// 多行结果集DataTable方式查询 query_multiline_DataTable
        /// 如果发生异常,返回值为一个空行的DataTable对象,请进行空记录判断
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Page">查询页码</param>
        /// <param name="PageSize">查询记录数量</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>System.Xml.DataTable</returns>
        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            // Paging applies only when both page and pagesize are positive; otherwise every row is
            // returned.
            bool Flg = page > 0 && pagesize > 0 ? true : false;

            // Replaces the first six characters, expected to be "SELECT", with "SELECT TOP n",
            // where n is page*pagesize. For page 3 and pagesize 10, "SELECT a FROM t" becomes
            // "SELECT TOP 30 a FROM t". SQL shorter than 15 characters runs unchanged.
            if (Flg && sql.Length >= 15)
            {
                const string Target = "SELECT TOP ";
                int Point = page * pagesize;
                sql = Target + Point + sql.Remove(0, 6);
            }

            SqlDataReader sdr = null;
            DataTable dt = new DataTable();
            DataTable schemaTable = new DataTable();

            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);

                //数据库读取器。
                sdr = _SqlCmd.ExecuteReader();
                schemaTable = sdr.GetSchemaTable();

                foreach (DataRow schemaRow in schemaTable.Rows)
                {
                    //构建字段并增加到数据集表格对象中。
                    string columnName = schemaRow["ColumnName"].ToString();
                    string dataTypeName = schemaRow["DataType"].ToString();
                    dt.Columns.Add(new DataColumn(columnName, System.Type.GetType(dataTypeName)));
                }

                // Skips (page-1)*pagesize-Tag rows in text mode only, leaving a procedure to
                // choose its own rows. For page 3, size 10 and Tag 2, 18 rows are skipped, so two
                // rows before the page are included; a negative count skips nothing.
                if (Flg && StoredProcedure.Length == 0)
                {
                    //遍历表格行,去掉查询不需要的记录。
                    for (int i = 0; i < (((page - 1) * pagesize) - Tag); i++)
                        sdr.Read();
                }

                while (sdr.Read())
                {
                    DataRow drow = dt.NewRow();
                    foreach (DataRow schemaRow in schemaTable.Rows)
                    {
                        string colName = schemaRow["ColumnName"].ToString();

                        //为表格行的字段赋值。
                        drow[colName] = sdr[colName];
                    }
                    dt.Rows.Add(drow);

                    // Stops at pagesize+EndTag rows. Continuing the example with EndTag 1, at most
                    // 11 rows (19 to 29) come back out of the 30 returned by TOP.
                    if (Flg && dt.Rows.Count >= pagesize + EndTag)
                        break;
                }

                sdr.Close();

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                if (sdr != null)
                    sdr.Close();
                // On error an empty DataTable with no columns replaces any partly filled one.
                dt = new DataTable();
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_multiline_DataTable @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";
            }

            _SqlCmd.Dispose();
            return dt;

        }

        /// <summary>
        /// 多行结果集DataTable方式查询(重写)
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_multiline_DataTable(sql, page, pagesize, Tag, EndTag, Parameter, StoredProcedure);
        }
        #endregion

        #region 多行结果集[分页显示] query_multiline

        /// <summary>
        /// 多行结果集方式查询 query_multiline
        /// </summary>
        /// <param name="Sql">sql语句</param>
        /// <param name="Page">查询页码</param>
        /// <param name="PageSize">查询记录数量</param>
        /// <param name="Parameter">参数信息</param>
        /// <param name="StoredProcedure">存储过程名称</param>
        /// <returns>System.String[][]</returns>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            this.CreateConnection();
            ArrayList objAL = new ArrayList();
            string[][] a = new string[0][];

            // Applies the same paging rule and SELECT TOP rewrite as the DataTable overload:
            // positive page and pagesize, and at least 15 characters of SQL.
            bool f = page > 0 && pagesize > 0 ? true : false;
            if (f && sql.Length >= 15)
            {
                const string Target = "SELECT TOP ";
                int Point = page * pagesize;
                sql = Target + Point + sql.Remove(0, 6);
            }
            SqlDataReader sdr = null;

            try
            {
                this.CommandCore(ref _SqlCmd, sql, Parameter, StoredProcedure);

                //数据库读取器。
                sdr = _SqlCmd.ExecuteReader();

                // Uses the same skip count, (page-1)*pagesize-Tag, in text mode only.
                if (f && StoredProcedure.Length == 0)
                {
                    //遍历表格行,去掉查询不需要的记录。
                    for (int j = 0; j < (((page - 1) * pagesize) - Tag); j++)
                        sdr.Read();
                }

                // Unlike the DataTable overload, no row cap applies here: every row left after the
                // skip is returned, bounded only by the TOP rewrite.
                while (sdr.Read())
                {
                    object[] objAR = new object[sdr.FieldCount];
                    sdr.GetValues(objAR);
                    objAL.Add(objAR);
                }
                sdr.Close();

                //二维数组
                a = new string[objAL.Count][];

                for (int i = 0; i < objAL.Count; i++)
                {
                    int j = 0;
                    a[i] = new string[((object[])objAL[i]).Length];
                    foreach (object Temp in (object[])objAL[i])
                    {
                        a[i][j] = Temp.ToString();
                        j++;
                    }
                }

                if (this.EnableLog)
                    ixdavan.Utility.Global.WriteSQL(_SqlCmd);
            }
            catch (Exception E)
            {
                // Any rows already gathered are discarded on error.
                a = new string[0][];
                if (this.RedirectPageErr.Length > 0)
                    RollBackTrans_Redirect();
                else
                    Err = Err + "query_multiline @ " + System.DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + E.ToString() + "<br /><br />";

            }

            _SqlCmd.Dispose();
            return a;

        }

        /// <summary>
        /// 多行结果集方式查询(重写)
        /// </summary>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            // Reorders the arguments so parameters can be passed as params.
            return this.query_multiline(sql, page, pagesize, Tag, EndTag, Parameter, StoredProcedure);
        }
        #endregion

    }
}
