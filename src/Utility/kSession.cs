/*
 * Mirrors kItem but stores the object array in session state, so values persist across requests of
 * one session. Each cacheSession ordinal is a slot, and every accessor creates the array on first
 * use.
 */
using System;
using System.Web;

namespace ixdavan.Utility
{
	public class kSession
	{
		public enum cacheSession : int
		{
			Cache_SQL,
			Cache_User,
			U_UserGroupID,
			U_UserHide,
			U_UserID,
			U_UserName,
			U_UserPass,
			U_StatID,
			Location_1,
			Location_2,
			VCode,
			RedirectMsg,
			OnlineAdmin,
			Attachments
		}

		public static void removeKey(cacheSession _key) {
			initSession();
			((object[])HttpContext.Current.Session[Config.Instance.Const_String[10] + "_SESSION"])[Convert.ToInt32(_key)] = null;
		}

		public static void setValue(cacheSession _key, object _value) {
			initSession();
			((object[])HttpContext.Current.Session[Config.Instance.Const_String[10] + "_SESSION"])[Convert.ToInt32(_key)] = _value;
		}

		public static object getValue(cacheSession _key) {
			initSession();
			return (((object[])HttpContext.Current.Session[Config.Instance.Const_String[10] + "_SESSION"])[Convert.ToInt32(_key)]);
		}

		private static void initSession() {
			if (HttpContext.Current.Session[Config.Instance.Const_String[10] + "_SESSION"] == null) {
				// Sized 14 to match the cacheSession members, so it must grow along with the enum.
				HttpContext.Current.Session[Config.Instance.Const_String[10] + "_SESSION"] = new object[14];
			}
		}
	}
}
