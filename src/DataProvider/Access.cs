/*
 * Runs SQL against an OLE DB database and returns the results as string arrays, DataTables or an
 * open reader. Every query method first calls CreateConnecter, which reuses a single connection
 * held either in this instance or in the current HTTP request's Items. Each query then calls cmDo,
 * which builds the command, binds parameters in the order their names first appear in the SQL, and
 * attaches any open transaction. Successful commands are logged through Global.WriteSQL while
 * EnableLog is true. Exceptions raised inside a query's try block are caught: they either roll
 * back and go to Global._ERR_Page when RedirectPageErr is set, or are appended as HTML to Err, and
 * the method returns an empty or -1 result.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using ixdavan.Utility;

namespace ixdavan.DataProvider
{
    /// <summary>
    /// Instances are created only inside this assembly, because the constructor is internal.
    /// </summary>
    public sealed class Access : Sql
    {
        private AcDb _AcDb;
        private DbType _DbType;
        private DBHelper _DBHelper;
        /// <summary>
        /// Index 0 accumulates error text (Err), index 1 is Info and index 2 is RedirectPageErr.
        /// All three start as empty strings, so IsErr is false at first and each catch block can
        /// read RedirectPageErr.Length without a null check.
        /// </summary>
        private string[] _Err = new string[] { "", "", "" };
        private bool _EnableLog = true;
        /// <summary>
        /// When true, the connection lives in _DBC and belongs to this instance. When false, it is
        /// stored under the "DbConnection" key of HttpContext.Current.Items, so every non-IsThis
        /// instance in the same request shares it.
        /// </summary>
        private bool _IsThis = false;
        private OleDbConnection _DBC = null;
        /// <summary>
        /// Set by BeginTrans and cleared by CommitTrans or RollBackTrans; cmDo copies it onto every
        /// command, so all queries between those calls join the transaction.
        /// </summary>
        private OleDbTransaction _TRAN = null;
        /// <summary>
        /// Shared by all query methods. cmDo replaces it on each call, and the caller disposes it
        /// before returning, except on query_reader's success path.
        /// </summary>
        private OleDbCommand com = null;
        /// <summary>
        /// Defaults to the Main database, the Access DbType and an AccessHelper; callers can change
        /// these through the properties before the first query.
        /// </summary>
        internal Access()
        { 
            AcDb = AcDb.Main; 
            DbType = DbType.Access;
            DBHelper = new ixdavan.Utility.AccessHelper();
        }
        public AcDb AcDb
        {
            set { _AcDb = value; }
            get { return _AcDb; }
        }
        public DbType DbType
        {
            set { _DbType = value; }
            get { return _DbType; }
        }
        public DBHelper DBHelper
        {
            set { _DBHelper = value; }
            get { return _DBHelper; }
        }
        /// <summary>
        /// The setter replaces the text, but the catch blocks append with Err + ..., so messages
        /// from several failed queries pile up until a caller resets Err.
        /// </summary>
        public string Err
        {
            set { _Err[0] = value; }
            get { return _Err[0]; }
        }
        public bool IsErr { get { return !(_Err[0].Length == 0); } }
        public string Info
        {
            set { _Err[1] = value; }
            get { return _Err[1]; }
        }
        public string RedirectPageErr
        {
            set { _Err[2] = value; }
            get { return _Err[2]; }
        }
        public bool EnableLog {
            set { _EnableLog = value; }
            get { return _EnableLog; }
        }
        public bool IsThis { 
            set { _IsThis = value; }
            get { return _IsThis; }
        }

        /// <summary>
        /// Returns null when no connection exists yet; this is how CreateConnecter decides whether
        /// to create one and how DBClose decides whether there is anything to close.
        /// </summary>
        private OleDbConnection DBC
        {
            get
            {
                if (IsThis)
                    return _DBC;
                else if (!System.Web.HttpContext.Current.Items.Contains("DbConnection"))
                    return null;
                else
                    return (OleDbConnection)System.Web.HttpContext.Current.Items["DbConnection"];
            }
        }
        /// <summary>
        /// Must run before cmDo, because cmDo binds the command to DBC. Query methods call it
        /// outside their try blocks, so a failure to create or open the connection reaches the
        /// caller instead of Err.
        /// </summary>
        private void CreateConnecter()
        {
            #region Create Connecter

            if (DBC == null)
            {
                switch (this.AcDb)
                {
                    case AcDb.Main:
                        // Because the request-level connection is shared, whichever non-IsThis
                        // instance creates it first decides which database (DB_CONN[0] or
                        // DB_CONN[1]) it points to. Later instances reuse it whatever their own
                        // AcDb is.
                        if (!IsThis)
                            System.Web.HttpContext.Current.Items.Add("DbConnection", new OleDbConnection(Config.DB_CONN[0]));
                        else
                            _DBC = new OleDbConnection(Config.DB_CONN[0]);
                        break;
                    case AcDb.IP:
                        if (!IsThis)
                            System.Web.HttpContext.Current.Items.Add("DbConnection", new OleDbConnection(Config.DB_CONN[1]));
                        else
                            _DBC = new OleDbConnection(Config.DB_CONN[1]);
                        break;
                }
            }
            // A connection that exists but is closed is reopened here. Any state other than
            // "Closed" is left untouched.
            if (DBC.State.ToString() == "Closed")
            {
                DBC.Open();
            }
            #endregion
        }
        /// <summary>
        /// Only a connection whose state is "Open" is closed, disposed and forgotten. A null or
        /// non-open connection is left as it is, and the next CreateConnecter then reuses it.
        /// </summary>
        public void DBClose()
        {
            if (DBC != null)
            {
                if (DBC.State.ToString() == "Open")
                {
                    DBC.Close();
                    DBC.Dispose();
                    if (!IsThis)
                        System.Web.HttpContext.Current.Items.Remove("DbConnection");
                    else
                        _DBC = null;
                }
            }
        }

        /// <summary>
        /// Maps the numeric type code in a parameter tuple to an OleDbType. Codes 3 and 4 both give
        /// VarWChar, and any unlisted code falls back to Integer, just like 1.
        /// </summary>
        private System.Data.OleDb.OleDbType GetOleDbType(int i)
        {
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
        /// The command is always CommandType.Text. Parameters are added in the order their names
        /// are first matched by kCode.R_sql in the SQL, which matters because OleDb binds
        /// parameters by position rather than by name.
        /// </summary>
        private void cmDo(ref OleDbCommand cm, string sql, object[][] Parameter, string StoredProcedure)
        {
            cm = new OleDbCommand(sql, DBC);
            cm.CommandType = CommandType.Text;
            cm.Transaction = _TRAN;
            // With a null or empty parameter list, the command runs with no parameters, even if
            // the SQL contains placeholders.
            if (Parameter != null && Parameter.Length > 0)
            {
                string s;
                foreach (Match v in kCode.R_sql.Matches(sql))
                {
                    s = v.ToString();
                    // A name that appears twice in the SQL is bound only once, at its first
                    // position.
                    if (cm.Parameters.Contains(s))
                        continue;
                    for (int i = 0; i < Parameter.Length; i++)
                    {
                        if (Parameter[i][0].ToString() == s)
                        {
                            // Each tuple is read as { name, type code, value }. The code must be a
                            // boxed int for the cast to succeed, and a name in the SQL with no
                            // matching tuple is simply not bound.
                            cm.Parameters.Add(Parameter[i][0].ToString(), GetOleDbType((int)(Parameter[i][1]))).Value = Parameter[i][2];
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first row's columns as strings. The array is empty both when the query finds
        /// no row and when it fails, so callers cannot tell those cases apart by the result alone.
        /// </summary>
        public string[] query_single(string sql, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            string[] ret = new string[0];
            OleDbDataReader dR = null;
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dR = com.ExecuteReader();
                if (dR.Read())
                {
                    // Only the first row is read; any further rows are discarded when the reader
                    // closes.
                    ret = new string[dR.FieldCount];
                    for (int i = 0; i < ret.Length; i++)
                    {
                        ret[i] = dR[i].ToString();
                    }
                }
                dR.Close();
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                if (dR != null)
                    dR.Close();
                ret = new string[0];
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    // The entry is HTML: a method tag, the time, the SQL text and the full
                    // exception, separated by <hr> and <br /> markup for display on a page.
                    Err = Err + "query_single @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return ret;
        }

        /// <summary>
        /// Convenience overload that takes the parameter tuples as params. It forwards to the
        /// version above with the arguments reordered.
        /// </summary>
        public string[] query_single(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return query_single(sql, Parameter, StoredProcedure);
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, or -1 when the command throws.
        /// </summary>
        public int query_none(string sql, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            int ret = 0;
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                ret = com.ExecuteNonQuery();
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                ret = -1;
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_none @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return ret;
        }

        public int query_none(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return query_none(sql, Parameter, StoredProcedure);
        }

        /// <summary>
        /// On success the reader is returned still open and still using the shared connection. The
        /// caller must close it before that connection runs another reader or is closed. On failure
        /// the method returns null.
        /// </summary>
        public IDataReader query_reader(string sql, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            OleDbDataReader dr = null;
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dr = com.ExecuteReader();
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
                return dr;
            }
            catch (Exception e)
            {
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_reader @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return null;
        }

        public IDataReader query_reader(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return query_reader(sql, Parameter, StoredProcedure);
        }

        /// <summary>
        /// Rolls back any open transaction first, then passes RedirectPageErr, prefixed with a
        /// fixed marker, to Global._ERR_Page.
        /// </summary>
        private void RedirectPageInErr()
        {
            RollBackTrans();
            Global._ERR_Page("<><><>" + RedirectPageErr);
        }

        /// <summary>
        /// Opens the connection if needed so the transaction can start. Queries issued before
        /// CommitTrans or RollBackTrans run inside it.
        /// </summary>
        public void BeginTrans()
        {
            CreateConnecter();
            _TRAN = DBC.BeginTransaction();
        }

        /// <summary>
        /// Commit and rollback both clear _TRAN even when it was already null, so calling either
        /// one twice is harmless.
        /// </summary>
        public void CommitTrans()
        {
            if (_TRAN != null)
            {
                _TRAN.Commit();
            }
            _TRAN = null;
        }

        public void RollBackTrans()
        {
            if (_TRAN != null)
            {
                _TRAN.Rollback();
            }
            _TRAN = null;
        }

        public bool IsInTrans
        {
            get
            {
                return _TRAN != null;
            }
        }

        /// <summary>
        /// Builds the table's columns from the reader's schema table, then copies each row by
        /// column name. On failure it returns an empty DataTable with no columns.
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            OleDbDataReader dR = null;
            DataTable dt = new DataTable();
            DataTable dtSchema = new DataTable();
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dR = com.ExecuteReader();
                dtSchema = dR.GetSchemaTable();
                foreach (DataRow dr in dtSchema.Rows)
                {
                    string columnName = dr["ColumnName"].ToString();
                    // The column type is resolved from the schema's DataType type name. A query
                    // that returns two columns with the same name makes Columns.Add throw, which
                    // leads to the empty-table result.
                    dt.Columns.Add(new DataColumn(columnName, System.Type.GetType(dr["DataType"].ToString())));
                }

                while (dR.Read())
                {
                    DataRow row = dt.NewRow();
                    foreach (DataRow drP in dtSchema.Rows)
                    {
                        string columnName = drP["ColumnName"].ToString();
                        row[columnName] = dR[columnName];
                    }

                    dt.Rows.Add(row);
                }
                dR.Close();
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                if (dR != null)
                    dR.Close();
                dt = new DataTable();
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_multiline_DataTable @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return dt;
        }

        public DataTable query_multiline_DataTable(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return query_multiline_DataTable(sql, Parameter, StoredProcedure);
        }

        /// <summary>
        /// Buffers every row as an object array, closes the reader, and only then converts each
        /// value to a string.
        /// </summary>
        public string[][] query_multiline(string sql, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            System.Collections.ArrayList x = new System.Collections.ArrayList();
            string[][] ret = new string[0][];
            OleDbDataReader dR = null;
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dR = com.ExecuteReader();

                while (dR.Read())
                {
                    object[] b = new object[dR.FieldCount];
                    dR.GetValues(b);
                    x.Add(b);
                }
                dR.Close();
                ret = new string[x.Count][];

                for (int n = 0; n < ret.Length; n++)
                {
                    object[] obj = (object[])x[n];
                    ret[n] = new string[obj.Length];
                    for (int i = 0; i < obj.Length; i++)
                    {
                        // DBNull values convert to empty strings, so a database null and an empty
                        // text value look the same in the result.
                        ret[n][i] = obj[i].ToString();
                    }
                }
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                ret = new string[0][];
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_multiline @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return ret;
        }

        public string[][] query_multiline(string sql, string StoredProcedure, params object[][] Parameter)
        {
            return query_multiline(sql, Parameter, StoredProcedure);
        }

        /// <summary>
        /// Paging is on only when page and pagesize are both positive. For example, page 3 with
        /// pagesize 10 rewrites the SQL to SELECT TOP 30 ..., skips 20 - Tag rows, and keeps at
        /// most 10 + EndTag rows.
        /// </summary>
        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            bool paging = page > 0 && pagesize > 0;
            // Drops the first six characters, which are expected to be SELECT, and puts "SELECT
            // TOP n" in their place. SQL shorter than 15 characters is run unchanged, but the rows
            // are still skipped and capped below.
            if (paging && sql.Length >= 15)
                sql = "SELECT TOP " + (page * pagesize) + sql.Remove(0, 6);
            OleDbDataReader dR = null;
            DataTable dt = new DataTable();
            DataTable dtSchema = new DataTable();
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dR = com.ExecuteReader();
                dtSchema = dR.GetSchemaTable();
                foreach (DataRow drS in dtSchema.Rows)
                {
                    string columnName = drS["ColumnName"].ToString();
                    dt.Columns.Add(new DataColumn(columnName, System.Type.GetType(drS["DataType"].ToString())));
                }

                if (paging)
                {
                    // Read's return value is ignored here. If the result has fewer rows than the
                    // skip count, the loop simply exhausts the reader and the table comes back
                    // with columns but no rows.
                    for (int i = 0; i < (page - 1) * pagesize - Tag; i++)
                    {
                        dR.Read();
                    }
                }
                while (dR.Read())
                {
                    DataRow row = dt.NewRow();
                    foreach (DataRow drD in dtSchema.Rows)
                    {
                        string columnName = drD["ColumnName"].ToString();
                        row[columnName] = dR[columnName];
                    }
                    dt.Rows.Add(row);
                    // Stops once pagesize + EndTag rows are collected, so a positive EndTag
                    // returns extra rows past the page boundary.
                    if (paging && dt.Rows.Count >= pagesize + EndTag)
                        break;
                }
                dR.Close();
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                if (dR != null)
                    dR.Close();
                dt = new DataTable();
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_multiline_DataTable @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return dt;
        }

        public DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            return query_multiline_DataTable(sql, page, pagesize, Tag, EndTag, Parameter, StoredProcedure);
        }

        /// <summary>
        /// Applies the same SQL rewrite and row skip as the paged DataTable version. It has no
        /// in-loop row cap, though, so the TOP clause alone limits the result: with page 3,
        /// pagesize 10 and Tag 2 it skips 18 of at most 30 rows and returns up to 12.
        /// </summary>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure)
        {
            CreateConnecter();
            System.Collections.ArrayList x = new System.Collections.ArrayList();
            string[][] ret = new string[0][];
            bool paging = page > 0 && pagesize > 0;
            if (paging && sql.Length >= 15)
                sql = "SELECT TOP " + (page * pagesize) + sql.Remove(0, 6);
            OleDbDataReader dR = null;
            try
            {
                cmDo(ref com, sql, Parameter, StoredProcedure);
                dR = com.ExecuteReader();

                if (paging)
                {
                    for (int i = 0; i < (page - 1) * pagesize - Tag; i++)
                    {
                        dR.Read();
                    }
                }
                while (dR.Read())
                {
                    object[] b = new object[dR.FieldCount];
                    dR.GetValues(b);
                    x.Add(b);
                }
                dR.Close();
                ret = new string[x.Count][];

                for (int n = 0; n < ret.Length; n++)
                {
                    object[] obj = (object[])x[n];
                    ret[n] = new string[obj.Length];
                    for (int i = 0; i < obj.Length; i++)
                    {
                        ret[n][i] = obj[i].ToString();
                    }
                }
                if (EnableLog)
                {
                    Global.WriteSQL(com);
                }
            }
            catch (Exception e)
            {
                ret = new string[0][];
                if (RedirectPageErr.Length > 0)
                {
                    RedirectPageInErr();
                }
                else
                {
                    Err = Err + "query_multiline @ " + string.Concat(DateTime.Now, "<hr size=1><strong>Sql:</strong><br />", sql, "<br /><strong>Message:</strong><br />", e.ToString(), "<br /><br />");
                }
            }
            com.Dispose();
            return ret;
        }

        /// <summary>
        /// Params-style overload that forwards to the paged query_multiline above.
        /// </summary>
        public string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter)
        {
            return query_multiline(sql, page, pagesize, Tag, EndTag, Parameter, StoredProcedure);
        }
    }
}
