/*
 * Keeps one forum user's group permissions and profile fields in a single string array, and works
 * out who the current visitor is. The parameterless constructor reuses an array already held in
 * kItem or in the session. Only when neither has one does it run chk, which identifies the visitor
 * from the login cookie, and then load that user into both stores. The other constructors load a
 * given id, name or group without touching either store. Every init overload ends in
 * init(string[], bool), which builds the array layout that all properties read and write by fixed
 * index.
 */
using System;
using System.Data;
using ixdavan.Utility;

namespace ixdavan.BaseClasses
{
	/// <summary>
	/// Syledor bbs用户管理类，实现用户的管理与在线识别
	/// </summary>
	public class UserControls:System.Web.UI.Control
	{
		/// <summary>
		/// Slot layout shared by every property: 0–44 are the group's comma-separated permission
		/// values. 45–95, present only for a loaded member, are TodayUpload, TodayPost, the group's
		/// MinArticle, then the queried columns in SELECT order, with the group's ParentGID
		/// inserted at 79. Null until an init call succeeds; a guest or group-only load leaves
		/// exactly 45 entries.
		/// </summary>
		private string[] c_user=null;

		/// <summary>
		/// 构造函数
		/// </summary>
		public UserControls()
		{
			// The kItem copy is checked first. If it is missing, the session copy is used and also
			// put into kItem, so the next lookup finds it there without reading the session.
			if(kItem.getValue(kItem.cacheItem.Cache_User)==null)
			{
				if(kSession.getValue(kSession.cacheSession.Cache_User)!=null)
				{
					c_user=(string[])kSession.getValue(kSession.cacheSession.Cache_User);
					kItem.setValue(kItem.cacheItem.Cache_User,c_user);
				}
			}
			else
			{
				// An array already in kItem is reused as is, without checking the session or
				// querying the database.
				c_user=(string[])kItem.getValue(kItem.cacheItem.Cache_User);
			}

			// Only when neither store held an array is the visitor identified from scratch. chk
			// fills the session identity values, and init(int) with sessionset true then stores
			// the new array in both stores.
			if(c_user==null)
			{
				chk();
				// The unboxing cast needs an int in U_UserID. chk writes one whenever it gets past
				// its first check, so sessions that already had U_UserName are expected to carry
				// it from an earlier chk.
				init((int)kSession.getValue(kSession.cacheSession.U_UserID));
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="userID">指定一个id</param>
		public UserControls(int userID)
		{
			// Loads a specific user without storing anything in the session or kItem, so another
			// member can be inspected without replacing the current visitor's stored identity.
			init(userID,false);
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="userName">指定一个用户名</param>
		public UserControls(string userName)
		{
			// Same as the id constructor but finds the row by UserName; chk uses this form to read
			// a cookie user's id and group.
			init(userName,false);
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="userGroupID">用户组id</param>
		/// <param name="flag">占位符</param>
		public UserControls(int userGroupID,object flag)
		{
			// Loads only a group's permission string. When the row is found, init gets a
			// one-element array, so c_user has 45 permission slots and every profile property
			// returns its default. When no row matches, c_user stays null: permission getters
			// return false and UserAcceptForumSetting returns true.
			DataRow tmp_row = kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup
				,userGroupID
				,""
				,""
				,false);
			if(tmp_row!=null)
			{
				init(new string[]{tmp_row["UA"].ToString()},false);
			}
		}

		/// <summary>
		/// 设置用户身份标志
		/// </summary>
		/// <param name="userID">用户id</param>
		private void init(int userID)
		{
			// The one-argument overloads are the only ones that publish the result to the session
			// and kItem.
			this.init(userID,true);
		}
		
		/// <summary>
		/// 设置用户身份标志
		/// </summary>
		/// <param name="userID">用户id</param>
		/// <param name="sessionset">是否创建session标识这个对象</param>
		private void init(int userID,bool sessionset)
		{
			// Starts from the guest permission string in Const_String[31]. It is kept when userID
			// is zero or negative, when no row is found, or when the row's group is missing from
			// the cached group table.
			string[] tmp_user = new string[]{Config.Instance.Const_String[31]};
			if(userID>0)
			{
				// One parameter triple of name, SqlType as int, and value, in the shape passed to
				// query_single.
				object[][] _tmpParams = new object[1][];
				_tmpParams[0] = new object[]{"@UserID",(int)SqlType.Int,userID};

				string[] tmp_search = SqlProvider.createInstance().query_single(
					"SELECT TodayUpload,TodayPost,thislogin,UserWealth,UserEP,UserCP,Article,reann,UserEmail,usertitle,Sex,homepage,addDate,logins,face,face_Width,face_Height,lastlogin,birthday,Oicq,icq,msn,aim,yim,job,location,interest,underwrite,UserDel,UserFav,UserMP,TimeSpan,lockuser,NewSms,LastPost,Question,Answer,TodaySms,sms,TitlePic,UserLastIP,UserThisIP,ActiveExpires,ActiveCode,ActivePwd,UserID,UserName,UserGroupID,UserPassword FROM torralin_User WHERE UserID=@UserID"
					,"ixdavan_UserID"
					, _tmpParams);

				// An empty result means no row matched. Index 47 of the result is UserGroupID, the
				// 48th SELECT column, used to fetch the group's UA permission string, MinArticle
				// and ParentGID from the cached group table.
				if(tmp_search.Length>0)
				{
					DataRow tmp_rows = kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup,int.Parse(tmp_search[47]),"","",false);
					// Builds the 52-entry shape init(string[], bool) expects: UA first, then
					// TodayUpload, TodayPost, MinArticle, columns 2–32, ParentGID, columns 33–48.
					// Adding or moving an entry shifts every later profile slot, so the SELECT,
					// this list and the property indices must change together.
					if(tmp_rows!=null)
						tmp_user = new string[]{
												   tmp_rows["UA"].ToString(),
												   tmp_search[0],
												   tmp_search[1],
												   tmp_rows["MinArticle"].ToString(),
												   tmp_search[2],
												   tmp_search[3],
												   tmp_search[4],
												   tmp_search[5],
												   tmp_search[6],
												   tmp_search[7],
												   tmp_search[8],
												   tmp_search[9],
												   tmp_search[10],
												   tmp_search[11],
												   tmp_search[12],
												   tmp_search[13],
												   tmp_search[14],
												   tmp_search[15],
												   tmp_search[16],
												   tmp_search[17],
												   tmp_search[18],
												   tmp_search[19],
												   tmp_search[20],
												   tmp_search[21],
												   tmp_search[22],
												   tmp_search[23],
												   tmp_search[24],
												   tmp_search[25],
												   tmp_search[26],
												   tmp_search[27],
												   tmp_search[28],
												   tmp_search[29],
												   tmp_search[30],
												   tmp_search[31],
												   tmp_search[32],
												   tmp_rows["ParentGID"].ToString(),
												   tmp_search[33],
												   tmp_search[34],
												   tmp_search[35],
												   tmp_search[36],
												   tmp_search[37],
												   tmp_search[38],
												   tmp_search[39],
												   tmp_search[40],
												   tmp_search[41],
												   tmp_search[42],
												   tmp_search[43],
												   tmp_search[44],
												   tmp_search[45],
												   tmp_search[46],
												   tmp_search[47],
												   tmp_search[48]
											   };
				}
			}

			// Member or guest, the array goes through the same builder, which also decides whether
			// to store it.
			init(tmp_user,sessionset);
		}

		/// <summary>
		/// 设置用户身份标志
		/// </summary>
		/// <param name="username">用户名</param>
		private void init(string username)
		{
			// Publishes to the session and kItem, like the id counterpart.
			this.init(username,true);
		}

		/// <summary>
		/// 设置用户身份标志
		/// </summary>
		/// <param name="username">用户名</param>
		/// <param name="sessionset">是设置否创建session</param>
		private void init(string username,bool sessionset)
		{
			// Same flow as the id overload, with the guest permission string as the starting
			// value.
			string[] tmp_user = new string[]{Config.Instance.Const_String[31]};

			// The name must not be null, since its Length is read with no prior check. An empty
			// name keeps the guest permission string without querying.
			if(username.Length>0)
			{
				object[][] _tmpParams = new object[1][];
				_tmpParams[0] = new object[]{"@UserName",(int)SqlType.NVarChar,username};
				string[] tmp_search = SqlProvider.createInstance().query_single(
					"SELECT TodayUpload,TodayPost,thislogin,UserWealth,UserEP,UserCP,Article,reann,UserEmail,usertitle,Sex,homepage,addDate,logins,face,face_Width,face_Height,lastlogin,birthday,Oicq,icq,msn,aim,yim,job,location,interest,underwrite,UserDel,UserFav,UserMP,TimeSpan,lockuser,NewSms,LastPost,Question,Answer,TodaySms,sms,TitlePic,UserLastIP,UserThisIP,ActiveExpires,ActiveCode,ActivePwd,UserID,UserName,UserGroupID,UserPassword FROM torralin_User WHERE UserName=@UserName",
					"ixdavan_UserName", _tmpParams);
				if(tmp_search.Length>0)
				{
					DataRow tmp_rows = kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup,int.Parse(tmp_search[47]),"","",false);
					// Same 52-entry shape as the id overload, so lookups by name and by id give
					// identical slot layouts.
					if(tmp_rows!=null)
						tmp_user = new string[]{
								tmp_rows["UA"].ToString(),
								tmp_search[0],
								tmp_search[1],
								tmp_rows["MinArticle"].ToString(),
								tmp_search[2],
								tmp_search[3],
								tmp_search[4],
								tmp_search[5],
								tmp_search[6],
								tmp_search[7],
								tmp_search[8],
								tmp_search[9],
								tmp_search[10],
								tmp_search[11],
								tmp_search[12],
								tmp_search[13],
								tmp_search[14],
								tmp_search[15],
								tmp_search[16],
								tmp_search[17],
								tmp_search[18],
								tmp_search[19],
								tmp_search[20],
								tmp_search[21],
								tmp_search[22],
								tmp_search[23],
								tmp_search[24],
								tmp_search[25],
								tmp_search[26],
								tmp_search[27],
								tmp_search[28],
								tmp_search[29],
								tmp_search[30],
								tmp_search[31],
								tmp_search[32],
								tmp_rows["ParentGID"].ToString(),
								tmp_search[33],
								tmp_search[34],
								tmp_search[35],
								tmp_search[36],
								tmp_search[37],
								tmp_search[38],
								tmp_search[39],
								tmp_search[40],
								tmp_search[41],
								tmp_search[42],
								tmp_search[43],
								tmp_search[44],
								tmp_search[45],
								tmp_search[46],
								tmp_search[47],
								tmp_search[48]
							};
				}
			}

			init(tmp_user,sessionset);
		}

		/// <summary>
		/// 根据权限串与用户资料设置用户数据
		/// </summary>
		/// <param name="userInfo">第一项为权限串，其后为用户资料</param>
		/// <param name="sessionset">是否创建session标识这个对象</param>
		private void init(string[] userInfo,bool sessionset)
		{
			// An empty array leaves c_user as it was and stores nothing.
			if(userInfo.Length>0)
			{
				// The permission string must split into at least 45 comma-separated parts, or the
				// copy loop throws IndexOutOfRangeException. Any parts after the 45th are ignored.
				string[] tmp_jur = userInfo[0].Split(new char[]{','});
				string[] tmp_user;
				if(userInfo.Length>1)
				{
					// Member layout: 45 permission slots plus userInfo[1..51] at 45..95. For
					// example, userInfo[1] (TodayUpload) lands in slot 45, userInfo[35]
					// (ParentGID) in 79, and userInfo[51] (UserPassword) in 95.
					tmp_user = new string[96];
					for(int i=0;i<45;i++)
						tmp_user[i] = tmp_jur[i];
					// Needs at least 52 entries in userInfo; both query overloads build exactly
					// 52.
					for(int i=1;i<52;i++)
						tmp_user[44+i] = userInfo[i];
					// The five date columns — thislogin (48), addDate (58), lastlogin (63),
					// LastPost (81) and ActiveExpires (89) — are replaced by Global.CultureTimeSC
					// of the raw value. All other slots keep the database text.
					tmp_user[48] = Global.CultureTimeSC(userInfo[4]);
					tmp_user[58] = Global.CultureTimeSC(userInfo[14]);
					tmp_user[63] = Global.CultureTimeSC(userInfo[19]);
					tmp_user[81] = Global.CultureTimeSC(userInfo[37]);
					tmp_user[89] = Global.CultureTimeSC(userInfo[45]);
				}
				else
				{
					// Guest or group-only layout: only the 45 permission slots, so
					// validInstance(45) fails and profile properties fall back to defaults.
					tmp_user = new string[45];
					for(int i=0;i<45;i++)
						tmp_user[i] = tmp_jur[i];
				}

				c_user = tmp_user;

				// The array goes into the session and kItem only when requested. Overloads called
				// with false leave the current visitor's stored identity untouched.
				if(sessionset)
				{
					kSession.setValue(
						kSession.cacheSession.Cache_User,
						c_user);
					kItem.setValue(kItem.cacheItem.Cache_User,c_user);
				}
			}
		}

		/// <summary>
		/// 由登录 Cookie 识别会员, 没有有效的登录时设为游客
		/// </summary>
		private void chk()
		{
			// A session that already has a user name counts as identified, so the cookie is read
			// once per session unless U_UserName is cleared.
			if(kSession.getValue(kSession.cacheSession.U_UserName)!=null)
				return;

			// The cookie must split into exactly six parts: part 0 is the name, part 2 the
			// password, and part 4 the hide flag. ChkLogin must return 1 for the login to count.
			string[] tmp_userinfo = kCookie.GetUserAuthCookie();
			if(tmp_userinfo.Length==6 && Global.ChkLogin(tmp_userinfo[0],tmp_userinfo[2],SqlProvider.createInstance())==1)
			{
				// Loads the member by name without touching the stores, only to copy UserID and
				// UserGroupID into the session.
				UserControls tmp_member = new UserControls(tmp_userinfo[0]);
				kSession.setValue(kSession.cacheSession.U_UserGroupID,tmp_member.UserGroupID);
				kSession.setValue(kSession.cacheSession.U_UserHide,Convert.ToInt32(tmp_userinfo[4]));
				kSession.setValue(kSession.cacheSession.U_UserID,tmp_member.UserID);
				kSession.setValue(kSession.cacheSession.U_UserName,tmp_userinfo[0]);
				kSession.setValue(kSession.cacheSession.U_UserPass,tmp_userinfo[2]);
			}
			else
			{
				// Any other cookie state, including a missing or malformed one, clears the auth
				// cookie and writes guest values. These are group Const_Int[26], id 0, hide 0, and
				// Const_String[37] for both name and password — the same defaults the properties
				// return for a guest.
				kCookie.ClearUserAuthCookie();
				kSession.setValue(kSession.cacheSession.U_UserGroupID,Config.Instance.Const_Int[26]);
				kSession.setValue(kSession.cacheSession.U_UserHide,0);
				kSession.setValue(kSession.cacheSession.U_UserID,0);
				kSession.setValue(kSession.cacheSession.U_UserName,Config.Instance.Const_String[37]);
				kSession.setValue(kSession.cacheSession.U_UserPass,Config.Instance.Const_String[37]);
			}

			// Runs for members and guests alike, converting the StatUserID cookie value with
			// Convert.ToInt64.
			kSession.setValue(kSession.cacheSession.U_StatID,Convert.ToInt64(kCookie.getValue("StatUserID")));
		}

		/// <summary>
		/// 设置一个boolean类型的值
		/// </summary>
		/// <param name="index">索引</param>
		/// <param name="c_yesorno">表明真假开关的参数</param>
		private void setBool(int index,bool c_yesorno)
		{
			// Writes "1" or "0"; the bool getters treat only "1" as true. Ignored when c_user is
			// null or the index is past its end, so setting a profile slot on a 45-entry guest
			// array does nothing.
			if(validInstance(index))
				c_user[index] = c_yesorno==true ? "1" : "0";
		}
		
		/// <summary>
		/// 设置一个字符串
		/// </summary>
		/// <param name="index">索引</param>
		/// <param name="c_string">用于设置的字符串</param>
		private void setString(int index,string c_string)
		{
			// Setters change only the in-memory array; nothing here writes the database or calls
			// kSession.setValue.
			if(validInstance(index))
				c_user[index] = c_string;
		}

		/// <summary>
		/// 设置一个整型数
		/// </summary>
		/// <param name="index">索引</param>
		/// <param name="c_int">用于设置的整型数</param>
		private void setInt(int index,int c_int)
		{
			// Stored as decimal text so the int getters can read it back with Convert.ToInt32.
			if(validInstance(index))
				c_user[index] = c_int.ToString();
		}
		

		/// <summary>
		/// 验证实例是否可用索引值
		/// </summary>
		/// <param name="index">要验证的索引值</param>
		/// <returns>是否可以访问</returns>
		private bool validInstance(int index)
		{
			// Negative indexes are not rejected here; every caller passes a fixed non-negative
			// slot.
			if(c_user==null)
				return false;
			if(index>=c_user.Length)
				return false;
			return true;
		}

		/// <summary>
		/// 是否验证过论坛使用认可协议
		/// </summary>
		public bool UserAcceptForumSetting
		{
			get
			{
				// Unlike the other permission getters, this one answers true when no array is
				// loaded.
				if(validInstance(0))
				{
					if(c_user[0]=="1")
						return true;
					else
						return false;
				}
				else
					return true;
			}
			set
			{
				setBool(0,value);
			}
		}

		/// <summary>
		/// 用户可以访问论坛吗？
		/// </summary>
		public bool UserAllowViewForum
		{
			get
			{
				// Permission getters check only slot 0 yet read higher slots. That holds because
				// init always builds at least 45 entries. "1" means allowed; any other text means
				// denied.
				if(!validInstance(0))
					return false;
				if(c_user[1]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(1,value);
			}
		}

		/// <summary>
		/// 用户可以访问版面吗？
		/// </summary>
		public bool UserAllowViewBoard
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[2]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(2,value);
			}
		}

