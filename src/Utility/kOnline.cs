/*
 * Maintains the online-user table held in kCache, with one row per session stat ID. UpdateUser is
 * called with the visitor's location pair. It either inserts a row built from session values, the
 * user group's display fields and request data, or refreshes the existing row. A row whose user
 * changed after login is deleted and rebuilt. DelExpiresUser prunes idle rows, and UserIsOnline
 * and OnlineNum count rows through filter expressions.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ixdavan.Configuration;


namespace ixdavan.Utility
{
	public class kOnline
	{
		private static string GetInfo(int ThreadID)
		{
			// Uses the thread topic, with UBB and then HTML markup removed, when a forum and a
			// thread are both set, and otherwise the page's Page_Info item. Any exception,
			// including one from a null Page_Info, yields "unknown".
			try {
				ixdavan.BaseClasses.ForumControl fc = new ixdavan.BaseClasses.ForumControl();

				if (fc.ForumID > 0 && ThreadID > 0) {
					kCode k = new kCode();
					return k.kbb_UnHTML(k.kbb_UnUBB(fc.ThreadTopic));
				}
				return kItem.getValue(kItem.cacheItem.Page_Info).ToString();

			} catch {
				return "unknown";
			}
		}

		private static string[] GetOnline()
		{
			string[] Online = new string[3];

			try {
				kCache cache;
				DataRow dr;

				cache = kCache.Instance;
				// The lookup uses the session's group ID. A failed lookup, or a null row read
				// through the indexer, throws and is caught, which gives three "unknown" values.
				dr = cache.searchRow(kCache.cacheTable.cacheUserGroup, (int)kSession.getValue(kSession.cacheSession.U_UserGroupID), "", "", false);

				Online[0] = dr["MiniTitle"].ToString();
				Online[1] = dr["MiniPic"].ToString();
				Online[2] = dr["MiniStyle"].ToString();
			} catch {
				Online[0] = "unknown";
				Online[1] = "unknown";
				Online[2] = "unknown";
			}
			return Online;
		}

		public static bool UserIsOnline(int UserID)
		{
			kCache cache;

			cache = kCache.Instance;
			// Hidden users are excluded, so this returns false for them even when they have a row.
			if (cache.searchRowsCount(kCache.cacheTable.cacheOnline, "UserHide=0" + " AND " + "UserID=" + UserID, 0, 0) > 0) return true;
			return false;
		}

		/// <summary>
		/// Columns are set by position, so this order must match the cacheOnline table layout.
		/// textData is the three-value array from GetOnline.
		/// </summary>
		private static void insertRow(int Location_1, int Location_2, string[] textData)
		{
			DataRow dr;
			kCache cache;

			cache = kCache.Instance;
			dr = cache[kCache.cacheTable.cacheOnline].NewRow();
			dr[0] = (long)kSession.getValue(kSession.cacheSession.U_StatID);
			dr[1] = (int)kSession.getValue(kSession.cacheSession.U_UserID);
			dr[2] = kSession.getValue(kSession.cacheSession.U_UserName).ToString();
			dr[3] = (int)kSession.getValue(kSession.cacheSession.U_UserGroupID);
			dr[4] = Global.UserIP();
			dr[5] = Location_1;
			dr[6] = Location_2;
			dr[7] = System.DateTime.Now;
			dr[8] = System.DateTime.Now;
			dr[9] = Global.UserInfo(HttpContext.Current.Request.UserAgent, 1);
			dr[10] = Global.UserInfo(HttpContext.Current.Request.UserAgent, 2);
			dr[11] = textData[0];
			dr[12] = textData[1];
			dr[13] = textData[2];
			dr[14] = string.Empty;
			dr[15] = (int)kSession.getValue(kSession.cacheSession.U_UserHide);
			dr[16] = GetInfo(Location_2);
			dr[17] = 0;
			dr[18] = string.Empty;
			dr[19] = System.DateTime.Now.Ticks;

			cache.insertRow(kCache.cacheTable.cacheOnline, dr, false);
		}

		public static void UpdateUser(int Location_1, int Location_2)
		{
			kCache cache = kCache.Instance;
			long statID = (long)kSession.getValue(kSession.cacheSession.U_StatID);
			DataRow dr = cache.searchRow(kCache.cacheTable.cacheOnline, statID, "", "", false);

			//登录后在线记录已换人:删除旧记录重新加入
			if (dr != null && (int)dr["UserID"] != (int)kSession.getValue(kSession.cacheSession.U_UserID)) {
				cache.deleteRow(kCache.cacheTable.cacheOnline, statID, "");
				dr = null;
			}

			if (dr == null) {
				insertRow(Location_1, Location_2, GetOnline());
				return;
			}

			System.DateTime _date_time = System.DateTime.Now;
			cache.updateRow(kCache.cacheTable.cacheOnline, "", "", new object[][] {
				new object[] { "Location1", Location_1, kCache.columnType.Int32 },
				new object[] { "Location2", Location_2, kCache.columnType.Int32 },
				new object[] { "ActiveTime", _date_time, kCache.columnType.DateTime },
				new object[] { "ActiveTicks", _date_time.Ticks, kCache.columnType.Int64 },
				new object[] { "UserHide", (int)kSession.getValue(kSession.cacheSession.U_UserHide), kCache.columnType.Int32 },
				new object[] { "LocationInfo", GetInfo(Location_2), kCache.columnType.String } }, true, statID);
		}

		public static void DelExpiresUser()
		{
			// With a setting of 20, rows whose ActiveTicks is more than twenty minutes old are
			// removed, unless SYS_LOCK is nonzero.
			long expires = System.DateTime.Now.AddMinutes(-Config.Instance.Const_Int[10]).Ticks;
			kCache.Instance.deleteRow(kCache.cacheTable.cacheOnline, null, "SYS_LOCK=0 AND ActiveTicks<" + expires.ToString());
		}

		public static int OnlineNum(int Type, int Location_1, int Location_2)
		{
			string searchText = "";

			// Type 0 counts guests, 1 visible members, 2 everyone, 3 hidden members and 4 all
			// members. Any other value adds no user filter.
			switch (Type) {
				case 0:
					searchText = "UserID=0";
					break;
				case 1:
					searchText = "UserID<>0 AND UserHide=0";
					break;
				case 2:
					searchText = "";
					break;
				case 3:
					searchText = "UserID<>0 AND UserHide=1";
					break;
				case 4:
					searchText = "UserID<>0";
					break;
			}

			if (Location_1 != 0) {
				if (searchText.Length > 0) {
					searchText += " AND ";
				}
				searchText += "Location1=" + Location_1.ToString();
			}
			// Location2 is only filtered when Location1 is positive, or when Location1 is zero and
			// Location2 is nonzero. OnlineNum(1, 3, 7) gives "UserID<>0 AND UserHide=0 AND
			// Location1=3 AND Location2=7", while OnlineNum(2, -1, 7) gives just "Location1=-1".
			if ((Location_1 > 0 && Location_2 > 0) || (Location_1 == 0 && Location_2 != 0)) {
				if (searchText.Length > 0) {
					searchText += " AND ";
				}
				searchText += "Location2=" + Location_2.ToString();
			}
			kCache cache = kCache.Instance;
			return cache.searchRowsCount(kCache.cacheTable.cacheOnline, searchText, 0, 0);
		}
	}
}
