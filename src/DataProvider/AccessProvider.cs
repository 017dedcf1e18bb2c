/*
 * Builds DataTables for a board's thread list, one page of a thread's posts and those posts'
 * attachments, and prepares forum search queries, all through the Access implementation of Sql.
 * Each listing method reads paging input from a PageControl, runs its queries, and writes the
 * total, page count, row count and page size back onto that same PageControl, so callers should
 * read those values only after the call. Post and attachment pages are chosen by slicing the
 * comma-separated ID list in pc.ThreadFlag. The attachment table is also put into the session.
 * forumQuery runs no SQL itself; it only fills and initializes a QueryTemplate.
 */
using System;
using System.Data;
using ixdavan.Utility;
using ixdavan.DataProvider;
using ixdavan.BaseClasses;

namespace ixdavan.DataProvider
{
	/// <summary>
	/// Access数据库层实现。
	/// </summary>
	public class AccessProvider:IDataProvider
	{

		/// <summary>
		/// Only code in the same assembly can create an instance.
		/// </summary>
		internal AccessProvider()
		{
		}

		/// <summary>
		/// Returns one page of ordinary threads (TopMode=0) and appends pinned threads after them;
		/// pinned threads are looked up only on page 1.
		/// </summary>
		public DataTable getThreadGroups(PageControl pc,bool listTopAll,bool listTop,bool listNormal,string sort,string order)
		{
			DataTable dbtable = new DataTable();
			DataRow dbrow;
			DataView dbview = null;
			Sql dbsql = new Access();
			DataTable dt = null;
			object[][] SqlPara;

			int RecordCount=0;
			int PageCount=1;
			int PageSize=Config.Instance.Const_Int[4];
			if(pc.PageSize > 0) PageSize = pc.PageSize;

			string strThreadID = "";

			//如果列出主题级别的置顶
			if(listTopAll && pc.ThisPage == 1){
				// The pinned cache row under key 0 holds IDs that apply to every board; its Flag
				// text is appended with a trailing comma so the board's own list can follow it.
				dbrow = kCache.Instance.searchRow(kCache.cacheTable.cacheTop,0,"","",false);
				if(dbrow!=null){
					if(dbrow["Flag"].ToString().Length>0)
					{
						strThreadID+=dbrow["Flag"].ToString()+",";
					}
				}
			}

			//如果列出本版顶置帖
			if(listTop && pc.ThisPage == 1){
				//连接查询顶置帖
				dbrow = kCache.Instance.searchRow(kCache.cacheTable.cacheTop,pc.ForumID,"","",false);
				if(dbrow!=null){
					if(dbrow["Flag"].ToString().Length>0)
					{
						strThreadID+=dbrow["Flag"].ToString()+",";
					}
				}
			}

			//查询置顶帖
			if(strThreadID.Length>0){
				// Drops the last trailing comma, e.g. "5,9," becomes "5,9", and this text is
				// placed directly inside the IN (...) list.
				strThreadID = strThreadID.Remove(strThreadID.Length - 1,1);

				SqlPara = new object[1][];
				SqlPara[0] = new object[3];
				SqlPara[0][0] = "@ThisFlag";
				SqlPara[0][1] = (int)SqlType.NVarChar;
				SqlPara[0][2] = strThreadID;

				dt=dbsql.query_multiline_DataTable("SELECT * FROM torralin_Thread WHERE ThreadID IN ("+strThreadID+")","ixdavan_ThreadGroups_Top",SqlPara);
			}

			int ThisCategory=pc.getRequestID("CategoryID");

			//如果列出普通帖
			if(listNormal){
				// The category clause is added only for a positive category, and the @Category
				// parameter below is supplied either way.
				string Sql = dbsql.DBHelper.SqlPagination(PageSize,pc.ThisPage,"torralin_Thread t INNER JOIN torralin_ThreadIndex ti ON t.ThreadID=ti.ThreadID","t.*","ThreadIndexID",true,"t.TopMode=0 AND ti.BoardID=@BoardID"+(ThisCategory>0?" AND ti.Category=@Category":""));

				//生成结果集
				SqlPara = new object[4][];
				SqlPara[0] = new object[3];
				SqlPara[0][0] = "@PageSize";
				SqlPara[0][1] = (int)SqlType.Int;
				SqlPara[0][2] = PageSize;
				SqlPara[1] = new object[3];
				SqlPara[1][0] = "@ThisPage";
				SqlPara[1][1] = (int)SqlType.Int;
				SqlPara[1][2] = pc.ThisPage;
				SqlPara[2] = new object[3];
				SqlPara[2][0] = "@BoardID";
				SqlPara[2][1] = (int)SqlType.Int;
				SqlPara[2][2] = pc.ForumID;
				SqlPara[3] = new object[3];
				SqlPara[3][0] = "@Category";
				SqlPara[3][1] = (int)SqlType.Int;
				SqlPara[3][2] = ThisCategory;

				dbtable=dbsql.query_multiline_DataTable(Sql,"ixdavan_ThreadGroups",SqlPara);
			}

			//合并置顶帖
			if(dt!=null && dt.Rows.Count>0){
				// When ordinary threads were not loaded, dbtable is still a new table with no
				// columns, so it takes the pinned table's schema before any rows are copied in.
				if(!listNormal) dbtable = dt.Clone();
				dbview = dt.DefaultView;
				if(ThisCategory>0){
					// Pinned rows come from every category, so the view hides those outside the
					// requested one; only rows that pass the filter are copied and counted.
					dbview.RowFilter = "Category="+ThisCategory;
				}
				foreach(DataRowView drv in dbview){
					dbrow = dbtable.NewRow();
					dbrow.ItemArray = drv.Row.ItemArray;
					dbtable.Rows.Add(dbrow);
				}
			}

			//取得记录总数
			RecordCount = dbview==null?0:dbview.Count;
			// A category filter needs a real count query (the final true asks SqlPagination for a
			// count form) whose first returned value is parsed as an integer. Without a category,
			// the board's cached totals are used: thread count minus pinned count.
			if(ThisCategory!=0){
				string Sql = dbsql.DBHelper.SqlPagination(PageSize,pc.ThisPage,"torralin_Thread t INNER JOIN torralin_ThreadIndex ti ON t.ThreadID=ti.ThreadID","t.*","ThreadIndexID",true,"t.TopMode=0 AND ti.BoardID=@BoardID"+(ThisCategory>0?" AND ti.Category=@Category":""),true);

				SqlPara = new object[2][];
				SqlPara[0] = new object[3];
				SqlPara[0][0] = "@BoardID";
				SqlPara[0][1] = (int)SqlType.Int;
				SqlPara[0][2] = pc.ForumID;
				SqlPara[1] = new object[3];
				SqlPara[1][0] = "@Category";
				SqlPara[1][1] = (int)SqlType.Int;
				SqlPara[1][2] = ThisCategory;

				string[] ds = dbsql.query_single(Sql,string.Empty,SqlPara);
				RecordCount+=int.Parse(ds[0]);
			}else{
				RecordCount += pc.ForumThreadNum - pc.ForumTopNum;
			}

			// Rounds the page count up, e.g. 45 records at 20 per page gives 2 remainder 5, so 3
			// pages, while 40 gives exactly 2.
			if(RecordCount % PageSize == 0){
				PageCount = RecordCount / PageSize;
			}else{
				PageCount = RecordCount / PageSize + 1;
			}
		
			//设置有效页
			if(RecordCount > 0){
				// Bounded is set only here and is left unchanged when the page starts beyond the
				// total.
				if((pc.ThisPage-1)*PageSize <= RecordCount){
					pc.Bounded = true;
				}			
			}

			// These write-backs happen on every path, including when no query ran.
			pc.TotalCount = RecordCount;
			pc.ThisCount = dbtable.Rows.Count;
			pc.TotalPage = PageCount;
			pc.PageSize = PageSize;

			return dbtable;
		}