		/// <summary>
		/// 用户可以显示帖子吗？
		/// </summary>
		public bool UserAllowViewThread
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[3]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(3,value);
			}
		}

		/// <summary>
		/// 用户可以访问收藏夹吗？
		/// </summary>
		public bool UserAllowViewFav
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[4]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(4,value);
			}
		}

		/// <summary>
		/// 用户可以发帖子吗？
		/// </summary>
		public bool UserAllowPostThread
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[5]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(5,value);
			}
		}

		/// <summary>
		/// 用户可以回复吗？
		/// </summary>
		public bool UserAllowPostReplay
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[6]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(6,value);
			}
		}

		/// <summary>
		/// 用户可以投票吗？
		/// </summary>
		public bool UserAllowPostVote
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[7]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(7,value);
			}
		}

		/// <summary>
		/// 用户可以发布置顶贴吗？
		/// </summary>
		public bool UserAllowPostSTopic
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[8]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(8,value);
			}
		}

		/// <summary>
		/// 是否支持[img]标签
		/// </summary>
		public bool UserImgLabelSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[9]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(9,value);
			}
		}

		/// <summary>
		/// 用户可以发布代码吗？
		/// </summary>
		public bool UserAllowPostHtml
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[10]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(10,value);
			}
		}

		/// <summary>
		/// 用户每次上传多少文件？
		/// </summary>
		public int UserUploadOnceCount
		{
			get
			{
				// Numeric permission slots go through Convert.ToInt32, which throws
				// FormatException for empty or non-numeric text in the group's permission string.
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[11]);
			}
			set
			{
				setInt(11,value);
			}
		}

		/// <summary>
		/// 用户每天能上传多少个文件？
		/// </summary>
		public int UserUploadDayCount
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[12]);
			}
			set
			{
				setInt(12,value);
			}
		}

		/// <summary>
		/// 用户可以上传的文件类型?
		/// </summary>
		public string[] UserUploadType
		{
			get
			{
				if(!validInstance(0))
					return new string[]{};
				// Allowed types are separated by '|' inside one permission slot, so an empty slot
				// gives a one-element array holding "". There is no setter.
				return c_user[13].Split(new char[]{'|'});
			}
		}

		/// <summary>
		/// 允许上传文件的大小，以KB为单位
		/// </summary>
		public int UserUploadSize
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[14]);
			}
			set
			{
				setInt(14,value);
			}
		}

		/// <summary>
		/// 是否可以搜索
		/// </summary>
		public bool UserAllowQuery
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[15]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(15,value);
			}
		}

		/// <summary>
		/// 是否允许快速回复
		/// </summary>
		public bool UserAllowViewQuickReplay
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[16]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(16,value);
			}
		}

		/// <summary>
		/// 允许查看在线列表吗
		/// </summary>
		public bool UserAllowViewOnlineList
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[17]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(17,value);
			}
		}

		/// <summary>
		/// 允许查看用户的发帖IP吗
		/// </summary>
		public bool UserAllowViewIP
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[18]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(18,value);
			}
		}

		/// <summary>
		/// 是管理员吗？
		/// </summary>
		public bool UserIsAdmin
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[19]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(19,value);
			}
		}

		/// <summary>
		/// 是在线办公室管理员吗
		/// </summary>
		public bool UserIsOnlineAdmin
		{
			get
			{
				// Does not read c_user; the answer comes from Global.ChkOnlineAdmin.
				return Global.ChkOnlineAdmin();
			}
		}

		/// <summary>
		/// 是数据库超级版主吗？
		/// </summary>
		public bool UserIsSuperModerator
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[20]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(20,value);
			}
		}

		/// <summary>
		/// 是版面版主吗
		/// </summary>
		public bool UserIsModerator
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[21]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(21,value);
			}
		}

		/// <summary>
		/// 可以给其他人发信吗
		/// </summary>
		public bool UserAllowEmail
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[22]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(22,value);
			}
		}

		/// <summary>
		/// 可以发短信给其他人吗？
		/// </summary>
		public bool UserAllowSms
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[23]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(23,value);
			}
		}
	
		/// <summary>
		/// 发帖灌水间隔时间。以秒为单位
		/// </summary>
		public int UserPostSpan
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[24]);
			}
			set
			{
				setInt(24,value);
			}
		}
		
		/// <summary>
		/// 用户每天可以发帖的数量
		/// </summary>
		public int UserPostDayCount
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[25]);
			}
			set
			{
				setInt(25,value);
			}
		}

		/// <summary>
		/// 用户可以下载论坛的附件吗？
		/// </summary>
		public bool UserAllowDownUpfile
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[26]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(26,value);
			}
		}

		/// <summary>
		/// 用户可以查看其他用户的档案吗？
		/// </summary>
		public bool UserAllowViewUserProfile
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[27]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(27,value);
			}
		}

		/// <summary>
		/// 用户可以编辑自己的贴子吗
		/// </summary>
		public bool UserAllowEditSelfThread
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[28]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(28,value);
			}
		}

		/// <summary>
		/// 可以删除自己的帖子吗？
		/// </summary>
		public bool UserAllowDelSelfThread
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[29]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(29,value);
			}
		}

		/// <summary>
		/// 用户可以参与投票吗
		/// </summary>
		public bool UserAllowVoteInPoll
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[30]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(30,value);
			}
		}
		
		/// <summary>
		/// 用户每天能发送短信的最大数目
		/// </summary>
		public int UserSmsDayCount
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[31]);
			}
			set
			{
				setInt(31,value);
			}
		}

		/// <summary>
		/// 用户的短信息箱容量
		/// </summary>
		public int UserSmsMaxCount
		{
			get
			{
				if(!validInstance(0))
					return 0;
				return Convert.ToInt32(c_user[32]);
			}
			set
			{
				setInt(32,value);
			}
		}
		
		/// <summary>
		/// 允许使用[UBB]标签
		/// </summary>
		public bool UserUBBLabelSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[33]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(33,value);
			}
		}

		/// <summary>
		/// 允许使用[flash]标签
		/// </summary> 
		public bool UserFlashLabelSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[34]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(34,value);
			}
		}
	
		/// <summary>
		/// 支持QuickTime文件
		/// </summary> 
		public bool UserQuickTimeLabelSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[35]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(35,value);
			}
		}

		/// <summary>
		/// 支持Windows视频流文件
		/// </summary> 
		public bool UserWindowsMediaLabelSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(c_user[36]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(36,value);
			}
		}

		/// <summary>
		/// 支持Real视频流文件
		/// </summary> 
		public bool UserRealLabelSupport
		{
			get
			{
				if (validInstance(0))
				{
					// Same "1" rule as the other flag getters.
					if (c_user[37] == "1")
						return true;
					return false;
				}
				else
					return false;
			}
			set
			{
				setBool(37,value);
			}
		}

		/// <summary>
		/// 支持购买金钱帖
		/// </summary>
		public bool UserMoneyPostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[38]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(38,value);
			}
		}
	
		/// <summary>
		/// 支持购买EP帖
		/// </summary>
		public bool UserEPPostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[39]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(39,value);
			}
		}

		/// <summary>
		/// 支持购买CP帖
		/// </summary>
		public bool UserCPPostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[40]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(40,value);
			}
		}
	
		/// <summary>
		/// 支持购买Article帖
		/// </summary>
		public bool UserArticlePostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[41]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(41,value);
			}
		}
	
		/// <summary>
		/// 支持购买回复帖
		/// </summary>
		public bool UserReplyPostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[42]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(42,value);
			}
		}
	
		/// <summary>
		/// 支持购买有价帖
		/// </summary>
		public bool UserBuyPostSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[43]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(43,value);
			}
		}

		/// <summary>
		/// 支持附件交流
		/// </summary>
		public bool UserAttachRefSupport
		{
			get
			{
				if(!validInstance(0))
					return false;
				if(this.c_user[44]=="1")
					return true;
				else
					return false;
			}
			set
			{
				setBool(44,value);
			}
		}

		/// <summary>
		/// 用户名
		/// </summary>
		public string UserName
		{
			get
			{
				// Profile getters test slot 45 rather than 0, so they return defaults for 45-entry
				// guest and group-only arrays. For a guest this returns Const_String[37], the same
				// name chk writes into the session.
				if(!this.validInstance(45))
					return Config.Instance.Const_String[37];
				return this.c_user[93];
			}
			set
			{
				// Setting the name reloads the whole array for that name with sessionset false. An
				// unknown name leaves guest permissions with no profile, and nothing is saved to
				// the database.
				init(value,false);
			}
		}

		/// <summary>
		/// 用户id
		/// </summary>
		public int UserID
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// int.Parse of slot 92, the UserID column.
				return int.Parse(this.c_user[92]);
			}
			set
			{
				// Same reload as the UserName setter, but by id; an id of zero or less gives the
				// guest array.
				init(value,false);
			}
		}
		
		/// <summary>
		/// 用户今天上传了多少
		/// </summary>
		public int UserTodayUpload
		{
			get
			{
				if(this.validInstance(45))
				{
					// Slot 45 holds TodayUpload, the first profile slot.
					return Convert.ToInt32(this.c_user[45]);
				}
				return 0;
			}
			set
			{
				setInt(45,value);
			}
		}

		/// <summary>
		/// 用户今天发了多少帖
		/// </summary>
		public int UserTodayPost
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 46 holds TodayPost.
				return Convert.ToInt32(this.c_user[46]);
			}
			set
			{
				setInt(46,value);
			}
		}

		/// <summary>
		/// 用户密码
		/// </summary>
		public string UserPass
		{
			get
			{
				if(!this.validInstance(45))
					return Config.Instance.Const_String[37];
				// Slot 95 holds the UserPassword column as read from the table.
				return this.c_user[95];
			}
			set
			{
				setString(95,value);
			}
		}

		/// <summary>
		/// 是否显示身份
		/// </summary>
		public int UserHide
		{
			get
			{
				// Read from the session, not c_user. chk stores the cookie's part 4 as an int for
				// members and 0 for guests; this returns 0 when the value is absent.
				if(kSession.getValue(kSession.cacheSession.U_UserHide)==null)
					return 0;
				return (int)kSession.getValue(kSession.cacheSession.U_UserHide);
			}
		}
		
		/// <summary>
		/// 用户所在的用户组
		/// </summary>
		public int UserGroupID
		{
			get
			{
				// The guest fallback Const_Int[26] matches the group id chk writes for guests.
				if(!this.validInstance(45))
					return Config.Instance.Const_Int[26];
				return int.Parse(this.c_user[94]);	
			}
			set
			{
				setInt(94,value);
			}
		}

		/// <summary>
		/// 用户可以修改个人资料吗(已登录的会员可以, 同修改资料页)
		/// </summary>
		public bool UserAllowUpdate
		{
			get
			{
				// True only for a loaded member whose id is positive; the getter does not read
				// slot 47.
				if(this.validInstance(45))
				{
					if(this.UserID>0)
						return true;
				}
				return false;
			}
			set
			{
				setBool(47,value);
			}
		}

		/// <summary>
		/// 用户的登录时间
		/// </summary>
		public string UserThisLogin
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				// Already converted by Global.CultureTimeSC during init, as are UserAdddate,
				// UserLastLogin, UserLastPost and ActiveExpires.
				return this.c_user[48];
			}
			set
			{
				setString(48,value);
			}
		}

		/// <summary>
		/// 用户的财富
		/// </summary>
		public int UserWealth
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 49 holds UserWealth. Convert.ToInt32 returns 0 for a null string and throws
				// for non-numeric text.
				return Convert.ToInt32(this.c_user[49]);
			}
			set
			{
				setInt(49,value);
			}
		}

		/// <summary>
		/// 用户的点数
		/// </summary>
		public int UserEP
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(this.c_user[50]);
			}
			set
			{
				setInt(50,value);
			}
		}

		/// <summary>
		/// 用户的Cp数
		/// </summary>
		public int UserCP
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[51]);
			}
			set
			{
				setInt(51,value);
			}
		}

		/// <summary>
		/// 用户发布的主帖数量
		/// </summary>
		public int UserArticle
		{
			get
			{
				if (!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[52]);
			}
			set
			{
				setInt(52,value);
			}
		}

		/// <summary>
		/// 用户发布回复数量
		/// </summary>
		public int UserReplay
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 53 holds the reann column.
				return Convert.ToInt32(c_user[53]);
			}
			set
			{
				setInt(53,value);
			}
		}

		/// <summary>
		/// 用户的email地址
		/// </summary>
		public string UserEmail
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[54];
			}
			set
			{
				setString(54,value);
			}
		}

		/// <summary>
		/// 用户的头衔
		/// </summary>
		public string UserTitle
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[55];
			}
			set
			{
				setString(55,value);
			}
		}

		/// <summary>
		/// 用户的性别
		/// </summary>
		public string UserSex
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[56];
			}
			set
			{
				setString(56,value);
			}
		}

		/// <summary>
		/// 用户的个人主页
		/// </summary>
		public string UserWWW
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[57];
			}
			set
			{
				setString(57,value);
			}
		}

		/// <summary>
		/// 用户加入日期
		/// </summary>
		public string UserAdddate
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				// Slot 58 holds addDate after the CultureTimeSC conversion.
				return c_user[58];
			}
			set
			{
				setString(58,value);
			}
		}

		/// <summary>
		/// 用户登录次数
		/// </summary>
		public int UserLogins
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[59]);
			}
			set
			{
				setInt(59,value);
			}
		}

		/// <summary>
		/// 用户头像
		/// </summary>
		public string UserFace
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[60];
			}
			set
			{
				setString(60,value);
			}
		}

		/// <summary>
		/// 用户头像的宽度
		/// </summary>
		public int UserFaceWidth
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[61]);
			}
			set
			{
				setInt(61,value);
			}
		}

		/// <summary>
		/// 用户头像的高度
		/// </summary>
		public int UserFaceHeight
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[62]);
			}
			set
			{
				setInt(62,value);
			}
		}

		/// <summary>
		/// 用户的上次登录时间
		/// </summary>
		public string UserLastLogin
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				// Slot 63 holds lastlogin after the CultureTimeSC conversion.
				return c_user[63];
			}
			set
			{
				setString(63,value);
			}
		}

		/// <summary>
		/// 用户生日
		/// </summary>
		public string UserBirthday
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[64];
			}
			set
			{
				setString(64,value);
			}
		}

		/// <summary>
		/// qq工具
		/// </summary>
		public string UserQQ
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[65];
			}
			set
			{
				setString(65,value);
			}
		}

		/// <summary>
		/// icq工具
		/// </summary>
		public string UserIcq
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[66];
			}
			set
			{
				setString(66,value);
			}
		}

		/// <summary>
		/// msn工具
		/// </summary>
		public string UserMsn
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[67];
			}
			set
			{
				setString(67,value);
			}
		}

		/// <summary>
		/// aim工具
		/// </summary>
		public string UserAim
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[68];
			}
			set
			{
				setString(68,value);
			}
		}

		/// <summary>
		/// yim工具
		/// </summary>
		public string UserYim
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[69];
			}
			set
			{
				setString(69,value);
			}
		}

		/// <summary>
		/// 用户工作
		/// </summary>
		public string UserJob
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[70];
			}
			set
			{
				setString(70,value);
			}
		}

		/// <summary>
		/// 用户所在地
		/// </summary>
		public string UserLocation
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[71];
			}
			set
			{
				setString(71,value);
			}
		}

		/// <summary>
		/// 用户兴趣
		/// </summary>
		public string UserInterest
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[72];
			}
			set
			{
				setString(72,value);
			}
		}

		/// <summary>
		/// 用户签名
		/// </summary>
		public string UserUnderwrite
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[73];
			}
			set
			{
				setString(73,value);
			}
		}

		/// <summary>
		/// 用户贴子删除数
		/// </summary>
		public int UserDel
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[74]);
			}
			set
			{
				setInt(74,value);
			}
		}

		/// <summary>
		/// 收藏数
		/// </summary>
		public int UserFav
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[75]);
			}
			set
			{
				setInt(75,value);
			}
		}

		/// <summary>
		/// 用户一句话
		/// </summary>
		public string UserMP
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[76];
			}
			set
			{
				setString(76,value);
			}
		}
		
		/// <summary>
		/// 用户发帖时的浏览器
		/// </summary>
		public string UserBrowser
		{
			get
			{
				// Parses the current request's user agent with selector 1 (UserOS uses 2). It
				// needs HttpContext.Current, so it cannot be read outside a request.
				return Global.UserInfo(System.Web.HttpContext.Current.Request.UserAgent,1);
			}
		}

		/// <summary>
		/// 浏览器系统环境
		/// </summary>
		public string UserOS
		{
			get
			{
				return Global.UserInfo(System.Web.HttpContext.Current.Request.UserAgent,2);
			}
		}

		/// <summary>
		/// ip地址
		/// </summary>
		public string UserIP
		{
			get
			{
				// Comes from Global.UserIP, not from the stored UserThisIP or UserLastIP slots.
				return Global.UserIP();
			}
		}

		/// <summary>
		/// 时间差
		/// </summary>
		public int UserTimeSpan
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[77]);
			}
			set
			{
				setInt(77,value);
			}
		}

		/// <summary>
		/// 状态
		/// </summary>
		public int UserState
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 78 holds the lockuser column.
				return Convert.ToInt32(c_user[78]);
			}
			set
			{
				setInt(78,value);
			}
		}

		/// <summary>
		/// 父用户组id
		/// </summary>
		public int UserParentGID
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 79 comes from the group row's ParentGID, not from the user table.
				return Convert.ToInt32(c_user[79]);
			}
			set
			{
				setInt(79,value);
			}
		}

		/// <summary>
		/// 有多少条未读短信
		/// </summary>
		public int UserNewSms
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 80 holds NewSms, the first column after the inserted ParentGID.
				return Convert.ToInt32(c_user[80]);
			}
			set
			{
				setInt(80,value);
			}
		}

		/// <summary>
		/// 用户最后一次发帖时间
		/// </summary>
		public string UserLastPost
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[81];
			}
			set
			{
				setString(81,value);
			}
		}

		/// <summary>
		/// 用户安全问题
		/// </summary>
		public string UserQuestion
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[82];
			}
			set
			{
				setString(82,value);
			}
		}
		
		/// <summary>
		/// 用户安全问题的回答
		/// </summary>
		public string UserAnswer
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[83];
			}
			set
			{
				setString(83,value);
			}
		}

		/// <summary>
		/// 用户今天发过的短信数
		/// </summary>
		public int UserTodaySms
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				// Slot 84 holds TodaySms.
				return Convert.ToInt32(c_user[84]);
			}
			set
			{
				setInt(84,value);
			}
		}

		/// <summary>
		/// 发送过的短信总数
		/// </summary>
		public int UserSms
		{
			get
			{
				if(!this.validInstance(45))
					return 0;
				return Convert.ToInt32(c_user[85]);
			}
			set
			{
				setInt(85,value);
			}
		}

		/// <summary>
		/// 用户自定义头衔图标
		/// </summary>
		public string UserTitlePic
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[86];
			}
			set
			{
				setString(86,value);
			}
		}

		/// <summary>
		/// 用户上次登录的ip地址
		/// </summary>
		public string UserLastIP
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[87];
			}
			set
			{
				setString(87,value);
			}
		}

		/// <summary>
		/// 用户此次登录的ip地址
		/// </summary>
		public string UserThisIP
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[88];
			}
			set
			{
				setString(88,value);
			}
		}

		/// <summary>
		/// 激活过期
		/// </summary>
		public string ActiveExpires
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				// Holds the ActiveExpires value already converted by Global.CultureTimeSC.
				return c_user[89];
			}
			set
			{
				setString(89,value);
			}
		}

		/// <summary>
		/// 激活编码
		/// </summary>
		public string ActiveCode
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				return c_user[90];
			}
			set
			{
				setString(90,value);
			}
		}

		/// <summary>
		/// 激活密码
		/// </summary>
		public string ActivePwd
		{
			get
			{
				if(!this.validInstance(45))
					return "";
				// Slot 91 is the last column before UserID, UserName, UserGroupID and UserPassword
				// at 92–95.
				return c_user[91];
			}
			set
			{
				setString(91,value);
			}
		}
	}
}
