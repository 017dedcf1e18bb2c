/*
 * Builds SQL Server-style text: DATEDIFF with an unquoted interval, GETDATE() as the current time,
 * apostrophe escaping, and TOP-based paging and counting queries built the same way as in the
 * Access helper.
 */
using System;
using System.Data.OleDb;

namespace ixdavan.Utility
{
	public class OleDbHelper:DBHelper
	{
		internal OleDbHelper(){}
		/// <summary>
		/// For example, ("day", "&lt;30", "LastPost", "") gives
		/// "DATEDIFF(day,LastPost,GETDATE())&lt;30".
		/// </summary>
		public string DATEDIFF(string TimeType, string TimeSpan, string DateTimePast, string DateTimeNow){
			if (DateTimeNow.Length == 0)
				DateTimeNow = NOW();
			return string.Format("DATEDIFF({0},{1},{2}){3}", TimeType, DateTimePast, DateTimeNow, TimeSpan);
		}
		public string NOW()
		{
			return "GETDATE()";
		}
        public string FilterSStr(string Str)
        {
            // Str must be non-null. Each apostrophe is doubled.
            return Str.Replace("'","''");
        }
		/***SelectTopN分页处理*/
		public string SqlPagination(int pageSize,int pageIndex, string tableName, string queryFields,string primaryKey,bool isdesc,string condition)
		{
			// Passes iscount as false, so a row query is always returned.
			return SqlPagination(pageSize,pageIndex,tableName,queryFields,primaryKey,isdesc,condition,false);
		}
		public string SqlPagination(int pageSize,int pageIndex, string tableName, string queryFields,string primaryKey,bool isdesc,string condition,bool iscount)
		{
            if (iscount)
            {
                if (condition.Length > 0)
                {
                    return string.Concat("SELECT COUNT(*) AS Total FROM ", tableName, " WHERE ", condition);
                }
                else
                {
                    return string.Concat("SELECT COUNT(*) AS Total FROM ", tableName);
                }
            }

            // topflag and order_by must share the same direction. Descending keeps keys below the
            // MIN of the skipped keys, and ascending keeps keys above the MAX.
            string topflag = (isdesc ? "<(SELECT MIN(tmptableApk)" : ">(SELECT MAX(tmptableApk)");
            string order_by = string.Concat(" ORDER BY ", primaryKey, (isdesc ? " DESC" : " ASC"));

            // A zero pageSize or pageIndex means no paging: every matching row is returned in key
            // order.
            if (pageSize == 0 || pageIndex == 0)
            {
                if (condition.Length > 0)
                {
                    return string.Concat("SELECT ", queryFields, " FROM ", tableName, " WHERE ", condition, order_by);
                }
                else
                {
                    return string.Concat("SELECT ", queryFields, " FROM ", tableName, order_by);
                }
            }
            // The first page needs no skip subquery.
            if (pageIndex == 1)
            {
                if (condition.Length > 0)
                {
                    return string.Concat("SELECT TOP ", pageSize, " ", queryFields, " FROM ", tableName, " WHERE ", condition, order_by);
                }
                else
                {
                    return string.Concat("SELECT TOP ", pageSize, " ", queryFields, " FROM ", tableName, order_by);
                }
            }
            else
            {
                if (condition.Length > 0)
                {
                    // Example, descending with condition "Hidden=0", pageSize 5 and pageIndex 2:
                    // the subquery takes the TOP 5 keys where Hidden=0, and the outer query takes
                    // TOP 5 rows with a key below their MIN that also have Hidden=0. Paging by key
                    // bounds needs a unique, sortable key.
                    return string.Concat("SELECT TOP ", pageSize, " ", queryFields, " FROM ", tableName, " WHERE ", primaryKey, topflag, " FROM (SELECT TOP ", (pageIndex - 1) * pageSize, " ", primaryKey, " AS tmptableApk FROM ", tableName, " WHERE ", condition, order_by, ") AS tmptableA) AND ", condition, order_by);
                }
                else
                {
                    return string.Concat("SELECT TOP ", pageSize, " ", queryFields, " FROM ", tableName, " WHERE ", primaryKey, topflag, " FROM (SELECT TOP ", (pageIndex - 1) * pageSize, " ", primaryKey, " AS tmptableApk FROM ", tableName, order_by, ") AS tmptableA)", order_by);
                }  
            }
		}
	}
}