		/// <summary>
		/// Returns the posts of one thread page, with author profile columns joined from the user
		/// table.
		/// </summary>
		public DataTable getThreadLists(PageControl pc)
		{
			DataTable dbtable = new DataTable();
			Sql dbsql = new Access();
			int RecordCount;
			int PageSize;
			int PageCount;

			//取得记录总数
			RecordCount = pc.ThreadRecount+1;
			PageCount = 1;

			PageSize = Config.Instance.Const_Int[8];
			if(pc.PageSize > 0) PageSize = pc.PageSize;

			string[] FlagList = pc.ThreadFlag.Split(',');
			string strFlag = "";
			// Takes at most PageSize IDs starting at index (ThisPage-1)*PageSize, with commas only
			// between them. E.g. ThreadFlag "11,12,13", page size 2, page 2 starts at index 2 and
			// gives "13"; page 1 gives "11,12".
			for(int pflag=(pc.ThisPage-1)*PageSize; pflag<(pc.ThisPage-1)*PageSize+PageSize; pflag++){
				if(pflag>FlagList.Length-1){
					break;
				}else{
					strFlag+=FlagList[pflag];
					if(pflag != FlagList.Length-1 && pflag != (pc.ThisPage-1)*PageSize + PageSize -1){
						strFlag+=",";
					}
				}
			}

			if(RecordCount % PageSize == 0){
				PageCount = RecordCount / PageSize;
			}else{
				PageCount = RecordCount / PageSize + 1;
			}

			//设置有效页
			if(RecordCount > 0){
				// The query runs only when the page starts before the last record; otherwise an
				// empty table is returned and Bounded is not set.
				if((pc.ThisPage-1)*PageSize < RecordCount){
					//生成结果集
					string Sql = "SELECT b.ID,b.Topic,b.Body,b.Author,b.AuthorIP,b.Adddate,u.Oicq,u.icq,u.msn,u.aim,u.yim,u.homepage,u.UserEmail,u.usertitle,u.face,u.addDate AS uAdddate,u.Article,u.reann,u.UserWealth,u.UserEP,u.UserCP,u.Sex,u.face_Width,u.face_Height,u.TitlePic,b.Emot,u.location,b.PostBuyUser,b.AuthorID,u.underwrite,b.SignFlag,u.lockuser,b.AuditFlag,b.Score,u.UserGroupID FROM "+pc.ThreadPostTable+" b INNER JOIN torralin_User u ON b.AuthorID=u.UserID WHERE b.ID IN ("+strFlag+")";

					object[][] SqlPara = new object[2][];
					SqlPara[0] = new object[3];
					SqlPara[0][0] = "@Table";
					SqlPara[0][1] = (int)SqlType.NVarChar;
					SqlPara[0][2] = pc.ThreadPostTable;
					SqlPara[1] = new object[3];
					SqlPara[1][0] = "@ThisFlag";
					SqlPara[1][1] = (int)SqlType.NVarChar;
					SqlPara[1][2] = strFlag;

					dbtable = dbsql.query_multiline_DataTable(Sql,"ixdavan_ThreadLists",SqlPara);
					pc.Bounded = true;
				}			
			}

			pc.TotalCount = RecordCount;
			pc.ThisCount = dbtable.Rows.Count;
			pc.TotalPage = PageCount;
			pc.PageSize = PageSize;

			return dbtable;
		}

