/*
 * Builds the data source for the ThreadGroup repeater. Rows from ThreadGroupsModule are copied
 * into a clone of their table, widened with seven string columns of ready-made HTML, and then
 * bound. Rows are emitted in four passes by TopMode, from 3 down to 0, so higher modes come first
 * while each pass keeps the source order. Each row gets its icon, optional reply-tree toggle,
 * topic link, page links, author link and last-poster link. UserLink and css supply the shared
 * anchor and class markup, while flags[] and texts[] decide which parts appear.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.UrlManager;

namespace ixdavan
{
	public partial class ThreadGroups
	{
		/// <summary>
		/// 绑定主题列表模板: RepeaterPlus "ThreadGroup", 置顶帖在前(总置顶、区置顶、本版置顶、普通帖)
		/// </summary>
		private void BindTemplate(Control template)
		{
			DataTable dt = ThreadGroupsModule.getData(this, flags[2], flags[3], flags[4]);
			// Clone copies only the schema, so list starts empty. Rows whose TopMode is not 0 to 3
			// never reach it.
			DataTable list = dt.Clone();
			string[] columns = { "ThreadPic", "TreeNode", "ThreadLink", "ThreadPages", "AuthorLink", "LastAuthorLink", "LastPic" };
			for (int i = 0; i < columns.Length; i++) list.Columns.Add(columns[i], typeof(string));

			kCode code = new kCode();
			int size = Config.Instance.Const_Int[8];
			DateTime lastLogin;
			bool hasLogin = DateTime.TryParse(UserLastLogin, out lastLogin);
			for (int mode = 3; mode >= 0; mode--)
			{
				foreach (DataRow dr in dt.Rows)
				{
					if (Convert.ToInt32(dr["TopMode"]) != mode) continue;
					DataRow row = list.NewRow();
					row.ItemArray = dr.ItemArray;
					int id = Convert.ToInt32(dr["ThreadID"]);
					int recount = Convert.ToInt32(dr["Recount"]);
					// Pages count the opening post plus the replies. With size 10, 9 replies give
					// 19/10 = 1 page and 10 replies give 20/10 = 2 pages.
					int pages = (recount + size) / size;
					string url = "?p=" + texts[16] + "&amp;ThreadID=" + id;
					DateTime lastDate;
					// A thread is new only when both UserLastLogin and LastreDate parse and the
					// last reply is later; otherwise the non-new picture is used.
					bool isNew = hasLogin && DateTime.TryParse(dr["LastreDate"].ToString(), out lastDate) && lastDate > lastLogin;

					//主题图标
					string pic;
					// The top modes take precedence over every other state. For ordinary threads
					// the order is lock, fav, vote, then the reply-count threshold Const_Int[21].
					if (mode == 3) pic = isNew ? texts[27] : texts[2];
					else if (mode == 2) pic = isNew ? texts[26] : texts[1];
					else if (mode == 1) pic = isNew ? texts[25] : texts[0];
					else if (dr["IsLock"].ToString() == "1") pic = isNew ? texts[30] : texts[9];
					else if (dr["IsFav"].ToString() == "1") pic = isNew ? texts[29] : texts[8];
					else if (dr["IsVote"].ToString() == "1") pic = isNew ? texts[28] : texts[7];
					else if (recount >= Config.Instance.Const_Int[21]) pic = isNew ? texts[3] : texts[4];
					else pic = isNew ? texts[5] : texts[6];
					row["ThreadPic"] = (pic.Length > 0) ? "<img src=\"" + pic + "\" alt=\"\" />" : "";

					//展开回复(Kernel._LoadReplay): 模板须有 tr<ID>、trtd<ID>、__doListReply 及 iframe hiddenframe
					if (flags[1] && recount > 0)
					{
						row["TreeNode"] = "<a id=\"link" + id + "\" href=\"?LoadReplay=" + id + "&amp;ThreadPage=" + HttpUtility.UrlEncode(texts[16]) + "&amp;UserPage=" + HttpUtility.UrlEncode(texts[14]) + "&amp;TreeNodePic=" + HttpUtility.UrlEncode(texts[11]) + "&amp;TreeNodePic1=" + HttpUtility.UrlEncode(texts[10]) + "&amp;PostTable=" + HttpUtility.UrlEncode(dr["PostTable"].ToString()) + "&amp;Blank=" + texts[24] + "&amp;TreeNodeString=&amp;TreeNodeString1=&amp;Hide=On\" target=\"hiddenframe\"><img id=\"img" + id + "\" src=\"" + texts[10] + "\" alt=\"\" /></a>";
					}
					else if (flags[1])
					{
						row["TreeNode"] = "<img id=\"img" + id + "\" src=\"" + texts[11] + "\" alt=\"\" />";
					}

					row["ThreadLink"] = "<a href=\"" + ForumUrlManager.getNavigateUrl(url) + "\"" + css(texts[17]) + ">" + Global.ReplaceBadWord(code.kbb_HTML(dr["Topic"].ToString(), false, false)) + "</a>";

					//多页主题的分页链接
					if (texts[20].Length > 0 && pages > 1)
					{
						// builder is a member reused for every row, so it is cleared before each
						// page list. For example, 3 pages give three links joined by texts[23] and
						// inserted into texts[20] at {0}.
						builder.Length = 0;
						for (int p = 1; p <= pages; p++)
						{
							if (p > 1) builder.Append(texts[23]);
							builder.Append("<a href=\"" + ForumUrlManager.getNavigateUrl(url + "&amp;Page=" + p) + "\"" + css(texts[22]) + ">" + texts[21].Replace("{0}", p.ToString()) + "</a>");
						}
						row["ThreadPages"] = texts[20].Replace("{0}", builder.ToString());
					}

					row["AuthorLink"] = UserLink(dr["Author"].ToString(), "UserID=" + dr["AuthorID"], texts[18]);

					//最后回复: LastPost 为 作者$时间$内容$地址
					string[] last = dr["LastPost"].ToString().Split('$');
					// Split always yields at least one element, so last[0] is readable. An empty
					// first part falls back to the thread author.
					string lastAuthor = (last[0].Length > 0) ? last[0] : dr["Author"].ToString();
					row["LastAuthorLink"] = UserLink(lastAuthor, "UserName=" + HttpUtility.UrlEncode(lastAuthor), texts[19]);
					string lastPic = isNew ? texts[31] : texts[32];
					if (lastPic.Length > 0)
					{
						// The anchor points at the last post on the last page: 10 replies with
						// size 10 go to Page=2#1.
						row["LastPic"] = "<a href=\"" + ForumUrlManager.getNavigateUrl(url + "&amp;Page=" + pages + (recount > 0 ? "#" + (recount % size + 1) : "")) + "\"><img src=\"" + lastPic + "\" alt=\"\" /></a>";
					}
					list.Rows.Add(row);
				}
			}

			RepeaterPlus rpt = (RepeaterPlus)template.FindControl("ThreadGroup");
			if (rpt != null)
			{
				rpt.DataSource = list;
				rpt.DataBind();
			}
		}

		private string css(string cls)
		{
			return (cls.Length > 0) ? " class=\"" + cls + "\"" : "";
		}

		/// <summary>
		/// 用户链接; ShowPopMenu 时用页面的 showmenu/modify 弹出菜单(同 OnlineList)
		/// </summary>
		private string UserLink(string name, string query, string cls)
		{
			// The name is URL-encoded inside the popup script and HTML-encoded as the link text.
			string html = "<a href=\"" + ForumUrlManager.getNavigateUrl("?p=" + texts[14] + "&amp;" + query) + "\"" + css(cls);
			if (flags[0])
			{
				html += " onmouseover=\"showmenu(event,modify('','" + HttpUtility.UrlEncode(name) + "','" + texts[15] + "','" + texts[14] + "',true,'" + kLang.Instance["OnlineList", "OnlineList_SmsLink"] + "','" + kLang.Instance["OnlineList", "OnlineList_ProfileLink"] + "'));\" onmouseout=\"delayhidemenu();\"";
			}
			return html + ">" + HttpUtility.HtmlEncode(name) + "</a>";
		}
	}
}
