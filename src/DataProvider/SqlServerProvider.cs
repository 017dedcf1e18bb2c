/*
 * Builds SQL Server queries for a forum's thread listing, for a thread's posts and their
 * attachments, and for a search, and writes paging results back onto the PageControl it is given.
 * getThreadGroups merges pinned thread rows, whose IDs come from a cache, with a paged query of
 * the other threads, then computes totals. getThreadLists and getThreadAttachments take one page's
 * slice of the comma-separated IDs in pc.ThreadFlag and fetch the matching rows. forumQuery runs
 * no query itself: it assembles filter, sort and paging strings into a QueryTemplate and
 * initializes it. Each method creates its own SqlClient, and state is shared only through the
 * PageControl, the Config constants and, for attachments, the session.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

using ixdavan.Utility;
using ixdavan.BaseClasses;

namespace ixdavan.DataProvider
{
	public class SqlServerProvider:IDataProvider
	{
		internal SqlServerProvider()
		{}
		/// <summary>
		/// Pinned threads are read only on page 1, first from cache key 0 and then from the board's
		/// own key. Their Flag lists are joined with trailing commas, so "5,9," followed by "12,"
		/// becomes "5,9,12" once the final comma is removed.
		/// </summary>
		public DataTable getThreadGroups(PageControl pc,bool listTopAll,bool listTop,bool listNormal,string sort,string order)
		{
			DataTable dt = new DataTable();			
			Sql query=new SqlClient();
			int pSize;
			int pTotal=0;
			int pCount=1;

			// A value of 0 means no category filter is applied anywhere below.
			int ShowCategory=pc.getRequestID("CategoryID");

			string topIDs="";
			DataTable dt_t=null;

			// The configured default page size is used unless the PageControl already carries a
			// positive PageSize.
			pSize = Config.Instance.Const_Int[4];
			if (pc.PageSize > 0)
			{
				pSize = pc.PageSize;
			}
			if (listTopAll && pc.ThisPage==1)
			{	
				DataRow topRow=null;
				topRow=kCache.Instance.searchRow(kCache.cacheTable.cacheTop,0,"","",false);
				if (topRow!=null)
				{
					if (topRow["Flag"].ToString().Length>0)
					{
						topIDs+=topRow["Flag"].ToString() + ",";
					}
				}
			}
			if (listTop && pc.ThisPage==1)
			{	
				DataRow cacheRow;
				cacheRow=kCache.Instance.searchRow(kCache.cacheTable.cacheTop,pc.ForumID,"","",false);
				if (cacheRow!=null)
				{
					if (cacheRow["Flag"].ToString().Length>0)
					{
						topIDs+=cacheRow["Flag"].ToString() + ",";
					}
				}
			}
			if (topIDs.Length>0)
			{
				topIDs=topIDs.Remove(topIDs.Length-1,1);
				object[][] sqlParams_top=new object[][]{new object[]{"@ThisFlag",DataType.SplitString,topIDs}};
				dt_t=query.query_multiline_DataTable("SELECT * FROM torralin_Thread WHERE ThreadID IN (" + topIDs + ")","ixdavan_ThreadGroups_Top",sqlParams_top);
			}
			if(listNormal)
			{	
				// The TopMode=0 condition keeps pinned threads out of the normal page, so they are
				// not listed twice. The Category clause is added only when a category is chosen,
				// but @Category is passed in every case.
				string sql_normal=query.DBHelper.SqlPagination(pSize,pc.ThisPage,"torralin_Thread t INNER JOIN torralin_ThreadIndex ti ON t.ThreadID=ti.ThreadID","t.*","ThreadIndexID",true,"t.TopMode=0 AND ti.BoardID=@BoardID"+((ShowCategory>0)?" AND ti.Category=@Category":""));
				object[][] sqlParams=new object[4][];
				sqlParams[0]=new object[]{"@PageSize",DataType.Integer,pSize};
				sqlParams[1]=new object[]{"@ThisPage",DataType.Integer,pc.ThisPage};
				sqlParams[2]=new object[]{"@BoardID",DataType.Integer,pc.ForumID};
				sqlParams[3]=new object[]{"@Category",DataType.Integer,ShowCategory};
				dt=query.query_multiline_DataTable(sql_normal,"ixdavan_ThreadGroups",sqlParams);
			}

			DataView dv=null;
			if (dt_t!=null && dt_t.Rows.Count>0)
			{
				// When normal threads are not listed, dt is still an empty table with no columns,
				// so it takes dt_t's schema before the pinned rows are copied in.
				if (!listNormal)
				{
					dt = dt_t.Clone();
				}
				dv = dt_t.DefaultView;
				if(ShowCategory>0)
				{
					// Pinned rows are narrowed to the chosen category so they match the filter on
					// the normal query.
					dv.RowFilter = "Category=" + ShowCategory;
				}
				foreach(DataRowView drv in dv)
				{
					DataRow row=dt.NewRow();
					// Values are copied into a new row because a DataRow cannot be added to a
					// second table.
					row.ItemArray=drv.Row.ItemArray;
					dt.Rows.Add(row);
				}
			}
			// pTotal starts from the number of pinned rows shown after filtering. dv stays null
			// when no pinned rows were loaded.
			if (dv!=null)
			{
				pTotal=dv.Count;
			}
			else
			{
				pTotal=0;
			}

			if (ShowCategory==0)
			{
				// Without a category, the non-pinned count comes from the board's counters. With a
				// category, SqlPagination's extra true argument yields a count query, and the
				// first value of its single-row result is parsed as an int.
				pTotal += pc.ForumThreadNum-pc.ForumTopNum;
			}
			else
			{
				string sql_top_total=query.DBHelper.SqlPagination(pSize,pc.ThisPage,"torralin_Thread t INNER JOIN torralin_ThreadIndex ti ON t.ThreadID=ti.ThreadID","t.*","ThreadIndexID",true,"t.TopMode=0 AND ti.BoardID=@BoardID"+((ShowCategory>0)?" AND ti.Category=@Category":""),true);
				object[][] sqlParams_total=new object[2][];
				sqlParams_total[0]=new object[]{"@BoardID",DataType.Integer,pc.ForumID};
				sqlParams_total[1]=new object[]{"@Category",DataType.Integer,ShowCategory};
				pTotal += int.Parse(query.query_single(sql_top_total,string.Empty,sqlParams_total)[0]);
			}

			// This is ceiling division: with pTotal=45 and pSize=20, the remainder is 5, so
			// (45-5)/20+1 gives 3 pages.
			if (pTotal % pSize == 0)
			{
				pCount = pTotal / pSize;
			}
			else
			{
				pCount = (pTotal - pTotal % pSize) / pSize + 1;
			}
			// Bounded is set when the page's starting offset does not exceed the total; for
			// example, page 3 of size 20 starts at 40, which is within 45.
			if (pTotal > 0 && (pc.ThisPage - 1) * pSize <= pTotal)
			{
				pc.Bounded=true;
			}
			
			pc.TotalCount = pTotal;
			pc.ThisCount = dt.Rows.Count;
			pc.TotalPage = pCount;
			
			pc.PageSize = pSize;
			return dt;
		}
		
		

		public DataTable getThreadLists(PageControl pc)
		{
			DataTable dt = new DataTable();
			Sql query=new SqlClient();


			// The total is the reply count plus one, covering the thread's first post.
			int pTotal = pc.ThreadRecount + 1;
			int pSize;
			int pCount = 1;

			pSize = Config.Instance.Const_Int[8];
			if (pc.PageSize > 0)
			{
				pSize = pc.PageSize;
			}
			
			string sql = "SELECT b.ID,b.Topic,b.Body,b.Author,b.AuthorIP,b.Adddate,u.Oicq,u.icq,u.msn,u.aim,u.yim,u.homepage,u.UserEmail,u.usertitle,u.face,u.addDate AS uAdddate,u.Article,u.reann,u.UserWealth,u.UserEP,u.UserCP,u.Sex,u.face_Width,u.face_Height,u.TitlePic,b.Emot,u.location,b.PostBuyUser,b.AuthorID,u.underwrite,b.SignFlag,u.lockuser,b.AuditFlag,b.Score,u.UserGroupID FROM " + pc.ThreadPostTable + " b INNER JOIN torralin_User u ON b.AuthorID=u.UserID WHERE b.ID IN (";

			if (pTotal % pSize == 0)
			{
				pCount = pTotal / pSize;
			}
			else
			{
				pCount = (pTotal - pTotal % pSize) / pSize + 1;
			}
			
			if (pTotal > 0 && (pc.ThisPage - 1) * pSize < pTotal)
			{				
				string[] s = pc.ThreadFlag.Split(',');
				string sql_s = "";

				int iTotalPage=(pc.ThisPage-1)*pSize;
				int i;
				// This takes up to pSize IDs starting at (ThisPage-1)*pSize. For "10,11,12,13,14"
				// with pSize 2, page 2 gives "12,13" with no comma after the page's last ID. Page
				// 3 gives "14" and stops at the end of the list.
				for (i = iTotalPage; i <=iTotalPage+pSize-1; i++)
				{					
					if (i > s.Length-1)
					{
						break; 
					}
					sql_s+=s[i];
					if (!(i==(pc.ThisPage-1)*pSize+pSize-1))
					{
						if(i==s.Length-1)
						{
							break;
						}
						else
						{
							sql_s += ",";
						}						
					}
					
				}

				
				object[][] sqlParams = new object[][]{new object[]{"@Table",DataType.SplitString,pc.ThreadPostTable},
													  new object[]{"@ThisFlag",DataType.SplitString,sql_s}
													 };
				dt = query.query_multiline_DataTable(sql + sql_s + ")","ixdavan_ThreadLists",sqlParams);
				// Bounded stays unset when the requested page starts past the last post. In that
				// case an empty table is returned.
				pc.Bounded=true;
			}

			pc.TotalCount = pTotal;
			pc.ThisCount = dt.Rows.Count;
			pc.TotalPage = pCount;
			pc.PageSize = pSize;
			return dt;
		}

		/// <summary>
		/// Uses the same paging slice as getThreadLists to fetch upload records for one page of
		/// posts. It does not update the PageControl's totals.
		/// </summary>
		public DataTable getThreadAttachments(PageControl pc)
		{
			DataTable dt = new DataTable();
			Sql query=new SqlClient();


			int pTotal = pc.ThreadRecount + 1;
			int pSize;

			pSize = Config.Instance.Const_Int[8];
			if (pc.PageSize > 0)
			{
				pSize = pc.PageSize;
			}
			string sql = "SELECT f.* FROM torralin_UpFile AS f INNER JOIN " + pc.ThreadPostTable + " AS b ON f.File_bbsID=b.ID WHERE b.ID IN (";
			int pPos=0;
			if (pTotal > 0 && (pc.ThisPage - 1) * pSize < pTotal)
			{
				string[] s = pc.ThreadFlag.Split(',');
				string strIDs = "";

				int i;
				pPos = (pc.ThisPage - 1) * pSize;
				for (i = pPos; i <=pPos+pSize-1; i++)
				{
					if (i > s.Length-1)
					{
						break;
					}
					strIDs += s[i];
					// A comma is appended only when the ID is neither the last in the list nor the
					// last on the page.
					if (!(i==s.Length-1))
					{
						if (i==pPos+pSize-1)
						{
							break;
						}
						else
						{
							strIDs += ",";
						}
					}
				}
				
				object[][] sqlParams = new object[][]{new object[]{"@Table",DataType.SplitString,pc.ThreadPostTable},new object[]{"@ThisFlag",DataType.SplitString,strIDs}};
				dt = query.query_multiline_DataTable(sql + strIDs + ")","ixdavan_ThreadAttachments",sqlParams);
			

				// The attachment rows are kept in the session under Attachments.
				kSession.setValue(kSession.cacheSession.Attachments, dt);
			}
			return dt;
		}
		/// <summary>
		/// Each condition is appended to str with " AND " only when str already has content. Flags
		/// set to "0" or "1" add a filter, and any other value adds nothing.
		/// </summary>
		public bool forumQuery(QueryTemplate Query_Template,string Query_TableName,string Query_Author,string Query_Keyword,string Query_Btype,string Query_Forum,string Query_Date,string Query_Mode,string Query_IsFav,string Query_IsHot,string Query_IsLock,string Query_IsVote,string Query_TopMode,string Query_IsRead,string Query_IsReply,string Query_Sort,string Query_Order)
		{
			string tableName;
			string tableFields;
			string sql_count;
			string sqlWhere="";
			string sqlSort;
			
			if (Query_TableName.Length==0)
			{
				// An empty table name falls back to the configured post table.
				tableName=Config.Instance.Const_String[24];
			}
			else
			{
				tableName=Query_TableName;
			}
			
			tableName="torralin_User u INNER JOIN ("+tableName+" b INNER JOIN (torralin_Thread t INNER JOIN torralin_Board f ON t.BoardID=f.BoardID) ON b.RootID=t.ThreadID) ON u.UserID=b.AuthorID";
			tableFields="b.RootID,b.ID,b.BoardID,b.Topic,b.Adddate,b.Author,b.AuthorID,b.Emot,f.BoardTitle,u.lockuser,t.PostTable,u.UserGroupID";
			string str="",strKeywordField="";
			if (Query_Author.Length>0)
			{
				// Single quotes are doubled because the author and keyword values are placed
				// inside quoted SQL literals.
				str+=((str.Length>0)?" AND ":"")+"b.Author='"+Query_Author.Replace("'","''")+"'";
			}
			if (Query_Keyword.Length>0)
			{
				string[] strtemp=new string[6];
				strtemp[0]=((str.Length>0)?" AND ":"");
				strtemp[1]="b.";
				// A Btype of "1" searches topics, and any other value searches bodies.
				strtemp[2]=(Query_Btype=="1")?"Topic":"Body";
				strtemp[3]=" LIKE '%";
				strtemp[4]=Query_Keyword.Replace("'","''");
				strtemp[5]="%'";
				strKeywordField=String.Concat(strtemp);
				str+=strKeywordField;
			}
			int forumID;
			// A forum condition is added only when the value parses as an integer.
			if (Query_Forum.Length>0 && int.TryParse(Query_Forum,out forumID))
			{
				str+=((str.Length>0)?" AND ":"")+"b.BoardID="+forumID;
			}
			int queryDays;
			if (int.TryParse(Query_Date,out queryDays))
			{
				str+=((str.Length>0)?" AND ":"")+new SqlClient().DBHelper.DATEDIFF("d","<"+queryDays,"b.Adddate","");
			}
			if (Query_Mode!="0")
			{
				// Mode "2" limits results to top-level posts and mode "3" to replies. Other modes
				// add no condition.
				if (Query_Mode=="2")
				{
					str+=((str.Length>0)?" AND ":"")+"b.ParentID=0";
				}
				if (Query_Mode=="3")
				{
					str+=((str.Length>0)?" AND ":"")+"b."+"ParentID>0";
				}
			}
			str+=(Query_IsFav=="0")?((str.Length>0)?" AND ":"")+"t.IsFav=0":((Query_IsFav=="1")?((str.Length>0)?" AND ":"")+"t.IsFav=1":"");
			if (Query_IsHot == "0")
			{
				// The hot threshold is a configured reply count: "0" selects threads below it, and
				// "1" selects threads at or above it.
				str+=((str.Length>0)?" AND ":"")+"t.Recount<"+Config.Instance.Const_Int[21];
			}
			else if (Query_IsHot == "1")
			{
				str+=((str.Length>0)?" AND ":"")+"t.Recount>="+Config.Instance.Const_Int[21];
			}
			str+=(Query_IsLock=="0")?((str.Length>0)?" AND ":"")+"t.IsLock=0":((Query_IsLock=="1")?((str.Length>0)?" AND ":"")+"t.IsLock=1":"");
			str+=(Query_IsVote=="0")?((str.Length>0)?" AND ":"")+"t.IsVote=0":((Query_IsVote=="1")?((str.Length>0)?" AND ":"")+"t.IsVote=1":"");
			if (Query_TopMode=="0"||Query_TopMode=="1"||Query_TopMode=="2"||Query_TopMode=="3")
			{
				str+=((str.Length>0)?" AND ":"")+"t.TopMode="+Query_TopMode;
			}
			if (Query_IsRead=="0"||Query_IsRead=="1")
			{
				str+=((str.Length>0)?" AND ":"")+((Query_IsRead=="1")?"t.Reads>0":"t.Reads=0");
			}
			if (Query_IsReply=="0"||Query_IsReply=="1")
			{
				str+=((str.Length>0)?" AND ":"")+((Query_IsReply=="1")?"t.Recount>0":"t.Recount=0");
			}
			if (str.Length==0)
			{
				// With no filter at all, the template is left untouched and false is returned.
				return false;
			}
			sqlWhere=str;
			// Sort "1", and any value not listed, orders by ID.
			if (Query_Sort=="1")
			{
				sqlSort="ID";
			}
			else
			{
				sqlSort = (Query_Sort=="2") ? "b.Topic" :
										((Query_Sort=="3") ? "t.Topic" :
									((Query_Sort=="4") ? "b.Author" :
								((Query_Sort=="5") ? "BoardTitle" : "ID" )));
			}


			Query_Template.SPQuery = "ixdavan_QUERY";
			Query_Template.SPCount = "ixdavan_QUERY_COUNT";

			Query_Template.PageSize = Config.Instance.Const_Int[7];
			// The query string alternates "|"-separated name$code$ markers with their values,
			// which String.Concat joins into one string. Order "2" becomes 1, and anything else
			// becomes 0.
			object[] _sqlParams = new object[14];
					
			_sqlParams[0]="@SqlTable$3$";
			_sqlParams[1]=tableName;
			_sqlParams[2]="|@SqlMeta$3$";
			_sqlParams[3]=tableFields;
			_sqlParams[4]="|@SqlWhere$3$";
			_sqlParams[5]=sqlWhere;
			_sqlParams[6]="|@PageSize$1$";
			_sqlParams[7]=Query_Template.PageSize;
			_sqlParams[8]="|@ThisPage$1$";
			_sqlParams[9]=Query_Template.ThisPage;
			_sqlParams[10]="|@SqlSort$3$";
			_sqlParams[11]=sqlSort;
			_sqlParams[12]="|@SqlOrder$1$";
			_sqlParams[13]=((Query_Order=="2")?1:0);

			Query_Template.PQuery = String.Concat(_sqlParams);

			// The count string carries only the table and the where clause, with no fields, paging
			// or sort.
			sql_count=String.Concat("@SqlTable$3$",tableName,"|@SqlWhere$3$",sqlWhere);

			Query_Template.PCount = sql_count;
			Query_Template.EnableViewState = false;

			// InitializeTemplate runs after all query properties are set, and IsActive is cleared
			// only afterwards.
			Query_Template.InitializeTemplate();
			Query_Template.IsActive = false;
			return true;
		}
	}
}
