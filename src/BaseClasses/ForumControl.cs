/*
 * Holds the forum, class, thread and post rows for the current page as string arrays and exposes
 * their columns as typed properties. While a row is not loaded, these properties return empty,
 * zero, false or null defaults. The parameterless constructor first reuses rows already stored in
 * kItem, then reads query-string values for any row still missing. Each string loader checks for a
 * positive integer and passes it to an int loader, which queries kCache or SqlProvider and fills
 * the array. When storeCache is true, the loader also writes the array to kItem and loads the
 * owning forum; a failed lookup calls Global._ERR_Page unless IgnoreErr is set.
 */
using System;
using System.Web;
using System.Data;
using ixdavan.Utility;

namespace ixdavan.BaseClasses
{
	public partial class ForumControl : UserControls
	{
		//Define private field & Property
		private string[] tableForumRow=null;
		/// <summary>
		/// Each of these arrays stays null until a loader fills it, and every getter checks for
		/// null first, so properties can be read before any lookup.
		/// </summary>
		private string[] tableClassRow=null;
		private string[] tableThreadRow=null;
		private string[] tablebbsRow=null;
		/// <summary>
		/// When true, a failed lookup leaves the matching array unchanged instead of calling
		/// Global._ERR_Page; the four-argument constructor sets it before loading anything.
		/// </summary>
		private bool _IgnoreErr=false;

