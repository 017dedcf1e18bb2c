/*
 * Moves the whole thread of the post dc points to onto board tagforum. After rights and target
 * checks it counts the thread's replies and today's posts, and changes BoardID on the thread,
 * index and post rows in one transaction. It then moves those counts from the old board to the new
 * one and carries a sticky entry along, reusing bbsDeleteModule's helpers.
 */
using System;
using System.Data;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
	public partial class bbsMoveModule
	{
		/// <summary>
		/// 把dc所指帖子所在的整个主题移动到目标版面(回复不能脱离主题单独移动)。
		/// </summary>
		private bbsSingle.actionResult moveMessage()
		{
			//管理员、超级版主、本版版主可以移动
			if (!(dc.UserIsAdmin || dc.UserIsSuperModerator || dc.UserIsThisModerator))
			{
				return bbsSingle.actionResult.ErrUA;
			}
			//目标版面必须存在且不是原版面
			ForumControl tag = new ForumControl(tagforum, 0, 0, 0);
			// The target counts as existing only when the ForumControl built for it reports the
			// same ForumID; moving to the same board is refused.
			if (tagforum <= 0 || tag.ForumID != tagforum || tagforum == dc.ForumID)
			{
				return bbsSingle.actionResult.ErrFID;
			}
			//目标版面锁定时只有其管理人员可以移入
			if (tag.ForumIsLock && !(dc.UserIsAdmin || dc.UserIsSuperModerator || tag.UserIsThisModerator))
			{
				return bbsSingle.actionResult.ErrLock;
			}

			int forumID = dc.ForumID;
			int threadID = dc.ThreadID;
			string table = dc.ThreadPostTable;
			object[][] args = new object[][]
				{
					new object[] { "@Table", (int)SqlType.NVarChar, table },
					new object[] { "@BoardID", (int)SqlType.Int, tagforum },
					new object[] { "@ThreadID", (int)SqlType.Int, threadID },
					new object[] { "@RootID", (int)SqlType.Int, threadID }
				};
			sql.Err = "";

			// Replies are the rows with ParentID above 0; today's count includes the first post
			// when it was added today.
			string[] result = sql.query_single("SELECT COUNT(*) FROM " + table + " WHERE RootID=@RootID AND ParentID>0", args, "ixdavan_bbsMoveReply");
			int replyNum = result.Length > 0 ? int.Parse(result[0]) : 0;
			result = sql.query_single("SELECT COUNT(*) FROM " + table + " WHERE RootID=@RootID AND " + sql.DBHelper.DATEDIFF("d", "=0", "Adddate", ""), args, "ixdavan_bbsMoveToday");
			int todayNum = result.Length > 0 ? int.Parse(result[0]) : 0;
			if (sql.IsErr)
			{
				return bbsSingle.actionResult.ErrOther;
			}

			int topNum = dc.ThreadTopMode != 0 ? 1 : 0;
			// The old board loses one topic, the replies, today's rows and one sticky when TopMode
			// is non-zero, each floored at 0; the target gains the same amounts, e.g. 4 replies
			// and 2 today.
			int[] boardNum = new int[]
				{
					Math.Max(dc.ForumThreadNum - 1, 0),
					Math.Max(dc.ForumReplayNum - replyNum, 0),
					Math.Max(dc.ForumTodayNum - todayNum, 0),
					Math.Max(dc.ForumTopNum - topNum, 0)
				};
			int[] tagNum = new int[]
				{
					tag.ForumThreadNum + 1,
					tag.ForumReplayNum + replyNum,
					tag.ForumTodayNum + todayNum,
					tag.ForumTopNum + topNum
				};
			sql.BeginTrans();
			sql.query_none("UPDATE torralin_Thread SET BoardID=@BoardID WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveThreadUpdate");
			sql.query_none("UPDATE torralin_ThreadIndex SET BoardID=@BoardID WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveIndexUpdate");
			sql.query_none("UPDATE " + table + " SET BoardID=@BoardID WHERE RootID=@RootID", args, "ixdavan_bbsMovebbsUpdate");

			if (sql.IsErr)
			{
				sql.RollBackTrans();
				return bbsSingle.actionResult.ErrOther;
			}
			sql.CommitTrans();

			// Board counters are written after the commit, outside the transaction.
			bbsDeleteModule.updateBoard(sql, forumID, boardNum);
			bbsDeleteModule.updateBoard(sql, tagforum, tagNum);
			//本版的置顶随主题移到目标版面
			kCache kcd = kCache.Instance;
			DataRow top = kcd.searchRow(kCache.cacheTable.cacheTop, forumID, "", "", false);
			string flag = top == null ? "" : top["Flag"].ToString();
			// Only a thread found in the old board's sticky list is appended to the target's list,
			// e.g. '12' plus thread 40 gives '12,40'; a target without a list gets '40'.
			if (bbsDeleteModule.removeID(ref flag, threadID.ToString()))
			{
				bbsDeleteModule.setTop(sql, forumID, flag);
				top = kcd.searchRow(kCache.cacheTable.cacheTop, tagforum, "", "", false);
				flag = top == null ? "" : top["Flag"].ToString();
				bbsDeleteModule.setTop(sql, tagforum, (flag.Length > 0 ? flag + "," : "") + threadID);
			}
			return bbsSingle.actionResult.Success;
		}
	}
}