		/// <summary>
		/// Returns the uploaded files linked to the posts on the current page, using the same ID
		/// slicing as getThreadLists.
		/// </summary>
		public DataTable getThreadAttachments(PageControl pc)
		{
			DataTable dbtable = new DataTable();
			Sql dbsql = new Access();

			//取出浏览帖子
			int RecordCount = pc.ThreadRecount;

			//计算本页显示记录
			int PageSize;
			int ThisPage;

			RecordCount = RecordCount+1;
			PageSize = Config.Instance.Const_Int[8];
			if(pc.PageSize > 0) PageSize = pc.PageSize;
			ThisPage = pc.ThisPage;
		
			//设置有效页
			if(RecordCount <= 0 || (ThisPage-1)*PageSize >= RecordCount){
				return dbtable;
			}

			
			string[] FlagList = pc.ThreadFlag.Split(',');
			string strFlag = "";
			for(int pflag=(pc.ThisPage-1)*PageSize; pflag<(pc.ThisPage-1)*PageSize+PageSize; pflag++){
				if(pflag>FlagList.Length-1){
					break;
				}else{
					strFlag+=FlagList[pflag];
					if(pflag != FlagList.Length-1 && pflag != (pc.ThisPage-1)*PageSize + PageSize -1){
						strFlag+=",";
					}
				}
			}


			//生成结果集
			string strSql = "SELECT f.* FROM torralin_UpFile AS f INNER JOIN "+pc.ThreadPostTable+" AS b ON f.File_bbsID=b.ID WHERE b.ID IN ("+strFlag+")";

			object[][] SqlPara = new object[2][];
			SqlPara[0] = new object[3];
			SqlPara[0][0] = "@Table";
			SqlPara[0][1] = (int)SqlType.NVarChar;
			SqlPara[0][2] = pc.ThreadPostTable;
			SqlPara[1] = new object[3];
			SqlPara[1][0] = "@ThisFlag";
			SqlPara[1][1] = (int)SqlType.NVarChar;
			SqlPara[1][2] = strFlag;

			// Joins files to posts by File_bbsID, so posts without files contribute no rows.
			dbtable = dbsql.query_multiline_DataTable(strSql,"ixdavan_ThreadAttachments",SqlPara);

			//保存当前帖子的文件数组
			kSession.setValue(kSession.cacheSession.Attachments, dbtable);

			return dbtable;
		}

