/*
 * An admin page whose buttons each start one maintenance task on the forum's caches, configuration
 * and stored counters. OnInit attaches each button's Click to its handler, and the handlers run
 * independently of one another. Each one drops ASP.NET cache entries, asks kCache to rebuild one
 * cached table, or recounts values from the database and writes them to SQL tables and to the
 * cached rows or Config arrays. Cache keys are built from Config.Instance.Const_String[10] plus a
 * suffix, and all database work goes through the one Sql instance the page creates.
 */
using ixdavan.Utility;
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
namespace ixdavan.Admin {
	public class A_KEY : BaseClasses.A_BASE {
		/// <summary>
		/// The base OnInit runs before any handler is attached. A button with no line here has no
		/// handler, so clicking it runs nothing on this page.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			this.BTN_RestartForum.Click += new EventHandler(this.BTN_RestartForum_Click);
			this.BTN_ClearAllCache.Click += new EventHandler(this.BTN_ClearAllCache_Click);
			this.BTN_ResetClassChild.Click += new EventHandler(this.BTN_ResetClassChild_Click);
			this.BTN_ResetBoardChild.Click += new EventHandler(this.BTN_ResetBoardChild_Click);
			this.BTN_ResetBoardRootCID.Click += new EventHandler(this.BTN_ResetBoardRootCID_Click);
			this.BTN_ResetClassCache.Click += new EventHandler(this.BTN_ResetClassCache_Click);
			this.BTN_ResetBoardCache.Click += new EventHandler(this.BTN_ResetBoardCache_Click);
			this.BTN_ResetUserGroupCache.Click += new EventHandler(this.BTN_ResetUserGroupCache_Click);
			this.BTN_ClearAfficheCache.Click += new EventHandler(this.BTN_ClearAfficheCache_Click);
			this.BTN_ClearTableListCache.Click += new EventHandler(this.BTN_ClearTableListCache_Click);
			this.BTN_ClearLockIPCache.Click += new EventHandler(this.BTN_ClearLockIPCache_Click);
			this.BTN_ClearLinkCache.Click += new EventHandler(this.BTN_ClearLinkCache_Click);
			this.BTN_ClearSkinCache.Click += new EventHandler(this.BTN_ClearSkinCache_Click);
			this.BTN_ClearUAConfigCache.Click += new EventHandler(this.BTN_ClearUAConfigCache_Click);
			this.BTN_ResetConst.Click += new EventHandler(this.BTN_ResetConst_Click);
		}

		/// <summary>
		/// Walks the whole ASP.NET application cache and removes each entry by its key string. This
		/// also covers the entries that the narrower Clear handlers below remove one at a time.
		/// </summary>
		private void BTN_ClearAllCache_Click(object sender, EventArgs e) {
			IDictionaryEnumerator enumerator = HttpContext.Current.Cache.GetEnumerator();
			while(enumerator.MoveNext()) {
				HttpContext.Current.Cache.Remove(enumerator.Key.ToString());
			}
		}

		/// <summary>
		/// Re-runs initialization of the Config singleton and then of the kCache singleton, in that
		/// order.
		/// </summary>
		private void BTN_RestartForum_Click(object sender, EventArgs e) {
			Config.Instance.Initialize();
			kCache.Instance.Initialize();
		}

		/// <summary>
		/// For each cached class row, counts the cached board rows whose RootCID equals that
		/// ClassID and stores the count in the row's Child column. For example, two boards with
		/// RootCID=3 give class 3 a Child of 2. The UPDATE then reads Child back from the same row.
		/// </summary>
		private void BTN_ResetClassChild_Click(object sender, EventArgs e) {
			DataRow[] rows = kCache.Instance.searchRows(null, kCache.cacheTable.cacheClass, "", "", 0, 0);
			for(int i = 0; i < rows.Length; i++) {
				rows[i]["Child"] = kCache.Instance.searchRowsCount(kCache.cacheTable.cacheBoard, "RootCID=" + rows[i]["ClassID"].ToString(), 0, 0);
				// Each parameter is an array of name, a type code and a value; this file uses 1
				// for integer values and 3 for strings.
				this.sql.query_none("UPDATE torralin_Class SET Child=@Child WHERE ClassID=@ClassID", new object[][] {
					new object[] {
						"@Child",
						1,
						(int)rows[i]["Child"]
					},
					new object[] {
						"@ClassID",
						1,
						(int)rows[i]["ClassID"]
					}
				}, "ixdavan_A_ClassUpdate");
			}
		}

