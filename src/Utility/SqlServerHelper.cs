/*
 * Builds SQL Server text for the DBHelper base: a DATEDIFF expression, the current-time function,
 * single-quote doubling for literals, and paged SELECT statements. Nothing is executed here; each
 * method returns a string for the caller to run. Table names, field lists, keys and conditions are
 * joined into the text exactly as given.
 */
using System;

namespace ixdavan.Utility
{
	/// <summary>
	/// SqlServerHelper 的摘要说明。
	/// </summary>
	public class SqlServerHelper : DBHelper
	{
		/// <summary>
		/// The internal constructor means instances are only created inside this assembly.
		/// </summary>
		internal SqlServerHelper()
		{
		}

		#region 取某时间差
		/// <summary>
		/// DATEDIFF
		/// </summary>
		/// <param name="TimeType">间隔类型</param>
		/// <param name="TimeSpan">时间量</param>
		/// <param name="DateTimePast">较老时间</param>
		/// <param name="DateTimeNow">较新时间</param>
		/// <returns>SQL语句</returns>
		public string DATEDIFF(string TimeType,string TimeSpan,string DateTimePast,string DateTimeNow)
		{
			// An empty DateTimeNow means the current server time. TimeSpan is appended after the
			// closing parenthesis, so it carries the comparison: TimeType "d", TimeSpan ">7" and
			// DateTimePast "PostTime" give "DATEDIFF(d,PostTime,GETDATE())>7".
			if(DateTimeNow.Length==0)
				DateTimeNow="GETDATE()";
			return string.Format("DATEDIFF({0},{1},{2}){3}",TimeType,DateTimePast,DateTimeNow,TimeSpan);
		}

		/// <summary>
		/// 现在时间
		/// </summary>
		/// <returns>SQL语句</returns>
		public string NOW()
		{
			return "GETDATE()";
		}
		#endregion

		#region 防注入过滤
		public string FilterSStr(string Str)
		{
			// Doubles each single quote so the text can sit inside a T-SQL string literal; O'Neil
			// becomes O''Neil. No other character is changed.
			return Str.Replace("'","''");
		}
		#endregion

		#region 数据库中分页处理

		/// <summary> 
		/// 执行分页处理SQL语句
		/// </summary> 
		/// <param name="pageSize">每页显示的记录个数</param> 
		/// <param name="pageIndex">当前显示的页数</param> 
		/// <param name="tableName">表名</param> 
		/// <param name="queryFields">字段列表</param> 
		/// <param name="primaryKey">主键</param> 
		/// <param name="isdesc">是否倒序</param> 
		/// <param name="condition">where子句</param> 
		/// <returns>Sql语句字符串</returns>
		public string SqlPagination(int pageSize, int pageIndex, string tableName, string queryFields, string primaryKey,bool isdesc,string condition)
		{
			return SqlPagination(pageSize,pageIndex,tableName,queryFields,primaryKey,isdesc,condition,false);
		}

		/// <summary> 
		/// 执行分页处理SQL语句
		/// </summary> 
		/// <param name="pageSize">每页显示的记录个数</param> 
		/// <param name="pageIndex">当前显示的页数</param> 
		/// <param name="tableName">表名</param> 
		/// <param name="queryFields">字段列表</param> 
		/// <param name="primaryKey">主键</param> 
		/// <param name="isdesc">是否倒序</param> 
		/// <param name="condition">where子句</param> 
		/// <param name="iscount">是否只取记录总数</param> 
		/// <returns>Sql语句字符串</returns>
		public string SqlPagination(int pageSize, int pageIndex, string tableName, string queryFields, string primaryKey,bool isdesc,string condition,bool iscount)
		{
			string strSql = string.Empty;

			// With iscount set, only a COUNT(*) AS Total query is returned; pageSize, pageIndex,
			// ordering and queryFields are ignored.
			if(iscount)
			{
				if(condition.Length>0)
					return string.Concat("SELECT COUNT(*) AS Total FROM ",tableName," WHERE ",condition);
				else
					return string.Concat("SELECT COUNT(*) AS Total FROM ",tableName);
			}
			else
			{
				string strOrder				= string.Empty;
				string strCondition			= string.Empty;
			
				// The direction picks both the sort and the boundary test. Descending pages take
				// keys below the smallest key of the earlier rows, and ascending pages take keys
				// above the largest.
				if(isdesc)
				{
					strOrder				= "<(SELECT MIN(tmptableApk)";
					strCondition			= " ORDER BY "+primaryKey+ " DESC";
				}
				else
				{
					strOrder				= ">(SELECT MAX(tmptableApk)";
					strCondition			= " ORDER BY "+primaryKey+ " ASC";
				}
			
				//
				//	1. 没有分页，即pageIndex为0或pageSize为0
				//

				if ( (pageSize == 0) || (pageIndex == 0) )
				{
					// A zero pageSize or pageIndex returns every matching row, sorted, with no
					// TOP.
					if (condition.Length > 0)
					{
						strSql = "SELECT " + queryFields +
							" FROM " + tableName +
							" WHERE " + condition + strCondition;
					}
					else
					{
						strSql = "SELECT " + queryFields +
							" FROM " + tableName + strCondition;
					}				

					return strSql;
				}

				//
				//	计算偏移位置
				//
				int offset = (pageIndex - 1) * pageSize;

				// With pageSize 10 and pageIndex 3 the offset is 20. Page 1 has offset 0, so a
				// plain TOP is used and no subquery is needed.
				if (pageIndex == 1)
				{
					//
					//	2.1 第一页专用语句
					//
					if (condition.Length > 0)
						strSql = "SELECT TOP " + pageSize.ToString() +
							" " + queryFields +
							" FROM " + tableName +
							" WHERE " + condition + strCondition;
					else
						strSql = "SELECT TOP " + pageSize.ToString() +
							" " + queryFields +
							" FROM " + tableName + strCondition;
				}
				else 
				{
					// The inner query takes the first offset keys in the same order as
					// tmptableApk, and the outer TOP pageSize takes keys past their MAX, or below
					// their MIN when descending. Ascending, page 3 of size 10 returns the 10 rows
					// whose key is above the 20th key. This relies on primaryKey being unique and
					// being the sort column. The condition is repeated outside so both queries
					// filter the same rows.
					if (condition.Length > 0)
						strSql = "SELECT TOP " + pageSize.ToString() +
							" " + queryFields + 
							" FROM " + tableName +
							" WHERE " + primaryKey + 
							strOrder + 
							" FROM (SELECT TOP " + offset.ToString() +
							" "	+ primaryKey +
							" AS tmptableApk FROM " + tableName +
							" WHERE " + condition +
							strCondition + ") AS tmptableA) AND " + condition + strCondition;
					else
						strSql = "SELECT TOP " + pageSize.ToString() +
							" " + queryFields + 
							" FROM " + tableName +
							" WHERE " + primaryKey + 
							strOrder + 
							" FROM (SELECT TOP " + offset.ToString() +
							" "	+ primaryKey +
							" AS tmptableApk FROM " + tableName +
							strCondition + ") AS tmptableA)" + strCondition;
				}
				return strSql;
			}
		}
		#endregion
	}
}