		/// <summary>
		/// Builds a WHERE clause by joining each supplied filter with AND, returns false when no
		/// filter applies, and otherwise fills the template with page or sort SQL plus a count
		/// query.
		/// </summary>
		public bool forumQuery(QueryTemplate Query_Template,string Query_TableName,string Query_Author,string Query_Keyword,string Query_Btype,string Query_Forum,string Query_Date,string Query_Mode,string Query_IsFav,string Query_IsHot,string Query_IsLock,string Query_IsVote,string Query_TopMode,string Query_IsRead,string Query_IsReply,string Query_Sort,string Query_Order)
		{
			// An empty table name falls back to the configured default post table.
			string sqlFrom = "torralin_User u INNER JOIN ("+((Query_TableName.Length>0)?Query_TableName:Config.Instance.Const_String[24])+" b INNER JOIN (torralin_Thread t INNER JOIN torralin_Board f ON t.BoardID=f.BoardID) ON b.RootID=t.ThreadID) ON u.UserID=b.AuthorID";
			string sqlFields = "b.RootID,b.ID,b.BoardID,b.Topic,b.Adddate,b.Author,b.AuthorID,b.Emot,f.BoardTitle,u.lockuser,t.PostTable,u.UserGroupID"; //字段列表


			//查询表达式
			string Sql = string.Empty;
			// Single quotes are doubled in the text values that are placed directly into the SQL.
			if(Query_Author.Length>0) Sql = "b.Author='"+Query_Author.Replace("'","''")+"'";
			if(Query_Keyword.Length>0)
			{
				Sql+= (Sql.Length==0?"":" AND ")+"b."+((Query_Btype=="1")?"Topic":"Body")+" LIKE '%"+Query_Keyword.Replace("'","''")+"%'";
			}
			int ForumID;
			// A forum value is used only when it parses as an integer; anything else is ignored.
			if(Query_Forum.Length>0 && int.TryParse(Query_Forum,out ForumID))
			{
				Sql+= (Sql.Length==0?"":" AND ")+"b.BoardID="+ForumID;
			}
			int QueryDays;
			// The parsed day count goes to the helper with a "<" prefix, comparing against
			// b.Adddate.
			if(int.TryParse(Query_Date,out QueryDays))
				Sql+= (Sql.Length==0?"":" AND ")+(new Access()).DBHelper.DATEDIFF("d","<"+QueryDays,"b.Adddate","");
			
			// In this switch and the ones below, any value not listed adds no clause.
			switch(Query_Mode)
			{
				case "1": //不限制
					break;
				case "2": //主题
					Sql+= (Sql.Length==0?"":" AND ")+"b.ParentID=0";
					break;
				case "3": //回复
					Sql+= (Sql.Length==0?"":" AND ")+"b.ParentID>0";
					break;
			}

			switch(Query_IsFav)
			{
				case "1": //精华
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsFav=1";
					break;
				case "0": //非精华
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsFav=0";
					break;
			}
		
			switch(Query_IsHot)
			{
				case "1": //热门贴
					// The hot threshold is the configured reply count Const_Int[21]; "1" means at
					// or above it and "0" below it.
					Sql+= (Sql.Length==0?"":" AND ")+"t.Recount>="+Config.Instance.Const_Int[21];
					break;
				case "0": //冷贴
					Sql+= (Sql.Length==0?"":" AND ")+"t.Recount<"+Config.Instance.Const_Int[21];
					break;
				default: //不限制
					break;
			}

			switch(Query_IsLock)
			{
				case "1": //锁贴
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsLock=1";
					break;
				case "0": //未锁贴
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsLock=0";
					break;
				default: //不限制
					break;
			}

			switch(Query_IsVote)
			{
				case "1": //投票
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsVote=1";
					break;
				case "0": 
					Sql+= (Sql.Length==0?"":" AND ")+"t.IsVote=0";
					break;
				default: //不限制
					break;
			}

			switch(Query_TopMode)
			{
				case "0":
					Sql+= (Sql.Length==0?"":" AND ")+"t.TopMode=0";
					break;
				case "1":
					Sql+= (Sql.Length==0?"":" AND ")+"t.TopMode=1";
					break;
				case "2":
					Sql+= (Sql.Length==0?"":" AND ")+"t.TopMode=2";
					break;
				case "3":
					Sql+= (Sql.Length==0?"":" AND ")+"t.TopMode=3";
					break;
			}

			switch(Query_IsRead)
			{
				case "0": //未读帖
					Sql+= (Sql.Length==0?"":" AND ")+"t.Reads=0";
					break;
				case "1": //已读帖
					Sql+= (Sql.Length==0?"":" AND ")+"t.Reads>0";
					break;
			}

			if(Query_IsReply=="1"){
				Sql+= (Sql.Length==0?"":" AND ")+"t.Recount>0";
			}else if(Query_IsReply=="0"){
				Sql+= (Sql.Length==0?"":" AND ")+"t.Recount=0";
			}

			//没有查询条件
			if(Sql.Length==0) return false;

			//排序字段
			string SqlOrder;
			switch(Query_Sort)
			{
				case "1":
					SqlOrder = "ID";
					break;
				case "2":
					SqlOrder = "b.Topic";
					break;
				case "3":
					SqlOrder = "t.Topic";
					break;
				case "4":
					SqlOrder = "b.Author";
					break;
				case "5":
					SqlOrder = "BoardTitle";
					break;
				default:
					SqlOrder = "ID";
					break;
			}

			Query_Template.PageSize = Config.Instance.Const_Int[7];
			// Sorting by ID uses the paging path: Sql holds a pipe-separated spec of from, fields,
			// order field, a descending flag and the WHERE text. Other sorts get a complete SELECT
			// with ORDER BY. An order value of "2" means descending.
			if(SqlOrder == "ID"){
				Query_Template.IsPagination = true;
				Query_Template.Sql = sqlFrom+"|"+sqlFields+"|"+SqlOrder+"|"+((Query_Order=="2")?"true":"false")+"|"+Sql;
			}else{
				Query_Template.Sql = "SELECT "+sqlFields+" FROM "+sqlFrom+((Sql=="")?"":" WHERE "+Sql)+" ORDER BY "+SqlOrder+((Query_Order=="2")?" DESC":"");
			}

			//生成语句
			Query_Template.SqlCount = "SELECT COUNT(*) FROM "+sqlFrom+((Sql=="")?"":" WHERE "+Sql);

			// Properties are set before InitializeTemplate, and IsActive is cleared only after it.
			Query_Template.EnableViewState = false;
			Query_Template.InitializeTemplate();
			Query_Template.IsActive = false;
			return true;
		}

	}
}
