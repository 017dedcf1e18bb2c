/*
 * Handles the post form submit and either updates an existing post (edit) or inserts a new thread
 * and/or post. Inside one db transaction it then updates the thread, thread index, vote, user,
 * board and forum-wide counters. After the commit the same numbers are copied into kCache, the
 * Config.Instance arrays and FC, so later requests see them without reloading. savePostFiles ties
 * attachments to the post and may set thumbImage, which the thread updates store as FilePic, so it
 * runs before them. Both the edit and the new-post paths end in redirectPost, and sendReplayNotice
 * runs only for replies to another user's topic.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.Utility;


namespace ixdavan
{
	public partial class ForumPost
	{
		/// <summary>
		/// 提交帖子：发表主题(含投票)、回复、引用回复、编辑帖子
		/// </summary>
		private void submit_Click(object sender, EventArgs e)
		{
			//提交验证(主题、内容、投票、验证码)
			checkVotePostNull();
			// The extra check runs only when the edited post is the thread's first post; new posts
			// and edited replies skip it.
			if (editPostID > 0 && editPostID == topicPostID)
			{
				checkPostBodyTopicNull();
			}

			// A zero ForumID stops here with the error page, before any database write.
			if (FC.ForumID == 0)
			{
				Global._ERR_Page("<><><>" + kLang.Instance["ForumControl", "ForumID_Err"]);
				return;
			}

			//投票设置
			bool addVote = (threadID == 0 && isVote);
			// These defaults are only replaced for a new thread with voting on, and the vote
			// insert below is guarded by the same addVote, so otherwise they are never stored.
			string V_Setting = "";
			string V_Content = "";
			DateTime V_OverTime = DateTime.Now;
			if (addVote)
			{
				getVoteSetting(ref V_Setting, ref V_Content, ref V_OverTime);
			}

			// now is taken once and reused for every date column and the day comparisons, so
			// thread, post, user and board dates match; nowText is the text form kept in LastPost
			// strings and FC.
			DateTime now = DateTime.Now;
			string nowText = Global.NowTimeCommon();

			//主题(标题颜色)
			string topic = Post_Topic.Text.Trim();
			// The colour wrap needs a non-empty title, the styled-title right and a chosen colour;
			// e.g. 'Hello' with 'red' becomes '[color=red]Hello[/color]'.
			if (topic.Length > 0 && FC.UserAllowPostSTopic && Post_Topic_Css.SelectedValue.Length > 0)
			{
				topic = "[color=" + Post_Topic_Css.SelectedValue + "]" + topic + "[/color]";
			}

			//编辑信息
			if (editPostID > 0)
			{
				// The edit mark is appended to the control before Text is read, so the saved body
				// ends with '[edit]name|time[/edit]'.
				Post_Body.AppendHtml("\r\n[edit]" + FC.UserName + "|" + nowText + "[/edit]");
			}
			string body = Post_Body.Text.Trim();

			//回复通知：1邮件 2短信 3邮件和短信
			string replay = Post_Flag_Replay.SelectedValue;
			// '1' gives email only, '2' SMS only, '3' both, any other value neither.
			int emailFlag = (replay == "1" || replay == "3") ? 1 : 0;
			int smsFlag = (replay == "2" || replay == "3") ? 1 : 0;
			int signFlag = Post_Flag_Showsign.Checked ? 1 : 0;
			string emot = Post_Emot.SelectedValue;
			// A non-integer category value falls back to 0.
			int category = Global.IsInteger(Post_Category.SelectedValue) ? int.Parse(Post_Category.SelectedValue) : 0;
			int auditLock = getAuditLock();

			int forumID = FC.ForumID;
			// A new thread uses the post table named by Const_String[24]; a reply uses the table
			// its thread already records.
			string postTable = (threadID == 0) ? Config.Instance.Const_String[24] : FC.ThreadPostTable;
			int postID;
			string flag;

			// RedirectPageErr holds the Post_Err text while the transaction runs and is set back
			// to empty after the main commit below.
			db.RedirectPageErr = this["Post_Err"];
			db.BeginTrans();

			#region 编辑帖子
			if (editPostID > 0)
			{
				postID = editPostID;
				flag = FC.ThreadFlag;
				// When FC.bbsAuditFlag is set, an edited post goes back to auditLock 1, which also
				// makes redirectPost go to the board page.
				if (FC.bbsAuditFlag) auditLock = 1;

				db.query_none("UPDATE " + postTable + " SET Topic=@Topic,Body=@Body,EmailFlag=@EmailFlag,SmsFlag=@SmsFlag,SignFlag=@SignFlag,Emot=@Emot,Length=@Length,AuditFlag=@AuditFlag WHERE ID=@ID", new object[][]{
					new object[]{"@Table",(int)SqlType.NVarChar,postTable},
					new object[]{"@Topic",(int)SqlType.NVarChar,topic},
					new object[]{"@Body",(int)SqlType.NText,body},
					new object[]{"@EmailFlag",(int)SqlType.Int,emailFlag},
					new object[]{"@SmsFlag",(int)SqlType.Int,smsFlag},
					new object[]{"@SignFlag",(int)SqlType.Int,signFlag},
					new object[]{"@Emot",(int)SqlType.NVarChar,emot},
					new object[]{"@Length",(int)SqlType.Int,Global.ChkStrLength(body)},
					new object[]{"@AuditFlag",(int)SqlType.Int,auditLock},
					new object[]{"@ID",(int)SqlType.Int,postID}}, "ixdavan_PostEditbbsUpdate");

				// Runs before the thread update so that thumbImage, which savePostFiles may fill,
				// can be written as the thread's FilePic.
				savePostFiles(postID, postTable, body);

				//编辑主题帖时同时更新主题
				if (postID == topicPostID)
				{
					// Only editing the first post carries title, emoticon, category and thumbnail
					// over to the thread row and the category to the index row.
					db.query_none("UPDATE torralin_Thread SET Topic=@Topic,Emot=@Emot,Category=@Category,FilePic=@FilePic WHERE ThreadID=@ThreadID", new object[][]{
						new object[]{"@Topic",(int)SqlType.NVarChar,topic},
						new object[]{"@Emot",(int)SqlType.NVarChar,emot},
						new object[]{"@Category",(int)SqlType.Int,category},
						new object[]{"@FilePic",(int)SqlType.NVarChar,thumbImage},
						new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostEditThreadUpdate");

					db.query_none("UPDATE torralin_ThreadIndex SET Category=@Category WHERE ThreadID=@ThreadID", new object[][]{
						new object[]{"@Category",(int)SqlType.Int,category},
						new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostEditIndexUpdate");
				}

				// An edit commits and redirects here; no counters or caches change for it.
				db.CommitTrans();
				redirectPost(postID, flag, postTable, auditLock);
				return;
			}
			#endregion

			#region 新主题
			// threadID 0 marks a new thread; for a reply it already holds the thread's ID.
			bool isTopic = (threadID == 0);
			if (isTopic)
			{
				// The thread starts with zero reads and replies and empty LastPost and FilePic;
				// those two are filled in after the first post exists, because the last-post URL
				// needs its ID.
				db.query_none("INSERT INTO torralin_Thread(BoardID,Topic,Reads,Recount,IsVote,PostTable,IsFav,IsLock,Author,AuthorID,AuthorIP,TopMode,LastPost,Score,Category,Adddate,LastreDate,Emot,VoteTotal,FilePic) VALUES(@BoardID,@Topic,@Reads,@Recount,@IsVote,@PostTable,@IsFav,@IsLock,@Author,@AuthorID,@AuthorIP,@TopMode,@LastPost,@Score,@Category,@Adddate,@LastreDate,@Emot,@VoteTotal,@FilePic)", new object[][]{
					new object[]{"@BoardID",(int)SqlType.Int,forumID},
					new object[]{"@Topic",(int)SqlType.NVarChar,topic},
					new object[]{"@Reads",(int)SqlType.Int,0},
					new object[]{"@Recount",(int)SqlType.Int,0},
					new object[]{"@IsVote",(int)SqlType.Int,addVote ? 1 : 0},
					new object[]{"@PostTable",(int)SqlType.NVarChar,postTable},
					new object[]{"@IsFav",(int)SqlType.Int,0},
					new object[]{"@IsLock",(int)SqlType.Int,0},
					new object[]{"@Author",(int)SqlType.NVarChar,FC.UserName},
					new object[]{"@AuthorID",(int)SqlType.Int,FC.UserID},
					new object[]{"@AuthorIP",(int)SqlType.NVarChar,Global.UserIP()},
					new object[]{"@TopMode",(int)SqlType.Int,0},
					new object[]{"@LastPost",(int)SqlType.NVarChar,""},
					new object[]{"@Score",(int)SqlType.NVarChar,""},
					new object[]{"@Category",(int)SqlType.Int,category},
					new object[]{"@Adddate",(int)SqlType.DateTime,now},
					new object[]{"@LastreDate",(int)SqlType.DateTime,now},
					new object[]{"@Emot",(int)SqlType.NVarChar,emot},
					new object[]{"@VoteTotal",(int)SqlType.Int,0},
					new object[]{"@FilePic",(int)SqlType.NVarChar,""}}, "ixdavan_PostAddThread");

				// The new ThreadID is read back as this author's newest thread, inside the same
				// transaction, and becomes the post's RootID and the key of the index and vote
				// rows.
				threadID = int.Parse(db.query_single("SELECT TOP 1 ThreadID FROM torralin_Thread WHERE AuthorID=@AuthorID ORDER BY ThreadID DESC", new object[][]{
					new object[]{"@AuthorID",(int)SqlType.Int,FC.UserID}}, "ixdavan_PostThreadID")[0]);
			}
			#endregion

			#region 帖子
			// ParentID is 0 for a first post; a reply points at the quoted post when quoting, else
			// at the topic's first post. bbsDeleteModule and bbsMoveModule tell topics from
			// replies by this 0 versus positive ParentID.
			db.query_none("INSERT INTO " + postTable + "(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Adddate,EmailFlag,SmsFlag,SignFlag,Emot,PostBuyUser,Length,Flag,AuditFlag,Score) VALUES(@BoardID,@ParentID,@RootID,@Topic,@Body,@Author,@AuthorID,@AuthorIP,@Adddate,@EmailFlag,@SmsFlag,@SignFlag,@Emot,@PostBuyUser,@Length,@Flag,@AuditFlag,@Score)", new object[][]{
				new object[]{"@Table",(int)SqlType.NVarChar,postTable},
				new object[]{"@BoardID",(int)SqlType.Int,forumID},
				new object[]{"@ParentID",(int)SqlType.Int,isTopic ? 0 : (quotePostID > 0 ? quotePostID : topicPostID)},
				new object[]{"@RootID",(int)SqlType.Int,threadID},
				new object[]{"@Topic",(int)SqlType.NVarChar,topic},
				new object[]{"@Body",(int)SqlType.NText,body},
				new object[]{"@Author",(int)SqlType.NVarChar,FC.UserName},
				new object[]{"@AuthorID",(int)SqlType.Int,FC.UserID},
				new object[]{"@AuthorIP",(int)SqlType.NVarChar,Global.UserIP()},
				new object[]{"@Adddate",(int)SqlType.DateTime,now},
				new object[]{"@EmailFlag",(int)SqlType.Int,emailFlag},
				new object[]{"@SmsFlag",(int)SqlType.Int,smsFlag},
				new object[]{"@SignFlag",(int)SqlType.Int,signFlag},
				new object[]{"@Emot",(int)SqlType.NVarChar,emot},
				new object[]{"@PostBuyUser",(int)SqlType.NText,""},
				new object[]{"@Length",(int)SqlType.Int,Global.ChkStrLength(body)},
				new object[]{"@Flag",(int)SqlType.Int,nextFloor},
				new object[]{"@AuditFlag",(int)SqlType.Int,auditLock},
				new object[]{"@Score",(int)SqlType.NVarChar,""}}, "ixdavan_PostAddbbs");

			// The post ID is read back the same way, as the author's newest row in postTable.
			postID = int.Parse(db.query_single("SELECT TOP 1 ID FROM " + postTable + " WHERE AuthorID=@AuthorID ORDER BY ID DESC", new object[][]{
				new object[]{"@Table",(int)SqlType.NVarChar,postTable},
				new object[]{"@AuthorID",(int)SqlType.Int,FC.UserID}}, "ixdavan_PostbbsID")[0]);

			savePostFiles(postID, postTable, body);
			#endregion

			//最后发表：作者$时间$主题$地址
			string threadTopic = isTopic ? topic : FC.ThreadTopic;
			// flag is the thread's comma-separated post ID list: a new thread starts with its own
			// ID, a reply appends, e.g. '101,205' plus 230 gives '101,205,230'.
			flag = isTopic ? postID.ToString() : FC.ThreadFlag + "," + postID;
			// lastPost is 'author$time$topic$url'; '$' is stripped from the name and topic so they
			// add no extra fields to the Split('$') done for the cache.
			string lastPost = FC.UserName.Replace("$", "") + "$" + nowText + "$"
				+ Global.ReplaceBadWord(kCode.R_color.Replace(threadTopic, "${text}")).Replace("$", "") + "$"
				+ Global.Forum_URL(postID, threadID, forumID, flag, "Page", postTable);

			#region 主题及索引
			if (isTopic)
			{
				// Now that the post ID is known, the new thread gets its flag list, last post and
				// thumbnail, and an index row with IsHide 0.
				db.query_none("UPDATE torralin_Thread SET Flag=@Flag,LastPost=@LastPost,FilePic=@FilePic WHERE ThreadID=@ThreadID", new object[][]{
					new object[]{"@Flag",(int)SqlType.NText,flag},
					new object[]{"@LastPost",(int)SqlType.NVarChar,lastPost},
					new object[]{"@FilePic",(int)SqlType.NVarChar,thumbImage},
					new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostThreadFlag");

				db.query_none("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID,Category,IsHide) VALUES(@ThreadID,@BoardID,@Category,@IsHide)", new object[][]{
					new object[]{"@ThreadID",(int)SqlType.Int,threadID},
					new object[]{"@BoardID",(int)SqlType.Int,forumID},
					new object[]{"@Category",(int)SqlType.Int,category},
					new object[]{"@IsHide",(int)SqlType.Int,0}}, "ixdavan_PostAddIndex");

				// The vote row is keyed by the thread ID; votetype is 1 only for the type value
				// '1'.
				if (addVote)
				{
					db.query_none("INSERT INTO torralin_Vote(id,votetitle,vote,votedata,votetype,timeout,voters,lockvote) VALUES(@id,@votetitle,@vote,@votedata,@votetype,@timeout,@voters,@lockvote)", new object[][]{
						new object[]{"@id",(int)SqlType.Int,threadID},
						new object[]{"@votetitle",(int)SqlType.NVarChar,Post_Vote_Topic.Text.Trim()},
						new object[]{"@vote",(int)SqlType.NText,V_Setting},
						new object[]{"@votedata",(int)SqlType.NVarChar,V_Content},
						new object[]{"@votetype",(int)SqlType.Int,Post_Vote_Type.SelectedValue == "1" ? 1 : 0},
						new object[]{"@timeout",(int)SqlType.DateTime,V_OverTime},
						new object[]{"@voters",(int)SqlType.Int,0},
						new object[]{"@lockvote",(int)SqlType.Int,0}}, "ixdavan_PostAddVote");
				}
			}
			else
			{
				// A reply bumps Recount and the last reply date and replaces the flag list and
				// last post.
				db.query_none("UPDATE torralin_Thread SET Flag=@Flag,Recount=Recount+1,LastPost=@LastPost,LastreDate=@LastreDate WHERE ThreadID=@ThreadID", new object[][]{
					new object[]{"@Flag",(int)SqlType.NText,flag},
					new object[]{"@LastPost",(int)SqlType.NVarChar,lastPost},
					new object[]{"@LastreDate",(int)SqlType.DateTime,now},
					new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostReplayThread");

				//回复后主题排到版面最前：重建索引记录
				string[] index = db.query_single("SELECT IsHide FROM torralin_ThreadIndex WHERE ThreadID=@ThreadID", new object[][]{
					new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostIndexHide");
				// IsHide is read before the delete so the re-inserted row keeps it, falling back
				// to 0 when no row existed; the category comes from FC.ThreadCategory, not the
				// form.
				db.query_none("DELETE FROM torralin_ThreadIndex WHERE ThreadID=@ThreadID", new object[][]{
					new object[]{"@ThreadID",(int)SqlType.Int,threadID}}, "ixdavan_PostDeleteIndex");
				db.query_none("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID,Category,IsHide) VALUES(@ThreadID,@BoardID,@Category,@IsHide)", new object[][]{
					new object[]{"@ThreadID",(int)SqlType.Int,threadID},
					new object[]{"@BoardID",(int)SqlType.Int,forumID},
					new object[]{"@Category",(int)SqlType.Int,FC.ThreadCategory},
					new object[]{"@IsHide",(int)SqlType.Int,index.Length > 0 ? Global.StrToInt(index[0]) : 0}}, "ixdavan_PostAddIndex");
			}
			#endregion

			#region 用户
			// Score changes come from the board's settings: AT_ values for a new thread, AR_
			// values for a reply.
			bbsScoreModule scoreModule = new bbsScoreModule(forumID);
			int wealthAdd = isTopic ? scoreModule.Score.AT_UserWealth : scoreModule.Score.AR_UserWealth;
			int epAdd = isTopic ? scoreModule.Score.AT_UserEP : scoreModule.Score.AR_UserEP;
			int cpAdd = isTopic ? scoreModule.Score.AT_UserCP : scoreModule.Score.AR_UserCP;
			// TodayPost restarts when the user's last post was on an earlier date; e.g. last post
			// yesterday with 7 gives 1, last post today with 7 gives 8.
			int todayPost = (Global.CultureTimeT(FC.UserLastPost).Date == now.Date ? FC.UserTodayPost : 0) + 1;

			// A thread adds 1 to Article, a reply adds 1 to reann.
			db.query_none("UPDATE torralin_User SET Article=Article+@ArticleAdd,reann=reann+@reannAdd,TodayPost=@TodayPost,LastPost=@LastPost,UserWealth=UserWealth+@UserWealthAdd,UserEP=UserEP+@UserEPAdd,UserCP=UserCP+@UserCPAdd WHERE UserID=@UserID", new object[][]{
				new object[]{"@ArticleAdd",(int)SqlType.Int,isTopic ? 1 : 0},
				new object[]{"@reannAdd",(int)SqlType.Int,isTopic ? 0 : 1},
				new object[]{"@TodayPost",(int)SqlType.Int,todayPost},
				new object[]{"@LastPost",(int)SqlType.DateTime,now},
				new object[]{"@UserWealthAdd",(int)SqlType.Int,wealthAdd},
				new object[]{"@UserEPAdd",(int)SqlType.Int,epAdd},
				new object[]{"@UserCPAdd",(int)SqlType.Int,cpAdd},
				new object[]{"@UserID",(int)SqlType.Int,FC.UserID}}, "ixdavan_PostUpdateUser");
			#endregion

			#region 版面及论坛统计
			// cache and myConst are only read here; they are written back after the commit.
			kCache cache = kCache.Instance;
			int[] myConst = Config.Instance.Const_Int;

			//论坛最后发帖日期不是今天时，今日帖数转为昨日帖数，各版面今日帖数归零
			DateTime lastDate = DateTime.MinValue;
			// The forum's last post date is the latest ForumLastDate of all cached boards; with no
			// boards it stays DateTime.MinValue, which counts as a new day.
			foreach (DataRow r in cache.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0))
			{
				DateTime d = Global.CultureTimeT(r["ForumLastDate"].ToString());
				if (d > lastDate) lastDate = d;
			}
			bool newDay = lastDate.Date != now.Date;
			// With today count T in myConst[14] and yesterday Y in myConst[15]: same day gives
			// yesterday Y, today T+1; the first post the day after a posting day gives yesterday
			// T, today 1; after a longer gap yesterday 0, today 1.
			int yesterdayNum = newDay ? (lastDate.Date == now.Date.AddDays(-1) ? myConst[14] : 0) : myConst[15];
			int todayNum = (newDay ? 0 : myConst[14]) + 1;
			// Forum posts (myConst[11]) always grow by 1, threads (myConst[12]) only for a new
			// thread.
			int threadNum = myConst[12] + (isTopic ? 1 : 0);
			int postNum = myConst[11] + 1;

			if (newDay)
			{
				// On a new day every board's TodayNum is zeroed first, so only this board ends at
				// 1.
				db.query_none("UPDATE torralin_Board SET TodayNum=@TodayNum", new object[][]{
					new object[]{"@TodayNum",(int)SqlType.Int,0}}, "ixdavan_PostBoardTodayReset");
			}

			// Board counters come from the cached board row, not from a fresh database read.
			DataRow boardRow = cache.searchRow(kCache.cacheTable.cacheBoard, forumID, "", "", false);
			int boardTopicNum = Convert.ToInt32(boardRow["TopicNum"]) + (isTopic ? 1 : 0);
			int boardReNum = Convert.ToInt32(boardRow["ReNum"]) + (isTopic ? 0 : 1);
			int boardTodayNum = (newDay ? 0 : Convert.ToInt32(boardRow["TodayNum"])) + 1;

			db.query_none("UPDATE torralin_Board SET TopicNum=@TopicNum,ReNum=@ReNum,TodayNum=@TodayNum,LastPost=@LastPost WHERE BoardID=@BoardID", new object[][]{
				new object[]{"@TopicNum",(int)SqlType.Int,boardTopicNum},
				new object[]{"@ReNum",(int)SqlType.Int,boardReNum},
				new object[]{"@TodayNum",(int)SqlType.Int,boardTodayNum},
				new object[]{"@LastPost",(int)SqlType.NVarChar,lastPost},
				new object[]{"@BoardID",(int)SqlType.Int,forumID}}, "ixdavan_PostUpdateBoard");

			db.query_none("UPDATE torralin_Config SET Forum_PostNum=@Forum_PostNum,Forum_ThreadNum=@Forum_ThreadNum,Forum_TodayNum=@Forum_TodayNum,Forum_YesterdayNum=@Forum_YesterdayNum", new object[][]{
				new object[]{"@Forum_PostNum",(int)SqlType.Int,postNum},
				new object[]{"@Forum_ThreadNum",(int)SqlType.Int,threadNum},
				new object[]{"@Forum_TodayNum",(int)SqlType.Int,todayNum},
				new object[]{"@Forum_YesterdayNum",(int)SqlType.Int,yesterdayNum}}, "ixdavan_PostUpdateConst");

			//最高日发帖
			bool maxPost = todayNum > myConst[1];
			// A new daily record is stored when today's count exceeds myConst[1]; after the commit
			// it is also copied into the config arrays.
			if (maxPost)
			{
				db.query_none("UPDATE torralin_Config SET Maxpost_Date=@Maxpost_Date,Maxpost_Num=@Maxpost_Num", new object[][]{
					new object[]{"@Maxpost_Date",(int)SqlType.DateTime,now},
					new object[]{"@Maxpost_Num",(int)SqlType.Int,todayNum}}, "ixdavan_PostUpdateMaxpost");
			}
			#endregion

			// The cache, config and FC updates below all run after this commit.
			db.CommitTrans();
			db.RedirectPageErr = "";

			#region 缓存
			if (newDay)
			{
				// Repeats the database TodayNum reset on every cached board row.
				foreach (DataRow r in cache.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0))
				{
					cache.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][]{
						new object[]{"TodayNum",0,kCache.columnType.Int32}}, true, r["BoardID"]);
				}
			}

			// The four '$' parts of lastPost fill the cached board's last author, date, topic and
			// URL.
			string[] last = lastPost.Split('$');
			cache.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][]{
				new object[]{"TopicNum",boardTopicNum,kCache.columnType.Int32},
				new object[]{"ReNum",boardReNum,kCache.columnType.Int32},
				new object[]{"TodayNum",boardTodayNum,kCache.columnType.Int32},
				new object[]{"ForumLastAuthor",last[0],kCache.columnType.String},
				new object[]{"ForumLastDate",last[1],kCache.columnType.String},
				new object[]{"ForumLastData",last[2],kCache.columnType.String},
				new object[]{"ForumLastUrl",last[3],kCache.columnType.String}}, true, forumID);

			// The forum totals go back into the shared Config.Instance array, so the next post
			// starts from them.
			myConst[11] = postNum;
			myConst[12] = threadNum;
			myConst[14] = todayNum;
			myConst[15] = yesterdayNum;
			if (maxPost)
			{
				myConst[1] = todayNum;
				Config.Instance.Const_String[5] = nowText;
			}

			// FC's user fields get the same changes as the user row.
			if (isTopic)
				FC.UserArticle += 1;
			else
				FC.UserReplay += 1;
			FC.UserTodayPost = todayPost;
			FC.UserLastPost = nowText;
			FC.UserWealth += wealthAdd;
			FC.UserEP += epAdd;
			FC.UserCP += cpAdd;
			#endregion

			//回复通知主题作者
			if (!isTopic && topicControl != null && topicControl.bbsAuthorID > 0 && topicControl.bbsAuthorID != FC.UserID)
			{
				// Sent only for replies whose topic author is known (ID above 0) and is not the
				// replier.
				sendReplayNotice(postID, flag, postTable);
			}

			redirectPost(postID, flag, postTable, auditLock);
		}

		/// <summary>
		/// 帖子附件：正文引用的附件、表单上传的附件、保存的远程图片归属到帖子，并取得主题的附件图标
		/// </summary>
		private void savePostFiles(int postID, string postTable, string body)
		{
			//正文中引用的本人未归属附件
			string atts = ubbCode.kbb_getAttachment(body);
			// The attachment list is put into IN (...) as returned; only this user's files not yet
			// tied to a post (File_bbsID 0) are claimed.
			if (atts.Length > 0)
			{
				db.query_none("UPDATE torralin_UpFile SET File_bbsID=@File_bbsID WHERE File_ID IN (" + atts + ") AND File_UploaderID=@File_UploaderID AND File_bbsID=0", new object[][]{
					new object[]{"@File_bbsID",(int)SqlType.Int,postID},
					new object[]{"@File_UploaderID",(int)SqlType.Int,FC.UserID}}, "ixdavan_PostFileUpdate");
			}

			//随帖上传的附件
			HttpFileCollection files = HttpContext.Current.Request.Files;
			if (files.Count > 0)
			{
				// canUpload is what remains of the daily quota, thisUpload the per-post limit
				// minus the UploadCount cookie; both floor at 0 and thisUpload is capped by
				// canUpload. E.g. daily 10, used 8, once-limit 5, cookie 1 gives 2 and min(4, 2) =
				// 2.
				int canUpload = FC.UserUploadDayCount - FC.UserTodayUpload;
				if (canUpload < 0) canUpload = 0;
				int thisUpload = FC.UserUploadOnceCount - Global.StrToInt(kCookie.getValue("UploadCount"));
				if (thisUpload < 0) thisUpload = 0;
				if (thisUpload > canUpload) thisUpload = canUpload;

				FileUploadModule fum = new FileUploadModule(files, 1, canUpload, thisUpload, getPostType(), FC.UserUploadSize, kItem.getValue(kItem.cacheItem.Page_Dir).ToString(), FC, db, Post_Imgthumb.SelectedValue, postID);
				// The handler is attached before Upload() so it receives the upload events.
				fum.OnUploaded += new UploadEventHandler(this.postUpload_Complete);
				fum.Upload();
			}

			//保存远程图片
			if (Post_Flag_UpBodyFile.Checked && kImg.ImageToLocal(ref body, postID, db))
			{
				// When ImageToLocal returns true, the body it changed through ref is saved again
				// with its new length.
				db.query_none("UPDATE " + postTable + " SET Body=@Body,Length=@Length WHERE ID=@ID", new object[][]{
					new object[]{"@Table",(int)SqlType.NVarChar,postTable},
					new object[]{"@Body",(int)SqlType.NText,body},
					new object[]{"@Length",(int)SqlType.Int,Global.ChkStrLength(body)},
					new object[]{"@ID",(int)SqlType.Int,postID}}, "ixdavan_PostUpdateBody");
			}

			// Only when nothing set thumbImage yet, the post's first attachment by File_ID gives
			// '<Const_String[32]>/<ext>.gif', e.g. ext 'jpg' gives '.../jpg.gif'.
			if (thumbImage.Length == 0)
			{
				string[] ext = db.query_single("SELECT TOP 1 File_Ext FROM torralin_UpFile WHERE File_bbsID=@File_bbsID ORDER BY File_ID", new object[][]{
					new object[]{"@File_bbsID",(int)SqlType.Int,postID}}, "ixdavan_PostFilePic");
				if (ext.Length > 0)
				{
					thumbImage = Config.Instance.Const_String[32] + "/" + ext[0] + ".gif";
				}
			}
		}

		/// <summary>
		/// 允许上传的类型(用户组与版面设置的交集)
		/// </summary>
		private string[] getPostType()
		{
			// Without UserAcceptForumSetting the user group's types are used unchanged.
			if (!FC.UserAcceptForumSetting)
			{
				return FC.UserUploadType;
			}

			// Keeps each user type also in the board's list, compared through ToLower and in the
			// user's order; e.g. user {jpg, GIF, zip} and board {gif, png} give {GIF}.
			ArrayList s_List = new ArrayList();
			foreach (string s in FC.UserUploadType)
			{
				foreach (string si in FC.ForumUploadType)
				{
					if (si.ToLower() == s.ToLower())
					{
						s_List.Add(s);
						break;
					}
				}
			}
			return (string[])s_List.ToArray(typeof(string));
		}

		/// <summary>
		/// 回复通知：主题帖选择了邮件/短信通知且论坛开启时发送
		/// </summary>
		private void sendReplayNotice(int postID, string flag, string postTable)
		{
			// The colour tag is stripped from the topic; url is a full handler URL to the reply's
			// page, built with '&' as separator.
			string topic = kCode.R_color.Replace(topicControl.bbsTopic, "${text}");
			string url = Global.GetHandlerUrl() + "?p=" + ThreadPage.Text + "&" + Global.Forum_URL(postID, threadID, FC.ForumID, flag, "Page", postTable, "&");
			string[] cs = Config.Instance.Const_String;

			// Email needs Const_Int[32] equal to 1 and the topic author's email flag; any
			// exception while sending is caught and ignored.
			if (Config.Instance.Const_Int[32] == 1 && topicControl.bbsEmailFlag)
			{
				try
				{
					UserControls author = new UserControls(topicControl.bbsAuthorID);
					MailSender sendmail = new MailSender(cs[9]);
					// Title {0} and body {4} are cs[3]; in the body {0} is the topic author, {1}
					// the replier, {2} the topic and {3} the URL.
					sendmail.send(cs[13],
						cs[3],
						author.UserEmail,
						topicControl.bbsAuthor,
						this["ReplyMail_Title"].Trim().Replace("{0}", cs[3]),
						this["ReplyMail_Content"].Trim().Replace("{0}", topicControl.bbsAuthor).Replace("{1}", FC.UserName).Replace("{2}", topic).Replace("{3}", url).Replace("{4}", cs[3]));
				}
				catch
				{
				}
			}

			// SMS follows the same rule with Const_Int[33] and the topic's SMS flag, using the
			// same placeholders.
			if (Config.Instance.Const_Int[33] == 1 && topicControl.bbsSmsFlag)
			{
				SmsModule.SendSms(String.Empty, topicControl.bbsAuthor,
					this["ReplySms_Title"].Trim().Replace("{0}", cs[3]),
					this["ReplySms_Content"].Trim().Replace("{0}", topicControl.bbsAuthor).Replace("{1}", FC.UserName).Replace("{2}", topic).Replace("{3}", url).Replace("{4}", cs[3]),
					0, true, db);
			}
		}

		/// <summary>
		/// 转到帖子所在页；待审核的帖子转到版面
		/// </summary>
		private void redirectPost(int postID, string flag, string postTable, int auditLock)
		{
			// auditLock 1 sends the user to the board page; any other value goes to the thread
			// page holding postID, located through flag.
			if (auditLock == 1)
			{
				Global.RedirectPage("?" + Global.skinState() + "p=" + ForumPage.Text + "&ForumID=" + FC.ForumID);
			}
			else
			{
				Global.RedirectPage("?" + Global.skinState() + "p=" + ThreadPage.Text + "&" + Global.Forum_URL(postID, threadID, FC.ForumID, flag, "Page", postTable, "&"));
			}
		}
	}
}
