using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Text.RegularExpressions;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan
{
	public partial class Kernel
	{
		/// <summary>
		/// Start time for the "Processed in" figure written by __Unload.
		/// </summary>
		private DateTime Global_Start_Time = DateTime.Now;

		/// <summary>
		/// Shared slots: 0 is the directory prefix (DirPath), 1 is a forced page id (PageParam), 2
		/// is a SQL log carried over from __Init, and 3 is the skin's LicensePage value.
		/// </summary>
		private string[] Global_PageInfo = {"","","",""};
		private Sql torralin_sql = SqlProvider.createInstance();
		private kCode _Code;
		private ForumControl _Forum;

		/// <summary>
		/// Both events are raised without a null check, so the host must subscribe before __Page or
		/// __Unload runs. doLoadControl must return the loaded Control.
		/// </summary>
		public event LoadControlEventHandler doLoadControl;
		public event AddControlEventHandler doAddControl;

		/// <summary>
		/// Prefix for error.htm, the fallback stylesheet path and every skin control path.
		/// </summary>
		public string DirPath
		{
			set{Global_PageInfo[0] = value;}
			get{return Global_PageInfo[0];}
		}

		/// <summary>
		/// When non-empty, overrides the p query value in __Page.
		/// </summary>
		public string PageParam
		{
			set{Global_PageInfo[1] = value;}
			get{return Global_PageInfo[1];}
		}

		public void __Init()
		{
			// The session timeout is changed only when the configured value is positive.
			if (Config.Instance.Const_Int[3]>0) HttpContext.Current.Session.Timeout = Config.Instance.Const_Int[3];
			if (!kCookie.VerifyForumCookie) kCookie.SetForumCookie();
			// A SQL log left in the session is moved into slot 2 only when the request has a
			// referrer that differs from its own URL. It is then removed, so it appears once.
			if (kSession.getValue(kSession.cacheSession.Cache_SQL)!=null)
			{
				if (HttpContext.Current.Request.UrlReferrer!=null && HttpContext.Current.Request.UrlReferrer.ToString()!=HttpContext.Current.Request.Url.ToString())
				{
					Global_PageInfo[2] = kSession.getValue(kSession.cacheSession.Cache_SQL).ToString();
					kSession.removeKey(kSession.cacheSession.Cache_SQL);
				}
			}
		}

		/// <summary>
		/// Writes a full error page and sets Cache_FLAG. It does not end the request, but the later
		/// steps in __Page that test Cache_FLAG skip control loading. error.htm, when present, has
		/// placeholders {0} to {3} replaced by site name, contact address, location and content.
		/// </summary>
		private void _doWriteTemplate(string _ERR_LOCATION,string _ERR_CONTENT)
		{
			torralin_sql.DBClose();
			HttpContext.Current.Response.Clear();
			if (File.Exists(HttpContext.Current.Server.MapPath(Global_PageInfo[0]+"error.htm")))
			{
				StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath(Global_PageInfo[0]+"error.htm"));
				string buffer = sr.ReadToEnd();
				sr.Close();
				buffer = buffer.Replace("{0}",Config.Instance.Const_String[3]);
				buffer = buffer.Replace("{1}",Config.Instance.Const_String[13]);
				buffer = buffer.Replace("{2}",_ERR_LOCATION);
				buffer = buffer.Replace("{3}",_ERR_CONTENT);
				HttpContext.Current.Response.Write(buffer);
			}
			else
			{
				HttpContext.Current.Response.Write(
					"\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n"+
					"<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\" lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\">\r\n"+
					"<head>\r\n"+
					"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n"+
					"<meta name=\"generator\" content=\"ixdavan\" />\r\n"+
					"<title>"+Config.Instance.Const_String[3]+"-"+_ERR_LOCATION+"</title>\r\n"+
					"<link rel=\"stylesheet\" type=\"text/css\" href=\""+Global_PageInfo[0]+Config.Instance.Const_String[41]+"/screen.css\" media=\"screen\" />\r\n"+
					"</head>\r\n"+
					"<body>\r\n"+
					"<div id=\"wrapper\">\r\n"+
					"<div class=\"nav\"><a href=\"?\">"+Config.Instance.Const_String[3]+"</a></div>\r\n"+
					"<div id=\"content\">\r\n"+
					"<div class=\"postwrapper\">\r\n"+
					"<div class=\"posttopbar\">\r\n"+
					"<div class=\"postname\">"+Config.Instance.Const_String[3]+"-"+_ERR_LOCATION+"</div>\r\n"+
					"<div class=\"postdate\">"+DateTime.Now.ToString()+"</div></div>\r\n"+
					"<div class=\"postcontent\">"+_ERR_CONTENT+"</div></div></div>\r\n"+
					"<div class=\"smalltext\">please send this error information to <a href=\"mailto:"+Config.Instance.Const_String[13]+"\">"+Config.Instance.Const_String[13]+"</a></div></div>\r\n"+
					"<div id=\"copyright\">Powered by: <a href=\"http://www.forum.example\">torralin "+Config.Instance.Const_String[4]+" ("+Config.Instance.Const_String[29]+")</div>\r\n"+
					"</body>\r\n"+
					"</html>"
					);
			}
			kItem.setValue(kItem.cacheItem.Cache_FLAG,true);
		}

		public void __Page()
		{
			#region 设置默认皮肤 或者 用户设置的皮肤
			kItem.setValue(kItem.cacheItem.Page_Dir,Global_PageInfo[0]);
			// When the stored skin fails checkSkin, resetSkin is tried first, then resetLatest. An
			// error page is written only if both fail.
			if (kSkin.checkSkin())
			{
				kSkin.setItem();
			}
			else
			{
				if (!kSkin.resetSkin() && !kSkin.resetLatest())
				{
					_doWriteTemplate("Init Error","Initialize SkinConfiguration Error!!!");
				}
			}
			// A non-blank _Skin query value is applied through setItem after the stored skin.
			if (System.Web.HttpContext.Current.Request.QueryString["_Skin"]!=null && System.Web.HttpContext.Current.Request.QueryString["_Skin"].Trim().Length>0)
			{
				kSkin.setItem(HttpContext.Current.Request.QueryString["_Skin"]);
			}
			// Formatting on this thread follows the skin's culture, and the UI culture is set to
			// the same value.
			Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString());
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			#endregion

			DataTable skinTable = kSkin.getPage();//当前皮肤信息表
			if (skinTable==null)
			{
				_doWriteTemplate("Init Error","Initialize PageConfiguration Error!!!");
				return;
			}
			// All page settings come from the first row of the skin's page table.
			Global_PageInfo[3] = skinTable.Rows[0]["LicensePage"].ToString();
			kItem.setValue(kItem.cacheItem.Page_EoI,skinTable.Rows[0]["EoIPage"].ToString());

			// Page id priority is PageParam, then the p query value, then the skin's DefaultPage
			// column.
			string page_id = HttpContext.Current.Request.QueryString["p"];
			if (Global_PageInfo[1].Length>0) page_id = Global_PageInfo[1];
			if (page_id==null || page_id.Length==0) page_id = skinTable.Rows[0]["DefaultPage"].ToString();
			string accessErr = _CheckAccess();
			#region 判断当前页面是否禁止
			// With an access error, the page is blocked only when field 3 of its setting equals
			// "0". A missing column or a short setting also blocks it. Any other value lets the
			// page render despite the error.
			if (accessErr.Length>0)
			{
				try
				{
					if (skinTable.Rows[0][page_id].ToString().Split('|')[3]=="0")
					{
						_doWriteTemplate(kLang.Instance["Kernel","InitilizeErr_Title"],accessErr);
					}
				}
				catch
				{
					_doWriteTemplate(kLang.Instance["Kernel","InitilizeErr_Title"],accessErr);
				}
			}
			#endregion

			try
			{
				// Pipe-separated setting fields used here: 0 is the page control name, 1 is the
				// online location id, 4 and 5 name other columns that hold the controls loaded
				// before and after the page, and 6 is the page info.
				string[] PageSetting = skinTable.Rows[0][page_id].ToString().Split('|');
				kItem.setValue(kItem.cacheItem.Page_Info,PageSetting[6]);
				// _Forum and _Code must exist before _ParseRequest, because its handlers read
				// them.
				_Forum = new ForumControl();
				_Code = new kCode();
				_ParseRequest();
				// Cache_FLAG is set when a handler or _doWriteTemplate has already produced the
				// response.
				if (kItem.getValue(kItem.cacheItem.Cache_FLAG)==null)
				{
					// FID is ForumID when it is non-zero or when ClassID is 0; otherwise it is
					// -ClassID. ForumID 0 with ClassID 5 gives -5. TID is the thread id when FID
					// is non-zero, else setting field 1.
					int FID = _Forum.ForumID!=0 || _Forum.ClassID==0 ? _Forum.ForumID : -_Forum.ClassID;
					_UpdateOnline(FID,FID!=0 ? _Forum.ThreadID : Convert.ToInt32(PageSetting[1]));
					// The surrounding control is loaded only when its setting is non-empty and the
					// .ascx file exists under the skin path.
					if (PageSetting[4].Length>0 && File.Exists(HttpContext.Current.Server.MapPath(Global_PageInfo[0]+kItem.getValue(kItem.cacheItem.Skin_Path).ToString()+skinTable.Rows[0][PageSetting[4]].ToString()+".ascx")))
					{
						Control tempControl = doLoadControl(this,new LoadControlEventArgs(Global_PageInfo[0]+kItem.getValue(kItem.cacheItem.Skin_Path).ToString()+skinTable.Rows[0][PageSetting[4]].ToString()+".ascx"));
						doAddControl(this,new AddControlEventArgs(tempControl));
					}
					_LoadPage(PageSetting[0],page_id,kItem.getValue(kItem.cacheItem.Page_EoI).ToString());
					if (PageSetting[5].Length>0 && File.Exists(HttpContext.Current.Server.MapPath(Global_PageInfo[0]+kItem.getValue(kItem.cacheItem.Skin_Path).ToString()+skinTable.Rows[0][PageSetting[5]].ToString()+".ascx")))
					{
						Control tempControl = doLoadControl(this,new LoadControlEventArgs(Global_PageInfo[0]+kItem.getValue(kItem.cacheItem.Skin_Path).ToString()+skinTable.Rows[0][PageSetting[5]].ToString()+".ascx"));
						doAddControl(this,new AddControlEventArgs(tempControl));
					}
				}
			}
			catch (Exception ee)
			{
				// Any exception shows an error page with the HTML-encoded exception text, line
				// breaks turned into <br />.
				_doWriteTemplate(kLang.Instance["Kernel","LoadPageErr_Title"],HttpUtility.HtmlEncode(ee.ToString()).Replace("\r\n","<br />"));
			}
		}

		/// <summary>
		/// Returns an empty string when access is allowed. Otherwise it returns the closed-forum or
		/// banned-IP message, with the contact address filled into {0}.
		/// </summary>
		private string _CheckAccess()
		{
			if (Config.Instance.Const_Int[24]==1)
			{
				return kLang.Instance["Kernel","InitilizeErr_ForumClose"].Replace("{0}",Config.Instance.Const_String[13]);
			}
			string CacheKey = Config.Instance.Const_String[10]+"_LockIP";
			if (HttpContext.Current.Cache[CacheKey]==null)
			{
				// The ban ranges are cached for one month under a configured key prefix. Edits to
				// torralin_LockIP are not seen until the cache entry is dropped.
				HttpContext.Current.Cache.Insert(CacheKey,torralin_sql.query_multiline("SELECT ip1,ip2 FROM torralin_LockIP","ixdavan_LockIP",new object[0][]),null,DateTime.Now.AddMonths(1),TimeSpan.Zero);
			}
			string[][] LockIP = (string[][])HttpContext.Current.Cache[Config.Instance.Const_String[10]+"_LockIP"];
			if (LockIP.Length>0)
			{
				try
				{
					string ip = Global.UserIP();
					string ip1 = ip.Substring(0,ip.IndexOf("."));
					ip = ip.Substring(ip.IndexOf(".")+1);
					string ip2 = ip.Substring(0,ip.IndexOf("."));
					ip = ip.Substring(ip.IndexOf(".")+1);
					string ip3 = ip.Substring(0,ip.IndexOf("."));
					string ip4 = ip.Substring(ip.IndexOf(".")+1);
					long ipNum = Convert.ToInt32(ip1)*256L*256L*256L+Convert.ToInt32(ip2)*256L*256L+Convert.ToInt32(ip3)*256L+Convert.ToInt32(ip4)-1L;
					for (int i=0;i<LockIP.Length;i++)
					{
						if (Convert.ToInt64(LockIP[i][0])<=ipNum && Convert.ToInt64(LockIP[i][1])>=ipNum)
						{
							return kLang.Instance["Kernel","InitilizeErr_IPErr"].Replace("{0}",Config.Instance.Const_String[13]);
						}
					}
				}
				catch{}
			}
			return "";
		}

		/// <summary>
		/// Updates the visitor's online record, purges expired entries and counts who is online.
		/// When the count exceeds the configured peak, the stored peak and its time are raised. The
		/// WHERE clause lets the stored peak only grow, and the in-memory config changes only when
		/// a row was updated.
		/// </summary>
		private void _UpdateOnline(int FID,int TID)
		{
			kOnline.UpdateUser(FID,TID);
			kOnline.DelExpiresUser();
			int onlineNum = kOnline.OnlineNum(2,0,0);
			if (onlineNum>Config.Instance.Const_Int[2])
			{
				string UpdateSql = "UPDATE torralin_Config SET Maxonline_Date=@Maxonline_Date,Maxonline_Num=@Maxonline_Num WHERE Maxonline_Num<@online_Num";
				object [][] SqlParam = new object[3][];
				SqlParam[0] = new object[3];
				SqlParam[0][0] = "@Maxonline_Date";
				SqlParam[0][1] = (int)SqlType.DateTime;
				SqlParam[0][2] = DateTime.Now.ToString();
				SqlParam[1] = new object[3];
				SqlParam[1][0] = "@Maxonline_Num";
				SqlParam[1][1] = (int)SqlType.Int;
				SqlParam[1][2] = onlineNum;
				SqlParam[2] = new object[3];
				SqlParam[2][0] = "@online_Num";
				SqlParam[2][1] = (int)SqlType.Int;
				SqlParam[2][2] = onlineNum;
				if (SqlProvider.createInstance().query_none(UpdateSql,SqlParam,"ixdavan_UpdateOnlineConst")>0)
				{
					Config.Instance.Const_String[6] = Global.NowTimeCommon();
					Config.Instance.Const_Int[2] = onlineNum;
				}
			}
		}

		/// <summary>
		/// Loads the page control. When the page is the skin's error-or-info page, it shows one
		/// placeholder and fills it from the session RedirectMsg before adding the control.
		/// </summary>
		private void _LoadPage(string _PageControl,string _PageID,string _EoIPage)
		{
			Control tempControl = doLoadControl(this,new LoadControlEventArgs(Global_PageInfo[0]+kItem.getValue(kItem.cacheItem.Skin_Path)+_PageControl+".ascx"));
			if (_PageID==_EoIPage)
			{
				if (Global_PageInfo[2].Length>0) kItem.setValue(kItem.cacheItem.Cache_SQL,Global_PageInfo[2]);
				string ShowHolder = "";
				string HideHolder = "";
				string TitleName = "";
				string BodyName = "";
				// The Mode query value "Err" or "Info" picks which placeholder to show. Any other
				// value leaves both untouched.
				if (HttpContext.Current.Request.QueryString["Mode"]=="Err")
				{
					ShowHolder = "ErrOrInfo_Err";
					HideHolder = "ErrOrInfo_Info";
					TitleName = "ErrOrInfo_Err_Title";
					BodyName = "ErrOrInfo_Err_Body";
				}
				else if (HttpContext.Current.Request.QueryString["Mode"]=="Info")
				{
					ShowHolder = "ErrOrInfo_Info";
					HideHolder = "ErrOrInfo_Err";
					TitleName = "ErrOrInfo_Info_Title";
					BodyName = "ErrOrInfo_Info_Body";
				}
				if (ShowHolder.Length>0 && HideHolder.Length>0 && BodyName.Length>0)
				{
					PlaceHolder holder = (PlaceHolder)tempControl.FindControl(ShowHolder);
					if (holder!=null)
					{
						holder.Visible = true;
						string[] msgList;
						if (kSession.getValue(kSession.cacheSession.RedirectMsg)!=null)
						{
							// The message splits on "<><><>". The first part is the title, and
							// each remaining part becomes a body item numbered from 1.
							// "T<><><>A<><><>B" gives title T, item 1 A and item 2 B.
							msgList = Global.SplitByString(kSession.getValue(kSession.cacheSession.RedirectMsg).ToString(),"<><><>");
						}
						else
						{
							// Fallback pair used when the session holds no message.
							msgList = new string[]{"unknown page","unknown error"};
						}
						Literal titleLiteral = (Literal)holder.FindControl(TitleName);
						if (titleLiteral!=null) titleLiteral.Text = msgList[0];
						RepeaterPlus bodyRepeater = (RepeaterPlus)holder.FindControl(BodyName);
						if (bodyRepeater!=null)
						{
							ArrayList msgItems = new ArrayList();
							for (int i=1;i<msgList.Length;i++)
							{
								ErrOrInfo item = new ErrOrInfo();
								item.Index = i;
								item.Msg = msgList[i];
								msgItems.Add(item);
							}
							bodyRepeater.DataSource = msgItems;
							bodyRepeater.DataBind();
						}
					}
					// The opposite placeholder is hidden, so only one of the two shows.
					holder = (PlaceHolder)tempControl.FindControl(HideHolder);
					if (holder!=null) holder.Visible = false;
				}
			}
			doAddControl(this,new AddControlEventArgs(tempControl));
		}

		private void _SetCopyright(string _Copyright)
		{
			if (kItem.getValue(kItem.cacheItem.Cache_FLAG)==null)
			{
				Control tempControl = Global.GetCtl(doLoadControl(this,new LoadControlEventArgs("")),"__COPYRIGHT");
				if (tempControl!=null) ((Literal)tempControl).Text = _Copyright;
				else throw new CopyrightMissingException();
			}
		}

		public void __Unload()
		{
			torralin_sql.DBClose();
			string sqlLogText = (string)kItem.getValue(kItem.cacheItem.Cache_SQL);
			string[] sqlList;
			if (sqlLogText==null)
			{
				sqlList = new string[0];
			}
			else
			{
				// Cache_SQL is a '|'-separated log whose last character is dropped first: "q1|q2|"
				// becomes "q1" and "q2". Its length gives the "queries" count.
				sqlList = sqlLogText.Remove(sqlLogText.Length-1,1).Split('|');
			}
			string copyright = "Powered by: <span title=\""+Config.Instance.Const_String[29]+"\">torralin "+Config.Instance.Const_String[4]+"</span> &copy; 2004 - 2005 <a href=\"http://www.forum.example\">torralin Group</a><br />";
			// Memory is reported in KB with group separators.
			string processed = "Processed in "+(DateTime.Now-Global_Start_Time).TotalSeconds+" second(s), "+sqlList.Length+" queries, Memory Use "+(GC.GetTotalMemory(false)/1024L).ToString("###, ###")+" kb";
			// The SQL log is bound only when the config switch is 1, __Page created _Forum, the
			// user is an admin and entries exist.
			if (Config.Instance.Const_Int[25]==1 && _Forum!=null && _Forum.UserIsAdmin && sqlList.Length>0)
			{
				Control tempControl = Global.GetCtl(doLoadControl(this,new LoadControlEventArgs("")),"__SQLLOG");
				if (tempControl!=null)
				{
					ArrayList logList = new ArrayList();
					for (int i=0;i<sqlList.Length;i++)
					{
						sqlLog log = new sqlLog();
						log.Index = i+1;
						log.Sql = sqlList[i];
						logList.Add(log);
					}
					RepeaterPlus logRepeater = (RepeaterPlus)tempControl;
					logRepeater.DataSource = logList;
					logRepeater.DataBind();
				}
			}
			_SetCopyright(copyright+processed);
		}
	}
}
