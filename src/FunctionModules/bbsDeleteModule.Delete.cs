/*
 * Deletes the post dc points to. A first post (ParentID 0) removes its whole thread: all posts
 * with that RootID, the thread and index rows and their attachments. A reply removes only itself
 * and its ID from the thread's flag list. The method checks rights, collects the affected posts,
 * per-author topic and reply counts, today's posts and attachment rows, and computes new forum and
 * board counters floored at 0. It runs all deletes and counter updates in one transaction. After
 * the commit it deletes the attachment files and updates Config, the board row and cache, the
 * sticky lists and the current user's fields; updateBoard, setTop and removeID are also used by
 * bbsMoveModule.
 */
using System;
using System.Collections;
using System.Data;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
	public partial class bbsDeleteModule
	{
		/// <summary>
		/// 删除dc所指的帖子：主题帖连同整个主题一起删除，回复帖只删除该回复。
		/// </summary>
		private bbsSingle.actionResult deleteMessage()
		{
			//管理员、超级版主、本版版主可以删除；允许删除自己帖子的用户可以删除自己的帖子
			bool isMaster = dc.UserIsAdmin || dc.UserIsSuperModerator || dc.UserIsThisModerator;
			// Non-managers may only delete their own post, when allowed to and logged in (UserID
			// above 0).
			if (!isMaster && !(dc.UserAllowDelSelfThread && dc.UserID > 0 && dc.bbsAuthorID == dc.UserID))
			{
				return bbsSingle.actionResult.ErrUA;
			}
			//主题或版面锁定时只有管理人员可以删除
			if (!isMaster && (dc.ThreadIsLock || dc.ForumIsLock))
			{
				return bbsSingle.actionResult.ErrLock;
			}

			int forumID = dc.ForumID;
			int threadID = dc.ThreadID;
			string table = dc.ThreadPostTable;
			bool isTopic = dc.bbsParentID == 0;
			object[][] args = new object[][]
				{
					new object[] { "@Table", (int)SqlType.NVarChar, table },
					new object[] { "@ThreadID", (int)SqlType.Int, threadID },
					new object[] { "@RootID", (int)SqlType.Int, threadID },
					new object[] { "@ID", (int)SqlType.Int, dc.bbsID }
				};
			sql.Err = "";

			//要删除的帖子: 主题帖为整个主题的全部帖子
			string where = isTopic ? "RootID=@RootID" : "ID=@ID";
			// The same where clause serves both queries: all rows of the thread for a topic, the
			// single row for a reply; the second counts rows added today through the helper's
			// DATEDIFF.
			string[][] posts = sql.query_multiline("SELECT ID,AuthorID,ParentID FROM " + table + " WHERE " + where, args, "ixdavan_bbsDeletePosts");
			string[] today = sql.query_single("SELECT COUNT(*) FROM " + table + " WHERE " + where + " AND " + sql.DBHelper.DATEDIFF("d", "=0", "Adddate", ""), args, "ixdavan_bbsDeleteToday");
			// No rows or a query error returns ErrOther before anything is written.
			if (sql.IsErr || posts.Length == 0)
			{
				return bbsSingle.actionResult.ErrOther;
			}
			int todayNum = today.Length > 0 ? int.Parse(today[0]) : 0;
			int replyNum = 0;
			string ids = "";
			Hashtable authors = new Hashtable();	//作者ID -> {主题数,回复数}
			foreach (string[] post in posts)
			{
				ids += (ids.Length > 0 ? "," : "") + post[0];
				// n is the counter slot, 0 for the first post and 1 for a reply; e.g. a topic with
				// 3 replies gives replyNum 3.
				int n = int.Parse(post[2]) > 0 ? 1 : 0;
				replyNum += n;
				int authorID = int.Parse(post[1]);
				// Rows with AuthorID 0 or below still count in the totals but get no user update.
				if (authorID <= 0)
				{
					continue;
				}
				// authors maps author ID to {topics, replies}; an author of the topic and two
				// replies ends as {1, 2}.
				if (authors[authorID] == null)
				{
					authors[authorID] = new int[2];
				}
				((int[])authors[authorID])[n]++;
			}
			// Only a topic delete removes a thread.
			int topicNum = isTopic ? 1 : 0;

			//附件
			string[][] files = sql.query_multiline("SELECT File_ID,File_Name FROM torralin_UpFile WHERE File_bbsID IN (" + ids + ")", args, "ixdavan_bbsDeleteFiles");

			// Attachment rows are read before the delete because their File_Name values are needed
			// to remove the files after the commit.
			if (sql.IsErr)
			{
				return bbsSingle.actionResult.ErrOther;
			}

			// Each deleted post costs its author the board's D_ score values once.
			scoreSingle score = new bbsScoreModule(forumID).Score;
			Config cfg = Config.Instance;
			// Forum totals, each floored at 0: posts (index 11) minus all rows, threads (12) minus
			// the topic, today (14) minus today's rows, uploads (13) minus the attachments.
			int[] forumNum = new int[]
				{
					Math.Max(cfg.Const_Int[11] - posts.Length, 0),
					Math.Max(cfg.Const_Int[12] - topicNum, 0),
					Math.Max(cfg.Const_Int[14] - todayNum, 0),
					Math.Max(cfg.Const_Int[13] - files.Length, 0)
				};
			// Board counters in updateBoard's order: topics, replies, today, sticky; sticky drops
			// by 1 only when the removed thread has a non-zero TopMode.
			int[] boardNum = new int[]
				{
					Math.Max(dc.ForumThreadNum - topicNum, 0),
					Math.Max(dc.ForumReplayNum - replyNum, 0),
					Math.Max(dc.ForumTodayNum - todayNum, 0),
					Math.Max(dc.ForumTopNum - (isTopic && dc.ThreadTopMode != 0 ? 1 : 0), 0)
				};

			sql.BeginTrans();
			if (isTopic)
			{
				// Removes every post with this RootID, then the thread row and its index row.
				sql.query_none("DELETE FROM " + table + " WHERE RootID=@RootID", args, "ixdavan_bbsDeleteThreadPosts");
				sql.query_none("DELETE FROM torralin_Thread WHERE ThreadID=@ThreadID", args, "ixdavan_bbsDeleteThreadAction");
				sql.query_none("DELETE FROM torralin_ThreadIndex WHERE ThreadID=@ThreadID", args, "ixdavan_bbsDeleteIndexAction");
			}
			else
			{
				sql.query_none("DELETE FROM " + table + " WHERE ID=@ID", args, "ixdavan_bbsDeleteAction");
				// For a reply its ID leaves the thread's flag list, e.g. '101,205,230' without 205
				// gives '101,230', and Recount drops by 1.
				string flag = dc.ThreadFlag;
				removeID(ref flag, dc.bbsID.ToString());
				sql.query_none("UPDATE torralin_Thread SET Flag=@Flag,Recount=Recount-1 WHERE ThreadID=@ThreadID", new object[][]
					{
						new object[] { "@Flag", (int)SqlType.NText, flag },
						new object[] { "@ThreadID", (int)SqlType.Int, threadID }
					}, "ixdavan_bbsDeleteThreadUpdate");
			}
			// Attachment rows are deleted through the same IN list only when any were found.
			if (files.Length > 0)
			{
				sql.query_none("DELETE FROM torralin_UpFile WHERE File_bbsID IN (" + ids + ")", args, "ixdavan_UploadDeleteAction");
			}

			sql.query_none("UPDATE torralin_Config SET Forum_PostNum=@Forum_PostNum,Forum_ThreadNum=@Forum_ThreadNum,Forum_TodayNum=@Forum_TodayNum,Forum_UploadNum=@Forum_UploadNum", new object[][]
				{
					new object[] { "@Forum_PostNum", (int)SqlType.Int, forumNum[0] },
					new object[] { "@Forum_ThreadNum", (int)SqlType.Int, forumNum[1] },
					new object[] { "@Forum_TodayNum", (int)SqlType.Int, forumNum[2] },
					new object[] { "@Forum_UploadNum", (int)SqlType.Int, forumNum[3] }
				}, "ixdavan_bbsDeleteConstUpdate");

			//作者: 主题数、回复数、被删帖数, 并按版面积分设置扣除删帖积分(D_)
			foreach (DictionaryEntry author in authors)
			{
				int[] n = (int[])author.Value;
				// Each author loses n[0] topics and n[1] replies, gains n[0]+n[1] deleted posts
				// and loses D_ points per post; e.g. {1, 2} with D_UserWealth 5 takes 15 wealth.
				sql.query_none("UPDATE torralin_User SET Article=Article-@Article,reann=reann-@reann,UserDel=UserDel+@UserDel,UserWealth=UserWealth-@UserWealthSub,UserEP=UserEP-@UserEPSub,UserCP=UserCP-@UserCPSub WHERE UserID=@UserID", new object[][]
					{
						new object[] { "@Article", (int)SqlType.Int, n[0] },
						new object[] { "@reann", (int)SqlType.Int, n[1] },
						new object[] { "@UserDel", (int)SqlType.Int, n[0] + n[1] },
						new object[] { "@UserWealthSub", (int)SqlType.Int, score.D_UserWealth * (n[0] + n[1]) },
						new object[] { "@UserEPSub", (int)SqlType.Int, score.D_UserEP * (n[0] + n[1]) },
						new object[] { "@UserCPSub", (int)SqlType.Int, score.D_UserCP * (n[0] + n[1]) },
						new object[] { "@UserID", (int)SqlType.Int, (int)author.Key }
					}, "ixdavan_bbsDeleteUserUpdate");
			}

			// One IsErr check after all writes chooses rollback or commit; on rollback no files,
			// caches or user fields are touched.
			if (sql.IsErr)
			{
				sql.RollBackTrans();
				return bbsSingle.actionResult.ErrOther;
			}
			sql.CommitTrans();

			//删除附件文件
			foreach (string[] file in files)
			{
				// Files are removed from the Const_String[7] folder only after the commit.
				Global.DeleteFile(cfg.Const_String[7] + "/" + file[1]);
			}

			//更新缓存
			cfg.Const_Int[11] = forumNum[0];
			cfg.Const_Int[12] = forumNum[1];
			cfg.Const_Int[14] = forumNum[2];
			cfg.Const_Int[13] = forumNum[3];
			// updateBoard writes the board counters to the database, after the commit, and to the
			// cached row.
			updateBoard(sql, forumID, boardNum);
			//置顶: 主题从各处的置顶中去掉
			if (isTopic)
			{
				// The thread ID is removed from every board's cached sticky list; setTop rewrites
				// only the lists that held it.
				foreach (DataRow row in kCache.Instance.searchRows(null, kCache.cacheTable.cacheTop, "", "", 0, 0))
				{
					string flag = row["Flag"].ToString();
					if (removeID(ref flag, threadID.ToString()))
					{
						setTop(sql, (int)row["BoardID"], flag);
					}
				}
			}
			// If the current user wrote any deleted post, the copy in dc gets the same changes as
			// the user row.
			if (authors[dc.UserID] != null)
			{
				int[] n = (int[])authors[dc.UserID];
				dc.UserArticle -= n[0];
				dc.UserReplay -= n[1];
				dc.UserDel += n[0] + n[1];
				dc.UserWealth -= score.D_UserWealth * (n[0] + n[1]);
				dc.UserEP -= score.D_UserEP * (n[0] + n[1]);
				dc.UserCP -= score.D_UserCP * (n[0] + n[1]);
			}
			return bbsSingle.actionResult.Success;
		}

		/// <summary>
		/// 把版面的主题数、回复数、今日帖数、置顶数写入数据库与缓存。
		/// </summary>
		internal static void updateBoard(Sql sql, int boardID, int[] num)
		{
			// Writes all four counters in a fixed order: topics, replies, today, sticky.
			sql.query_none("UPDATE torralin_Board SET TopicNum=@TopicNum,ReNum=@ReNum,TodayNum=@TodayNum,TopNum=@TopNum WHERE BoardID=@BoardID", new object[][]
				{
					new object[] { "@TopicNum", (int)SqlType.Int, num[0] },
					new object[] { "@ReNum", (int)SqlType.Int, num[1] },
					new object[] { "@TodayNum", (int)SqlType.Int, num[2] },
					new object[] { "@TopNum", (int)SqlType.Int, num[3] },
					new object[] { "@BoardID", (int)SqlType.Int, boardID }
				}, "ixdavan_bbsBoardUpdate");
			kCache.Instance.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][]
				{
					new object[] { "TopicNum", num[0], kCache.columnType.Int32 },
					new object[] { "ReNum", num[1], kCache.columnType.Int32 },
					new object[] { "TodayNum", num[2], kCache.columnType.Int32 },
					new object[] { "TopNum", num[3], kCache.columnType.Int32 }
				}, true, boardID);
		}

		/// <summary>
		/// 把版面的置顶主题列表写入数据库与缓存(版面还没有置顶记录时新建)。
		/// </summary>
		internal static void setTop(Sql sql, int boardID, string flag)
		{
			object[][] args = new object[][] { new object[] { "@Flag", (int)SqlType.NText, flag }, new object[] { "@BoardID", (int)SqlType.Int, boardID } };
			kCache kcd = kCache.Instance;
			// When the cached sticky row exists it is updated and the table row updated; otherwise
			// a table row and a cache row are inserted.
			if (kcd.updateRow(kCache.cacheTable.cacheTop, "", "", new object[][] { new object[] { "Flag", flag, kCache.columnType.String } }, true, boardID))
			{
				sql.query_none("UPDATE torralin_ThreadTop SET Flag=@Flag WHERE BoardID=@BoardID", args, "ixdavan_bbsTopUpdate");
				return;
			}
			sql.query_none("INSERT INTO torralin_ThreadTop(Flag,BoardID) VALUES(@Flag,@BoardID)", args, "ixdavan_bbsTopInsert");
			DataRow row = kcd[kCache.cacheTable.cacheTop].NewRow();
			row["BoardID"] = boardID;
			row["Flag"] = flag;
			kcd.insertRow(kCache.cacheTable.cacheTop, row, false);
		}

		/// <summary>
		/// 从逗号分隔的ID列表中去掉指定的ID，返回列表中是否有该ID。
		/// </summary>
		internal static bool removeID(ref string list, string id)
		{
			bool found = false;
			string s = "";
			// Empty items are dropped as well, so '101,,230' without 230 gives '101'; an ID listed
			// twice is removed every time.
			foreach (string item in list.Split(','))
			{
				if (item == id)
				{
					found = true;
					continue;
				}
				if (item.Length > 0)
				{
					s += (s.Length > 0 ? "," : "") + item;
				}
			}
			list = s;
			return found;
		}
	}
}
