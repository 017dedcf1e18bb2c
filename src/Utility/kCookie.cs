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
					HttpContext current = HttpContext.Current;
					HttpCookieCollection cookies = current.Response.Cookies;
					string str2 = "__" + Config.Instance.Const_String[10];
					HttpCookie cookie = cookies[str2];
					DateTime now = DateTime.Now;
					cookie.Expires = now.AddDays(-1.0);
				}
			}
		}

		/// <summary>
		/// 為論壇的管理者新增 Cookie 資料
		/// </summary>
		public static void SetUserAuthCookie(string userName, string roleStr, int day)
		{
			FormsAuthenticationTicket ticket1 = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddDays((double) day), false, roleStr);
			string str = FormsAuthentication.Encrypt(ticket1);
			HttpContext.Current.Response.Cookies["__" + Config.Instance.Const_String[10]].Value = str;
			HttpCookieCollection cookies = HttpContext.Current.Response.Cookies;
			string str2 = "__" + Config.Instance.Const_String[10];
			cookies[str2].Path = "/";
			HttpCookie cookie = HttpContext.Current.Response.Cookies["__" + Config.Instance.Const_String[10]];
			DateTime now = DateTime.Now;
			cookie.Expires = now.AddDays((double) day);
		}

		/// <summary>
		/// 為論壇的管理者取得 Cookie 資料
		/// </summary>
		public static string[] GetUserAuthCookie()
		{
			try
			{
				FormsAuthenticationTicket ticket1 = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["__" + Config.Instance.Const_String[10]].Value);
				ArrayList list1 = new ArrayList();
				foreach (string str in ticket1.UserData.Split(new char[] { '|' }))
				{
					list1.Add(str);
				}
				return (string[]) list1.ToArray(typeof(string));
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
				HttpCookieCollection cookies = HttpContext.Current.Request.Cookies;
				string str2 = "__" + Config.Instance.Const_String[10];
				HttpCookie cookie = cookies[str2];
				FormsAuthenticationTicket ticket1 = FormsAuthentication.Decrypt(cookie.Value);
				ArrayList list1 = new ArrayList();
				foreach (string str in ticket1.UserData.Split(new char[] { '|' }))
				{
					list1.Add(str);
				}
				string[] strArray1 = (string[]) list1.ToArray(typeof(string));
				strArray1[index] = _value;
				string[] strArray2 = strArray1;
				string str3 = strArray2[0];
				string text1 = "|";
				string[] arrayArgs = strArray1;
				string userData = string.Join(text1, arrayArgs);
				SetUserAuthCookie(str3, userData, Convert.ToInt32(strArray1[5]));
			}
			catch
			{
			}
		}

		public static void WriteCookie(string Item, string Value, bool ItemSelfAdd, bool ItemSelfAddInt)
		{
			HttpCookieCollection cookies = HttpContext.Current.Request.Cookies;
			HttpCookie cookie = cookies[Config.Instance.Const_String[10]];
			if (Value.Length == 0)
			{
				cookie.Values.Remove(Item);
			}
			else
			{
				string str;
				string item = Item;
				if ((cookie[Item] != null) && ItemSelfAdd)
				{
					if (ItemSelfAddInt)
					{
						str = Convert.ToString((int) (Convert.ToInt32(cookie[Item]) + Convert.ToInt32(Value)));
					}
					else
					{
						str = cookie[Item] + Value;
					}
				}
				else
				{
					str = Value;
				}
				cookie[item] = str;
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
