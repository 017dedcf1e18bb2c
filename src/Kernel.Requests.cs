/*
 * Routes a request to one forum action, based on query-string or posted form fields. The actions
 * cover saving online-list display settings, switching skin or stylesheet, loading a thread's
 * replies into a hidden frame, logging out or toggling hidden status, recording a poll vote,
 * serving an attachment, and buying paid post content. _ParseRequest tests the conditions in a
 * fixed order and hands off to the first match. Handlers that write their own complete response
 * set the Cache_FLAG item, so __Page skips normal page rendering; most others finish with
 * Global.RedirectPage or Global._ERR_Page. Table names taken from the request pass _IsTableName
 * before they are spliced into SQL text.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;

namespace ixdavan
{
	public partial class Kernel
	{
		/// <summary>
		/// Every query-string branch requires p to be absent, so ordinary page navigation never
		/// triggers an action. The vote and buy branches read the posted form and ignore p.
		/// </summary>
		private void _ParseRequest()
		{
			NameValueCollection parameters = HttpContext.Current.Request.QueryString;
			// All fourteen parameters must be present. int.Parse and bool.Parse throw on malformed
			// values, and the try block in __Page that wraps this call turns the exception into an
			// error page.
			if (parameters["p"]==null && parameters["OnlineList"]!=null && parameters["DetailTag"]!=null && parameters["ShowPopMenu"]!=null && parameters["ShowGuest"]!=null && parameters["ShowMiniPic"]!=null && parameters["SmsPage"]!=null && parameters["UserPage"]!=null && parameters["ShowMode"]!=null && parameters["ShowString"]!=null && parameters["HideString"]!=null && parameters["Hide"]!=null && parameters["PageSize"]!=null && parameters["RowSize"]!=null && parameters["HRcolor"]!=null)
			{
				_ModifyPara(int.Parse(parameters["OnlineList"]),int.Parse(parameters["DetailTag"]),bool.Parse(parameters["ShowPopMenu"]),bool.Parse(parameters["ShowGuest"]),bool.Parse(parameters["ShowMiniPic"]),parameters["SmsPage"],parameters["UserPage"],int.Parse(parameters["ShowMode"]),parameters["ShowString"],parameters["HideString"],parameters["Hide"],int.Parse(parameters["PageSize"]),int.Parse(parameters["RowSize"]),parameters["HRcolor"]);
				return;
			}
			// The skin and CSS branches end in a redirect, so the return matters only if the
			// redirect lets execution continue.
			if (parameters["p"]==null && parameters["Skin"]!=null)
			{
				_SetSkin(parameters["Skin"]);
				return;
			}
			if (parameters["p"]==null && parameters["CSS"]!=null)
			{
				_SetCSS(parameters["CSS"]);
				return;
			}
			// All ten parameters must be present. PostTable goes through Global.QueryFilter here
			// and is checked again by _IsTableName inside _LoadReplay before it reaches SQL.
			if (parameters["p"]==null && parameters["LoadReplay"]!=null && parameters["ThreadPage"]!=null && parameters["UserPage"]!=null && parameters["TreeNodePic"]!=null && parameters["TreeNodePic1"]!=null && parameters["PostTable"]!=null && parameters["Blank"]!=null && parameters["TreeNodeString"]!=null && parameters["TreeNodeString1"]!=null && parameters["Hide"]!=null)
			{
				_LoadReplay(int.Parse(parameters["LoadReplay"]),parameters["ThreadPage"],parameters["UserPage"],parameters["TreeNodePic"],parameters["TreeNodePic1"],Global.QueryFilter(parameters["PostTable"],false),int.Parse(parameters["Blank"]),parameters["TreeNodeString"],parameters["TreeNodeString1"],parameters["Hide"]);
				return;
			}
			if (parameters["p"]==null && parameters["Logout"]!=null)
			{
				_Logout(int.Parse(parameters["Logout"]));
				return;
			}
			#region 投票
			// A vote posts VoteID plus VoteData, a list of option indexes separated by commas or
			// pipes.
			if (HttpContext.Current.Request.Form["VoteID"]!=null && HttpContext.Current.Request.Form["VoteData"]!=null)
			{
				_Vote(int.Parse(HttpContext.Current.Request.Form["VoteID"]),Global.QueryFilter(HttpContext.Current.Request.Form["VoteData"],false));
				return;
			}
			#endregion
			if (parameters["p"]==null && parameters["ViewUpfile"]!=null)
			{
				// A missing IsDownload counts as true. Only a value that bool.Parse reads as false
				// asks for inline image output instead of a forced download.
				_Download(int.Parse(parameters["ViewUpfile"]),parameters["IsDownload"]==null || bool.Parse(parameters["IsDownload"]));
				return;
			}
			#region 购买
			// This is the last branch, so it needs no return.
			if (HttpContext.Current.Request.Form["BuyID"]!=null && HttpContext.Current.Request.Form["BuyIDTable"]!=null)
			{
				_Buy(int.Parse(HttpContext.Current.Request.Form["BuyID"]),Global.QueryFilter(HttpContext.Current.Request.Form["BuyIDTable"],false));
			}
			#endregion
		}

		/// <summary>
		/// The value must be non-null and made of one or more ASCII letters, digits or underscores.
		/// An empty string fails because the pattern needs at least one character. For example,
		/// Bbs_1 passes and Bbs;1 fails.
		/// </summary>
		private static bool _IsTableName(string _Table)
		{
			return _Table!=null && Regex.IsMatch(_Table,"^[A-Za-z0-9_]+$");
		}

		/// <summary>
		/// Writes a minimal XHTML page meant for a hidden frame. Its script reaches into the parent
		/// page through element ids tr{id}, trtd{id}, img{id} and link{id}. Hide "On" loads one
		/// page of replies and expands the row. Hide "Off" collapses the row and queries nothing.
		/// </summary>
		private void _LoadReplay(int LoadReplay,string ThreadPage,string UserPage,string TreeNodePic,string TreeNodePic1,string TableUse,int Blank,string TreeNodeString,string TreeNodeString1,string Hide)
		{
			bool hasReplies = false;
			string ReplayBody = "";
			bool IsPage = false;
			// IsPage is true only for an integer Page above zero. The emitted script then refills
			// the row even when it is already expanded.
			if (HttpContext.Current.Request.QueryString["Page"]!=null && Global.IsInteger(HttpContext.Current.Request.QueryString["Page"]))
			{
				if (int.Parse(HttpContext.Current.Request.QueryString["Page"])>0)
				{
					IsPage = true;//表示有页数提交
				}
			}
			// Only Hide "On" touches the database. Any other value leaves ReplayBody empty and
			// hasReplies false.
			if (Hide=="On")
			{
				string Indent = "";
				// Each reply line gets Blank non-breaking spaces of indent; Blank 3 gives three
				// &nbsp; entities.
				for (int i=0;i<Blank;i++)
				{
					Indent += "&nbsp;";
				}
				if (!_Forum.UserAllowViewQuickReplay)
				{
					// Without permission the body becomes an alert script. hasReplies stays false,
					// so the script is written raw further down.
					ReplayBody = "<script type=\"text/javascript\">\n<!--\nalert('"+kLang.Instance["Kernel","QuickReplay_UAErr"]+"');\n//-->\n</script>";
				}
				else
				{
					// _Size is the configured replies per page and also the divisor for the page
					// count below.
					int _Size = Config.Instance.Const_Int[8];
					int _Page = IsPage ? int.Parse(HttpContext.Current.Request.QueryString["Page"]) : 1;
					object [][] SqlParam = new object[4][];
					SqlParam[0] = new object[3];
					SqlParam[0][0] = "@Table";
					SqlParam[0][1] = (int)SqlType.NVarChar;
					SqlParam[0][2] = TableUse;
					SqlParam[1] = new object[3];
					SqlParam[1][0] = "@RootID";
					SqlParam[1][1] = (int)SqlType.Int;
					SqlParam[1][2] = LoadReplay;
					SqlParam[2] = new object[3];
					SqlParam[2][0] = "@Page";
					SqlParam[2][1] = (int)SqlType.Int;
					SqlParam[2][2] = _Page;
					SqlParam[3] = new object[3];
					SqlParam[3][0] = "@PageSize";
					SqlParam[3][1] = (int)SqlType.Int;
					SqlParam[3][2] = _Size;
					// Selects replies (ParentID>0) of the root thread, newest first, with
					// query_multiline paging by _Page and _Size. A table name that fails
					// _IsTableName yields an empty set, which leads to the no-replies alert.
					string[][] _ReplaySet = _IsTableName(TableUse) ? torralin_sql.query_multiline("SELECT ID,Boardid,Topic,Author,Adddate FROM "+TableUse+" WHERE ParentID>0 AND RootID=@RootID ORDER BY ID DESC",_Page,_Size,0,0,SqlParam,"ixdavan_LoadReplay") : new string[0][];

					if (_ReplaySet.Length>0)
					{
						SqlParam = new object[1][];
						SqlParam[0] = new object[3];
						SqlParam[0][0] = "@ThreadID";
						SqlParam[0][1] = (int)SqlType.Int;
						SqlParam[0][2] = LoadReplay;
						// The thread's Flag is passed to Global.Forum_URL so each reply link is
						// built for this thread.
						string Flag = torralin_sql.query_single("SELECT Flag FROM torralin_Thread WHERE ThreadID=@ThreadID",SqlParam,"ixdavan_LoadReplayTFlag")[0];
						hasReplies = true;
						for (int i=0;i<_ReplaySet.Length;i++)
						{
							// Row columns are, by index, ID, Boardid, Topic, Author and Adddate.
							// Topic goes through kbb_HTML; Author is URL-encoded in the link and
							// HTML-encoded as text.
							ReplayBody = ReplayBody+Indent+"<img src=\""+HttpUtility.HtmlAttributeEncode(TreeNodePic)+"\" align=\"absmiddle\" border=\"0\" alt=\"\" /><a href=\"?p="+HttpUtility.UrlEncode(ThreadPage)+"&amp;"+Global.Forum_URL(int.Parse(_ReplaySet[i][0]),LoadReplay,int.Parse(_ReplaySet[i][1]),Flag,"Page",TableUse)+"\" target=\"_parent\">"+_Code.kbb_HTML(_ReplaySet[i][2],false,false)+"</a> - <a href=\"?p="+HttpUtility.UrlEncode(UserPage)+"&amp;UserName="+HttpUtility.UrlEncode(_ReplaySet[i][3])+"\">"+HttpUtility.HtmlEncode(_ReplaySet[i][3])+"</a> <em>("+_ReplaySet[i][4]+")</em>";
							// Entries are joined with the "<><><>" separator and no trailing
							// separator. The joined string is handed to the parent's
							// __doListReply.
							if (i!=_ReplaySet.Length-1) ReplayBody = ReplayBody+"<><><>";
						}

						PageComponent _Pager = new PageComponent();
						SqlParam = new object[1][];
						SqlParam[0] = new object[3];
						SqlParam[0][0] = "@ThreadID";
						SqlParam[0][1] = (int)SqlType.Int;
						SqlParam[0][2] = LoadReplay;
						// The total comes from the thread's stored Recount, not from counting the
						// fetched rows.
						int _Total = int.Parse(torralin_sql.query_single("SELECT Recount FROM torralin_Thread WHERE ThreadID=@ThreadID",SqlParam,"ixdavan_LoadReplayCount")[0]);
						// This is ceiling division. Total 45 with size 20 gives 45%20=5, then
						// (45-5)/20=2, plus 1, so 3 pages. Total 40 gives exactly 2, and total 0
						// gives 0.
						int _TotalPage = (_Total%_Size == 0) ? (_Total/_Size) : (((_Total-_Total%_Size)/_Size)+1);
						// A pager line is added only when there is more than one page.
						// Placeholders {0} to {4} receive total, page size, page count, current
						// page and the pager HTML, whose links target hiddenframe.
						if (_TotalPage>1 && ReplayBody.Length>0)
						{
							ReplayBody = ReplayBody+"<><><>"+Indent+kLang.Instance["Kernel","QuickReplay_Pager"].Replace("{0}",_Total.ToString()).Replace("{1}",_Size.ToString()).Replace("{2}",_TotalPage.ToString()).Replace("{3}",_Page.ToString()).Replace("{4}",_Pager.page_component(_Page,_TotalPage,_ReplaySet.Length,_Total,_Pager.LinkUrl,"Page","hiddenframe"));
						}
					}
					else
					{
						// An empty page of replies, including one from a rejected table name,
						// produces an alert instead of a list.
						ReplayBody = "<script type=\"text/javascript\">\n<!--\nalert('"+kLang.Instance["Kernel","QuickReplay_NoReplay"]+"');\n//-->\n</script>";
					}
				}
			}

			// The document head is written on every path. The lang attributes come from the
			// current skin's culture.
			HttpContext.Current.Response.Write(
				"\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n"+
				"<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\" lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\">\r\n"+
				"<head>\r\n"+
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n"+
				"</head>\r\n"+
				"<body>\r\n");
			// The script is emitted when replies were found or when collapsing. Expanding swaps in
			// TreeNodePic and rewrites the link to Hide=Off. Collapsing swaps in TreeNodePic1 and
			// rewrites the link to Hide=On, so the next click does the opposite.
			if (hasReplies || Hide=="Off")
			{
				HttpContext.Current.Response.Write(
					"\r\n<script type=\"text/javascript\">\r\n<!--\r\nvar isPage="+(IsPage ? "true" : "false")+";\r\n"+
					"var Tr=parent.document.getElementById('tr"+LoadReplay+"');\r\n"+
					"var Td=parent.document.getElementById('trtd"+LoadReplay+"');\r\n"+
					"var Tree=parent.document.getElementById('img"+LoadReplay+"');\r\n"+
					"var Link=parent.document.getElementById('link"+LoadReplay+"');\r\n"+
					"if(Td.style.display!='block'||isPage){\r\n"+
					"Tr.style.display='';\r\n"+
					"Td.style.display='block';\r\n"+
					"parent.__doListReply('"+ReplayBody.Replace("'","\\'")+"','trtd"+LoadReplay+"');\r\n"+
					"Tree.src='"+HttpUtility.JavaScriptStringEncode(TreeNodePic)+"';\r\n"+
					"Tree.alt='"+HttpUtility.JavaScriptStringEncode(TreeNodeString1)+"';\r\n"+
					"Link.href=Link.href.replace('Hide=On','Hide=Off');\r\n"+
					"}else{\r\n"+
					"Tr.style.display='none';\r\n"+
					"Td.style.display='none';\r\n"+
					"Tree.src='"+HttpUtility.JavaScriptStringEncode(TreeNodePic1)+"';\r\n"+
					"Tree.alt='"+HttpUtility.JavaScriptStringEncode(TreeNodeString)+"';\r\n"+
					"Link.href=Link.href.replace('Hide=Off','Hide=On');\r\n"+
					"}\r\n//-->\r\n</script>");
			}
			else
			{
				// Error and no-reply alerts land here as the whole body.
				HttpContext.Current.Response.Write(ReplayBody);
			}
			HttpContext.Current.Response.Write("\r\n\r\n</body>\r\n</html>\r\n");
			// Setting Cache_FLAG makes __Page skip the online update and control loading once
			// _ParseRequest returns.
			kItem.setValue(kItem.cacheItem.Cache_FLAG,true);
		}

		/// <summary>
		/// Stores the chosen skin, then returns to the Url parameter or to the site root query "?".
		/// </summary>
		private void _SetSkin(string SkinID)
		{
			kSkin.resetSkin(SkinID);
			Global.RedirectPage(HttpContext.Current.Request.QueryString["Url"]!=null ? HttpContext.Current.Request.QueryString["Url"] : "?");
		}

		private void _SetCSS(string _Param)
		{
			// The stylesheet change applies to the skin currently in use, read from kItem.
			string PageSkinID = kItem.getValue(kItem.cacheItem.Skin_Name).ToString();
			kSkin.resetCSS(PageSkinID,_Param);
			Global.RedirectPage(HttpContext.Current.Request.QueryString["Url"]!=null ? HttpContext.Current.Request.QueryString["Url"] : "?");
		}

		/// <summary>
		/// r 0 performs a full logout, r 1 toggles the hidden-online flag, and any other value
		/// returns without redirecting.
		/// </summary>
		private void _Logout(int r)
		{
			switch (r)
			{
				case 0:
				{
					// Deletes this user's online rows. The UserID<>0 term keeps guest rows intact
					// when the session already holds ID 0.
					kCache.Instance.deleteRow(kCache.cacheTable.cacheOnline,null,"UserID<>0 AND UserID="+kSession.getValue(kSession.cacheSession.U_UserID).ToString());
					kSession.removeKey(kSession.cacheSession.Location_1);
					kSession.removeKey(kSession.cacheSession.Location_2);
					kCookie.ClearUserAuthCookie();
					// The session drops back to guest values taken from configuration: the
					// configured name and password string, user ID 0, the configured guest group,
					// and not hidden.
					kSession.setValue(kSession.cacheSession.U_UserName,Config.Instance.Const_String[37]);
					kSession.setValue(kSession.cacheSession.U_UserID,0);
					kSession.setValue(kSession.cacheSession.U_UserPass,Config.Instance.Const_String[37]);
					kSession.setValue(kSession.cacheSession.U_UserGroupID,Config.Instance.Const_Int[26]);
					kSession.setValue(kSession.cacheSession.U_UserHide,0);
					kSession.removeKey(kSession.cacheSession.Cache_User);
					kSession.removeKey(kSession.cacheSession.OnlineAdmin);
					Global.RedirectPage("?");
					return;
				}
				case 1:
				{
					// Toggles 0 to 1 and 1 to 0. Any other stored value is left unchanged.
					if ((int)kSession.getValue(kSession.cacheSession.U_UserHide)==0)
					{
						kSession.setValue(kSession.cacheSession.U_UserHide,1);
					}
					else
					{
						if ((int)kSession.getValue(kSession.cacheSession.U_UserHide)==1) kSession.setValue(kSession.cacheSession.U_UserHide,0);
					}
					break;
				}
				default:
					return;
			}
			// When the auth cookie verifies, the new hidden flag is written into its slot 4 so it
			// outlasts the session.
			if (kCookie.VerifyUserAuthCookie) kCookie.UpdateUserAuthCookie(4,kSession.getValue(kSession.cacheSession.U_UserHide).ToString());
			Global.RedirectPage();
		}

		/// <summary>
		/// Records one ballot per user. It inserts a torralin_VoteUser row, increments the chosen
		/// counters in torralin_Vote.votedata, bumps voters, and bumps VoteTotal on the owning
		/// thread.
		/// </summary>
		private void _Vote(int VoteID,string VoteData)
		{
			//已经投过票的用户不能再投
			if (_Forum.UserAllowVoteInPoll && torralin_sql.query_single("SELECT COUNT(*) FROM torralin_VoteUser WHERE VoteID=@VoteID AND UserID=@UserID",new object[][]{new object[]{"@VoteID",(int)SqlType.Int,VoteID},new object[]{"@UserID",(int)SqlType.Int,kSession.getValue(kSession.cacheSession.U_UserID).ToString()}},"ixdavan_VoteUserCount")[0]=="0")
			{
				// Commas are normalized to pipes, so "0,2" becomes "0|2" and splits into options
				// "0" and "2". The normalized string is what gets stored as VoteOption.
				VoteData = VoteData.Replace(",","|");
				string[] VoteOptions = VoteData.Split('|');
				object [][] SqlParam1 = new object[4][];
				SqlParam1[0] = new object[3];
				SqlParam1[0][0] = "@VoteID";
				SqlParam1[0][1] = (int)SqlType.Int;
				SqlParam1[0][2] = VoteID;
				SqlParam1[1] = new object[3];
				SqlParam1[1][0] = "@UserID";
				SqlParam1[1][1] = (int)SqlType.Int;
				SqlParam1[1][2] = kSession.getValue(kSession.cacheSession.U_UserID).ToString();
				SqlParam1[2] = new object[3];
				SqlParam1[2][0] = "@VoteOption";
				SqlParam1[2][1] = (int)SqlType.NVarChar;
				SqlParam1[2][2] = VoteData;
				SqlParam1[3] = new object[3];
				SqlParam1[3][0] = "@VoteDate";
				SqlParam1[3][1] = (int)SqlType.DateTime;
				SqlParam1[3][2] = DateTime.Now.ToString();
				torralin_sql.query_none("INSERT INTO torralin_VoteUser(VoteID,UserID,VoteOption,VoteDate) VALUES(@VoteID,@UserID,@VoteOption,@VoteDate)",SqlParam1,"ixdavan_InsertVote");

				SqlParam1 = new object[1][];
				SqlParam1[0] = new object[3];
				SqlParam1[0][0] = "@voteid";
				SqlParam1[0][1] = (int)SqlType.Int;
				SqlParam1[0][2] = VoteID;
				// votedata holds pipe-separated counters, one per option index. The id column
				// supplies the thread to update later.
				string[] GetThreadID = torralin_sql.query_single("SELECT votedata,id FROM torralin_Vote WHERE voteid=@voteid",SqlParam1,"ixdavan_VoteData");
				string ThreadID = GetThreadID[1];
				string[] _VoteData = GetThreadID[0].Split('|');
				for (int i=0;i<VoteOptions.Length;i++)
				{
					// Repeated options count once. For "1|1|3", the second "1" has IndexOf 0, not
					// 1, and is skipped.
					if (Array.IndexOf(VoteOptions,VoteOptions[i])!=i) continue;//重复的选项只计一次
					// Each option is a zero-based counter index. Counters "4|0|7" with option "2"
					// become "4|0|8". A non-numeric or out-of-range option throws.
					_VoteData[int.Parse(VoteOptions[i])] = Convert.ToString(int.Parse(_VoteData[int.Parse(VoteOptions[i])])+1);
				}
				VoteData = "";
				// Rebuilds the pipe-separated counter string in the original order.
				for (int j=0;j<_VoteData.Length;j++)
				{
					VoteData += _VoteData[j];
					if (j!=_VoteData.Length-1) VoteData += "|";
				}

				SqlParam1 = new object[2][];
				SqlParam1[0] = new object[3];
				SqlParam1[0][0] = "@votedata";
				SqlParam1[0][1] = (int)SqlType.NVarChar;
				SqlParam1[0][2] = VoteData;
				SqlParam1[1] = new object[3];
				SqlParam1[1][0] = "@voteid";
				SqlParam1[1][1] = (int)SqlType.Int;
				SqlParam1[1][2] = VoteID;
				// voters grows by one per ballot, whatever number of options was chosen.
				torralin_sql.query_none("UPDATE torralin_Vote SET votedata=@votedata,voters=voters+1 WHERE voteid=@voteid",SqlParam1,"ixdavan_VoteUpdateVote");

				SqlParam1 = new object[1][];
				SqlParam1[0] = new object[3];
				SqlParam1[0][0] = "@ThreadID";
				SqlParam1[0][1] = (int)SqlType.Int;
				SqlParam1[0][2] = ThreadID;
				torralin_sql.query_none("UPDATE torralin_Thread SET VoteTotal=VoteTotal+1 WHERE ThreadID=@ThreadID",SqlParam1,"ixdavan_VoteUpdateThread");
				Global.RedirectPage();
				return;
			}
			// Reached when the user may not vote or already has a torralin_VoteUser row for this
			// poll.
			Global._ERR_Page("<><><>"+kLang.Instance["Kernel","VoteInPoll_UAErr"]);
		}

		/// <summary>
		/// Serves attachment _File_ID after a permission check and a same-directory referrer check.
		/// File metadata comes from the session's Attachments table, or from torralin_UpFile when
		/// the session has no matching row.
		/// </summary>
		private void _Download(int _File_ID,bool _IsDownload)
		{
			if (!_Forum.UserAllowDownUpfile)
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","DownFile_UAErr"]);
			}
			bool fromThisSite = true;
			if (HttpContext.Current.Request.UrlReferrer!=null)
			{
				// Compares the referrer and the current URL, each cut at its last '/'. A request
				// therefore passes only when its referrer sits in the same directory path.
				if (HttpContext.Current.Request.UrlReferrer.ToString().Substring(0,HttpContext.Current.Request.UrlReferrer.ToString().LastIndexOf("/"))!=HttpContext.Current.Request.Url.ToString().Substring(0,HttpContext.Current.Request.Url.ToString().LastIndexOf("/")))
				{
					fromThisSite = false;
				}
			}
			else
			{
				// A missing Referer header counts as coming from elsewhere.
				fromThisSite = false;
			}
			if (!fromThisSite)
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","DownFile_UrlErr"]);
				return;
			}
			string[] r = new string[0];
			// r holds File_Name (the stored file name on disk), File_Size, File_Ext and Real_Name
			// (the name sent to the client). It stays empty when nothing matches.
			if (kSession.getValue(kSession.cacheSession.Attachments)!=null)
			{
				DataTable attachmentTable = (DataTable)kSession.getValue(kSession.cacheSession.Attachments);
				DataRow[] dr = attachmentTable.Select("File_ID="+_File_ID);
				if (dr.Length>0)
				{
					r = new string[4];
					r[0] = dr[0]["File_Name"].ToString();
					r[1] = dr[0]["File_Size"].ToString();
					r[2] = dr[0]["File_Ext"].ToString();
					r[3] = dr[0]["Real_Name"].ToString();
				}
			}
			if (r.Length==0)
			{
				object [][] SqlParam = new object[1][];
				SqlParam[0] = new object[3];
				SqlParam[0][0] = "@File_ID";
				SqlParam[0][1] = (int)SqlType.Int;
				SqlParam[0][2] = _File_ID;
				r = torralin_sql.query_single("SELECT File_Name,File_Size,File_Ext,Real_Name FROM torralin_UpFile WHERE File_ID=@File_ID",SqlParam,"ixdavan_File");
			}
			if (r.Length>0)
			{
				// The disk path is the configured upload directory plus "/" plus the stored name,
				// mapped to a physical path.
				string FileDir = HttpContext.Current.Server.MapPath(Config.Instance.Const_String[7] + "/" + r[0]);
				if (File.Exists(FileDir))
				{
					// The file is streamed as an attachment when IsDownload is set or
					// Global.CheckImg(ext,true) returns true. Otherwise it is decoded with
					// System.Drawing and re-saved to the output in its own raw format.
					if (_IsDownload || Global.CheckImg(r[2],true))
					{
						object [][] SqlParam = new object[2][];
						SqlParam[0] = new object[3];
						SqlParam[0][0] = "@File_Name";
						SqlParam[0][1] = (int)SqlType.NVarChar;
						SqlParam[0][2] = r[0];
						SqlParam[1] = new object[3];
						SqlParam[1][0] = "@File_ID";
						SqlParam[1][1] = (int)SqlType.Int;
						SqlParam[1][2] = _File_ID;
						// Increments File_ViewCount and writes File_Name back with the same value.
						torralin_sql.query_none("UPDATE torralin_UpFile SET File_Name=@File_Name,File_ViewCount=File_ViewCount+1 WHERE File_ID=@File_ID",SqlParam,"ixdavan_FileUpdate");
						// Cache_FLAG stops __Page from rendering controls, and Clear drops any
						// output already buffered.
						kItem.setValue(kItem.cacheItem.Cache_FLAG,true);
						HttpContext.Current.Response.Clear();
						// The last argument is the configured transfer speed used for throttling.
						// If streaming fails, a plain-text error is written instead.
						if (!DownloadFile(HttpContext.Current.Request,HttpContext.Current.Response,r[3],HttpContext.Current.Server.MapPath(Config.Instance.Const_String[7] + "/" + r[0]),Config.Instance.Const_Int[0])) HttpContext.Current.Response.Write("download error!!!");
					}
					else
					{
						HttpContext.Current.Response.Clear();
						System.Drawing.Image _sourceImage = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath(Config.Instance.Const_String[7] + "/" + r[0]));
						_sourceImage.Save(HttpContext.Current.Response.OutputStream,_sourceImage.RawFormat);
						_sourceImage.Dispose();
					}
				}
				else
				{
					Global._ERR_Page("<><><>"+kLang.Instance["Kernel","DownFile_NoFile"]);
				}
			}
			else
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","DownFile_IDErr"]);
			}
		}

		#region 文件下载
		/// <summary>
		/// Sends the file in 10240-byte packets with a sleep after each one, supporting a single
		/// Range start offset. It returns false when opening the file or writing throws, and true
		/// otherwise.
		/// </summary>
		private bool DownloadFile(HttpRequest _Request,HttpResponse _Response,string OriginalFile,string Path,long PerDownFileSpeed)
		{
			FileStream stream;
			BinaryReader br;
			try
			{
				stream = new FileStream(Path,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				br = new BinaryReader(stream);
				try
				{
					try
					{
						_Response.AddHeader("Accept-Ranges", "bytes");
						// Turning buffering off sends each BinaryWrite at once, so the sleep
						// actually paces the transfer.
						_Response.Buffer = false;
						long fileSize = stream.Length;
						long startPos = 0;
						int perSize = 10240;
						// Delay in ms is floor(1000*10240/speed)+1. Speed 102400 gives
						// 10240000/102400=100, so 101 ms per packet, roughly 100 KB per second.
						// Speed 0 divides by zero, which the catch turns into false.
						int delayTime = (int) Math.Floor((double) (1000 * perSize / PerDownFileSpeed)) + 1;
						if (_Request.Headers["Range"] != null)
						{
							_Response.StatusCode = 206;
							// "bytes=500-" splits into "bytes", "500" and "" and starts at 500.
							// Any end value is ignored, and the rest of the file is sent.
							string[] range = _Request.Headers["Range"].Split(new char[] {'=', '-'});
							startPos = Convert.ToInt64(range[1]);
						}

						_Response.AddHeader("Content-Length", (fileSize - startPos).ToString());
						if (startPos != 0)
						{
							// Content-Range is added only for a non-zero start.
							_Response.AddHeader("Content-Range", string.Format(" bytes {0}-{1}/{2}", startPos, fileSize - 1, fileSize));
						}

						_Response.AddHeader("Connection", "Keep-Alive");
						_Response.ContentType = "application/octet-stream";
						// The client file name is URL-encoded as UTF-8.
						_Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(OriginalFile,Encoding.UTF8));
						br.BaseStream.Seek(startPos, SeekOrigin.Begin);
						// Packets equal floor(remaining/10240)+1. Remaining 25000 gives 3 packets
						// of 10240, 10240 and 4520 bytes. An exact multiple such as 20480 also
						// gives 3, and the last read returns no bytes.
						int downPacketCount = (int) Math.Floor((double) ((fileSize - startPos) / perSize)) + 1;
						for (int i = 0; i < downPacketCount; i++)
						{
							if (_Response.IsClientConnected)
							{
								_Response.BinaryWrite(br.ReadBytes(perSize));
								Thread.Sleep(delayTime);
							}
							else
							{
								// Once the client disconnects, jumping i to the end stops the
								// loop.
								i = downPacketCount;
							}
						}
					}
					catch
					{
						return false;
					}
				}
				finally
				{
					// The reader and stream close on both the success path and the inner failure
					// path.
					br.Close();
					stream.Close();
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Buys access to post _Value in table _Table. The price is read from the post body through
		/// kCode.R_usemoney's usemoney group. Wealth moves from the buyer to the author (AuthorID),
		/// and the buyer's name is appended to PostBuyUser.
		/// </summary>
		private void _Buy(int _Value,string _Table)
		{
			if (_Forum.UserID==0)
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","Buy_NoMoney"]);
			}
			// The table name must pass here before it is spliced into the SELECT and both UPDATE
			// statements.
			if (!_IsTableName(_Table))
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","Buy_IDErr"]);
				return;
			}
			object [][] SqlParam1 = new object[2][];
			SqlParam1[0] = new object[3];
			SqlParam1[0][0] = "@Table";
			SqlParam1[0][1] = (int)SqlType.NVarChar;
			SqlParam1[0][2] = _Table;
			SqlParam1[1] = new object[3];
			SqlParam1[1][0] = "@ID";
			SqlParam1[1][1] = (int)SqlType.Int;
			SqlParam1[1][2] = _Value;
			// Columns are, by index, Body, PostBuyUser and AuthorID. An empty result means the ID
			// was not found.
			string[] result = torralin_sql.query_single("SELECT Body,PostBuyUser,AuthorID FROM "+_Table+" WHERE ID=@ID",SqlParam1,"ixdavan_Buybbs");
			if (result.Length>0)
			{
				if (kCode.R_usemoney.IsMatch(result[0]))
				{
					// The buyer needs wealth at least equal to this price. Equal wealth is enough
					// and leaves 0.
					int _UserWealth = int.Parse(kCode.R_usemoney.Match(result[0]).Groups["usemoney"].Value);
					if (_Forum.UserWealth>=_UserWealth)
					{
						SqlParam1 = new object[2][];
						SqlParam1[0] = new object[3];
						SqlParam1[0][0] = "@UserWealth";
						SqlParam1[0][1] = (int)SqlType.Int;
						// The buyer's balance is written as an absolute value computed from the
						// in-memory _Forum.UserWealth. The author's balance is incremented in SQL
						// instead.
						SqlParam1[0][2] = _Forum.UserWealth-_UserWealth;
						SqlParam1[1] = new object[3];
						SqlParam1[1][0] = "@UserID";
						SqlParam1[1][1] = (int)SqlType.Int;
						SqlParam1[1][2] = _Forum.UserID;
						torralin_sql.query_none("UPDATE torralin_User SET UserWealth=@UserWealth WHERE UserID=@UserID",SqlParam1,"ixdavan_BuybbsWealth");

						string WriteResult;
						// PostBuyUser is a pipe-separated name list. An empty list becomes just
						// the buyer; "userA" becomes "userA|userB".
						if (result[1].Length==0)
						{
							WriteResult = _Forum.UserName;
						}
						else
						{
							WriteResult = result[1]+"|"+_Forum.UserName;
						}
						SqlParam1 = new object[3][];
						SqlParam1[0] = new object[3];
						SqlParam1[0][0] = "@Table";
						SqlParam1[0][1] = (int)SqlType.NVarChar;
						SqlParam1[0][2] = _Table;
						SqlParam1[1] = new object[3];
						SqlParam1[1][0] = "@PostBuyUser";
						SqlParam1[1][1] = (int)SqlType.NText;
						SqlParam1[1][2] = WriteResult;
						SqlParam1[2] = new object[3];
						SqlParam1[2][0] = "@ID";
						SqlParam1[2][1] = (int)SqlType.Int;
						SqlParam1[2][2] = _Value;
						torralin_sql.query_none("UPDATE "+_Table+" SET PostBuyUser=@PostBuyUser WHERE ID=@ID",SqlParam1,"ixdavan_BuybbsTable");

						SqlParam1 = new object[2][];
						SqlParam1[0] = new object[3];
						SqlParam1[0][0] = "@UserWealth";
						SqlParam1[0][1] = (int)SqlType.Int;
						SqlParam1[0][2] = _UserWealth;
						SqlParam1[1] = new object[3];
						SqlParam1[1][0] = "@UserID";
						SqlParam1[1][1] = (int)SqlType.Int;
						SqlParam1[1][2] = result[2];
						torralin_sql.query_none("UPDATE torralin_User SET UserWealth=UserWealth+@UserWealth WHERE UserID=@UserID",SqlParam1,"ixdavan_BuybbsAuthorWealth");

						// The in-memory balance is reduced to match the database before
						// redirecting.
						_Forum.UserWealth -= _UserWealth;
						Global.RedirectPage();
					}
					else
					{
						Global._ERR_Page("<><><>"+kLang.Instance["Kernel","Buy_NoMoney"]);
					}
				}
				else
				{
					Global._ERR_Page("<><><>"+kLang.Instance["Kernel","Buy_NoBuy"]);
				}
			}
			else
			{
				Global._ERR_Page("<><><>"+kLang.Instance["Kernel","Buy_IDErr"]);
			}
		}
	}
}
