/*
 * Manages two forum cookies: a plain key/value cookie named by Config.Instance.Const_String[10],
 * and an auth cookie with that name prefixed by "__" that holds an encrypted forms-authentication
 * ticket. The ticket's UserData carries a '|'-joined list that GetUserAuthCookie splits.
 * UpdateUserAuthCookie replaces one entry and reissues the ticket through SetUserAuthCookie.
 * Clearing backdates the response cookie's expiry, once the Verify properties confirm the request
 * carries it. Every member reads HttpContext.Current, so an active request is required.
 */
namespace ixdavan.Utility
{
	using ixdavan;
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.Security;

	public class kCookie
	{
		/// <summary>
		/// 為論壇的使用者新增 Cookie 資料
		/// </summary>
		public static void SetForumCookie()
		{
			HttpCookie cookie = new HttpCookie(Config.Instance.Const_String[10]);
			cookie.Expires = DateTime.Now.AddYears(1);
			HttpContext.Current.Response.Cookies.Add(cookie);
			// Also added to the request collection so later reads in this same request, such as
			// VerifyForumCookie or WriteCookie, find it.
			HttpContext.Current.Request.Cookies.Add(cookie);
		}

		/// <summary>
		/// 為論壇的使用者移除 Cookie 資料
		/// </summary>
		public static void ClearForumCookie()
		{
			if (VerifyForumCookie)
			{
				HttpContext.Current.Response.Cookies[Config.Instance.Const_String[10]].Expires = DateTime.Now.AddDays(-1.0);
			}
		}

		public static void ClearUserAuthCookie()
		{
			if (VerifyUserAuthCookie)
			{
				foreach (string str in GetUserAuthCookie())
				{
					HttpContext.Current.Response.Cookies["__" + Config.Instance.Const_String[10]].Expires = DateTime.Now.AddDays(-1.0);
				}
			}
		}

		/// <summary>
		/// 為論壇的管理者新增 Cookie 資料
		/// </summary>
		public static void SetUserAuthCookie(string userName, string roleStr, int day)
		{
			FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddDays(day), false, roleStr);
			// The response indexer creates the cookie when absent, so this both issues and
			// overwrites the auth cookie.
			HttpCookie cookie = HttpContext.Current.Response.Cookies["__" + Config.Instance.Const_String[10]];
			cookie.Value = FormsAuthentication.Encrypt(ticket);
			cookie.Path = "/";
			cookie.Expires = DateTime.Now.AddDays(day);
		}

		/// <summary>
		/// 為論壇的管理者取得 Cookie 資料
		/// </summary>
		public static string[] GetUserAuthCookie()
		{
			try
			{
				// Any failure, including a missing cookie or an undecryptable value, falls to the
				// catch and yields an empty array.
				FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["__" + Config.Instance.Const_String[10]].Value);
				ArrayList list = new ArrayList();
				foreach (string str in ticket.UserData.Split(new char[] { '|' }))
				{
					list.Add(str);
				}
				return (string[]) list.ToArray(typeof(string));
			}
			catch
			{
				return new string[0];
			}
		}

		/// <summary>
		/// 為論壇的管理者修改 Cookie 資料
		/// </summary>
		public static void UpdateUserAuthCookie(int index, string _value)
		{
			try
			{
				HttpCookie cookie = HttpContext.Current.Request.Cookies["__" + Config.Instance.Const_String[10]];
				FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
				ArrayList list = new ArrayList();
				foreach (string str in ticket.UserData.Split(new char[] { '|' }))
				{
					list.Add(str);
				}
				string[] userData = (string[]) list.ToArray(typeof(string));
				userData[index] = _value;
				// Entry 0 is reused as the user name and entry 5 as the lifetime in days. For
				// example, index 2 with "x" on "a|b|c|d|e|30" reissues "a|b|x|d|e|30" for 30 days.
				// Any error, such as fewer than six entries, is silently ignored.
				SetUserAuthCookie(userData[0], string.Join("|", userData), Convert.ToInt32(userData[5]));
			}
			catch
			{
			}
		}

		public static void WriteCookie(string Item, string Value, bool ItemSelfAdd, bool ItemSelfAddInt)
		{
			// Requires the forum cookie in the request, for example after SetForumCookie;
			// otherwise this is null.
			HttpCookie cookie = HttpContext.Current.Request.Cookies[Config.Instance.Const_String[10]];
			if (Value.Length == 0)
			{
				cookie.Values.Remove(Item);
			}
			else
			{
				string newValue;
				if ((cookie[Item] != null) && ItemSelfAdd)
				{
					if (ItemSelfAddInt)
					{
						newValue = Convert.ToString(Convert.ToInt32(cookie[Item]) + Convert.ToInt32(Value));
					}
					else
					{
						newValue = cookie[Item] + Value;
					}
				}
				else
				{
					newValue = Value;
				}
				cookie[Item] = newValue;
			}
			cookie.Expires = DateTime.Now.AddYears(1);
			HttpContext.Current.Response.Cookies.Add(cookie);
		}

		/// <summary>
		/// 檢查來訪者是否為論壇的使用者
		/// </summary>
		public static bool VerifyForumCookie
		{
			get
			{
				if (HttpContext.Current.Request.Cookies[Config.Instance.Const_String[10]] != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 檢查來訪者是否為論壇的管理者
		/// </summary>
		public static bool VerifyUserAuthCookie
		{
			get
			{
				HttpCookie cookie = HttpContext.Current.Request.Cookies["__" + Config.Instance.Const_String[10]];
				if ((cookie == null) || string.IsNullOrEmpty(cookie.Value))
				{
					return false;
				}
				try
				{
					FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
					// An expired ticket counts as not authenticated.
					return (ticket != null) && !ticket.Expired;
				}
				catch
				{
					return false;
				}
			}
		}

		public static string getValue(string key)
		{
			return HttpContext.Current.Request.Cookies[Config.Instance.Const_String[10]][key];
		}
	}
}