		public bool IgnoreErr{
			set{_IgnoreErr=value;}
			get{return _IgnoreErr;}
		}
		/// <summary>
		/// Assigning loads the thread with storeCache false, so the row is not written to kItem and
		/// its forum is not loaded.
		/// </summary>
		public int ThreadID
		{
			get{
				return tableThreadRow==null?0:Convert.ToInt32(tableThreadRow[0]);
			}
			set{Sql_ThreadID(value,false);}
		}
		public string ThreadTopic
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[1];
			}
		}
		public string ThreadLastPost
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[13];
			}
		}
		/// <summary>
		/// Parses the Score column the thread queries place at index 14; returns null, not an empty
		/// score, when no thread is loaded.
		/// </summary>
		public Components.bbsScores ThreadScore
		{
			get{
				if(tableThreadRow==null)
					return null;
				else
					return Components.bbsScores.Parse(tableThreadRow[14]);
			}
		}
		/// <summary>
		/// A value that Global.IsInteger rejects yields 0 instead of throwing, unlike the getters
		/// that use Convert.ToInt32.
		/// </summary>
		public int ThreadCategory
		{
			get{
				return tableThreadRow!=null && Global.IsInteger(tableThreadRow[15])?int.Parse(tableThreadRow[15]):0;
			}
		}
		public string ThreadAdddate
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[16];
			}
		}
		public string ThreadLastreDate
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[17];
			}
		}
		public int ForumID
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[0]);
			}
			set{Sql_ForumID(value,false);}
		}
		public string ForumTitle
		{
			get{
				return tableForumRow==null?"":tableForumRow[1];
			}
		}
		public string ForumInfo
		{
			get{
				return tableForumRow==null?"":tableForumRow[2];
			}
		}
		public string ForumModerator
		{
			get{
				return tableForumRow==null?"":tableForumRow[3];
			}
		}
		public int ForumTodayNum
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[4]);
			}
		}
		/// <summary>
		/// Reads index 7, while the thread and reply counts read 5 and 6, so these positions must
		/// match the order in which Sql_ForumID stores the forum columns.
		/// </summary>
		public int ForumPostNum
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[7]);
			}
		}
		public int ForumThreadNum
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[5]);
			}
		}
		public int ForumReplayNum
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[6]);
			}
		}
		public int ClassID
		{
			get{
				return tableClassRow==null?0:Convert.ToInt32(tableClassRow[0]);
			}
			set{Sql_ClassID(value,false);}
		}
		public string ClassTitle
		{
			get{
				return tableClassRow==null?"":tableClassRow[1];
			}
		}
		public int bbsID
		{
			get{
				return tablebbsRow==null?0:Convert.ToInt32(tablebbsRow[0]);
			}
			set{Sql_bbsID(value,false);}
		}
		public int ThreadReads
		{
			get{
				return tableThreadRow==null?0:Convert.ToInt32(tableThreadRow[2]);
			}
		}
		public int ThreadRecount
		{
			get{
				return tableThreadRow==null?0:Convert.ToInt32(tableThreadRow[3]);
			}
		}
		public bool ThreadIsVote
		{
			get{
				return tableThreadRow==null?false:tableThreadRow[4]=="1";
			}
		}
		/// <summary>
		/// Falls back to Config.Instance.Const_String[24] when no thread is loaded, the same table
		/// name that the join query in Sql_bbsID uses.
		/// </summary>
		public string ThreadPostTable
		{
			get{
				return tableThreadRow==null?Config.Instance.Const_String[24]:tableThreadRow[5];
			}
		}
		public string ThreadFlag
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[6];
			}
		}
		public bool ForumIsClose
		{
			get{
				return tableForumRow==null?false:tableForumRow[9]=="1";
			}
		}
		public bool ForumIsLock
		{
			get{
				return tableForumRow==null?false:tableForumRow[17]=="1";
			}
		}
		public string ForumAccessTime
		{
			get{
				return tableForumRow==null?"":tableForumRow[18];
			}
		}
		public int ForumCID
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[10]);
			}
		}
		public bool ForumAllowViewThread
		{
			get{
				return tableForumRow==null?false:tableForumRow[11]=="1";
			}
		}
		public bool ForumAllowPostThread
		{
			get{
				if(tableForumRow==null)
					return false;
				else
					return tableForumRow[12]=="1";
			}
		}
		public bool ForumAllowPostReplay
		{
			get{
				return tableForumRow==null?false:tableForumRow[13]=="1";
			}
		}
		public bool ForumAllowPostVote
		{
			get{
				return tableForumRow==null?false:tableForumRow[14]=="1";
			}
		}
		/// <summary>
		/// Splitting an empty column gives a one-element array holding an empty string, whereas
		/// ForumAccessUserGID returns an empty array for empty input.
		/// </summary>
		public string[] ForumUploadType
		{
			get{
				return tableForumRow==null?new string[0]:tableForumRow[15].Split(new char[]{'|'});
			}
		}
		/// <summary>
		/// For example, "3|5" gives {"3","5"} and an empty column gives {}.
		/// </summary>
		public string[] ForumAccessUserGID
		{
			get{
				return tableForumRow==null?new string[0]:(tableForumRow[16].Length>0?tableForumRow[16].Split(new char[]{'|'}):new string[0]);
			}
		}
		public int ForumChild
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[8]);
			}
		}
		public int ForumTopNum
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[19]);
			}
		}
		public int ForumAuditMode
		{
			get{
				return tableForumRow==null?0:Convert.ToInt32(tableForumRow[20]);
			}
		}
		public string ForumLastAuthor
		{
			get{
				return tableForumRow==null?"":tableForumRow[21];
			}
		}
		public string ForumLastDate
		{
			get{
				return tableForumRow==null?"":tableForumRow[22];
			}
		}
		public string ForumLastData
		{
			get{
				return tableForumRow==null?"":tableForumRow[23];
			}
		}
		public string ForumLastUrl
		{
			get{
				return tableForumRow==null?"":tableForumRow[24];
			}
		}
		/// <summary>
		/// Splits on '|' like ForumAccessUserGID; an empty column yields an empty array.
		/// </summary>
		public string[] ForumAccessUserName
		{
			get{
				return tableForumRow==null?new string[0]:(tableForumRow[25].Length>0?tableForumRow[25].Split(new char[]{'|'}):new string[0]);
			}
		}
		public bool ForumAccessIsUA
		{
			get{
				return tableForumRow==null?false:tableForumRow[26]=="1";
			}
		}
		public string bbsTopic
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[1];
			}
		}
		public string bbsBody
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[2];
			}
		}
		public string bbsEmot
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[3];
			}
		}
		public string bbsAuthor
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[4];
			}
		}
		public string bbsAdddate
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[5];
			}
		}
		public string bbsPostBuyUser
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[6];
			}
		}
		public bool ThreadIsFav
		{
			get{
				bool f=false;
				if(tableThreadRow!=null)
					f=tableThreadRow[7]=="1";
				return f;
			}
		}
		public bool ThreadIsLock
		{
			get{
				return tableThreadRow==null?false:tableThreadRow[8]=="1";
			}
		}
		public string ThreadAuthor
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[9];
			}
		}
		public int ThreadAuthorID
		{
			get{
				return tableThreadRow==null?0:Convert.ToInt32(tableThreadRow[10]);
			}
		}
		public string ThreadAuthorIP
		{
			get{
				return tableThreadRow==null?"":tableThreadRow[11];
			}
		}
		public int ThreadTopMode
		{
			get{
				return tableThreadRow==null?0:Convert.ToInt32(tableThreadRow[12]);
			}
		}
		public bool bbsSignFlag
		{
			get{
				return tablebbsRow==null?false:tablebbsRow[9]=="1";
			}
		}
		public bool bbsSmsFlag
		{
			get{
				return tablebbsRow==null?false:tablebbsRow[8]=="1";
			}
		}
		public bool bbsEmailFlag
		{
			get{
				return tablebbsRow==null?false:tablebbsRow[7]=="1";
			}
		}
		public int bbsAuthorID
		{
			get{
				return tablebbsRow==null?0:Convert.ToInt32(tablebbsRow[10]);
			}
		}
		public string bbsAuthorIP
		{
			get{
				return tablebbsRow==null?"":tablebbsRow[11];
			}
		}
		public int bbsParentID
		{
			get{
				return tablebbsRow==null?0:Convert.ToInt32(tablebbsRow[12]);
			}
		}
		public bool bbsAuditFlag
		{
			get{
				return tablebbsRow==null?false:tablebbsRow[13]=="1";
			}
		}
		/// <summary>
		/// Index 14 of the post array holds the post's Score, copied from position 15 of the
		/// single-table query or 33 of the join, not its BoardID.
		/// </summary>
		public Components.bbsScores bbsScore
		{
			get{
				if(tablebbsRow==null)
					return null;
				else
					return Components.bbsScores.Parse(tablebbsRow[14]);
			}
		}
		/// <summary>
		/// True only when UserIsModerator holds and UserName exactly equals one '|'-separated
		/// entry. For example, "u1|u2" matches "u2" but not "U2". With no forum loaded, the list is
		/// a single empty entry.
		/// </summary>
		public bool UserIsThisModerator
		{
			get{
				string[] array;
				array=this.ForumModerator.Split(new char[]{'|'});
				for(int i=0;i<array.Length;i++){
					if(array[i]==UserName && UserIsModerator == true){
						return true;
					}
				}
				return false;
			}
		}
		//End Define

		//Define construction
		public string P_ForumID{
			// The assigned value is a query-string key name, not an id: the forum id is read from
			// Request.QueryString under that key and loaded with caching.
			set{Sql_ForumID(value);}
		}
		public string P_ClassID{
			set{Sql_ClassID(value);}
		}
		public string P_ThreadID{
			set{Sql_ThreadID(value);}
		}

		public string P_bbsID{
			set{Sql_bbsID(value);}
		}

		/// <summary>
		/// Builds the control from the kItem cache and the request's query string.
		/// </summary>
		public ForumControl()
		{
			// Rows stored in kItem by an earlier loader are reused, so later instances skip those
			// queries.
			if(kItem.getValue(kItem.cacheItem.Cache_Class)!=null)
				tableClassRow=(string[])kItem.getValue(kItem.cacheItem.Cache_Class);

			if(kItem.getValue(kItem.cacheItem.Cache_Forum)!=null)
				tableForumRow=(string[])kItem.getValue(kItem.cacheItem.Cache_Forum);

			if(kItem.getValue(kItem.cacheItem.Cache_Thread)!=null)
				tableThreadRow=(string[])kItem.getValue(kItem.cacheItem.Cache_Thread);

			if(kItem.getValue(kItem.cacheItem.Cache_bbs)!=null)
				tablebbsRow=(string[])kItem.getValue(kItem.cacheItem.Cache_bbs);

			// The forum loads before the thread because the View=Old/New thread queries filter by
			// ForumID; each loader runs only while its array is still null.
			if(tableForumRow==null)
				Sql_ForumID("ForumID");

			if(tableClassRow==null)
				Sql_ClassID("ClassID");

			if(tablebbsRow==null)
				Sql_bbsID("");

			// This runs after the bbs step, so a post loaded through the join query, which also
			// fills tableThreadRow, makes the thread query unnecessary.
			if(tableThreadRow==null)
				Sql_ThreadID("ThreadID");
		}

		/// <summary>
		/// Loads by explicit ids with IgnoreErr on and storeCache off, so nothing is written to
		/// kItem, no error page is shown and no forum is reloaded from a thread or post. A zero or
		/// negative id skips its lookup.
		/// </summary>
		public ForumControl(int forumID,int classID,int bbsID,int threadID){
			IgnoreErr=true;
			if(forumID>0){
				Sql_ForumID(forumID,false);
			}
			if(classID>0 && tableClassRow==null){
				Sql_ClassID(classID,false);
			}
			// The post loads before the thread; if it comes through the join, tableThreadRow is
			// filled and the threadID lookup below is skipped.
			if(bbsID>0){
				Sql_bbsID(bbsID,false);
			}
			if(threadID>0 && tableThreadRow==null){
				Sql_ThreadID(threadID,false);
			}
		}
		//End Construction

		//Define Method
		private void Sql_ForumID(string queryName){
			// Loads only a non-empty value that Global.IsInteger accepts and that is above zero.
			// For example, ?ForumID=12 loads forum 12, while ?ForumID=0 or ?ForumID=abc loads
			// nothing and raises no error.
			if(HttpContext.Current.Request.QueryString[queryName]!=null && HttpContext.Current.Request.QueryString[queryName].Length>0){
				if(Global.IsInteger(HttpContext.Current.Request.QueryString[queryName]) && Convert.ToInt32(HttpContext.Current.Request.QueryString[queryName])>0){
					Sql_ForumID(int.Parse(HttpContext.Current.Request.QueryString[queryName]));
				}
			}
		}
		private void Sql_ClassID(string queryName){
			if(HttpContext.Current.Request.QueryString[queryName]!=null && HttpContext.Current.Request.QueryString[queryName].Length>0){
				if(Global.IsInteger(HttpContext.Current.Request.QueryString[queryName]) && Convert.ToInt32(HttpContext.Current.Request.QueryString[queryName])>0){
					Sql_ClassID(int.Parse(HttpContext.Current.Request.QueryString[queryName]));
				}
			}
		}
		private void Sql_ThreadID(string queryName){
			if(HttpContext.Current.Request.QueryString[queryName]!=null && HttpContext.Current.Request.QueryString[queryName].Length>0){
				if(Global.IsInteger(HttpContext.Current.Request.QueryString[queryName]) && Convert.ToInt32(HttpContext.Current.Request.QueryString[queryName])>0){
					Sql_ThreadID(int.Parse(HttpContext.Current.Request.QueryString[queryName]));
				}
			}
		}
		private void Sql_bbsID(string queryName){
			if(HttpContext.Current.Request.QueryString[queryName]!=null){
				if(HttpContext.Current.Request.QueryString[queryName].Length>0){
					if(Global.IsInteger(HttpContext.Current.Request.QueryString[queryName]) && Convert.ToInt32(HttpContext.Current.Request.QueryString[queryName])>0){
						Sql_bbsID(int.Parse(HttpContext.Current.Request.QueryString[queryName]));
					}
				}
			}
		}

		/// <summary>
		/// The single-argument overloads always cache, so later instances can reuse the row from
		/// kItem.
		/// </summary>
		private void Sql_ForumID(int id){
			Sql_ForumID(id,true);
		}
		private void Sql_ClassID(int id){
			Sql_ClassID(id,true);
		}
		/// <summary>
		/// Looks the class up in the kCache class table instead of querying the database, and keeps
		/// only its first two columns, which ClassID and ClassTitle read back.
		/// </summary>
		private void Sql_ClassID(int id,bool storeCache){
			kCache t=kCache.Instance;
			DataRow r=t.searchRow(kCache.cacheTable.cacheClass,id,"","",false);
			if(r!=null){
				tableClassRow=new string[2];
				tableClassRow[0]=r[0].ToString();
				tableClassRow[1]=r[1].ToString();
				if(storeCache)
					kItem.setValue(kItem.cacheItem.Cache_Class,tableClassRow);
			}else{
				if(_IgnoreErr==false)
					Global._ERR_Page("<><><>"+kLang.Instance["ForumControl","ClassID_Err"]);
			}
		}
		private void Sql_ThreadID(int id){
			Sql_ThreadID(id,true);
		}
		/// <summary>
		/// Picks the query from the View query-string value: Old takes the nearest lower ThreadID,
		/// New the nearest higher, and anything else the exact id. The board filter applies only
		/// when ForumID is above zero. For example, with threads 4, 7 and 9 and id 7, Old yields 4
		/// and New yields 9.
		/// </summary>
		private void Sql_ThreadID(int ThreadID,bool storeCache){
			Sql _s;
			string[] rowInfo=new string[0];
			if(HttpContext.Current.Request.QueryString["View"]=="Old"){
				//query prev
				_s=SqlProvider.createInstance();
				rowInfo=_s.query_single("SELECT TOP 1 ThreadID,Topic,Reads,Recount,IsVote,PostTable,Flag,IsFav,IsLock,Author,AuthorID,AuthorIP,TopMode,LastPost,Score,Category,Adddate,LastreDate,BoardID FROM torralin_Thread WHERE " + (ForumID>0?"BoardID=@BoardID AND ":"") + "ThreadID<@ThreadID ORDER BY ThreadID DESC",new object[][]{
														new object[]{"@BoardID",(int)SqlType.Int,ForumID},
														new object[]{"@ThreadID",(int)SqlType.Int,ThreadID}},"ixdavan_ThreadID_Prev");
			}else if(HttpContext.Current.Request.QueryString["View"]=="New"){
				//query next
				_s=SqlProvider.createInstance();
				rowInfo=_s.query_single("SELECT TOP 1 ThreadID,Topic,Reads,Recount,IsVote,PostTable,Flag,IsFav,IsLock,Author,AuthorID,AuthorIP,TopMode,LastPost,Score,Category,Adddate,LastreDate,BoardID FROM torralin_Thread WHERE " + (ForumID>0?"BoardID=@BoardID AND ":"") + "ThreadID>@ThreadID ORDER BY ThreadID ASC",new object[][]{
														new object[]{"@BoardID",(int)SqlType.Int,ForumID},
														new object[]{"@ThreadID",(int)SqlType.Int,ThreadID}},"ixdavan_ThreadID_Next");
			}else{
				_s=SqlProvider.createInstance();
				rowInfo=_s.query_single("SELECT ThreadID,Topic,Reads,Recount,IsVote,PostTable,Flag,IsFav,IsLock,Author,AuthorID,AuthorIP,TopMode,LastPost,Score,Category,Adddate,LastreDate,BoardID FROM torralin_Thread WHERE ThreadID=@ThreadID",new object[][]{
														new object[]{"@ThreadID",(int)SqlType.Int,ThreadID}},"ixdavan_ThreadID");
			}
			// Copies the first 18 columns; column 18, BoardID, stays out of the array and is used
			// only to load the owning forum when caching.
			if(rowInfo.Length>0){
				tableThreadRow=new string[18];
				tableThreadRow[0]=rowInfo[0];
				tableThreadRow[1]=rowInfo[1];
				tableThreadRow[2]=rowInfo[2];
				tableThreadRow[3]=rowInfo[3];
				tableThreadRow[4]=rowInfo[4];
				tableThreadRow[5]=rowInfo[5];
				tableThreadRow[6]=rowInfo[6];
				tableThreadRow[7]=rowInfo[7];
				tableThreadRow[8]=rowInfo[8];
				tableThreadRow[9]=rowInfo[9];
				tableThreadRow[10]=rowInfo[10];
				tableThreadRow[11]=rowInfo[11];
				tableThreadRow[12]=rowInfo[12];
				tableThreadRow[13]=rowInfo[13];
				tableThreadRow[14]=rowInfo[14];
				tableThreadRow[15]=rowInfo[15];
				tableThreadRow[16]=rowInfo[16];
				tableThreadRow[17]=rowInfo[17];
				if(storeCache){
					kItem.setValue(kItem.cacheItem.Cache_Thread,tableThreadRow);
					// Loading the thread's board replaces any forum loaded earlier, so the forum
					// properties then describe the board the thread belongs to.
					Sql_ForumID(int.Parse(rowInfo[18]));
				}
			}else{
				if(_IgnoreErr==false)
					Global._ERR_Page("<><><>"+kLang.Instance["ForumControl","ThreadID_Err"]);
			}
		}
		private void Sql_bbsID(int id){
			Sql_bbsID(id,true);
		}
		/// <summary>
		/// Takes one of two paths. With a thread loaded, the post is read from that thread's post
		/// table and must belong to it through RootID. Otherwise, a join against the default post
		/// table loads the post and its thread together.
		/// </summary>
		private void Sql_bbsID(int id,bool storeCache){
			Sql _s;
			string[] rowInfo;
			if(tableThreadRow!=null){
				_s=SqlProvider.createInstance();
				rowInfo=_s.query_single("SELECT ID,Topic,Body,Emot,Author,Adddate,PostBuyUser,EmailFlag,SmsFlag,SignFlag,AuthorID,AuthorIP,ParentID,AuditFlag,BoardID,Score FROM "+ThreadPostTable+" WHERE RootID=@RootID AND ID=@ID",new object[][]{
												new object[]{"@Table",(int)SqlType.NVarChar,ThreadPostTable},
												new object[]{"@ID",(int)SqlType.Int,id},
												new object[]{"@RootID",(int)SqlType.Int,ThreadID}},"ixdavan_bbsID_Simple");
				if(rowInfo.Length>0){
					tablebbsRow=new string[15];
					tablebbsRow[0]=rowInfo[0];
					tablebbsRow[1]=rowInfo[1];
					tablebbsRow[2]=rowInfo[2];
					tablebbsRow[3]=rowInfo[3];
					tablebbsRow[4]=rowInfo[4];
					tablebbsRow[5]=rowInfo[5];
					tablebbsRow[6]=rowInfo[6];
					tablebbsRow[7]=rowInfo[7];
					tablebbsRow[8]=rowInfo[8];
					tablebbsRow[9]=rowInfo[9];
					tablebbsRow[10]=rowInfo[10];
					tablebbsRow[11]=rowInfo[11];
					tablebbsRow[12]=rowInfo[12];
					tablebbsRow[13]=rowInfo[13];
					// Index 14 takes column 15, Score; column 14, BoardID, is used only to load
					// the forum.
					tablebbsRow[14]=rowInfo[15];

					if(storeCache){
						kItem.setValue(kItem.cacheItem.Cache_bbs,tablebbsRow);
						Sql_ForumID(int.Parse(rowInfo[14]));
					}
				}else{
					if(_IgnoreErr==false)
						Global._ERR_Page("<><><>"+kLang.Instance["ForumControl","bbsID_Err"]);
				}
				// Returns even when no row matched, so the join path is never tried while a thread
				// is loaded.
				return;
			}
			_s=SqlProvider.createInstance();
			// One joined row carries both post and thread columns, and the code below scatters
			// them by position into the two arrays.
			rowInfo=_s.query_single("SELECT b.ID,b.RootID,t.Topic,t.Reads,t.Recount,t.IsVote,t.PostTable,t.Flag,b.Topic,b.Body,b.Emot,b.Author,b.Adddate,b.PostBuyUser,t.IsFav,t.IsLock,t.Author,b.EmailFlag,b.SmsFlag,b.SignFlag,b.AuthorID,b.AuthorIP,t.AuthorID,t.AuthorIP,b.ParentID,t.TopMode,b.AuditFlag,t.LastPost,t.Score,t.Category,t.Adddate,t.LastreDate,t.BoardID,b.Score FROM "+Config.Instance.Const_String[24]+" b INNER JOIN torralin_Thread t ON b.RootID=t.ThreadID WHERE ID=@ID",new object[][]{
											new object[]{"@Table",(int)SqlType.NVarChar,Config.Instance.Const_String[24]},
											new object[]{"@ID",(int)SqlType.Int,id}},"ixdavan_bbsID");
			// For example, rowInfo[1], b.RootID, becomes thread index 0 (ThreadID), and
			// rowInfo[8], b.Topic, becomes post index 1 (bbsTopic).
			if(rowInfo.Length>0){
				tablebbsRow=new string[15];
				tablebbsRow[0]=rowInfo[0];
				tablebbsRow[1]=rowInfo[8];
				tablebbsRow[2]=rowInfo[9];
				tablebbsRow[3]=rowInfo[10];
				tablebbsRow[4]=rowInfo[11];
				tablebbsRow[5]=rowInfo[12];
				tablebbsRow[6]=rowInfo[13];
				tablebbsRow[7]=rowInfo[17];
				tablebbsRow[8]=rowInfo[18];
				tablebbsRow[9]=rowInfo[19];
				tablebbsRow[10]=rowInfo[20];
				tablebbsRow[11]=rowInfo[21];
				tablebbsRow[12]=rowInfo[24];
				tablebbsRow[13]=rowInfo[26];
				tablebbsRow[14]=rowInfo[33];

				// Both arrays are replaced together, so afterwards ThreadID equals the post's
				// RootID.
				tableThreadRow=new string[18];
				tableThreadRow[0]=rowInfo[1];
				tableThreadRow[1]=rowInfo[2];
				tableThreadRow[2]=rowInfo[3];
				tableThreadRow[3]=rowInfo[4];
				tableThreadRow[4]=rowInfo[5];
				tableThreadRow[5]=rowInfo[6];
				tableThreadRow[6]=rowInfo[7];
				tableThreadRow[7]=rowInfo[14];
				tableThreadRow[8]=rowInfo[15];
				tableThreadRow[9]=rowInfo[16];
				tableThreadRow[10]=rowInfo[22];
				tableThreadRow[11]=rowInfo[23];
				tableThreadRow[12]=rowInfo[25];
				tableThreadRow[13]=rowInfo[27];
				tableThreadRow[14]=rowInfo[28];
				tableThreadRow[15]=rowInfo[29];
				tableThreadRow[16]=rowInfo[30];
				tableThreadRow[17]=rowInfo[31];

				// Both rows are cached so later instances reuse them; the forum is then loaded
				// from t.BoardID at position 32.
				if(storeCache){
					kItem.setValue(kItem.cacheItem.Cache_bbs,tablebbsRow);
					kItem.setValue(kItem.cacheItem.Cache_Thread,tableThreadRow);

					int r=int.Parse(rowInfo[32]);//底层的ForumID设为该文章的分类ID以供回复时验证版面是否允许回复

					Sql_ForumID(r);
				}
				return;
			}
			// Reached only when the join returned no row.
			if(_IgnoreErr==false)
				Global._ERR_Page("<><><>"+kLang.Instance["ForumControl","bbsID_Err"]);
		}
		//End Method
	}
}
