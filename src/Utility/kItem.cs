/*
 * Keeps per-request values in HttpContext.Items as one object array, indexed by the ordinal of a
 * cacheItem member. Every accessor creates the array first, so the values last only for the
 * current request.
 */
using System;
using System.Web;

namespace ixdavan.Utility
{
	public class kItem
	{
		public enum cacheItem : int
		{
			Cache_SQL,
			Cache_Class,
			Cache_Forum,
			Cache_bbs,
			Cache_Thread,
			Cache_User,
			Cache_FLAG,
			Page_Dir,
			Page_EoI,
			Page_Info,
			Page_Url,
			Skin_Name,
			Skin_Path,
			Skin_Info,
			Skin_CultureInfo,
			CSS_Name,
			CSS_Path,
			CSS_Info
		}

		public static void removeKey(cacheItem _key) {
			initItems();
			((object[])HttpContext.Current.Items[Config.Instance.Const_String[10] + "_ITEM"])[Convert.ToInt32(_key)] = null;
		}

		public static void setValue(cacheItem _key, object _value) {
			initItems();
			((object[])HttpContext.Current.Items[Config.Instance.Const_String[10] + "_ITEM"])[Convert.ToInt32(_key)] = _value;
		}

		public static object getValue(cacheItem _key) {
			initItems();
			return (((object[])HttpContext.Current.Items[Config.Instance.Const_String[10] + "_ITEM"])[Convert.ToInt32(_key)]);
		}

		private static void initItems() {
			if (HttpContext.Current.Items[Config.Instance.Const_String[10] + "_ITEM"] == null) {
				// The length 18 matches the count of cacheItem members, so a new member needs a
				// larger array or its index is out of range.
				HttpContext.Current.Items[Config.Instance.Const_String[10] + "_ITEM"] = new object[18];
			}
		}
	}
}
