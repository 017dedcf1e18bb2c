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
					new object[] { "@Table", 3, table },
					new object[] { "@BoardID", 1, tagforum },
					new object[] { "@ThreadID", 1, threadID },
					new object[] { "@RootID", 1, threadID }
				};
			sql.Err = "";

			//帖子必须属于所给的版面
			string[] thread = sql.query_single("SELECT BoardID FROM torralin_Thread WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveThread");
			if (thread.Length == 0 || int.Parse(thread[0]) != forumID)
			{
				return sql.IsErr ? bbsSingle.actionResult.ErrOther : bbsSingle.actionResult.ErrID;
			}

			string[] result = sql.query_single("SELECT COUNT(*) FROM " + table + " WHERE RootID=@RootID AND ParentID>0", args, "ixdavan_bbsMoveReply");
			int replyNum = result.Length > 0 ? int.Parse(result[0]) : 0;
			result = sql.query_single("SELECT COUNT(*) FROM " + table + " WHERE RootID=@RootID AND " + sql.DBHelper.DATEDIFF("d", "=0", "Adddate", ""), args, "ixdavan_bbsMoveToday");
			int todayNum = result.Length > 0 ? int.Parse(result[0]) : 0;
			//主题在本版置顶时索引被隐藏并计入版面TopNum, 置顶随主题移到目标版面
			result = sql.query_single("SELECT IsHide FROM torralin_ThreadIndex WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveIndex");
			int topNum = result.Length > 0 && result[0] == "1" ? 1 : 0;
			if (sql.IsErr)
			{
				return bbsSingle.actionResult.ErrOther;
			}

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
			string oldFlag = null;
			string newFlag = null;
			bool newTop = false;

			sql.BeginTrans();
			//主题分类按版面编号, 移动后不再适用
			sql.query_none("UPDATE torralin_Thread SET BoardID=@BoardID,Category=0 WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveThreadUpdate");
			sql.query_none("UPDATE torralin_ThreadIndex SET BoardID=@BoardID,Category=0 WHERE ThreadID=@ThreadID", args, "ixdavan_bbsMoveIndexUpdate");
			sql.query_none("UPDATE " + table + " SET BoardID=@BoardID WHERE RootID=@RootID", args, "ixdavan_bbsMovebbsUpdate");

			if (topNum > 0)
			{
				DataRow row = kCache.Instance.searchRow(kCache.cacheTable.cacheTop, forumID, "", "", false);
				if (row != null)
				{
					oldFlag = row["Flag"].ToString();
					if (removeID(ref oldFlag, threadID.ToString()))
					{
						sql.query_none("UPDATE torralin_ThreadTop SET Flag=@Flag WHERE BoardID=@BoardID", new object[][]
							{
								new object[] { "@Flag", 4, oldFlag },
								new object[] { "@BoardID", 1, forumID }
							}, "ixdavan_A_EditTopUpdate");
					}
					else
					{
						oldFlag = null;
					}
				}
				row = kCache.Instance.searchRow(kCache.cacheTable.cacheTop, tagforum, "", "", false);
				if (row != null)
				{
					newFlag = row["Flag"].ToString();
					newFlag = (newFlag.Length == 0 ? threadID.ToString() : newFlag + "," + threadID.ToString());
					sql.query_none("UPDATE torralin_ThreadTop SET Flag=@Flag WHERE BoardID=@BoardID", new object[][]
						{
							new object[] { "@Flag", 4, newFlag },
							new object[] { "@BoardID", 1, tagforum }
						}, "ixdavan_A_EditTopUpdate");
				}
				else
				{
					newFlag = threadID.ToString();
					newTop = true;
					sql.query_none("INSERT INTO torralin_ThreadTop(BoardID,Flag) VALUES(@BoardID,@Flag)", new object[][]
						{
							new object[] { "@BoardID", 1, tagforum },
							new object[] { "@Flag", 4, newFlag }
						}, "ixdavan_A_EditIndexInsert");
				}
			}

			sql.query_none("UPDATE torralin_Board SET TopicNum=@TopicNum,ReNum=@ReNum,TodayNum=@TodayNum,TopNum=@TopNum WHERE BoardID=@BoardID", new object[][]
				{
					new object[] { "@TopicNum", 1, boardNum[0] },
					new object[] { "@ReNum", 1, boardNum[1] },
					new object[] { "@TodayNum", 1, boardNum[2] },
					new object[] { "@TopNum", 1, boardNum[3] },
					new object[] { "@BoardID", 1, forumID }
				}, "ixdavan_bbsMoveBoardUpdate");
			sql.query_none("UPDATE torralin_Board SET TopicNum=@TopicNum,ReNum=@ReNum,TodayNum=@TodayNum,TopNum=@TopNum WHERE BoardID=@BoardID", new object[][]
				{
					new object[] { "@TopicNum", 1, tagNum[0] },
					new object[] { "@ReNum", 1, tagNum[1] },
					new object[] { "@TodayNum", 1, tagNum[2] },
					new object[] { "@TopNum", 1, tagNum[3] },
					new object[] { "@BoardID", 1, tagforum }
				}, "ixdavan_bbsMoveBoardUpdate");

			if (sql.IsErr)
			{
				sql.RollBackTrans();
				return bbsSingle.actionResult.ErrOther;
			}
			sql.CommitTrans();

			//更新缓存
			kCache kcd = kCache.Instance;
			kcd.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][]
				{
					new object[] { "TopicNum", boardNum[0], kCache.columnType.Int32 },
					new object[] { "ReNum", boardNum[1], kCache.columnType.Int32 },
					new object[] { "TodayNum", boardNum[2], kCache.columnType.Int32 },
					new object[] { "TopNum", boardNum[3], kCache.columnType.Int32 }
				}, true, forumID);
			kcd.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][]
				{
					new object[] { "TopicNum", tagNum[0], kCache.columnType.Int32 },
					new object[] { "ReNum", tagNum[1], kCache.columnType.Int32 },
					new object[] { "TodayNum", tagNum[2], kCache.columnType.Int32 },
					new object[] { "TopNum", tagNum[3], kCache.columnType.Int32 }
				}, true, tagforum);
			if (oldFlag != null)
			{
				kcd.updateRow(kCache.cacheTable.cacheTop, "", "", new object[][] { new object[] { "Flag", oldFlag, kCache.columnType.String } }, true, forumID);
			}
			if (newTop)
			{
				DataRow row = kcd[kCache.cacheTable.cacheTop].NewRow();
				row["BoardID"] = tagforum;
				row["Flag"] = newFlag;
				kcd.insertRow(kCache.cacheTable.cacheTop, row, false);
			}
			else if (newFlag != null)
			{
				kcd.updateRow(kCache.cacheTable.cacheTop, "", "", new object[][] { new object[] { "Flag", newFlag, kCache.columnType.String } }, true, tagforum);
			}
			return bbsSingle.actionResult.Sucess;
		}

		/// <summary>
		/// 从逗号分隔的ID列表中去掉指定的ID，返回列表中是否有该ID。
		/// </summary>
		private static bool removeID(ref string list, string id)
		{
			bool found = false;
			string s = "";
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
