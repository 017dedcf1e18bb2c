/*
 * Static helpers for an ASP.NET forum: they format and parse times, split and check strings, read
 * the visitor's IP, user agent and IP-database location, log a user in and move them up a user
 * group, build links to a post, filter HTML and blocked words, find controls in a page tree, and
 * redirect. Many methods read HttpContext.Current, so they only work inside a request. Values are
 * shared between calls through kItem, kSession and kCache; for example, WriteSQL appends to
 * kItem's Cache_SQL, and _ERR_Page and _INFO_Page copy it into the session before redirecting.
 * Database work goes through a Sql object, either passed in or made by SqlProvider.createInstance.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;

namespace ixdavan.Utility
{
	/// <summary>
	/// 全局函数库
	/// </summary>
	public class Global
	{
		#region ====基本函数====
		/// <summary>
		/// 格式化时间函数
		/// </summary>
		/// <param name="srctime">时间串</param>
		public static string FormatTime(string srctime)
		{
			// Four parts are built separately and joined at the end; input with neither '-' nor
			// '/' falls through and returns the empty string.
			string result = "", temp1 = "", temp2 = "", temp3 = "", temp4 = "";
			// Dash form: "2005-3-4 12:30:00" becomes "2005年3月4日12:30:00", with no space before the
			// time. The input must have a space, or the [1] index below throws.
			if(srctime.IndexOf("-")!=-1)
			{
				string[] str = srctime.Split("-".ToCharArray());
				temp1 = str[0];
				temp1+="年";
				temp2 = str[1];
				temp2+="月";
				temp3 = str[2].Split(" ".ToCharArray())[0];
				temp3+="日";
				temp4 = srctime.Split(" ".ToCharArray())[1];
				result = temp1 + temp2 + temp3 + temp4;
			}
			else if(srctime.IndexOf("/")!=-1)
			{
				// Slash form is read as month/day/year: "3/4/2005 1:30:00 PM" splits into date,
				// time and "PM", and becomes "2005年3月4日 下午 1:30:00".
				string[] str1 = srctime.Split(" ".ToCharArray());
				string[] str = str1[0].Split("/".ToCharArray());
				temp1 = str[2];
				temp1+="年";
				temp2 = str[0];
				temp2+="月";
				temp3 = str[1];
				temp3+="日";
				// A third space-separated part only appears with a 12-hour clock; its AM/PM marker
				// is replaced and goes before the time, so 24-hour input gets no marker.
				string ampm = str1.Length > 2 ? str1[2].Replace("PM", "下午").Replace("AM", "上午") + " " : ""; //24小时制没有上午/下午
				result = String.Concat(temp1, temp2, temp3, " ", ampm, str1[1]);
			}
			return result;
		}
		#endregion

		#region ====分割字符串====

		/// <summary>
		/// 用字符串分割字符串。
		/// </summary>
		/// <param name="src">源字符串</param>
		/// <param name="para">用来分割的字符串</param>
		public static string[] SplitByString(string src, string para)
		{
			// Defaults to a case-sensitive search.
			return SplitByString(src, para, false);
		}

		/// <summary>
		/// 用字符串分割字符串。
		/// </summary>
		/// <param name="src">源字符串</param>
		/// <param name="para">用来分割的字符串</param>
		/// <param name="ignoreCase">是否大小写敏感 false敏感，true非敏感</param>
		public static string[] SplitByString(string src, string para, bool ignoreCase)
		{
			// Unlike String.Split with chars, the whole para string is the separator. Example: src
			// "a,,b" with para ",," gives index 1 on the first pass, adds "a" and moves to 3; the
			// next search fails, so the tail "b" is added, giving {"a","b"}.
			int patLen = para.Length;  
			System.Collections.ArrayList al=new System.Collections.ArrayList();
			#region 寻找输入字符串src中分隔串para的位置
			int index = 0;//在字符串中找到para的位置
			int index_temp = 0;//在上一个para串后开始搜索的位置
			while(true)  //查找src中所有分割串
			{ 
				// index already points past the previous separator, so index_temp marks where the
				// current piece starts.
				index_temp = index;
				//是否区分大小写
				index=ignoreCase==true?src.ToLower().IndexOf(para.ToLower(), index):src.IndexOf(para, index);
				//未找到
				if(index==-1)
					break;
				//将分割的串加入到al
				al.Add(src.Substring(index_temp, index-index_temp));
				//下一次查找的位置index+=下一次查找的偏移位置每次para串的长度
				index+=patLen;
			}
			//将分割后的最后一个串加入到al中
			al.Add(src.Substring(index_temp));
			//复制到数组
			string[]rValue=new string[al.Count];
			// The tail is always added, so a src without para gives a one-element array holding
			// src.
			al.CopyTo(rValue);
			#endregion
			return rValue;
		}
		#endregion

		#region ====获得URL====
		/// <summary>
		/// 获得请求的url
		/// </summary>
		public static Uri GetOriginalUrl()
		{
			// A URL stored in kItem under Page_Url takes priority over the real request URL.
			Uri tUri = (Uri)(kItem.getValue(kItem.cacheItem.Page_Url));
			if(tUri != null)
				return tUri;
			return System.Web.HttpContext.Current.Request.Url;
		}
		#endregion

		#region ====判断是否为数字或整数====
		/// <summary>
		/// 是否为整数
		/// </summary>
		public static Boolean IsInteger(String para)
		{
			// Accepts an optional single leading '-' followed only by ASCII digits 0-9; null or
			// whitespace-only input is false. Length is not limited, so a true result does not
			// mean the value fits in an int.
			Boolean flag = true;
			String sCount = "";
			if (para != null)
			{
				sCount = para;
				if (sCount.Trim().Length == 0)
				{
					flag = false;
					return flag;
				}
				// The minus sign is stripped only when it is the first character and no other '-'
				// follows; "--5" keeps its dashes and then fails the digit loop.
				if(sCount.Substring(0, 1) == "-" && sCount.IndexOf("-", 1) == -1)
					sCount = sCount.Substring(1);
				for(int i = 0; i < sCount.Length; i++)
				{
					if(sCount.Substring(i, 1) != "0" && sCount.Substring(i, 1) != "1" && sCount.Substring(i, 1) != "2" && sCount.Substring(i, 1) != "3" && sCount.Substring(i, 1) != "4" && sCount.Substring(i, 1) != "5" && sCount.Substring(i, 1) != "6" && sCount.Substring(i, 1) != "7" && sCount.Substring(i, 1) != "8" && sCount.Substring(i, 1) != "9")
					{
						flag = false;
						return flag;
					}
				}
			}
			else
			{
				flag = false;
			}
			return flag;
		}
		#endregion

		#region ====获取用户的IP===
		/// <summary>
		/// 获取用户的IP
		/// </summary>
		public static string UserIP()
		{
			// Tried in this order: the connection's host address, then the X-Forwarded-For header,
			// then REMOTE_ADDR, and finally the literal "unknown"; the first value that is not
			// empty wins.
			String ip = System.Web.HttpContext.Current.Request.UserHostAddress;
			if (ip == null || ip.Length == 0)
			{
				ip = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
				if (ip == null || ip.Length == 0)
				{
					ip = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
					if (ip == null || ip.Length == 0)
						ip = "unknown";
				} 
			} 
			return ip;
		}
		#endregion

		#region ====获取浏览者的Os类型、浏览器类型；获取搜索引擎的蜘蛛人====
		/// <summary>
		/// 获取浏览者的Os类型、浏览器类型；获取搜索引擎的蜘蛛人
		/// </summary>
		/// <param name="getinfo">1返回浏览器，2返回操作系统或搜索引擎</param>
		public static string UserInfo(string info, int getinfo)
		{
			// Each value starts as "unknown" and keeps whatever it holds if parsing throws. The
			// empty catch below absorbs index and null errors from short or missing user agents.
			// The info argument is not read.
			string browser = "unknown";
			string rs = "unknown"; //browser version
			string os = "unknown";
			try
			{         
				String[] VBC;
				String uAgent = System.Web.HttpContext.Current.Request.UserAgent;
				// A typical value "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)" splits on
				// ';' so that VBC[1] is " MSIE 6.0" and VBC[2] is " Windows NT 5.1)". That gives
				// browser "Microsoft Internet Explorer 6.0" and os "Windows XP".
				if(uAgent.Substring(0,7)=="Mozilla")
				{
					VBC = uAgent.Split(";".ToCharArray());
					if(VBC[1].IndexOf("MSIE") != -1)
					{
						browser = "Microsoft Internet Explorer ";
						VBC[1] = VBC[1].Replace("MSIE", "").Trim();
						rs = VBC[1];
					}
					else if(VBC[4].IndexOf("Netscape") != -1)
					{
						browser = "Netscape ";
						string[] tempVBC = VBC[4].Split("/".ToCharArray());
						rs = tempVBC[tempVBC.Length-1];
					}
					else if(VBC[4].IndexOf("rv:") != -1)
					{
						browser = "Mozilla ";
						string[] tempVBC = VBC[4].Split(":".ToCharArray());
						rs = tempVBC[tempVBC.Length-1];
						if(rs.IndexOf(")") != -1)
							rs = rs.Split(")".ToCharArray())[0];
					}
					// The specific NT versions are tested before the bare "NT", so "NT 5.1" maps
					// to XP and not to the generic NT label; the first match in this chain wins.
					if(VBC[2].IndexOf("NT 5.2")!=-1)
						os = "Windows 2003";
					else if(VBC[2].IndexOf("Windows CE")!=-1)
						os = "Windows CE";
					else if(VBC[2].IndexOf("NT 5.1")!=-1)
						os = "Windows XP";
					else if(VBC[2].IndexOf("NT 5.0")!=-1)
						os = "Windows 2000";
					else if(VBC[2].IndexOf("NT 4.0")!=-1)
						os = "Windows NT";
					else if(VBC[2].IndexOf("NT")!=-1)
						os = "Windows NT";
					else if(VBC[2].IndexOf("9x")!=-1)
						os = "Windows ME";
					else if(VBC[2].IndexOf("98")!=-1)
						os = "Windows 98";
					else if(VBC[2].IndexOf("95")!=-1)
						os = "Windows 95";
					else if(VBC[2].IndexOf("Win32")!=-1)
						os = "Win32";
					else if(VBC[2].IndexOf("Linux")!=-1)
						os = "Linux";
					else if(VBC[2].IndexOf("SunOS")!=-1)
						os = "SunOS";
					else if(VBC[2].IndexOf("Mac")!=-1)
						os = "Mac";
					else if(VBC[2].Length > 3)
					{
						// Only VBC[3] is searched in this branch, and Linux is tested after XP, so
						// it wins if both are present.
						if(VBC[3].IndexOf("NT 5.1")!=-1)
							os = "Windows XP";
						if(VBC[3].IndexOf("Linux")!=-1)
							os = "Linux";
					}
					// Any remaining string that mentions Windows but matched no known version gets
					// the generic label.
					if(VBC[2].IndexOf("Windows")!=-1 && os=="unknown")
						os = "Windows";
				}
				else if(uAgent.Substring(0,5)=="Opera")
				{
					// The Opera string is split on '/' instead, and the version is the text after
					// the first '/' up to the next space; the browser label is set to "Mozilla ".
					VBC = uAgent.Split("/".ToCharArray());
					browser = "Mozilla ";
					rs = VBC[1].Split(" ".ToCharArray())[0];
					if(VBC[1].IndexOf("NT 5.2")!=-1)
						os = "Windows 2003";
					else if(VBC[1].IndexOf("Windows CE")!=-1)
						os = "Windows CE";
					else if(VBC[1].IndexOf("NT 5.1")!=-1)
						os = "Windows XP";
					else if(VBC[1].IndexOf("NT 5.0")!=-1)
						os = "Windows 2000";
					else if(VBC[1].IndexOf("NT 4.0")!=-1)
						os = "Windows NT";
					else if(VBC[1].IndexOf("NT")!=-1)
						os = "Windows NT";
					else if(VBC[1].IndexOf("9x")!=-1)
						os = "Windows ME";
					else if(VBC[1].IndexOf("98")!=-1)
						os = "Windows 98";
					else if(VBC[1].IndexOf("95")!=-1)
						os = "Windows 95";
					else if(VBC[1].IndexOf("Win32")!=-1)
						os = "Win32";
					else if(VBC[1].IndexOf("Linux")!=-1)
						os = "Linux";
					else if(VBC[1].IndexOf("SunOS")!=-1)
						os = "SunOS";
					else if(VBC[1].IndexOf("Mac")!=-1)
						os = "Mac";
					else if(VBC[2].Length > 3)
					{
						if(VBC[3].IndexOf("NT 5.1")!=-1)
							os = "Windows XP";
						if(VBC[3].IndexOf("Linux")!=-1)
							os = "Linux";
					}
				}
				else 
				{
					// Any other user agent is matched against this list of crawler names by
					// substring, and the first hit, in list order, sets os to "<name> Search
					// Engine"; browser stays "unknown".
					string[] SearchEngine = ("Google,Isaac,Webdup,SurveyBot,Baiduspider,ia_archiver,"+
						"P.Arthur,FAST-WebCrawler,Java,Microsoft-ATL-Native,TurnitinBot,WebGather,Sleipnir").Split(",".ToCharArray());
					int SearchEngineLen = SearchEngine.Length;
					for(int i =0;i<SearchEngineLen;i++)
					{
						if(uAgent.IndexOf(SearchEngine[i]) != -1)
						{
							os = SearchEngine[i]+" Search Engine";
							break;
						}
					}
				}
			}
			catch
			{
			}
			// getinfo 1 returns the browser name plus its version, 2 returns the OS or crawler
			// label, and any other value returns "unknown".
			if(getinfo==1)
				return browser + rs;
			if(getinfo==2)
				return os;
			return "unknown";
		}
		#endregion

		#region ====根据IP读取数据库里的地址====
		/// <summary>
		/// 根据IP读取数据库里的地址
		/// </summary>
		public static string LookAddress(string sip, Sql query)
		{
			// The passed connection is closed and switched to the IP database, and it is closed
			// again in finally, so callers get it back closed.
			string Address = "";
			try
			{
				string ip1="",ip2="",ip3="",ip4="";
				query.DBClose();
				query.AcDb = AcDb.IP;
				// Only addresses whose first character is a digit are looked up; anything else,
				// such as an IPv6 address with a leading letter, gives "unknown".
				if(IsInteger(sip.Substring(0, 1)))
				{
					if(sip=="127.0.0.1")
						sip="192.168.0.1";
					// The dotted quad is cut apart one '.' at a time; fewer than three dots make
					// Substring throw, and the catch leaves the result "unknown".
					ip1=sip.Substring(0,sip.IndexOf("."));
					sip=sip.Substring(sip.IndexOf(".")+1);
					ip2=sip.Substring(0,sip.IndexOf("."));
					sip=sip.Substring(sip.IndexOf(".")+1);
					string ipstr = sip;
					ip3=ipstr.Substring(0,ipstr.IndexOf("."));
					ip4=ipstr.Substring(ipstr.IndexOf(".")+1);
					long IPTemp = (Convert.ToInt32(ip1) * 256L * 256L * 256L) + (Convert.ToInt32(ip2) * 256L * 256L) + (Convert.ToInt32(ip3) * 256L) + (Convert.ToInt32(ip4));
					long EIP = IPTemp - 1;
					object[][] args=new object[2][];
					args[0]=new object[]{"@StartIP",(int)SqlType.BigInt,EIP};
					args[1]=new object[]{"@EndIP",(int)SqlType.BigInt,EIP};
					// Rows whose StartIP..EndIP range contains EIP are returned. Each row becomes
					// "Country&nbsp;Local", and rows are joined with "<br />".
					string[][] IPResult = query.query_multiline("SELECT Country,[Local] FROM torralin_IPData WHERE StartIP<=@StartIP AND EndIP>=@EndIP",args,"ixdavan_IPAddress");
					for(int j=0; j<IPResult.Length; j ++)
					{
						Address += IPResult[j][0]+"&nbsp;"+IPResult[j][1];
						if(j!=IPResult.Length-1)
							Address += "<br />";
					}
				}
			}
			catch
			{
			}
			finally
			{
				query.DBClose();
			}
			if(Address.Length==0)
				Address = "unknown";
			return Address;
		}
		#endregion

		#region ====保存menber数据====
		/// <summary>
		/// 保存数据
		/// </summary>
		public static void SaveData(string User, string Pass, int CookieDate, int UserHide, Sql query, bool IsLogin)
		{
			// Defaults IsEncrypt to true, so Pass is hashed before it is compared with the stored
			// password.
			SaveData(User, Pass, CookieDate, UserHide, query, IsLogin, true);
		}
		/// <summary>
		/// 保存数据
		/// </summary>
		public static void SaveData(string User, string Pass, int CookieDate, int UserHide, Sql query, bool IsLogin, bool IsEncrypt)
		{
			// The selected columns give Result its indexes: 0 UserID, 1 UserGroupID, 2 Article, 3
			// thislogin, 4 to 6 today's upload, post and message counts.
			string SqlStr = "SELECT UserID,UserGroupID,Article,thislogin,TodayUpload,TodayPost,TodaySms FROM torralin_User WHERE UserName=@UserName and UserPassword=@UserPassword";
			string UTR;
			object[][] args=new object[2][];
			//执行数据库操作
			object[] sinfo=new object[]{"@UserName",(int)SqlType.NVarChar,User};
			// With IsEncrypt false the stored hash is expected in Pass itself;
			// HashPasswordForStoringInConfigFile returns upper-case hex MD5.
			object[] minfo=new object[]{"@UserPassword",(int)SqlType.NVarChar,(IsEncrypt?System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Pass, "md5"):Pass)};
			args[0]=sinfo;
			args[1]=minfo;
			string[] Result = query.query_single(SqlStr, args, "ixdavan_SaveGetUser");
			int SelectCount = Result.Length;
			if(SelectCount > 0)
			{
				//删除在线记录、Cookie及SESSION
				kCache.Instance.deleteRow(kCache.cacheTable.cacheOnline, (long)kSession.getValue(kSession.cacheSession.U_StatID), "");
				kCookie.ClearUserAuthCookie();
				kSession.removeKey(kSession.cacheSession.U_UserGroupID);
				kSession.removeKey(kSession.cacheSession.U_UserHide);
				kSession.removeKey(kSession.cacheSession.U_UserID);
				kSession.removeKey(kSession.cacheSession.U_UserName);
				kSession.removeKey(kSession.cacheSession.U_UserPass);
				kSession.removeKey(kSession.cacheSession.Cache_User);//用户ID的Session,会员保存，则此session清除
				kSession.removeKey(kSession.cacheSession.OnlineAdmin);
				//由于未知原因，故只好动态取得积分设置变量
				ixdavan.FunctionModules.bbsScoreModule tmpScore = new ixdavan.FunctionModules.bbsScoreModule();
				// An unparsable thislogin turns into DateTime.MinValue, which is never today. The
				// daily counters below are kept only if the previous login was on the current
				// date, and otherwise reset to 0.
				bool IsToday = CultureTimeT(Result[3]).Date == DateTime.Now.Date;
				// One statement rotates thislogin into lastlogin and UserThisIP into UserLastIP,
				// counts the login, and adds the login score bonuses read from a fresh
				// bbsScoreModule.
				string SqlStr_Update = "UPDATE torralin_User SET TodayUpload=@TodayUpload,TodayPost=@TodayPost,TodaySms=@TodaySms,logins=logins+1,lastlogin=thislogin,thislogin=@thislogin,UserLastIP=UserThisIP,UserThisIP=@UserThisIP,UserWealth=UserWealth+@UserWealthAdd,UserEP=UserEP+@UserEPAdd,UserCP=UserCP+@UserCPAdd WHERE UserID=@UserID";
				object[][] args1=new object[9][];
				//将积分设置内的默认数据写入数据
				object[] tinfo1 = new object[]{"@TodayUpload",(int)SqlType.Int,IsToday?System.Convert.ToInt32(Result[4]):0};
				object[] tinfo2 = new object[]{"@TodayPost",(int)SqlType.Int,IsToday?System.Convert.ToInt32(Result[5]):0};
				object[] tinfo3 = new object[]{"@TodaySms",(int)SqlType.Int,IsToday?System.Convert.ToInt32(Result[6]):0};
				object[] tinfo4 = new object[]{"@thislogin",(int)SqlType.DateTime,DateTime.Now.ToString()};
				object[] tinfo5 = new object[]{"@UserThisIP",(int)SqlType.NVarChar,UserIP()};
				object[] tinfo6 = new object[]{"@UserWealthAdd",(int)SqlType.Int,tmpScore.Score.L_UserWealth};
				object[] tinfo7 = new object[]{"@UserEPAdd",(int)SqlType.Int,tmpScore.Score.L_UserEP};
				object[] tinfo8 = new object[]{"@UserCPAdd",(int)SqlType.Int,tmpScore.Score.L_UserCP};
				object[] tinfo9 = new object[]{"@UserID",(int)SqlType.Int,Result[0]};
				args1[0]=tinfo1;
				args1[1]=tinfo2;
				args1[2]=tinfo3;
				args1[3]=tinfo4;
				args1[4]=tinfo5;
				args1[5]=tinfo6;
				args1[6]=tinfo7;
				args1[7]=tinfo8;
				args1[8]=tinfo9;
				query.query_none(SqlStr_Update,args1,"ixdavan_SaveUpdateUser");
				//升级用户级别
				Result[1] = UpdateUserGroup(int.Parse(Result[0]), int.Parse(Result[1]), int.Parse(Result[2])).ToString();
				if(CookieDate>0)
				{
					// Pipe-joined cookie value: name|UserID|MD5 of Pass|group|UserHide|CookieDate.
					// It always hashes Pass, even when IsEncrypt is false.
					UTR = User + "|" + Result[0] + "|" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Pass, "md5") + "|" + Result[1] + "|" + UserHide + "|" + CookieDate;
					kCookie.SetUserAuthCookie(User, UTR, CookieDate);
				}
				//是否登录成功并保存数据？
				if(IsLogin)
				{
					//更新当前登录用户数据
					kSession.setValue(kSession.cacheSession.U_UserGroupID, System.Convert.ToInt32(Result[1]));
					kSession.setValue(kSession.cacheSession.U_UserHide, UserHide);
					kSession.setValue(kSession.cacheSession.U_UserID, System.Convert.ToInt32(Result[0]));
					kSession.setValue(kSession.cacheSession.U_UserName, User);
					kSession.setValue(kSession.cacheSession.U_UserPass, System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Pass, "md5"));
				}
			}
			else
			{
				// No matching name and password: _ERR_Page redirects with the localized error and,
				// through Response.Redirect with endResponse true, ends the request.
				string ErrStr="<><><>" + kLang.Instance["Global","SaveDataErr"];
				_ERR_Page(ErrStr);
			}
		}
		#endregion

		#region ====升级用户级别====
		/// <summary>
		/// 升级用户级别
		/// </summary>
		/// <param name="UserID">用户ID</param>
		/// <param name="UserGroupID">当前用户级别</param>
		/// <param name="Article">当前文章数</param>
		public static int UpdateUserGroup(int UserID, int UserGroupID, int Article)
		{
			#region ==根据文章数提升用户级别
			// Promotion works on a tree of groups in kCache: the candidates are the child groups
			// of the current one, ordered by MinArticle. A user in group 0 starts from the
			// children of the configured parent Config.Instance.Const_Int[27].
			int OldUGID = UserGroupID;
			DataRow [] rows = UserGroupID == 0?kCache.Instance.searchRows(null, kCache.cacheTable.cacheUserGroup, "ParentGID="+Config.Instance.Const_Int[27],"MinArticle ASC",0,0):kCache.Instance.searchRows(null, kCache.cacheTable.cacheUserGroup, "ParentGID="+UserGroupID,"MinArticle ASC",0,0);
			if(rows.Length == 0)
			{
				//没有下级用户组时取同级用户组
				int ParentGID = (int)kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup, UserGroupID, "", "", false)["ParentGID"];
				// A group with no children is compared with its siblings instead; a top-level
				// group (ParentGID 0) keeps an empty candidate list and is returned unchanged.
				if(ParentGID > 0)
					rows = kCache.Instance.searchRows(null, kCache.cacheTable.cacheUserGroup, "ParentGID="+ParentGID, "MinArticle ASC", 0, 0);
			}
			// Rows are ascending by MinArticle, so the last one whose threshold is met wins.
			// Example: thresholds 0, 100 and 500 with Article 150 select the 100 group.
			for(int i=0; i<rows.Length; i ++)
			{
				DataRow row = rows[i];
				if(Article >= (int)row["MinArticle"])
					UserGroupID = (int)row["UserGroupID"];
			}
			if(OldUGID!=UserGroupID)
			{
				// The new group's title and picture are copied onto the user row along with the
				// group ID, using a separate connection.
				DataRow row = kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup, UserGroupID, "", "", false);
				Sql query=SqlProvider.createInstance();
				string SqlStr="UPDATE torralin_User SET UserGroupID=@UserGroupID,UserTitle=@UserTitle,TitlePic=@TitlePic WHERE UserID=@UserID";
				object[][] args=new object[4][];
				object[] gid=new object[]{"@UserGroupID", (int)SqlType.Int, UserGroupID};
				object[] title=new object[]{"@UserTitle", (int)SqlType.NVarChar, row["UserTitle"].ToString()};
				object[] pic=new object[]{"@TitlePic", (int)SqlType.NVarChar, row["TitlePic"].ToString()};
				object[] uid=new object[]{"@UserID", (int)SqlType.Int, UserID};
				args[0]=gid;
				args[1]=title;
				args[2]=pic;
				args[3]=uid;
				query.query_none(SqlStr, "ixdavan_SaveUpdateNewUGID", args);
			}
			#endregion
			return UserGroupID;
		}
		#endregion

		#region ====检查用户是否存在====
		/// <summary>
		/// 检查用户是否存在
		/// </summary>
		/// <param name="name">用户名</param>
		/// <param name="pass">密码</param>
		public static int ChkLogin(string name, string pass, Sql query)
		{
			// Returns 0 for an unknown name or a wrong password, 1 for a good login, and 2, 3 or 4
			// when lockuser is "1", "2" or "3".
			int result=0;
			object[][] args=new object[1][];
			args[0]=new object[]{"@UserName",(int)SqlType.NVarChar,name};
			string[] Result = query.query_single("SELECT UserPassword,lockuser,UserID FROM torralin_User WHERE UserName=@UserName", args, "ixdavan_ChkLogin");
			if(Result.Length>0)
			{
				string md5Pass = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pass, "md5");
				// Three stored forms are accepted: the raw password, the full 32-character MD5
				// hex, or its middle 16 characters (offset 8). Comparison is case-sensitive, so
				// stored hex must be upper case.
				if(Result[0] == pass || Result[0] == md5Pass || Result[0] == md5Pass.Substring(8,16))
				{
					//将16位密码升级为32位密码
					if(md5Pass.Substring(8,16) == Result[0])
					{
						// A match on the 16-character form rewrites the stored password to the
						// full 32-character hash, so later logins match the second test.
						object[][] uargs=new object[2][];
						uargs[0]=new object[]{"@UserPassword",(int)SqlType.NVarChar,md5Pass};
						uargs[1]=new object[]{"@UserID",(int)SqlType.Int,System.Convert.ToInt32(Result[2])};
						query.query_none("UPDATE torralin_User SET UserPassword=@UserPassword WHERE UserID=@UserID", uargs, "ixdavan_LPUserActivePass");
					}
					result = 1;
					if(Result[1] == "1")
					{
						result = 2;
					}
					else if(Result[1] == "2")
					{
						result = 3;
					}
					else if(Result[1] == "3")
					{
						result = 4;
					}
				}
			}
			return result;
		}
		#endregion

		#region ====字符串转换成整数====
		/// <summary>
		/// 字符串转换成整数
		/// </summary>
		public static int StrToInt(string str_in)
		{
			//整数
			int int_out = 0;
		
			// Null or blank input is treated as "0"; input that IsInteger rejects returns 0.
			if (str_in == null || str_in.Trim().Length == 0)
			{
				str_in = "0";
			}
			if (!IsInteger(str_in))
				return int_out;

			//获得字符数组
			char[] str_arr = str_in.ToCharArray();
			int start = 0;

			//判断是否有正负符号
			if (str_arr[0] == '-')
			{
				start = 1;
			}

			// Each digit is scaled by a power of ten worked out in a loop. For "-42": start is 1;
			// i=1 gives int_temp 100, adding 4*100/10=40; i=2 gives int_temp 10, adding 2. The
			// total 42 is negated at the end.
			for (int i = start; i < str_arr.Length; i++)
			{
				int int_temp = 1;
				for (int j = 0; j < str_arr.Length - i; j++)
				{
					int_temp *= 10;
				}
			
				// The multiplication is done before the division by 10. This is exact, because
				// int_temp is always a multiple of 10.
				int_out += (str_arr[i] - '0') * int_temp / 10;
			}

			//返回
			if(str_arr[0] == '-')
				return -int_out;
			else
				return int_out;
		}
		#endregion

		#region ====生成跳转URL模块函数ok====
		/// <summary>
		/// PostTable is pasted into the SQL text as a table name. Only names made of word
		/// characters, square brackets and dots are allowed through; any other name is replaced by
		/// the configured default.
		/// </summary>
		private static readonly Regex tableNameRegex = new Regex(@"^[\w\[\]\.]+$");

		/// <summary>
		/// 生成跳转URL模块函数
		/// </summary>
		public static string Forum_URL(int id, int threadid, int boardid, string flag, string PageMeta, string PostTable)
		{
			// Uses the HTML-escaped "&amp;" between query parameters, so the result can be written
			// straight into markup.
			return Forum_URL(id, threadid, boardid, flag, PageMeta, PostTable, "&amp;");
		}

		/// <summary>
		/// 生成跳转URL模块函数
		/// </summary>
		/// <param name="id">帖子ID</param>
		/// <param name="threadid">主题ID</param>
		/// <param name="boardid">论坛ID</param>
		/// <param name="flag">论坛Flag</param>
		/// <param name="PageMeta">页面META</param>
		/// <param name="PostTable">帖子表名称</param>
		/// <param name="linkMeta">link符号，如"&"</param>
		public static string Forum_URL(int id, int threadid, int boardid, string flag, string PageMeta, string PostTable, string linkMeta)
		{
			string urlstr="";
			int page=1,count=1;
			if(flag.Length==0)
			{
				#region == 扩充支持资料是MDB Flag存有TID与BID ==
				// When the caller gives no flag, the thread's Flag column is loaded through the
				// post table and the post ID. The @Table parameter is passed along but is not
				// referenced in the SQL.
				string tableName = (PostTable.Length==0 || !tableNameRegex.IsMatch(PostTable))?Config.Instance.Const_String[24]:PostTable;
				Sql query=SqlProvider.createInstance();
				object[][] argsa=new object[2][];
				argsa[0]=new object[]{"@Table",(int)SqlType.NVarChar,tableName};
				argsa[1]=new object[]{"@ID",(int)SqlType.Int,id};
				string[] res = query.query_single("SELECT t.Flag FROM "+tableName+" b INNER JOIN torralin_Thread t ON b.RootID=t.ThreadID WHERE b.ID=@ID",argsa,"ixdavan_GetbbsURL");
				int resCount=res.Length;
				if(resCount>0)
					flag = res[0];
				#endregion
			}
			// A flag that is still empty triggers the error redirect; the empty return only
			// matters if the redirect does not end the request.
			if(flag.Length<=0)
			{
				_ERR_Page("<><><>"+kLang.Instance["Global","IDErr"]);
				return urlstr;
			}
			// Flag is a comma-separated list of post IDs in thread order. When the first entry
			// matches, the link is just the thread ID, with no page or anchor.
			string [] Flag=flag.Split(",".ToCharArray());
			if(Flag[0]==id.ToString())
			{
				urlstr+="ThreadID="+threadid;
				return urlstr;
			}
			// count is the position on the current page and wraps to 1 after
			// Config.Instance.Const_Int[8] posts. Example with a page size of 10: Flag[12], the
			// 13th post, gives page 2, anchor #3. An ID not found in the list returns "".
			for(int i=1; i<Flag.Length; i++)
			{
				count++;
				if(count>Config.Instance.Const_Int[8])
				{
					page++;
					count=1;
				}
				if(Flag[i]==id.ToString())
				{
					urlstr+="ThreadID="+threadid+linkMeta+PageMeta+"="+page.ToString()+"#"+count.ToString();
					break;
				}
			}
			return urlstr;
		}
		#endregion

		#region ====在线状态函数====
		/// <summary>
		/// 在线状态函数
		/// </summary>
		public static string Online_Location(int tag1, int tag2, string LocationStr)
		{
			// tag1 selects the kind of place: 0 means LocationStr is shown as is, a positive value
			// is a board ID, and a negative value is a class ID with the sign removed. tag2
			// refines a board visit: 0 thread list, positive viewing a thread, -1 to -4 posting a
			// topic, a vote, a reply or an edit.
			string result = "unknown";
			kCode kCode = new kCode();
			if(tag1 == 0)
				result=LocationStr;
			else if(tag1 > 0)
			{
				DataRow rowa = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, tag1, "", "", false);
				if(rowa == null)
					result=kLang.Instance["Global","BoardIDErr"];
				else
				{
					// Column 2 of the cached board row holds the name, which kbb_UnHTML converts
					// before it is shown.
					result=kCode.kbb_UnHTML(rowa[2].ToString());
					if(tag2 == 0)
						result=result+"-"+kLang.Instance["Global","ThreadList"];
					else if(tag2 > 0)
					{
						if(LocationStr.Length > 0)
							result=result+"-"+kLang.Instance["Global","ViewThread"]+LocationStr;
						else
							result=result+"-"+kLang.Instance["Global","ThreadIDErr"];
					}
					else if(tag2 == -1)
						result=result+"-"+kLang.Instance["Global","PostTopic"];
					else if(tag2 == -2)
						result=result+"-"+kLang.Instance["Global","PostVote"];
					else if(tag2 == -3)
						result=result+"-"+kLang.Instance["Global","PostReplay"];
					else if(tag2 == -4)
						result=result+"-"+kLang.Instance["Global","EditThread"];
					else
						result=result+kLang.Instance["Global","ActionErr"];
				}
			}
			else
			{
				// Column 1 of the cached class row holds the class name.
				DataRow rowa = kCache.Instance.searchRow(kCache.cacheTable.cacheClass, -tag1, "", "", false);
				if(rowa != null)
					result=kLang.Instance["Global","ViewClass"]+"-"+kCode.kbb_UnHTML(rowa[1].ToString());
				else
					result=kLang.Instance["Global","ClassIDErr"];
			}
			return result;
		}
		#endregion

		#region ====生成sql文件====
		/// <summary>
		/// 生成sql文件
		/// </summary>
		public static void WriteSQL(IDbCommand cmd)
		{
			// Builds a record of the form "[CommandType] text (@a=1,@b=x)". The parentheses are
			// added only when there are parameters.
			StringBuilder sb = new StringBuilder();
			sb.Append("[");
			sb.Append(cmd.CommandType);
			sb.Append("] ");
			sb.Append(cmd.CommandText);
			for (int i = 0; i < cmd.Parameters.Count; i++)
			{
				IDataParameter p = (IDataParameter)cmd.Parameters[i];
				if (i == 0) sb.Append(" (");
				sb.Append(p.ParameterName);
				sb.Append("=");
				// Any parameter whose name contains "password", in any case, is masked; other
				// values are HTML-encoded so the log can be shown in a page.
				if (p.ParameterName.ToLower().IndexOf("password") != -1)
					sb.Append("******");
				else
					sb.Append(HttpContext.Current.Server.HtmlEncode(p.Value.ToString()));
				if (i != cmd.Parameters.Count - 1)
					sb.Append(",");
				else
					sb.Append(")");
			}

			// Records build up for the request in kItem's Cache_SQL, each one ending in '|'.
			string sbh = (string)(kItem.getValue(kItem.cacheItem.Cache_SQL));
			if(sbh == null)
				kItem.setValue(kItem.cacheItem.Cache_SQL, sb.ToString() + "|");
			else
				kItem.setValue(kItem.cacheItem.Cache_SQL, sbh + sb.ToString() + "|");
		}
		#endregion

		#region ====构造防止SQL Injection攻击的字符串====
		/// <summary>
		/// 构造防止SQL Injection攻击的字符串
		/// </summary>
		/// <param name="str">需过滤的字符串</param>
		/// <returns>HTML编码后，空格替换成"&amp;nbsp;"或去除</returns>
		public static string QueryFilter(string str, bool replace_html)
		{
			// Defaults to HTML-encoding before the spaces are handled.
			return QueryFilter(str, replace_html, true);
		}
		public static string QueryFilter(string str, bool replace_html, bool htmlencode)
		{
			try
			{
				if(htmlencode)
					str = HttpContext.Current.Server.HtmlEncode(str);
				// Encoding runs first, so the "&nbsp;" added here is not itself encoded. Any
				// exception in encoding or replacing returns "".
				str = replace_html?str.Replace(" ", "&nbsp;"):str.Replace(" ", "");
			}
			catch
			{
				return "";
			}
			return str;
		}
		#endregion

		#region ====替换script标签====
		/// <summary>
		/// Each tag pattern is matched lazily up to its closing tag; an unclosed tag is removed
		/// through the end of the input.
		/// </summary>
		private static readonly Regex scriptRegex = new Regex(@"<script[\s\S]*?(</script *>|$)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// The greedy [\s\S]* removes everything from the first " href=" to the last "script:" in
		/// the input, not just one attribute.
		/// </summary>
		private static readonly Regex hrefRegex = new Regex(@" href *= *[\s\S]*script *:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// The leading whitespace, slash or quote is part of the match, so it is replaced along
		/// with the handler name. For example, ' onclick=' becomes ' _disibledevent='.
		/// </summary>
		private static readonly Regex onEventRegex = new Regex(@"[\s/""']on\w+\s*=", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private static readonly Regex iframeRegex = new Regex(@"<iframe[\s\S]*?(</iframe *>|$)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private static readonly Regex framesetRegex = new Regex(@"<frameset[\s\S]*?(</frameset *>|$)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		public static string FilterScript(string html)
		{
			// Scripts are removed before hrefs and event attributes are handled, so text inside
			// removed script blocks is never rewritten.
			html = scriptRegex.Replace(html, "");
			html = hrefRegex.Replace(html, "");
			html = onEventRegex.Replace(html, " _disibledevent=");
			html = iframeRegex.Replace(html, "");
			html = framesetRegex.Replace(html, "");
			return html;
		}
		#endregion

		#region "表达式比较"
		/// <summary>
		/// 表达式比较
		/// </summary>
		public static bool Compare(string _operator, string str1, string str2)
		{
			// The ordering operators compare integers; "=" and "<>" compare the raw strings. So
			// ("=", "01", "1") is false while (">=", "01", "1") is true. A parse failure or an
			// unknown operator gives false.
			bool result;
			try
			{
				if(_operator==">")
					result = int.Parse(str1) > int.Parse(str2);
				else if(_operator==">=")
					result = int.Parse(str1) >= int.Parse(str2);
				else if(_operator=="=")
					result = str1 == str2;
				else if(_operator=="<>")
					result = str1 != str2;
				else if(_operator=="<=")
					result = int.Parse(str1) <= int.Parse(str2);
				else if(_operator=="<")
					result =int.Parse(str1) < int.Parse(str2);
				else
					result =false;
			}
			catch
			{
				result =false;	
			}
			return result;
		}
		#endregion

		#region ====输出过滤字符串====
		/// <summary>
		/// Characters checked by FilterString, including the space.
		/// </summary>
		private static readonly string[] filters = new string[]{"\\","/","|","#","$","<",">"," ",
																"'","\"","(",")"};
		/// <summary>
		/// Each src row is {value, message}; the message's {0} is replaced by the character found.
		/// The outer loop is over filters, so messages are grouped by character, and a value
		/// containing two filtered characters adds two messages.
		/// </summary>
		public static string FilterString(string[][] src)
		{
			string resStr="";
			foreach(string filter in filters)
				for(int j=0; j<src.Length; j ++)
					if(src[j][0].IndexOf(filter) != -1)
						resStr+="<><><>"+src[j][1].Replace("{0}",filter);
			return resStr;
		}
		#endregion

		#region ====屏蔽词相关====
		/// <summary>
		/// These are parallel arrays: a bad word and its replacement share an index. They start
		/// null and must be set before either check runs.
		/// </summary>
		internal static string[] _badwords = null;
		internal static string[] _replacements = null;
		/// <summary>
		/// 替换屏蔽词
		/// </summary>
		public static string ReplaceBadWord(string str)
		{
			// Only the first min(replacements, bad words) pairs are used, and empty bad words are
			// skipped. Replacements are applied in order, so one replacement's output can be
			// matched by a later word.
			int wordCount=_replacements.Length;
			if(wordCount > _badwords.Length)
				wordCount=_badwords.Length;
			if(str == null || str.Length == 0 || wordCount == 0) return str;
			for(int i = 0; i < wordCount; ++i)
				if(_badwords[i].Length > 0)
					str = str.Replace(_badwords[i], _replacements[i]);
			return str;
		}
		/// <summary>
		/// 检测屏蔽词
		/// </summary>
		public static bool CheckBadWord(string str)
		{
			if(str != null && str.Length > 0)
			{
				int wordCount=_badwords.Length;
				// The check runs only when both arrays are non-empty and the same length;
				// otherwise every string passes.
				if(wordCount != 0 && _replacements.Length != 0 && _badwords.Length == _replacements.Length)
				{
					for(int i = 0; i < _badwords.Length; ++i)
						if(_badwords[i].Length > 0 && str.IndexOf(_badwords[i]) != -1)
							return false; // illegal word
				}
			}
			return true; // legal word
		}
		#endregion

		#region ==字符串长度检查==
		/// <summary>
		/// 字符串长度检查
		/// </summary>
		public static int ChkStrLength(string Src)
		{
			// Counts display width: each character above code 255 counts twice. For example,
			// "ab测试" gives 6. If the two-character literal below reports length 4, the plain
			// Length is returned instead.
			char[] str_arr = Src.ToCharArray();
			int str_length = Src.Length;
			if("测试".Length == 4)
				return str_length;
			for (int i=0; i<str_arr.Length; i++)
			{
				if (System.Convert.ToInt32(str_arr[i]) > 255)
					str_length++; //英文字母是半角；汉字是全角，占2个字符！
			}
			return str_length ;
		}
		#endregion

		#region ====判断在线管理====
		/// <summary>
		/// 判断在线管理
		/// </summary>
		public static Boolean ChkOnlineAdmin()
		{
			Boolean OnlineAdmin = false;
			// True only when the OnlineAdmin session value exists and is boolean true; a missing
			// value counts as false.
			if(kSession.getValue(kSession.cacheSession.OnlineAdmin)!=null && (bool)kSession.getValue(kSession.cacheSession.OnlineAdmin))
			{
				OnlineAdmin = true;
			}
			return OnlineAdmin;
		}
		#endregion

		#region ==判断该控件类型是否是某控件类型
		/// <summary>
		/// 判断该控件类型是否是某控件类型
		/// </summary>
		public static bool ChkCtlEqual(Control ctl, string ctlName)
		{
			// Compares by ID or SystemID; see chkCtlEqual.
			return chkCtlEqual(ctl, ctlName, null, false);
		}
		/// <summary>
		/// 判断该控件类型是否是某控件类型
		/// </summary>
		public static bool ChkCtlEqual(Control ctl, Type type, bool isBase)
		{
			// Compares by Type; with isBase the base classes also match.
			return chkCtlEqual(ctl, string.Empty, type, isBase);
		}
		private static bool chkCtlEqual(Control ctl, string ctlName, Type type, bool isBase)
		{
			bool res = false;
			// With a type given, ctlName is ignored. With isBase, the walk goes up BaseType until
			// it matches. Passing the top of the chain makes t null, so the next t.BaseType
			// throws; the empty catch leaves res false.
			if (type != null)
			{
				if (isBase)
				{
					Type t = ctl.GetType();
					try
					{
						do
						{
							res = type.Equals(t);
							if (!res)
								t = t.BaseType;
						} while(!res);
					}
					catch {}
				}
				else
				{
					res = type.Equals(ctl.GetType());
				}
			}
			else if (ctl.GetType().BaseType.Equals(typeof(ForumControlUI)))
			{
				ForumControlUI fcUI = (ForumControlUI)ctl;
				if (fcUI.SystemID.Length == 0)
				{
					res = (ctl.ID == ctlName);
				}
				else
				{
					res = (fcUI.SystemID == ctlName);
				}
			}
			else
				res = (ctl.ID == ctlName);
			return res;
		}
		#endregion

		#region ==获得基础控件==
		/// <summary>
		/// 获得基础控件
		/// </summary>
		public static Control GetCtl(Control container, string ctl)
		{
			// Searches the whole tree below container by ID or SystemID.
			return getCtl(container, ctl, null, false);
		}
		/// <summary>
		/// 获得基础控件
		/// </summary>
		public static Control GetCtl(Control container, Type type, bool isBase)
		{
			// Searches the whole tree below container by control type.
			return getCtl(container, string.Empty, type, isBase);
		}
		private static Control getCtl(Control container, string ctl, Type type, bool isBase)
		{
			Control findCtl = null;
			// Each child is tested before its own children are searched recursively; null means
			// nothing below container matched.
			foreach(Control childCtl in container.Controls)
			{
				if(chkCtlEqual(childCtl, ctl, type, isBase))
					findCtl = childCtl;
				if(findCtl != null)
					return findCtl;
				if(childCtl.HasControls())
					findCtl = getCtl(childCtl, ctl, type, isBase);
			}
			return findCtl;
		}
		#endregion

		#region ==获得控件数据值==
		/// <summary>
		/// 获得控件数据值
		/// </summary>
		public static string GetCtlValue(Control C, string ctl)
		{
			// ctl has the form "name$index". The index is used only for QueryTemplate, whose
			// ReturnValue entry at that position is returned.
			string[] res = ctl.Split("$".ToCharArray());
			Control findCtl = GetCtl(C, res[0]);
			if(findCtl != null)
			{
				// The exact runtime type is checked, so subclasses of these controls fall through
				// to "".
				if(findCtl.GetType() == typeof(ForumInfo))
					return ((ForumInfo)findCtl).DataFormatString;
				else if(findCtl.GetType() == typeof(UserInfo))
					return ((UserInfo)findCtl).DataFormatString;
				else if(findCtl.GetType() == typeof(QueryTemplate))
					return ((QueryTemplate)findCtl).ReturnValue[int.Parse(res[1])].ToString();
			}
			return "";
		}
		#endregion

		#region ====获得当地时间====
		/// <summary>
		/// 获得当地时间
		/// </summary>
		/// <param name="TimeSpan">时差</param>
		public static DateTime GetLocationTime(int TimeSpan)
		{
			// Uses the current time as text in the thread culture, which CultureTimeT then parses
			// again.
			return GetLocationTime(TimeSpan, System.DateTime.Now.ToString());
		}
		/// <summary>
		/// 获得当地时间
		/// </summary>
		/// <param name="TimeSpan">时差</param>
		/// <param name="Time">基础时间</param>
		public static DateTime GetLocationTime(int TimeSpan, string Time)
		{
			// Shifts by the difference between the given offset and Config.Instance.Const_Int[20];
			// for example, 8 against a configured 0 adds 8 hours.
			return CultureTimeT(Time).AddHours(TimeSpan-Config.Instance.Const_Int[20]);
		}
		#endregion

		#region ====获得随机字符====
		/// <summary>
		/// Digits come first, so the first 10 entries can be used alone for a digits-only string.
		/// </summary>
		private static readonly string[] randomChars = {
			"0","1","2","3","4","5","6","7","8","9",
			"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"};
		/// <summary>
		/// 获得随机字符
		/// </summary>
		public static string GetRandomString(int Length, bool ShowDate)
		{
			return GetRandomString(Length, ShowDate, true);
		}
		/// <summary>
		/// 获得随机字符
		/// </summary>
		public static string GetRandomString(int Length, bool ShowDate, bool ShowChar)
		{
			// The date and time parts are not padded with zeros, so the length of the prefix
			// depends on the current time.
			string DateStr = "";
			if(ShowDate)
			{
				DateStr += System.DateTime.Now.Year.ToString();
				DateStr += System.DateTime.Now.Month.ToString();
				DateStr += System.DateTime.Now.Day.ToString();
				DateStr += System.DateTime.Now.Hour.ToString();
				DateStr += System.DateTime.Now.Minute.ToString();
				DateStr += System.DateTime.Now.Second.ToString();
			}
			RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();
			byte[] rndBytes = new byte[4];

			// Each character takes 4 cryptographic random bytes read as a uint, modulo 36 for
			// digits and letters or 10 for digits only. Length 0 or less gives just the date
			// prefix.
			int CharLen = (ShowChar?36:10);
			for (int i=0; i<Length; i++)
			{
				rnd.GetBytes(rndBytes);
				DateStr += randomChars[BitConverter.ToUInt32(rndBytes, 0) % (uint)CharLen];
			}
			return DateStr;
		}
		#endregion

		#region ====获得当前主页skin====
		/// <summary>
		/// 获得当前主页skin
		/// </summary>
		public static string skinState()
		{
			string SKstr="";
			// Keeps the skin choice across redirects as "_Skin=value&". The value is copied as
			// sent, without encoding, and goes straight before the next parameter.
			if(HttpContext.Current.Request.QueryString["_Skin"]!=null)
				SKstr = "_Skin=" + HttpContext.Current.Request.QueryString["_Skin"] + "&";
			return SKstr;
		}
		#endregion

		#region ====跳转====
		/// <summary>
		/// 出错跳转函数
		/// </summary>
		public static void _ERR_Page(string err)
		{
			// SQL collected during this request is moved into the session so it can still be shown
			// after the redirect.
			string tmpobj=(string)kItem.getValue(kItem.cacheItem.Cache_SQL);
			if(tmpobj!=null)
				kSession.setValue(kSession.cacheSession.Cache_SQL, tmpobj);
			// The message is the page info text from kItem with the error appended. The target
			// page comes from kItem's Page_EoI, and Mode selects the Err or Info display.
			kSession.setValue(kSession.cacheSession.RedirectMsg, kItem.getValue(kItem.cacheItem.Page_Info).ToString() + err);
			string redirectStr = "?" + skinState() + "p=" + kItem.getValue(kItem.cacheItem.Page_EoI).ToString() + "&Mode=Err";
			RedirectPage(redirectStr);
		}

		/// <summary>
		/// 信息跳转函数
		/// </summary>
		public static void _INFO_Page(string info)
		{
			string tmpobj=(string)kItem.getValue(kItem.cacheItem.Cache_SQL);
			if(tmpobj!=null)
				kSession.setValue(kSession.cacheSession.Cache_SQL, tmpobj);
			kSession.setValue(kSession.cacheSession.RedirectMsg, info);
			string redirectStr = "?" + skinState() + "p=" + kItem.getValue(kItem.cacheItem.Page_EoI).ToString() + "&Mode=Info";
			RedirectPage(redirectStr);
		}

		/// <summary>
		/// 跳转到来源页面
		/// </summary>
		public static void RedirectPage()
		{
			// Goes back only to a referrer under the same directory URL as this request; other or
			// missing referrers go to "?".
			if(HttpContext.Current.Request.UrlReferrer!=null)
			{
				string t = HttpContext.Current.Request.UrlReferrer.ToString();
				if(t.StartsWith(GetHandlerUrl(false)))
				{
					RedirectPage(t);
				}
				else
					RedirectPage("?");
			}
			else
				RedirectPage("?");
		}
		/// <summary>
		/// 跳转到指定页面
		/// </summary>
		public static void RedirectPage(string p)
		{
			// Closes a connection from the provider before leaving, since Response.Redirect with
			// endResponse true ends the request at this call.
			SqlProvider.createInstance().DBClose();
			// A relative target gets the current page name in front unless that page is
			// default.aspx, in any case. The result then passes through the forum URL manager.
			if(!p.ToLower().StartsWith("http://") && !p.ToLower().StartsWith("https://"))
			{
				string p2 = GetHandlerPage();
				if(p2.ToLower() != "default.aspx")
					p = p2 + p;
			}
			HttpContext.Current.Response.Redirect(UrlManager.ForumUrlManager.getNavigateUrl(p, false), true);
		}
		#endregion

		#region ====获得当前文件名和路径====
		/// <summary>
		/// 获得当前文件名和路径
		/// </summary>
		public static string GetHandlerPage()
		{
			// The physical path is split on both '\' and '/', and the last segment is kept; for
			// example, "d:\web\list.aspx" gives "list.aspx".
			string output = HttpContext.Current.Request.ServerVariables["PATH_TRANSLATED"];
			string[] temp = output.Split("\\/".ToCharArray());
			output = temp[temp.Length-1];
			return output;
		}
		#endregion

		#region ====获得当前系统时间====
		/// <summary>
		/// 获得当前系统时间
		/// </summary>
		public static string NowTimeCommon()
		{
			// No zero padding for month, day or hour, for example "2005-3-4 9:05:00".
			// CultureTimeSC produces the same format.
			return System.DateTime.Now.ToString("yyyy-M-d H:mm:ss");
		}
		#endregion

		#region ==转换为指定地域的时间格式==
		/// <summary>
		/// 转换为指定地域的时间格式
		/// </summary>
		public static string CultureTimeS(string s)
		{
			string res;
			try
			{
				// Parses and formats with the thread's current culture; unparsable input gives an
				// empty string.
				res = DateTime.Parse(s).ToString();
			}
			catch
			{
				res = string.Empty;
			}
			return res;
		}
		/// <summary>
		/// 转换为指定地域的时间格式
		/// </summary>
		public static DateTime CultureTimeT(string s)
		{
			try
			{
				// A culture name stored in kItem's Skin_CultureInfo is used if set, otherwise the
				// thread culture. Failures return DateTime.MinValue, which callers such as
				// SaveData read as "not today".
				return DateTime.Parse(s, kItem.getValue(kItem.cacheItem.Skin_CultureInfo) == null?System.Threading.Thread.CurrentThread.CurrentCulture:new System.Globalization.CultureInfo(kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()));
			}
			catch
			{
				return DateTime.MinValue;
			}
		}
		/// <summary>
		/// 转换为指定地域的时间格式(常用)
		/// </summary>
		public static string CultureTimeSC(string s)
		{
			return CultureTimeT(s).ToString("yyyy-M-d H:mm:ss");
		}
		#endregion

		#region ==删除文件==
		/// <summary>
		/// 删除文件
		/// </summary>
		/// <param name="path">将原来的路径字符替换所需的文件名即可，为冗余保全原来功能</param>
		public static bool DeleteFile(string path)
		{
			return DeleteFile(path, true);
		}
		/// <summary>
		/// 删除文件
		/// </summary>
		/// <param name="path">将原来的路径字符替换所需的文件名即可，为冗余保全原来功能</param>
		public static bool DeleteFile(string path, bool isVirtualPath)
		{
			// By default the path is virtual and mapped against the current request.
			if(isVirtualPath)
				path = HttpContext.Current.Server.MapPath(path);
			if(File.Exists(path))
			{
				try
				{
					// A first failure, for example on a read-only file, is retried once after
					// setting the attributes to Normal. false means the file was missing or the
					// retry failed too.
					File.Delete(path);
					return true;
				}
				catch
				{
					try
					{
						File.SetAttributes(path, FileAttributes.Normal);
						File.Delete(path);
						return true;
					}
					catch
					{
						return false;
					}
				}
			}
			return false;
		}
		#endregion

		#region ==记录日志==
		/// <summary>
		/// 记录日志
		/// </summary>
		public static void writeLog(string sender, string err)
		{
			// The relative name "Error.txt" is mapped against the current request's path, and each
			// entry is appended in UTF-8.
			StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath("Error.txt"), true, Encoding.UTF8);
			sw.Write(sender + "(" + System.DateTime.Now + ")\n--------------\n" + err + "\n\n");
			sw.Close();
		}
		#endregion

		#region ==获得当前访问URL==
		/// <summary>
		/// 获得当前访问URL
		/// </summary>
		public static string GetHandlerUrl()
		{
			return GetHandlerUrl(true);
		}
		/// <summary>
		/// 获得当前访问URL
		/// </summary>
		/// <param name="includePage">是否包含页面文件名</param>
		public static string GetHandlerUrl(bool includePage)
		{
			string serverUrl = HttpContext.Current.Request.Url.ToString(), handlerPage;
			// Keeps the request URL up to and including its last '/'. RedirectPage uses this
			// prefix to test the referrer.
			handlerPage = serverUrl.Substring(0, HttpContext.Current.Request.Url.ToString().LastIndexOf("/")+1);
			if(includePage)
				handlerPage += GetHandlerPage();
			return handlerPage;
		}
		#endregion

		#region "判读是否为图片附件扩展名或文件名"
		/// <summary>
		/// 判读是否为图片附件扩展名或文件名
		/// </summary>
		public static bool CheckImg(string fileName)
		{
			return CheckImg(fileName, false);
		}
		/// <summary>
		/// 判读是否为图片附件扩展名或文件名
		/// </summary>
		public static bool CheckImg(string fileName, bool isExt)
		{
			// Checking is case-insensitive. With isExt the argument is a bare extension without a
			// dot, such as "jpg"; otherwise the name must end in .jpg, .gif, .bmp or .png.
			if(fileName == null || fileName.Length == 0)
				return false;
			fileName = fileName.ToLower();
			if(isExt)
			{
				switch(fileName)
				{
					case "jpg":
					case "gif":
					case "bmp":
					case "png":
						return true;
					default:
						return false;
				}
			}
			else if(fileName.EndsWith(".jpg") || fileName.EndsWith(".gif") || fileName.EndsWith(".bmp") || fileName.EndsWith(".png"))
				return true;
			else
				return false;
		}
		#endregion
	}
}
