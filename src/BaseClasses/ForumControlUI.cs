/*
 * Serves as the base for forum UI controls: it holds per-control access rules and text-formatting
 * switches, then enforces those rules when the control initialises. Boolean settings live in one
 * lazily created 14-slot flag array and string settings in a 3-slot array, both reached only
 * through index-based accessors. OnInit first runs the stored strings through doFormatString. It
 * then checks role flags, the optional XML-configured group list and the forum and thread
 * permissions, in that order. A failed check sets Access_IsErr and, unless IgnoreErr is set, sends
 * the request to the error page.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Data;

using ixdavan.Configuration;
using ixdavan.Utility;

namespace ixdavan.BaseClasses
{
    public class ForumControlUI : ForumControl, INamingContainer
	{
		#region Private Field
        /// <summary>
        /// String settings by slot: 0 is Access_UAXmlKey, 1 is Access_UAErr and 2 is SystemID; the
        /// array stays null until the first string is set.
        /// </summary>
        private string[] _str = null;
        /// <summary>
        /// Flag slots: 0 to 5 and 10 are the Access_* role checks, 6 to 8 and 11 to 13 are the
        /// formatting switches, and 9 is Access_IsErr; while null, every flag reads false.
        /// </summary>
        private bool[] _bool = null;
		#endregion

		#region Private Interface
        private void SetField(int index, string val) 
		{
			// Setting any one string allocates all three slots and seeds slot 1 with the default
			// denial message, so setting SystemID first still leaves Access_UAErr returning that
			// message.
			if (_str == null)
			{
				_str = new string[3];
				_str[0] = string.Empty;
				_str[1] = "您所在的用户组无法进行此操作,请登陆或联系论坛管理员.";
				_str[2] = string.Empty;
			}
            _str[index] = val;
        }
        private string GetField(int index) 
		{
            return GetField(index, string.Empty);
        }
        private string GetField(int index, string def) 
		{
            // The fallback applies only while nothing has been set; after allocation, unset slots
            // 0 and 2 read as string.Empty and slot 1 as the seeded message.
            if (_str == null) return def;
            else return _str[index];
        }
        private void SetField(int index, bool val) 
		{
            if (_bool == null) 
			{
                // Fourteen slots cover the highest index used, 13 for IsLanguageHandler.
                _bool = new bool[14];
			}
            _bool[index] = val;
        }
        private bool GetFlag(int index) 
		{
            return GetFlag(index, false);
        }
        private bool GetFlag(int index, bool def) 
		{
            if (_bool == null) return def;
            else return _bool[index];
		}
		#endregion

		#region Props and Methods
        /// <summary>
        /// True once any access check in OnInit has failed; callers that set IgnoreErr can read it
        /// to render a denial themselves.
        /// </summary>
        public bool Access_IsErr {
            get {
                return GetFlag(9);
            }
            set {
                SetField(9, value);
            }
        }
        public bool Access_OnlineAdminOnly
		{
            get 
			{
                return GetFlag(0);
            }
            set 
			{
                SetField(0, value);
            }
		}
        public bool Access_AdminUA
		{
            get 
			{
                return GetFlag(1);
            }
            set 
			{
                SetField(1, value);
            }
		}
		public bool Access_SuperModeratorUA {
            get {
                return GetFlag(2);
            }
            set {
                SetField(2, value);
            }
        }
        public bool Access_ModeratorUA
		{
            get 
			{
                return GetFlag(3);
            }
            set 
			{
                SetField(3, value);
            }
		}
		public bool Access_ThisModeratorUA {
            get {
                return GetFlag(4);
            }
            set {
                SetField(4, value);
            }
        }
        public bool Access_OnlineUA
		{
            get 
			{
                return GetFlag(5);
            }
            set 
			{
                SetField(5, value);
            }
		}
		public bool Access_GuestUA {
		    get {
		        return GetFlag(10);
		    }
		    set {
		        SetField(10, value);
		    }
		}
        public string Access_UAXmlKey
		{
            get 
			{
                return GetField(0);
            }
            set 
			{
                SetField(0, value);
            }
		}
        public string Access_UAErr {
            get {
                return GetField(1, "您所在的用户组无法进行此操作,请登陆或联系论坛管理员.");
            }
            set {
                SetField(1, value);
            }
        }
		/// <summary>
		/// Rewrites each element in place; a null or empty array is left as is.
		/// </summary>
		public void doFormatString(ref string[] src)
		{
			if (src == null || src.Length == 0) return;
			for (int i = 0; i < src.Length; i++)
			{
				doFormatString(ref src[i]);
			}
		}
		/// <summary>
		/// Filters run in a fixed order: language tags, Query tags, HTML encoding plus UBB
		/// conversion, script filtering, bad-word replacement and finally quote escaping, so the
		/// escape is applied to the fully transformed text. With only IsJSFilter set, it's becomes
		/// it\'s. Null or empty input is returned unchanged.
		/// </summary>
		public void doFormatString(ref string src)
		{
            if (src == null || src.Length == 0) return;
            kCode kbb = new kCode();
            if (IsLanguageHandler)
                src = kbb.kbb_UBB_Language(src);
            if (IsQueryHandler) 
                src = kbb.kbb_UBB_Query(src);
			if (IsFormatString)
			{
                src = kbb.kbb_UBB_Encode(src);
                src = kbb.kbb_UBB_Ubb(src, Page);
			}
            if (IsScriptFilter)
                src = kbb.kbb_Script(src);
            if (IsBadFilter) 
                src = Global.ReplaceBadWord(src);
            if (IsJSFilter) 
                src = src.Replace("'", "\\'");
		}
        /// <summary>
        /// 获取一个值,指示是否转换HTML代码.
        /// </summary>
        public bool IsFormatString
		{
            get 
			{
                return GetFlag(6);
            }
            set 
			{
                SetField(6, value);
            }
		}
        /// <summary>
        /// 获取一个值,是否将单引号转义,以避免JS出错.
        /// </summary>
        public bool IsJSFilter
		{
            get 
			{
                return GetFlag(7);
            }
            set 
			{
                SetField(7, value);
            }
		}
        /// <summary>
        /// 获取一个值,是否转换敏感词汇.
        /// </summary>
        public bool IsBadFilter
		{
            get 
			{
                return GetFlag(8);
            }
            set 
			{
                SetField(8, value);
            }
		}
        /// <summary>
        /// 获取一个值,是否转换危险脚本.
        /// </summary>
        public bool IsScriptFilter
		{
            get 
			{
                return GetFlag(11);
            }
            set 
			{
                SetField(11, value);
            }
		}
        /// <summary>
        /// 获取一个值,是否启用Query标签.
        /// </summary>
        public bool IsQueryHandler
		{
            get 
			{
                return GetFlag(12);
            }
            set 
			{
                SetField(12, value);
            }
		}
        /// <summary>
        /// 是否转换语言包.
        /// </summary>
        public bool IsLanguageHandler
		{
            get 
			{
                return GetFlag(13);
            }
            set 
			{
                SetField(13, value);
            }
		}
		#endregion
		#region UI Style
		public string SystemID
		{
			get
			{
                return GetField(2);
			}
			set
			{
                SetField(2, value);
			}
		}
		#endregion
		#region Html封装
		/// <summary>
		/// Renders the control into a fresh StringWriter on every read, so each access repeats the
		/// full Render pass.
		/// </summary>
		public string InnerHTML
		{
			get
			{

				TextWriter _tw = new StringWriter();
				Render(new HtmlTextWriter(_tw));
				return _tw.ToString();
			}
		}
		#endregion
        #region Language Handler
        /// <summary>
        /// Filled in at the end of OnInit with the runtime type's name; until then the indexer
        /// below looks up language entries with a null class name.
        /// </summary>
        private string thisClassName = null;
        public string this[string key] {
            get {
                return kLang.Instance[thisClassName, key];
            }
        }
        #endregion
		protected override void OnInit(EventArgs e) 
		{
			base.OnInit(e);
            // Runs the string settings through the formatting filters enabled at this point, so
            // the UA key and the error message are transformed before the checks below use them;
            // with no strings set, _str is null and nothing happens.
            doFormatString(ref _str);

			#region 访问权限--Access_*
			// Because && binds tighter than ||, each line is one rule: a required role the user
			// lacks, an online-only control viewed by UserID 0, or a guest-only control viewed by
			// a logged-in user.
			if (Access_OnlineAdminOnly && !Global.ChkOnlineAdmin()
                || Access_AdminUA && !UserIsAdmin
                || Access_SuperModeratorUA && !UserIsSuperModerator
                || Access_ModeratorUA && !UserIsModerator
                || Access_ThisModeratorUA && !UserIsThisModerator
                || Access_OnlineUA && UserID == 0
                || Access_GuestUA && UserID > 0)
			{
				Access_IsErr = true;
				if (!IgnoreErr) Global._ERR_Page("<><><>" + Access_UAErr);
			}
            #endregion

			#region  --UA
			if (Access_UAXmlKey.Length>0) 
			{
                // The parsed XML table is cached, and the CacheDependency on the file evicts it
                // when the file changes, so edits take effect without a restart.
                string cacheDataName = Config.Instance.Const_String[10] + "_uaConfig";

                DataTable uaTable = (DataTable)HttpContext.Current.Cache[cacheDataName];
                if (uaTable == null)
                {
                    DataSet xmlData = new DataSet();
                    string path = HttpContext.Current.Server.MapPath(
                        ForumConfigurationSettings.Instance().uaconfig_path);
                    xmlData.ReadXml(path);
                    uaTable = xmlData.Tables[0];
                    HttpContext.Current.Cache.Insert(cacheDataName, uaTable, new CacheDependency(path));
                }

                #region Check Access_UAXmlKey

				bool uaOnline = false;

                // Single quotes are doubled because the key is placed inside a quoted DataTable
                // filter expression.
                DataRow[] dr = uaTable.Select(
                    "Key='" + Access_UAXmlKey.Replace("'", "''") + "'");
                if (dr.Length > 0) 
				{
                    // UserGroupID holds pipe-separated group ids; for "1|3|7", a user whose own
                    // group or parent group is 3 passes. A key with no matching row leaves
                    // uaOnline false and denies access.
                    string[] ts = dr[0]["UserGroupID"].ToString().Split('|');
					for (int i = 0; i < ts.Length; i++)
					{
						string tmpGroupID = ts[i];
						#region Check UserGroupID 
						if (tmpGroupID == UserGroupID.ToString() || tmpGroupID == UserParentGID.ToString())
						{
							uaOnline = true;
							break;
						}
						#endregion
					}
				}

				if (!uaOnline) 
				{
                    Access_IsErr = true;
                    if (!IgnoreErr) Global._ERR_Page("<><><>" + Access_UAErr);
				}

                #endregion
			}
            #endregion

			#region 基本访问权限——ForumID--IsErr
			if (ForumID>0)
			{
				// Unlike the other checks, the closed-forum and view-board checks call the error
				// page without consulting IgnoreErr and without setting Access_IsErr.
				if (ForumIsClose) 
				{
                    if (UserAcceptForumSetting) Global._ERR_Page("<><><>" + kLang.Instance["ForumControlUI", "ForumClose_Err"]);
				}
				if (!UserAllowViewBoard)
				{
					Global._ERR_Page("<><><>" + kLang.Instance["ForumControlUI", "ThreadGroups_Err"]);
				}

				#region 论坛管理访问限制--IsUserGID
				// When the forum restricts access, the user passes by group id or parent group id
				// first, and only then by an exact user-name match.
				if (UserAcceptForumSetting && ForumAccessIsUA)
				{
                    bool isAllowed = false;
                    string[] ts = ForumAccessUserGID;
                    for (int j = 0; j < ts.Length; j++)
                    {
						string s = ts[j];
						if (s == UserGroupID.ToString() || s == UserParentGID.ToString())
						{
						    isAllowed = true;
							break;
						}
					}
					if (!isAllowed)
					{
						string[] namearray = ForumAccessUserName;
						for (int j = 0; j < namearray.Length; j++)
						{
							string tmpuserName = namearray[j];
							if (tmpuserName == UserName)
							{
								isAllowed = true;
								break;
							}
						}
					}
					if (!isAllowed)
					{
						Access_IsErr = true;
						if (!IgnoreErr) Global._ERR_Page("<><><>" + kLang.Instance["ForumControlUI", "ForumUserGID_Err"]);
					}
				}
				#endregion

				if (ThreadID > 0)
				{
					// Thread checks apply only when a thread id is present; the forum-level view
					// setting counts only when UserAcceptForumSetting is true.
					if ((!ForumAllowViewThread && UserAcceptForumSetting) || !UserAllowViewThread) 
					{
						Access_IsErr = true;
						if (!IgnoreErr) Global._ERR_Page("<><><>" + kLang.Instance["ForumControlUI", "ThreadLists_Err"]);
					}
					if (ThreadIsFav && !UserAllowViewFav) 
					{
						Access_IsErr = true;
						if (!IgnoreErr) Global._ERR_Page("<><><>" + kLang.Instance["ForumControlUI", "ThreadFav_Err"]);
					}
				}
			}
			#endregion

            thisClassName = this.GetType().Name;
        }
	}
}
