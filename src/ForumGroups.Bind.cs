namespace ixdavan
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ixdavan.Utility;
    using ixdavan.UrlManager;

    public partial class ForumGroups
    {
        /// <summary>
        /// 绑定首页分类模板: 首页列出全部分类, 分类页(ClassID)只列该分类, 版面页(ForumID)把其子版面作为一个分类(ClassID 为负)
        /// </summary>
        private void BindTemplate(Control template)
        {
            // ?NormalClass= / ?SimpleClass= 切换分类的显示模式, 记入 Cookie
            string normalClass = HttpContext.Current.Request.QueryString["NormalClass"];
            string simpleClass = HttpContext.Current.Request.QueryString["SimpleClass"];
            // The two cookies for an ID are always written opposite, so at most one is "1". If
            // both parameters name the same ID, SimpleClass wins because it is written last.
            if (Global.IsInteger(normalClass))
            {
                kCookie.WriteCookie("NormalClass" + int.Parse(normalClass), "1", false, false);
                kCookie.WriteCookie("SimpleClass" + int.Parse(normalClass), "", false, false);
            }
            if (Global.IsInteger(simpleClass))
            {
                kCookie.WriteCookie("SimpleClass" + int.Parse(simpleClass), "1", false, false);
                kCookie.WriteCookie("NormalClass" + int.Parse(simpleClass), "", false, false);
            }

            ArrayList classes = new ArrayList();
            // On a board page, its direct sub-boards form one pseudo-class with ID -ForumID. A
            // board without sub-boards binds an empty list.
            if (this.ForumID > 0)
            {
                if (this.CountSubBoards(false, this.ForumID) > 0)
                {
                    DataRow board = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard, this.ForumID, "", "", false);
                    classes.Add(new ClassGroup(-this.ForumID, board["BoardTitle"].ToString(), (int)board["ClassMode"]));
                }
            }
            else
            {
                DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheClass, (this.ClassID > 0) ? ("ClassID=" + this.ClassID) : "", "Order ASC", 0, 0);
                for (int i = 0; i < rowArray.Length; i++)
                {
                    DataRow row = rowArray[i];
                    classes.Add(new ClassGroup((int)row["ClassID"], row["ClassTitle"].ToString(), (int)row["ClassMode"]));
                }
            }
            for (int i = 0; i < classes.Count; i++)
            {
                ClassGroup myclass = (ClassGroup)classes[i];
                this.FormatClass(ref myclass);
            }

            RepeaterPlus control = (RepeaterPlus)template.FindControl("ForumGroup_Class");
            if (control != null)
            {
                // Attached before DataBind so each class item binds its own board list as it is
                // created.
                control.ItemCreated += new RepeaterItemEventHandler(this.ForumGroup_Class_ItemCreated);
                control.DataSource = classes;
                control.DataBind();
            }
        }

        /// <summary>
        /// 分类(ClassID 为负时为该版面)下的版面, 按 Order 排序; 缓存列之外加上按本控件设定生成的 ForumUrl, ForumPic, ForumTitle, ForumMaster, ForumLastPic, ForumLastAuthorLink
        /// </summary>
        private DataTable ForumGroup_Forum_Source(int classID)
        {
            DataTable boards = kCache.Instance.searchTable(kCache.cacheTable.cacheBoard, null, "ClassID=" + classID, "Order ASC", 0, 0);
            boards.Columns.Add("ForumUrl", typeof(string));
            boards.Columns.Add("ForumPic", typeof(string));
            boards.Columns.Add("ForumTitle", typeof(string));
            boards.Columns.Add("ForumMaster", typeof(string));
            boards.Columns.Add("ForumLastPic", typeof(string));
            boards.Columns.Add("ForumLastAuthorLink", typeof(string));
            for (int i = 0; i < boards.Rows.Count; i++)
            {
                DataRow row = boards.Rows[i];
                int boardID = (int)row["BoardID"];
                bool isNew = Convert.ToInt32(row["TodayNum"]) > 0;
                string url = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + boardID);
                row["ForumUrl"] = url;
                // A locked board (Lock "1") shows the lock picture regardless of new posts. A
                // board counts as new when TodayNum > 0.
                row["ForumPic"] = (row["Lock"].ToString() == "1") ? this.texts[2] : (isNew ? this.texts[0] : this.texts[1]);
                row["ForumLastPic"] = isNew ? this.texts[15] : this.texts[14];

                string title = "<a href=\"" + url + "\"";
                // The menu is JavaScript-encoded first, because it sits in a JS string literal,
                // then attribute-encoded for the onmouseover attribute. The order matters.
                if (this.showPopMenu && (this.CountSubBoards(false, boardID) > 0))
                {
                    // 快速导航: 子版面菜单
                    title = title + " onmouseover=\"showmenu(event,'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(this.BoardMenu(this.ForumID, -boardID, false))) + "',0);\" onmouseout=\"delayhidemenu();\"";
                }
                row["ForumTitle"] = title + ((this.texts[11].Length > 0) ? (" class=\"" + this.texts[11] + "\"") : "") + ">" + row["BoardTitle"].ToString() + "</a>";

                string masters = "";
                // BoardMaster is pipe-separated and empty pieces are skipped, so "|a||b|" gives
                // two links joined by a space.
                string[] names = row["BoardMaster"].ToString().Split('|');
                for (int j = 0; j < names.Length; j++)
                {
                    if (names[j].Length == 0)
                    {
                        continue;
                    }
                    masters = masters + ((masters.Length > 0) ? " " : "") + "<a href=\"" + ForumUrlManager.getNavigateUrl("?p=" + this.texts[7] + "&amp;UserName=" + HttpUtility.UrlEncode(names[j])) + "\"" + ((this.texts[12].Length > 0) ? (" class=\"" + this.texts[12] + "\"") : "") + ">" + HttpUtility.HtmlEncode(names[j]) + "</a>";
                }
                row["ForumMaster"] = masters;

                string author = row["ForumLastAuthor"].ToString();
                // With no last author the column stays empty rather than holding an empty link.
                row["ForumLastAuthorLink"] = (author.Length == 0) ? "" : ("<a href=\"" + ForumUrlManager.getNavigateUrl("?p=" + this.texts[7] + "&amp;UserName=" + HttpUtility.UrlEncode(author)) + "\"" + ((this.texts[13].Length > 0) ? (" class=\"" + this.texts[13] + "\"") : "") + ">" + HttpUtility.HtmlEncode(author) + "</a>");
            }
            return boards;
        }
    }
}