		/// <summary>
		/// A board that sits under another board stores the negated parent BoardID in ClassID, so
		/// the filter "ClassID=-7" counts the direct sub-boards of board 7.
		/// </summary>
		private void BTN_ResetBoardChild_Click(object sender, EventArgs e) {
			DataRow[] rows = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0);
			for(int i = 0; i < rows.Length; i++) {
				rows[i]["Child"] = kCache.Instance.searchRowsCount(kCache.cacheTable.cacheBoard, "ClassID=-" + rows[i]["BoardID"].ToString(), 0, 0);
				this.sql.query_none("UPDATE torralin_Board SET Child=@Child WHERE BoardID=@BoardID", new object[][] {
					new object[] {
						"@Child",
						1,
						(int)rows[i]["Child"]
					},
					new object[] {
						"@BoardID",
						1,
						(int)rows[i]["BoardID"]
					}
				}, "ixdavan_A_BoardUpdate");
			}
		}

		private void BTN_ResetBoardRootCID_Click(object sender, EventArgs e) {
			DataRow[] rows = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0);
			for(int i = 0; i < rows.Length; i++) {
				object[][] args;
				// A positive ClassID means the board hangs directly under a class, so that ClassID
				// is its root.
				if((int)rows[i]["ClassID"] > 0) {
					args = new object[][] {
						new object[] {
							"RootCID",
							(int)rows[i]["ClassID"],
							kCache.columnType.Int32
						}
					};
				}
				else {
					// Otherwise ClassID names a parent board. Stripping the minus sign gives the
					// parent's BoardID (for example, -7 becomes 7), and the board takes the
					// RootCID the cache holds for that parent when this row is reached in the
					// loop.
					args = new object[][] {
						new object[] {
							"RootCID",
							(int)kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, Convert.ToInt32(rows[i]["ClassID"].ToString().Replace("-", "")), "", "", false)["RootCID"],
							kCache.columnType.Int32
						}
					};
				}
				// Writes the chosen RootCID into the cached board row keyed by BoardID. The UPDATE
				// that follows stores RootCID as read from rows[i].
				kCache.Instance.updateRow(kCache.cacheTable.cacheBoard, "", "", args, true, (int)rows[i]["BoardID"]);
				this.sql.query_none("UPDATE torralin_Board SET RootCID=@RootCID WHERE BoardID=@BoardID", new object[][] {
					new object[] {
						"@RootCID",
						1,
						(int)rows[i]["RootCID"]
					},
					new object[] {
						"@BoardID",
						1,
						(int)rows[i]["BoardID"]
					}
				}, "ixdavan_A_RootCIDUpdate");
			}
		}

		/// <summary>
		/// Class, board, user-group and affiche handlers each hand the whole reload of one cached
		/// table to kCache.reBuild.
		/// </summary>
		private void BTN_ResetClassCache_Click(object sender, EventArgs e) {
			kCache.Instance.reBuild(kCache.cacheTable.cacheClass);
		}

		private void BTN_ResetBoardCache_Click(object sender, EventArgs e) {
			kCache.Instance.reBuild(kCache.cacheTable.cacheBoard);
		}

		private void BTN_ResetUserGroupCache_Click(object sender, EventArgs e) {
			kCache.Instance.reBuild(kCache.cacheTable.cacheUserGroup);
		}

		private void BTN_ClearAfficheCache_Click(object sender, EventArgs e) {
			kCache.Instance.reBuild(kCache.cacheTable.cacheAffiche);
		}

		/// <summary>
		/// Removes one keyed entry from the ASP.NET cache when it is present. The key is
		/// Const_String[10] followed by a fixed suffix, so it has to match the key the storing code
		/// uses.
		/// </summary>
		private void BTN_ClearTableListCache_Click(object sender, EventArgs e) {
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_TableList"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_TableList");
			}
		}

		private void BTN_ClearLockIPCache_Click(object sender, EventArgs e) {
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_LockIP"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_LockIP");
			}
		}

		private void BTN_ClearLinkCache_Click(object sender, EventArgs e) {
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_Link"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_Link");
			}
		}

		/// <summary>
		/// Skin data is held under two keys, and both are removed.
		/// </summary>
		private void BTN_ClearSkinCache_Click(object sender, EventArgs e) {
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_Skin"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_Skin");
			}
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_SkinConfiguration"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_SkinConfiguration");
			}
		}

		private void BTN_ClearUAConfigCache_Click(object sender, EventArgs e) {
			if(HttpContext.Current.Cache[Config.Instance.Const_String[10] + "_uaConfig"] != null) {
				HttpContext.Current.Cache.Remove(Config.Instance.Const_String[10] + "_uaConfig");
			}
		}

		/// <summary>
		/// Recounts the statistics from the database and writes them to torralin_Board, the cached
		/// board rows, torralin_Config and the Config arrays. A query that returns no row leaves
		/// its counter at 0.
		/// </summary>
		private void BTN_ResetConst_Click(object sender, EventArgs e) {
			int userNum = 0;
			string[] result = this.sql.query_single("SELECT COUNT(*) FROM torralin_User", "ixdavan_A_ResetConst_UCount", new object[0][]);
			if(result.Length > 0) {
				userNum = int.Parse(result[0]);
			}
			string newUser = "";
			result = this.sql.query_single("SELECT TOP 1 UserName FROM torralin_User ORDER BY UserID DESC", "ixdavan_A_ResetConst_NUser", new object[0][]);
			if(result.Length > 0) {
				newUser = result[0];
			}
			// Posts are spread over the tables listed in torralin_TableList, so each post count
			// below is summed over every listed table.
			DataTable tableList = this.sql.query_multiline_DataTable("SELECT Table_Name,Table_String FROM torralin_TableList", "ixdavan_TableList", new object[0][]);
			int threadNum = 0;
			int replyNum = 0;
			int todayNum = 0;
			int boardReNum = 0;
			int boardTodayNum = 0;
			int boardTopNum = 0;
			// Each row holds [thread count, BoardID] as strings, for threads whose Flag is not
			// null. A board with no such thread returns no row, and its counters are left as they
			// were.
			string[][] boards = this.sql.query_multiline("SELECT COUNT(*) AS Expr1,BoardID FROM torralin_Thread WHERE Flag IS NOT NULL GROUP BY BoardID", "ixdavan_A_ResetConst_Thread", new object[0][]);
			for(int i = 0; i < boards.Length; i++) {
				// The per-board counters restart at zero for each board, while the forum totals
				// keep adding up.
				boardReNum = 0;
				boardTodayNum = 0;
				boardTopNum = 0;
				threadNum += int.Parse(boards[i][0]);
				// A board's TopNum counts its ThreadIndex rows with IsHide=1.
				result = this.sql.query_single("SELECT COUNT(*) FROM torralin_ThreadIndex WHERE BoardID=@BoardID AND IsHide=1", new object[][] {
					new object[] {
						"@BoardID",
						1,
						int.Parse(boards[i][1])
					}
				}, "ixdavan_A_ResetConst_TopNum");
				if(result.Length > 0) {
					boardTopNum = int.Parse(result[0]);
				}
				foreach(DataRow table in tableList.Rows) {
					object[][] args = new object[][] {
						new object[] {
							"@Table",
							3,
							table["Table_Name"].ToString()
						},
						new object[] {
							"@BoardID",
							1,
							int.Parse(boards[i][1])
						}
					};
					// Replies are rows with ParentID>0. Each table's count is added to both the
					// board total and the forum total; for example, 5 and 3 replies in two tables
					// give that board a ReNum of 8.
					result = this.sql.query_single("SELECT COUNT(*) FROM " + table["Table_Name"].ToString() + " WHERE BoardID=@BoardID AND ParentID>0", args, "ixdavan_A_ResetConst_bbs");
					if(result.Length > 0) {
						boardReNum += int.Parse(result[0]);
						replyNum += int.Parse(result[0]);
					}
					// DBHelper.DATEDIFF builds a day-difference condition on Adddate with "=0",
					// which counts the posts dated today.
					result = this.sql.query_single("SELECT COUNT(*) FROM " + table["Table_Name"].ToString() + " WHERE BoardID=@BoardID AND " + this.sql.DBHelper.DATEDIFF("d", "=0", "Adddate", ""), args, "ixdavan_A_ResetConst_Today");
					if(result.Length > 0) {
						boardTodayNum += int.Parse(result[0]);
						todayNum += int.Parse(result[0]);
					}
				}
				// The same four values go to the database row here and to the cached board row
				// next, so both hold the same counts.
				this.sql.query_none("UPDATE torralin_Board SET TopicNum=@TopicNum,ReNum=@ReNum,TodayNum=@TodayNum,TopNum=@TopNum WHERE BoardID=@BoardID", new object[][] {
					new object[] {
						"@TopicNum",
						1,
						int.Parse(boards[i][0])
					},
					new object[] {
						"@ReNum",
						1,
						boardReNum
					},
					new object[] {
						"@TodayNum",
						1,
						boardTodayNum
					},
					new object[] {
						"@TopNum",
						1,
						boardTopNum
					},
					new object[] {
						"@BoardID",
						1,
						int.Parse(boards[i][1])
					}
				}, "ixdavan_A_ResetConst_Board");
				// The final argument picks the cached board row by its BoardID.
				kCache.Instance.updateRow(kCache.cacheTable.cacheBoard, "", "", new object[][] {
					new object[] {
						"TopicNum",
						int.Parse(boards[i][0]),
						kCache.columnType.Int32
					},
					new object[] {
						"ReNum",
						boardReNum,
						kCache.columnType.Int32
					},
					new object[] {
						"TodayNum",
						boardTodayNum,
						kCache.columnType.Int32
					},
					new object[] {
						"TopNum",
						boardTopNum,
						kCache.columnType.Int32
					}
				}, true, int.Parse(boards[i][1]));
			}
			int uploadNum = 0;
			result = this.sql.query_single("SELECT COUNT(*) FROM torralin_UpFile", "ixdavan_A_ResetConst_File", new object[0][]);
			if(result.Length > 0) {
				uploadNum = int.Parse(result[0]);
			}
			int favNum = 0;
			result = this.sql.query_single("SELECT COUNT(*) FROM torralin_Thread WHERE IsFav=1", "ixdavan_A_ResetConst_Fav", new object[0][]);
			if(result.Length > 0) {
				favNum = int.Parse(result[0]);
			}
			int topNum = 0;
			result = this.sql.query_single("SELECT COUNT(*) FROM torralin_Thread WHERE TopMode<>0", "ixdavan_A_ResetConst_Top", new object[0][]);
			if(result.Length > 0) {
				topNum = int.Parse(result[0]);
			}
			int yesterdayNum = 0;
			// Yesterday's count uses a day difference of "=1" across all post tables, without any
			// board filter.
			foreach(DataRow table in tableList.Rows) {
				result = this.sql.query_single("SELECT COUNT(*) FROM " + table["Table_Name"].ToString() + " WHERE " + this.sql.DBHelper.DATEDIFF("d", "=1", "Adddate", ""), new object[][] {
					new object[] {
						"@Table",
						3,
						table["Table_Name"].ToString()
					}
				}, "ixdavan_A_ResetConst_Yday");
				if(result.Length > 0) {
					yesterdayNum += int.Parse(result[0]);
				}
			}
			// Keeps the stored value from going below zero.
			if(yesterdayNum < 0) {
				yesterdayNum = 0;
			}
			// Forum_PostNum is threads plus replies; for example, 120 threads and 480 replies give
			// 600. The UPDATE has no WHERE clause, so it sets every row of torralin_Config.
			this.sql.query_none("UPDATE torralin_Config SET Forum_PostNum=@Forum_PostNum,Forum_ThreadNum=@Forum_ThreadNum,Forum_UserNum=@Forum_UserNum,Forum_UploadNum=@Forum_UploadNum,Forum_TodayNum=@Forum_TodayNum,Forum_YesterdayNum=@Forum_YesterdayNum,Forum_NewUser=@Forum_NewUser,Forum_FavNum=@Forum_FavNum,Forum_TopNum=@Forum_TopNum", new object[][] {
				new object[] {
					"@Forum_PostNum",
					1,
					threadNum + replyNum
				},
				new object[] {
					"@Forum_ThreadNum",
					1,
					threadNum
				},
				new object[] {
					"@Forum_UserNum",
					1,
					userNum
				},
				new object[] {
					"@Forum_UploadNum",
					1,
					uploadNum
				},
				new object[] {
					"@Forum_TodayNum",
					1,
					todayNum
				},
				new object[] {
					"@Forum_YesterdayNum",
					1,
					yesterdayNum
				},
				new object[] {
					"@Forum_NewUser",
					3,
					newUser
				},
				new object[] {
					"@Forum_FavNum",
					1,
					favNum
				},
				new object[] {
					"@Forum_TopNum",
					1,
					topNum
				}
			}, "ixdavan_A_ResetConst_Config");
			// Copies the saved values into Config's arrays so later reads of Config see them.
			// Const_String[28] holds the newest user name, and Const_Int indexes 11 to 17 and 19
			// match the columns above; index 18 is not touched.
			Config.Instance.Const_String[28] = newUser;
			Config.Instance.Const_Int[11] = threadNum + replyNum;
			Config.Instance.Const_Int[12] = threadNum;
			Config.Instance.Const_Int[13] = uploadNum;
			Config.Instance.Const_Int[14] = todayNum;
			Config.Instance.Const_Int[15] = yesterdayNum;
			Config.Instance.Const_Int[16] = userNum;
			Config.Instance.Const_Int[17] = favNum;
			Config.Instance.Const_Int[19] = topNum;
		}

		/// <summary>
		/// The buttons are protected fields, so the page markup can bind to them. They are created
		/// here so that OnInit always has objects to attach handlers to.
		/// </summary>
		protected Button BTN_RestartForum = new Button();

		protected Button BTN_ClearAllCache = new Button();

		protected Button BTN_ResetClassChild = new Button();

		protected Button BTN_ResetBoardChild = new Button();

		protected Button BTN_ResetBoardRootCID = new Button();

		protected Button BTN_ResetClassCache = new Button();

		protected Button BTN_ResetBoardCache = new Button();

		protected Button BTN_ResetUserGroupCache = new Button();

		protected Button BTN_ClearAfficheCache = new Button();

		protected Button BTN_ClearTableListCache = new Button();

		protected Button BTN_ClearLockIPCache = new Button();

		protected Button BTN_ClearLinkCache = new Button();

		protected Button BTN_ClearSkinCache = new Button();

		protected Button BTN_ClearUAConfigCache = new Button();

		protected Button BTN_ResetConst = new Button();

		/// <summary>
		/// One Sql object per page instance, shared by every handler.
		/// </summary>
		private Sql sql = SqlProvider.createInstance();
	}
}
