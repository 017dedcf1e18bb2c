/*
 * DBHelper whose every method returns null and builds no SQL text. Its only constructor is
 * internal, so only this assembly can create it.
 */
using System;
using System.Data.Odbc;

namespace ixdavan.Utility
{
	public class OdbcHelper:DBHelper
	{
		internal OdbcHelper(){}
		public string DATEDIFF(string TimeType, string TimeSpan, string DateTimePast, string DateTimeNow){
			return null;
		}
		public string NOW(){
			return null;
		}
        public string FilterSStr(string Str)
        {
            return null;
        }
		public string SqlPagination(int pageSize,int pageIndex, string tableName, string queryFields,string primaryKey,bool isdesc,string condition)
		{
			return null;
		}
		public string SqlPagination(int pageSize,int pageIndex, string tableName, string queryFields,string primaryKey,bool isdesc,string condition,bool iscount)
		{
			return null;
		}
	}
}
