/*
 * Contracts for database work. Sql runs command text with parameter rows given as object[][]. It
 * returns a string array, a jagged string array, a DataTable, a reader or an int, and it exposes
 * transaction calls and state properties. DBHelper members return strings, and ICodeTranslator
 * changes a string through a ref parameter.
 */
namespace ixdavan.Utility
{
    using System;
    using System.Data;

    /// <summary>
    /// Every member returns a string. The Sql interface exposes an instance through its DBHelper
    /// property, alongside DbType.
    /// </summary>
    public interface DBHelper
    {
        string DATEDIFF(string TimeType, string TimeSpan, string DateTimePast, string DateTimeNow);
        string FilterSStr(string Str);
        string NOW();
        string SqlPagination(int pageSize, int pageIndex, string tableName, string queryFields, string primaryKey, bool isdesc, string condition);
        string SqlPagination(int pageSize, int pageIndex, string tableName, string queryFields, string primaryKey, bool isdesc, string condition, bool iscount);
    }

    public interface ICodeTranslator
    {
        /// <summary>
        /// input is passed by ref, so an implementation replaces the caller's string directly and
        /// returns nothing.
        /// </summary>
        void Translating(ref string input);

        bool IsInpool { get; }

        bool IsRemovable { get; }
    }

    public interface Sql
    {
        void BeginTrans();
        void CommitTrans();
        void DBClose();
        /// <summary>
        /// Each parameter row follows the shape UserInfo uses: name, SqlType code as int, value.
        /// The params overloads put StoredProcedure before the rows because C# requires a params
        /// array to come last.
        /// </summary>
        string[][] query_multiline(string sql, object[][] Parameter, string StoredProcedure);
        /// <summary>
        /// page, pagesize, Tag and EndTag add paging arguments to the same query forms; the
        /// DataTable overloads below mirror them.
        /// </summary>
        string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure);
        string[][] query_multiline(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter);
        string[][] query_multiline(string sql, string StoredProcedure, params object[][] Parameter);
        DataTable query_multiline_DataTable(string sql, object[][] Parameter, string StoredProcedure);
        DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, object[][] Parameter, string StoredProcedure);
        DataTable query_multiline_DataTable(string sql, int page, int pagesize, int Tag, int EndTag, string StoredProcedure, params object[][] Parameter);
        DataTable query_multiline_DataTable(string sql, string StoredProcedure, params object[][] Parameter);
        int query_none(string sql, object[][] Parameter, string StoredProcedure);
        int query_none(string sql, string StoredProcedure, params object[][] Parameter);
        IDataReader query_reader(string sql, object[][] Parameter, string StoredProcedure);
        IDataReader query_reader(string sql, string StoredProcedure, params object[][] Parameter);
        string[] query_single(string sql, object[][] Parameter, string StoredProcedure);
        string[] query_single(string sql, string StoredProcedure, params object[][] Parameter);
        void RollBackTrans();

        bool IsInTrans { get; }

        bool IsThis { get; set; }

        bool EnableLog { get; set; }

        string RedirectPageErr { get; set; }

        string Info { get; set; }

        /// <summary>
        /// IsErr is read-only, while Err can also be set by callers.
        /// </summary>
        bool IsErr { get; }

        string Err { get; set; }

        AcDb AcDb { get; set; }

        global::DbType DbType { get; set; }

        DBHelper DBHelper { get; set; }
    }
}
