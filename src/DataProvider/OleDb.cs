/*
 * Runs SQL text or stored procedures against an OLE DB data source and returns the results as
 * string arrays, DataTables, an affected-row count or a live reader. Each query method first calls
 * ConnOpen, then GetParameter rebuilds the shared cmm command, attaches any open transaction and
 * binds the parameter triples. After that the command runs, is logged through Global.WriteSQL when
 * EnableLog is on, and is disposed. The connection is held either in the conn field, when IsThis
 * is true, or in HttpContext.Current.Items under "DbConnection", in which case every instance in
 * the same request shares it until DBClose removes it. Errors inside the try blocks are not
 * rethrown: they are appended to Err as HTML, or, when RedirectPageErr is set, errprcs rolls back
 * the transaction and calls Global._ERR_Page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using ixdavan.Utility;
using System.Web;
using System.Text.RegularExpressions;

namespace ixdavan.DataProvider
{
    /// <summary>
    /// The constructor is internal, so instances can only be created inside this assembly.
    /// </summary>
    public sealed class OleDb : Sql
    {
        /// <summary>
        /// This private connection is used only when IsThis is true. It stays null until ConnOpen
        /// creates it and is set back to null by DBClose.
        /// </summary>
        OleDbConnection conn = null;
        /// <summary>
        /// BeginTrans sets this and CommitTrans or RollBackTrans clears it. GetParameter copies it
        /// onto every new command, so every query run between begin and commit or rollback joins
        /// the transaction.
        /// </summary>
        OleDbTransaction bTransaction = null;
        /// <summary>
        /// Every query method reuses this one command field: GetParameter replaces it on each call
        /// and the query disposes it afterward, so a single instance must not run overlapping
        /// queries.
        /// </summary>
        OleDbCommand cmm = null;

        internal OleDb()
        {
            // Marks the instance as OleDb and installs the OLE DB helper that the DBHelper
            // property exposes.
            this.DbType = DbType.OleDb;
            this.DBHelper = new ixdavan.Utility.OleDbHelper();
        }

        DbType dbt;
        private AcDb _AcDb = AcDb.Main;
        public AcDb AcDb
        {
            get { return _AcDb; }
            set { _AcDb = value; }
        }

        /// <summary>
        /// 获取或设置数据库类型
        /// </summary>
        public DbType DbType
        {
            get
            {
                return dbt;
            }
            set
            {
                dbt = value;
            }

        }

        DBHelper _helper = null;
        /// <summary>
        /// 获取此对象使用的静态类
        /// </summary>
        public DBHelper DBHelper
        {
            get
            {
                return _helper;
            }
            set
            {
                _helper = value;
            }
        }

        /// <summary>
        /// This array backs three string properties: slot 0 is Err, slot 1 is Info and slot 2 is
        /// RedirectPageErr. All start as empty strings, so the Length checks on them work before
        /// any assignment.
        /// </summary>
        string[] StrArr = new string[3] { "", "", "" };
        /// <summary>
        /// 获取或设置当前错误
        /// </summary>
        public string Err
        {
            get
            {
                // Err accumulates. Each failed query appends an HTML block holding the method
                // name, the current time, the SQL and the full exception text, and no method here
                // clears it.
                return StrArr[0];
            }
            set
            {
                StrArr[0] = value;
            }
        }

        /// <summary>
        /// 返回是否为错误
        /// </summary>
        public bool IsErr
        {
            get
            {
                // IsErr becomes true at the first appended failure and stays true until a caller
                // sets Err back to an empty string.
                if (StrArr[0].Length != 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// 获取或设置成功提示
        /// </summary>
        public string Info
        {
            get
            {
                return StrArr[1];
            }
            set
            {
                StrArr[1] = value;
            }
        }

        /// <summary>
        /// 查询错误跳转页面
        /// </summary>
        public string RedirectPageErr
        {
            get
            {
                // When this is non-empty, a failed query goes to errprcs instead of being appended
                // to Err, so in that mode Err stays unchanged.
                return StrArr[2];
            }
            set
            {
                StrArr[2] = value;
            }
        }

        bool _Log = true;
        /// <summary>
        /// 是否开启操作日志（会影响性能）
        /// </summary>
        public bool EnableLog
        {
            get
            {
                // Logging is on by default. Only successful executions are logged, because
                // WriteSQL is called after the command has run and is skipped in the catch path.
                return _Log;
            }
            set
            {
                _Log = value;
            }
        }

        bool _IsThis = false;
        /// <summary>
        /// 当前对象是否使用线程独立的数据库链接（当使用Thread类时需设置为True）
        /// </summary>
        public bool IsThis
        {
            get
            {
                // The default, false, keeps the connection in HttpContext.Current.Items, which
                // only exists during a web request. Code running on another thread must set this
                // to true before its first query so that it gets its own connection in conn.
                return _IsThis;
            }
            set
            {
                _IsThis = value;
            }
        }
        #region 数据库操作
        /// <summary>
        /// 根据不同对象和IsThis设置获取不同链接对象
        /// </summary>
        private OleDbConnection ThisConn
        {
            // This returns null when no connection exists yet, and ConnOpen relies on that.
            // ConnOpen then creates one from Config.DB_CONN[5] and opens it if it is closed. That
            // work runs before any try block, so a failure to connect reaches the caller as an
            // exception instead of going to Err.
            get
            {
                //如果当前线程设置为独立
                if (IsThis)
                    return conn;
                else
                {
                    //返回状态对链接进行判断
                    if (HttpContext.Current.Items.Contains("DbConnection"))
                        return (OleDbConnection)HttpContext.Current.Items["DbConnection"];
                    else
                        return null;
                }
            }
        }
 
        /// <summary>
        /// 启动数据库的链接
        /// </summary>
        private void ConnOpen()
        {
            //如果当前链接没有实例化
            if (ThisConn == null)
            {
                //如果当前线程设置为独立
                if (IsThis)
                    conn = new OleDbConnection(Config.DB_CONN[5]);
                else
                {
                    //实例化链接并保存在触发请求上
                    HttpContext.Current.Items.Add("DbConnection", new OleDbConnection(Config.DB_CONN[5]));
                }
            }
            //如果当前链接处于关闭状态
            if (ThisConn.State.ToString() == ConnectionState.Closed.ToString())
                //打开链接
                ThisConn.Open();
        }

        /// <summary>
        /// 关闭页面上存在的数据库链接,并摧毁实例
        /// </summary>
        public void DBClose()
        {
            //如果访问链接已经存在
            if (ThisConn != null)
            {
                //判断链接处于那种状态
                switch (ThisConn.State)
                {
                    // DBClose only acts on an open connection. It closes and disposes it, then
                    // forgets it so that the next ConnOpen builds a fresh one. A connection in any
                    // other state, such as Closed, is left in place and reused.
                    case ConnectionState.Open:
                        //关闭连接
                        ThisConn.Close();
                        //摧毁链接对象
                        ThisConn.Dispose();
                        //如果当前线程设置为独立
                        if (IsThis == false)
                            //删除链接信息
                            HttpContext.Current.Items.Remove("DbConnection");
                        else
                            //独立链接已摧毁，下次重新实例化
                            conn = null;
                        break;
                }
            }
        }
        #endregion

        #region 数据库操作核心
        /// <summary>
        /// 转换类型
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private OleDbType ConvertDbType(int i)
        {
            // This maps the caller's numeric type code: 1 to Integer, 2 to BigInt, 3 and 4 both to
            // VarWChar, and 5 to Date. Any other code, including 0, falls back to Integer.
            switch (i)
            {
                case 1:
                    return OleDbType.Integer;
                case 2:
                    return OleDbType.BigInt;
                case 3:
                    return OleDbType.VarWChar;
                case 4:
                    return OleDbType.VarWChar;
                case 5:
                    return OleDbType.Date;
                default:
                    return OleDbType.Integer;
            }
        }

        /// <summary>
        /// 将一个sql语句的参数预处理
        /// </summary>
        /// <param name="cmm">Command对象</param>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        private void GetParameter(ref OleDbCommand cmm, string sql, object[][] Prameter, string StoredProcedure)
        {
            // Each parameter entry is a triple {name, type code, value}, and the type code must be
            // a boxed int because the (int) cast unboxes it. An empty StoredProcedure builds a
            // text command from sql; any non-empty name runs that procedure, and sql is then not
            // executed. A null StoredProcedure throws here, inside the caller's try, so it is
            // reported like any other query failure.
            int iCount = StoredProcedure.Length;
            //如果没有传入存储过程名称
            if (iCount <= 0)
            {
                cmm = new OleDbCommand(sql, ThisConn);
                cmm.CommandType = CommandType.Text;
            }
            else
            {
                cmm = new OleDbCommand(StoredProcedure, ThisConn);
                cmm.CommandType = CommandType.StoredProcedure;
            }
            // The current transaction, possibly null, is attached here. ADO.NET rejects a command
            // on a connection with a pending local transaction unless the command carries that
            // transaction.
            cmm.Transaction = bTransaction;
            //如果参数数组传进来进行相关处理
            if (Prameter != null && Prameter.Length > 0)
            {
                //如果使用存储过程
                if (StoredProcedure.Length > 0)
                {
                    // Procedure parameters are added in array order, and a name already present is
                    // skipped. With duplicate names, the first entry's type and value win.
                    OleDbParameterCollection param = cmm.Parameters;

                    //循环传入进来的参数
                    for (int i = 0; i < Prameter.Length; i++)
                    {
                        //如果这个参数不存在则加入
                        if (!param.Contains(Prameter[i][0].ToString()))
                            //建立参数名和类型
                            param.Add(Prameter[i][0].ToString(), ConvertDbType((int)Prameter[i][1])).Value = Prameter[i][2];
                    }
                }
                else
                {
                    //获取匹配
                    MatchCollection c = kCode.R_sql.Matches(sql);
                    //按照sql语句中出现的顺序循环
                    for (int i = 0; i < c.Count; i++)
                    {
                        //如果集合不包含此字符，则加入
                        if (!cmm.Parameters.Contains(c[i].ToString()))
                        {
                            // For text commands, each match of kCode.R_sql in sql is taken in
                            // order of appearance, and the first array entry whose name equals the
                            // match text is bound. A match with no entry adds nothing, an entry
                            // never matched is ignored, and a name repeated in the SQL is bound
                            // only once. Order matters because OleDb binds text-command parameters
                            // by position. For example, if the matches read B then A and the array
                            // lists A then B, the command gets B then A.
                            for (int j = 0; j < Prameter.Length; j++)
                            {
                                //循环加入参数
                                if (Prameter[j][0].ToString() == c[i].ToString())
                                {
                                    cmm.Parameters.Add(Prameter[j][0].ToString(), ConvertDbType((int)Prameter[j][1])).Value = Prameter[j][2];
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region query_single
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为字符串数组)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>字符串数组</returns>
        public string[] query_single(string sql, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明字符串数组
            string[] b = new string[0];
            //声明READER
            OleDbDataReader dr = null;
            // Only the first row is read, and each column is converted with ToString, so DBNull
            // becomes an empty string. When there is no row or the query fails, the result is a
            // zero-length array, so callers should test Length rather than null.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //获取READER
                dr = cmm.ExecuteReader();
                //读取READER
                if (dr.Read())
                {
                    //重定义长度
                    b = new string[dr.FieldCount];
                    //赋值循环
                    for (int i = 0; i < dr.FieldCount; i++)
                        b[i] = dr[i].ToString();
                }
                //关闭READER
                dr.Close();
                //写入日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //关闭READER
                if (dr != null) dr.Close();
                //错误时
                b = new string[0] { };
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_single @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return b;
        }
        /// <summary>
        /// This overload moves the parameter triples to the end as a params list, then forwards to
        /// the array form.
        /// </summary>
        public string[] query_single(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_single(sql, Parameter,StoredProcedure);
        }
        #endregion

        #region query_none
        /// <summary>
        /// 执行一个无返回值的sql语句(返回影响行数)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>执行结果</returns>
        public int query_none(string sql, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明返回结果
            int result = 0;
            // The method returns the ExecuteNonQuery count, with -1 set on failure.
            // ExecuteNonQuery itself also returns -1 for statements other than INSERT, UPDATE or
            // DELETE, so IsErr is the reliable way to detect failure.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //执行命令
                result = cmm.ExecuteNonQuery();
                //写入日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //负1代表错误
                result = -1;
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_none @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return result;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form.
        /// </summary>
        public int query_none(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_none(sql, Parameter, StoredProcedure);
        }
        #endregion

        #region query_reader
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为READER)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>READER</returns>
        public IDataReader query_reader(string sql, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明READER
            OleDbDataReader dr = null;
            // On success the open reader is returned before cmm.Dispose is reached. The caller
            // owns the reader and must close it, and the shared connection stays busy until then.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //获取READER
                dr = cmm.ExecuteReader();
                //写入日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
                //返回READER
                return dr;
            }
            catch (Exception e)
            {
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_reader @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            // A null return means the query failed; the failure was recorded in Err or handled by
            // the redirect.
            return null;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form.
        /// </summary>
        public IDataReader query_reader(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_reader(sql, Parameter,StoredProcedure);
        }
        #endregion

        /// <summary>
        /// 错误处理程序
        /// </summary>
        private void errprcs()
        {
            // Any open transaction is rolled back first, so work done earlier in it is not left
            // pending. Then RedirectPageErr, with a fixed prefix, is passed to Global._ERR_Page.
            RollBackTrans();
            Global._ERR_Page("<><><>" + RedirectPageErr);
        }

        #region 事件操作
        /// <summary>
        /// 启动一个事物
        /// </summary>
        public void BeginTrans()
        {
            // The connection is opened first because BeginTransaction requires an open connection.
            // The transaction is then stored so that GetParameter attaches it to each later
            // command.
            ConnOpen();
            bTransaction = ThisConn.BeginTransaction();
        }
        /// <summary>
        /// 执行事物更改
        /// </summary>
        public void CommitTrans()
        {
            // Committing with no open transaction does nothing. The field is cleared either way,
            // so later commands run outside any transaction.
            if (bTransaction != null)
                bTransaction.Commit();
            bTransaction = null;
        }
        /// <summary>
        /// 回滚事物
        /// </summary>
        public void RollBackTrans()
        {
            // Rolling back with no open transaction does nothing, and the field is cleared either
            // way. errprcs also calls this on every redirected failure.
            if (bTransaction != null)
                bTransaction.Rollback();
            bTransaction = null;
        }
        /// <summary>
        /// IsInTrans属性用于判断当前给处于一个事物处理中
        /// </summary>
        public bool IsInTrans
        {
            get
            {
                // This is true only between BeginTrans and the next CommitTrans or RollBackTrans.
                if (bTransaction == null)
                    return false;
                else
                    return true;
            }
        }
        #endregion

        #region query_multiline_DataTable
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为Table)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>Table</returns>
        public DataTable query_multiline_DataTable(string sql, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明READER
            OleDbDataReader dr = null;
            //声明TABLE
            DataTable t = new DataTable();
            //声明TABLE2
            DataTable t2 = new DataTable();
            // Columns come from GetSchemaTable, one per result column, each with its name and the
            // .NET type that Type.GetType resolves from the DataType entry. Each row is then
            // copied value by value. On failure, the result is a new empty table with no columns.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //获取READER
                dr = cmm.ExecuteReader();
                //声明结构TABLE
                t2 = dr.GetSchemaTable();
                //结构循环
                foreach (DataRow schemaRow in t2.Rows)
                {
                    //循环构建表结构
                    t.Columns.Add(new DataColumn(schemaRow["ColumnName"].ToString(), Type.GetType(schemaRow["DataType"].ToString())));
                }
                //声明新行
                DataRow dNew;
                //读取循环
                while (dr.Read())
                {
                    //新建行
                    dNew = t.NewRow();
                    //循环表2的行
                    foreach (DataRow schemaRow2 in t2.Rows)
                    {
                        // Values are copied by column name. If two result columns share a name,
                        // Columns.Add throws earlier, and the call is reported as a failure.
                        string colname = schemaRow2["ColumnName"].ToString();
                        //设置新行
                        dNew[colname] = dr[colname];
                    }
                    //加表
                    t.Rows.Add(dNew);
                }
                //关闭READER
                dr.Close();
                //写入日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //关闭READER
                if (dr != null) dr.Close();
                //表置为新表
                t = new DataTable();
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_multiline_DataTable @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return t;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form.
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_multiline_DataTable(sql, Parameter,StoredProcedure);
        }
        #endregion

        #region query_multiline
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为字符串数组集)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>字符串数组集</returns>
        public string[][] query_multiline(string sql, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明数组集
            ArrayList arr = new ArrayList();
            //声明返回值
            string[][] b = new string[0][];
            //声明READER
            OleDbDataReader dr = null;
            // All rows are first buffered as object arrays through GetValues, then converted to
            // strings after the reader is closed. An empty result gives a zero-length outer array,
            // and so does a failure.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //获取READER
                dr = cmm.ExecuteReader();
                //读取READER
                while (dr.Read())
                {
                    //声明对象数组
                    object[] objarr = new object[dr.FieldCount];
                    //填充对象数组
                    dr.GetValues(objarr);
                    //向数组集添加对象数组
                    arr.Add(objarr);
                }
                //关闭READER
                dr.Close();
                //定义返回数组的长度
                b = new string[arr.Count][];
                //循环数组集
                for (int i = 0; i < b.Length; i++)
                {
                    //获取objarr[]并强制声明为当前行的对象数组
                    object[] objarr = (object[])arr[i];
                    //声明当前行C的长度
                    b[i] = new string[objarr.Length];
                    //将引用值加入字符串集合
                    for (int j = 0; j < objarr.Length; j++)
                    {
                        // ToString turns DBNull into an empty string and formats numbers and dates
                        // with the current culture.
                        b[i][j] = objarr[j].ToString();
                    }
                }
                //日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //重新声明赋值集长度为0
                b = new string[0][];
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_multiline @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return b;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form.
        /// </summary>
        public string[][] query_multiline(string sql,string StoredProcedure, params object[][] Parameter)
        {
            return this.query_multiline(sql, Parameter,StoredProcedure);
        }
        #endregion

        #region query_multiline_DataTable_Page
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为Table)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="page">页数</param>
        /// <param name="pagesize">分布大小</param>
        /// <param name="Tag">起始小标识</param>
        /// <param name="EndTag">返回行数</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>Table</returns>
        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //声明TABLE
            DataTable t = new DataTable();
            //声明TABLE
            DataTable t2 = new DataTable();
            //声明标志
            bool pagea = (page > 0 && pagesize > 0);
            //如果使用分页
            if (pagea && sql.Length >= 15)
            {
                //构造行数限制
                sql = "SELECT TOP " + (page * pagesize) + sql.Remove(0, 6);

            }
            //声明READER
            OleDbDataReader dr = null;
            // Paging is on only when both page and pagesize are positive. If sql also has at least
            // 15 characters, its first six characters are replaced by "SELECT TOP n", where n is
            // page times pagesize, so sql must start with the six-letter SELECT keyword. For
            // example, page 3 with pagesize 10 turns "SELECT * FROM T" into "SELECT TOP 30 * FROM
            // T". The error message shows this rewritten text.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //获取READER
                dr = cmm.ExecuteReader();

                //声明结构TABLE
                t2 = dr.GetSchemaTable();
                //结构循环
                foreach (DataRow schemaRow in t2.Rows)
                {
                    //循环构建表结构
                    t.Columns.Add(new DataColumn(schemaRow["ColumnName"].ToString(), Type.GetType(schemaRow["DataType"].ToString())));
                }
                //声明新行
                DataRow dNew;
                //判断是否分页及是否为附表
                if (pagea && StoredProcedure.Length == 0)
                {
                    //循环使用条件变量
                    for (int i = 0; i < (page - 1) * pagesize - Tag; i++)
                    {
                        //读取任意行
                        dr.Read();
                    }
                }
                //读取行循环
                while (dr.Read())
                {
                    //创建新行
                    dNew = t.NewRow();
                    // For text queries, (page-1)*pagesize-Tag rows are skipped first. With page 3,
                    // pagesize 10 and Tag 0, that skips 20 rows. With a stored procedure, no rows
                    // are skipped, and the rewritten sql is not executed.
                    foreach (DataRow schemaRow2 in t2.Rows)
                    {
                        string newcol;
                        newcol = schemaRow2["ColumnName"].ToString();
                        // Each value is copied by column name into the new row, matching the
                        // columns built from the schema table.
                        dNew[newcol] = dr[newcol];
                    }
                    // With paging on, reading stops once the table holds pagesize+EndTag rows. For
                    // example, Tag 2 and EndTag 2 on page 3 of size 10 skip 18 rows and keep rows
                    // 19 to 30, which TOP 30 still covers. Without paging, every row is read.
                    t.Rows.Add(dNew);
                    //是否启用分页
                    if (pagea)
                        //跳出循环
                        if (t.Rows.Count >= pagesize + EndTag)
                            break;
                }
                //关闭READER
                dr.Close();
                //日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //关闭READER
                if (dr != null) dr.Close();
                //重置表
                t = new DataTable();
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_multiline_DataTable @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return t;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form.
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_multiline_DataTable(sql, page, pagesize, Tag, EndTag, Parameter, StoredProcedure);
        }
        #endregion

        #region query_multiline_Page
        /// <summary>
        /// 执行一个有返回的sql语句(返回值类型为字符串数组集)
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="page">页数</param>
        /// <param name="pagesize">分布大小</param>
        /// <param name="Tag">起始小标识</param>
        /// <param name="EndTag">返回行数</param>
        /// <param name="Parameter">参数数组</param>
        /// <param name="StoredProcedure">已存储的存储过程</param>
        /// <returns>字符串数组集</returns>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            //启动链接
            ConnOpen();
            //分频符的声明数组列表
            ArrayList arr = new ArrayList();
            //返回值赋值字符串集长度为0
            string[][] b = new string[0][];
            //声明标志
            bool pagea = (page > 0 && pagesize > 0);
            //如果使用分页
            if (pagea)
            {

                //构造行数限制
                if (sql.Length >= 15)
                    sql = "SELECT TOP " + (page * pagesize) + sql.Remove(0, 6);
            }
            //声明READER
            OleDbDataReader dr = null;
            // This follows the same paging rules as the DataTable version. The SQL was already
            // rewritten to TOP page*pagesize, rows are skipped only for text commands, and reading
            // stops at pagesize+EndTag buffered rows when paging is on.
            try
            {
                //预处理
                GetParameter(ref cmm, sql, Parameter, StoredProcedure);
                //执行命令
                dr = cmm.ExecuteReader();
                //判断是否分页及是否为附表
                if (pagea && StoredProcedure.Length == 0)
                {
                    //循环使用条件变量
                    for (int i = 0; i < (page - 1) * pagesize - Tag; i++)
                    {
                        //读取任意行
                        dr.Read();
                    }
                }
                //读取循环
                while (dr.Read())
                {
                    //声明对象数组
                    object[] objarr = new object[dr.FieldCount];
                    //填充对象数组
                    dr.GetValues(objarr);
                    //向数组集添加对象数组
                    arr.Add(objarr);
                    //是否继续检索
                    if (pagea)
                        if (arr.Count >= pagesize + EndTag)
                            break;
                }
                //关闭READER
                dr.Close();
                //定义返回数组的长度
                b = new string[arr.Count][];
                //循环数组集
                for (int i = 0; i < b.Length; i++)
                {

                    //获取objarr[]并强制声明为当前行的对象数组
                    object[] objarr = (object[])arr[i];
                    //声明当前行C的长度
                    b[i] = new string[objarr.Length];
                    //将引用值加入字符串集合
                    for (int j = 0; j < objarr.Length; j++)
                    {
                        // ToString turns DBNull into an empty string, so a null column cannot be
                        // told apart from an empty text value.
                        b[i][j] = objarr[j].ToString();
                    }
                }
                //日志
                if (EnableLog) ixdavan.Utility.Global.WriteSQL(cmm);
            }
            catch (Exception e)
            {
                //重新声明赋值集长度为0
                b = new string[0][];
                //判断参数空
                if (this.RedirectPageErr.Length > 0)
                    errprcs();
                else
                    //赋值错误消息
                    this.Err = this.Err + "query_multiline @ " + DateTime.Now.ToString() + "<hr size=1><strong>Sql:</strong><br />" + sql + "<br /><strong>Message:</strong><br />" + e.ToString() + "<br /><br />";
            }
            //摧毁命令
            cmm.Dispose();
            //返回
            return b;
        }
        /// <summary>
        /// This overload takes the parameter triples as a trailing params list and forwards to the
        /// array form with the same paging arguments.
        /// </summary>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            return this.query_multiline(sql, page, pagesize, Tag, EndTag, Parameter,StoredProcedure);
        }
        #endregion
    }
}
