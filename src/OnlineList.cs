/*
 * Renders the forum's list of users who are online, either inline as HTML or deferred so that a
 * script loads it later into a frame named "hiddenframe". CreateChildControls reads ShowMode: the
 * two hidden modes emit a hidden placeholder and, when ShowList is set, a script whose query
 * string carries every display option, while the two normal modes call BuildList at once.
 * BuildList filters the cached online table by forum and detail location, takes one page of rows,
 * and emits each user as a link with either a tooltip or a pop-up menu, plus a pager when there is
 * more than one page. The public properties read and write the packed arrays _b, _s and _i, so
 * their indices must match the reads in CreateChildControls.
 */
namespace ixdavan
{
    using ixdavan.BaseClasses;
    using ixdavan.UrlManager;
    using ixdavan.Utility;
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;

    public class OnlineList : ForumControlUI
    {
        /// <summary>
        /// Flags by index: 0 ShowList, 1 ShowPopMenu, 2 ShowGuest, 3 ShowMiniPic.
        /// </summary>
        private bool[] _b = new bool[4];
        /// <summary>
        /// Text slots by index: 0 UserPage (defaults to "user"), 1 SmsPage (defaults to "sms"), 2
        /// LoadingString, 4 CloseShow, 5 DisplayShow, 6 HRcolor; no property here uses slot 3.
        /// </summary>
        private string[] _s = new string[] { "user", "sms", "", "", "", "", "" };
        /// <summary>
        /// Numbers by index: 0 QueryForumID, 1 QueryDetailID, 2 PageSize, 3 RowSize; all start at
        /// zero.
        /// </summary>
        private int[] _i = new int[4];
        /// <summary>
        /// The default value 0 matches no SType member, so if ShowMode is never set, neither branch
        /// below runs and an empty literal is added.
        /// </summary>
        private SType _Type;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The text slots go to doFormatString by reference before any of them is read, so the
            // markup uses whatever that call leaves in them.
            doFormatString(ref _s);
            // When only a class is set, the class id is negated: ClassID 5 with ForumID 0 gives
            // -5, which BuildList turns into "Location1=-5" and for which it adds no Location2
            // test.
            int forumId = ((ClassID > 0) && (ForumID == 0)) ? -ClassID : ForumID;
            int detailId = 0;
            // A nonzero QueryForumID or QueryDetailID replaces the derived id; zero means "not
            // set".
            if (QueryForumID != 0)
            {
                forumId = QueryForumID;
            }
            if (QueryDetailID != 0)
            {
                detailId = QueryDetailID;
            }
            string s = "";
            if ((_Type == SType.HideTable) || (_Type == SType.HideList))
            {
                // The div with id onlineListString starts hidden and holds the loading text.
                s = string.Concat(s, "<div style=\"display:none;\" id=\"onlineListString\"><div style=\"width:240px;margin-left:18px;border:1px solid black;background-color:lightyellow;color:black;padding:2px;\">", _s[2], "</div></div>");
                if (_b[0])
                {
                    // Booleans are written by Concat as "True" or "False", and ShowMode as its
                    // number (2 or 4). setTimeout with a delay of 0 runs the frame load after the
                    // current script has finished.
                    s = string.Concat(new object[] {
                        s,
                        "\n<script type=\"text/javascript\">\nfunction __doOnlineList(){\nwindow.frames[\"hiddenframe\"].location.replace(\"?OnlineList=",
                        forumId.ToString(),
                        "&DetailTag=",
                        detailId.ToString(),
                        "&ShowPopMenu=",
                        _b[1],
                        "&ShowGuest=",
                        _b[2],
                        "&ShowMiniPic=",
                        _b[3],
                        "&SmsPage=",
                        _s[1],
                        "&UserPage=",
                        _s[0],
                        "&ShowMode=",
                        Convert.ToInt32(_Type),
                        "&ShowString=",
                        HttpUtility.UrlEncode(_s[5]),
                        "&HideString=",
                        HttpUtility.UrlEncode(_s[4]),
                        "&Hide=On&PageSize=",
                        _i[2],
                        "&RowSize=",
                        _i[3],
                        "&HRcolor=",
                        HttpUtility.UrlEncode(_s[6]),
                        "\");\n}\nsetTimeout(\"__doOnlineList();\",0);\n</script>\n"
                    });
                }
            }
            else if ((_Type == SType.NormalList) || (_Type == SType.NormalTable))
            {
                // Normal modes render in this request with the same options the hidden script
                // would send, apart from the show and hide strings.
                s = BuildList(forumId, detailId, _b[1], _b[2], _b[3], _s[1], _s[0], Convert.ToInt32(_Type), _i[2], _i[3], _s[6]);
            }
            Controls.Add(new LiteralControl(s));
        }

        /// <summary>
        /// Returns the HTML for one page of online users; the page number comes from the "Page"
        /// query parameter, not from an argument.
        /// </summary>
        internal string BuildList(int forumId, int detailId, bool showPopMenu, bool showGuest, bool showMiniPic, string smsPage, string userPage, int showMode, int pageSize, int rowSize, string hrColor)
        {
            string html = "";
            int total = 0;
            HttpRequest request = HttpContext.Current.Request;
            int page = 1;
            // Page stays 1 unless the parameter is an integer greater than zero.
            if ((request.QueryString["Page"] != null) && Global.IsInteger(request.QueryString["Page"]) && (Convert.ToInt32(request.QueryString["Page"]) > 0))
            {
                page = Convert.ToInt32(request.QueryString["Page"]);
            }
            // Without permission only the error box is built; total stays 0, so no pager follows,
            // but table mode still wraps the box.
            if (!UserAllowViewOnlineList)
            {
                html = string.Concat(html, "<div style=\"width:240px;margin-left:18px;border:1px solid black;background-color:lightyellow;color:black;padding:2px;\">", this["OnlineList_UAErr"], "</div>");
            }
            else
            {
                kCode code = new kCode();
                bool viewIP = UserAllowViewIP;
                string filter = "";
                // Example: showGuest false, forumId 7, detailId 3 gives "UserID>0 AND UserHide=0
                // AND Location1=7 AND Location2=3"; hiding guests also drops users whose UserHide
                // flag is set.
                if (!showGuest)
                {
                    filter += "UserID>0 AND UserHide=0";
                }
                if (forumId != 0)
                {
                    if (filter.Length > 0)
                    {
                        filter += " AND ";
                    }
                    filter = filter + "Location1=" + forumId;
                }
                // Location2 is tested only for a positive forum with a positive detail, or for no
                // forum with any nonzero detail, so a negated class id never adds it.
                if (((forumId > 0) && (detailId > 0)) || ((forumId == 0) && (detailId != 0)))
                {
                    if (filter.Length > 0)
                    {
                        filter += " AND ";
                    }
                    filter = filter + "Location2=" + detailId;
                }
                // total counts every matching row and drives the pager; searchRows returns only
                // the pageSize rows of the requested page, ordered by UserID descending.
                total = kCache.Instance.searchRowsCount(kCache.cacheTable.cacheOnline, filter, 0, 0);
                DataRow[] rows = kCache.Instance.searchRows(null, kCache.cacheTable.cacheOnline, filter, "UserID DESC", pageSize, page);
                int column = 0;
                for (int index = 0; index < rows.Length; index++)
                {
                    DataRow row = rows[index];
                    // In table mode a full row is closed before the next cell starts: with rowSize
                    // 4, the fifth user opens a new tr.
                    if ((showMode == (int)SType.NormalTable) && (column == rowSize))
                    {
                        html += "</tr><tr>";
                        column = 0;
                    }
                    string tags = "";
                    string ipText = "";
                    string addressText = "";
                    // Row fields are read by position: 0 stat id, 1 user id, 2 name, 4 IP, 5 and 6
                    // location ids, 7 first time, 8 active time, 9 browser, 10 OS, 11 display
                    // name, 12 mini picture, 13 name template, 14 resolved address, 15 hide flag,
                    // 16 location text.
                    string miniPic = CodeTranslationManager.Translating1(row[12].ToString());
                    string userName = row[2].ToString();
                    string userNameHtml = HttpUtility.HtmlEncode(userName);
                    int userId = (int)row[1];
                    // Only users with a nonzero id get a profile link or the member flag in the
                    // pop-up.
                    bool isMember = (int)row[1] != 0;
                    if ((int)row[15] == 1)
                    {
                        tags = "|" + this["OnlineList_HideString"];
                    }
                    // Both sides are unboxed as long, so the cache column and the session value
                    // must both hold Int64 or the cast throws; a match marks the viewer's own
                    // entry.
                    if ((long)row[0] == (long)kSession.getValue(kSession.cacheSession.U_StatID))
                    {
                        tags = tags + "|" + this["OnlineList_SelfString"];
                    }
                    if (viewIP)
                    {
                        ipText = this["OnlineList_IPString"] + code.kbb_HTML(row[4].ToString(), true, true) + "[BR]";
                        if (Config.Instance.Const_Int[18] == 1)
                        {
                            // The address is looked up only when column 14 is empty, and the
                            // result is written back into that row.
                            if (row[14].ToString().Length == 0)
                            {
                                row[14] = Global.LookAddress(row[4].ToString(), SqlProvider.createInstance());
                            }
                            // Line breaks in the address become commas so that it fits on one line
                            // of the tooltip.
                            addressText = this["OnlineList_IPAnalyzeString"] + code.kbb_HTML(row[14].ToString().Replace("<br />", ","), true, true) + "[BR]";
                        }
                    }
                    // Each piece ends with the marker "[BR]", which becomes a line break in the
                    // plain tooltip and reaches the pop-up unchanged.
                    string forumText = this["OnlineList_ForumAnalyzeString"] + code.kbb_HTML(Global.Online_Location((int)row[5], (int)row[6], row[16].ToString()), true, true) + "[BR]";
                    string osText = this["OnlineList_OSString"] + code.kbb_HTML(row[10].ToString(), true, true) + "[BR]";
                    string browserText = this["OnlineList_BrowserString"] + code.kbb_HTML(row[9].ToString(), true, true) + "[BR]";
                    string firstTimeText = this["OnlineList_FirstTimeString"] + code.kbb_HTML(((DateTime)row[7]).ToString(), true, true) + "[BR]";
                    string activeTimeText = this["OnlineList_ActiveTimeString"] + code.kbb_HTML(((DateTime)row[8]).ToString(), true, true) + "[BR]";
                    string displayName = code.kbb_HTML(CodeTranslationManager.Translating1(row[11].ToString()), true, true) + tags;
                    // A hidden user seen by a viewer without IP permission loses the IP and
                    // address text, shows the hidden-name label, and is treated as a guest, so no
                    // profile link is built.
                    if (((int)row[15] == 1) && !viewIP)
                    {
                        if (ipText.Length > 0)
                        {
                            ipText = "";
                        }
                        if (addressText.Length > 0)
                        {
                            addressText = "";
                        }
                        displayName = this["OnlineList_UserNameHideString"];
                        userName = this["OnlineList_UserNameHideString"];
                        userNameHtml = userName;
                        isMember = false;
                    }
                    if (showMode == (int)SType.NormalTable)
                    {
                        // Cell width uses integer division: rowSize 3 gives 33%; Math.Max keeps a
                        // RowSize of 0 from dividing by zero.
                        html = html + "<td width=\"" + (100 / Math.Max(rowSize, 1)) + "%\" colspan=\"1\" style=\"font-family: Tahoma; font-size: 12px; line-height: 15px;\">&nbsp;";
                    }
                    if ((miniPic.Length > 0) && showMiniPic)
                    {
                        html = html + "<img src=\"" + HttpUtility.HtmlAttributeEncode(miniPic) + "\" alt=\"" + displayName + "\" />&nbsp;";
                    }
                    string title = string.Concat(new string[] { forumText, osText, browserText, firstTimeText, activeTimeText, ipText, addressText, this["OnlineList_UserAnalyzeString"], displayName });
                    // The title and name sit inside a quoted JavaScript string within an HTML
                    // attribute, so they are JavaScript-encoded and then attribute-encoded; the
                    // name is URL-encoded first.
                    if (showPopMenu)
                    {
                        html = string.Concat(new string[] {
                            html,
                            "<a onmouseover=\"showmenu(event,modify('",
                            HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(title)),
                            "','",
                            HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(userName))),
                            "','",
                            smsPage,
                            "','",
                            userPage,
                            "',",
                            isMember.ToString().ToLower(),
                            ",'",
                            this["OnlineList_SmsLink"],
                            "','",
                            this["OnlineList_ProfileLink"],
                            "'));\" style=\"cursor: hand;\" onmouseout=\"delayhidemenu();\">"
                        });
                    }
                    else
                    {
                        // The "[BR]" markers become CR LF entities, so the browser tooltip shows
                        // one item per line.
                        html = html + "<a title=\"" + title.Replace("[BR]", "&#13;&#10;") + "\"";
                        if (isMember)
                        {
                            html = html + " href=\"" + ForumUrlManager.getNavigateUrl("?p=" + userPage + "&amp;UserID=" + userId) + "\"";
                        }
                        html += ">";
                    }
                    // Column 13 is a template in which {0} is replaced by the HTML-encoded name;
                    // this closes the anchor opened by either branch.
                    html = html + row[13].ToString().Replace("{0}", userNameHtml) + "</a>";
                    if (showMode == (int)SType.NormalTable)
                    {
                        html = html + "</td>";
                    }
                    else if (showMode == (int)SType.NormalList)
                    {
                        html += " ";
                    }
                    column++;
                }
                if (showMode == (int)SType.NormalTable)
                {
                    // Pads the last row with empty cells: rowSize 4 and 6 users leaves column at
                    // 2, giving 2 fillers. The loop runs only when rowSize exceeds column, so its
                    // division always has a rowSize of at least 1.
                    for (int k = 0; k < (rowSize - column); k++)
                    {
                        html = html + "<td width=\"" + (100 / rowSize) + "%\" colspan=\"1\" style=\"font-family: Tahoma; font-size: 12px; line-height: 15px;\">&nbsp;&nbsp;</td>";
                    }
                }
            }
            if ((total > 0) && (pageSize > 0))
            {
                PageComponent pager = new PageComponent();
                int pageCount = 1;
                // Rounds up: total 23 with pageSize 10 gives 20/10+1 = 3 pages, and total 20 gives
                // 2.
                if ((total % pageSize) != 0)
                {
                    pageCount = ((total - (total % pageSize)) / pageSize) + 1;
                }
                else
                {
                    pageCount = total / pageSize;
                }
                // A pager is added only when there are several pages, something was rendered, and
                // the mode is a normal one.
                if ((pageCount > 1) && (html.Length > 0) && ((showMode == (int)SType.NormalTable) || (showMode == (int)SType.NormalList)))
                {
                    // The pager template fills {0} total, {1} page size, {2} page count, {3}
                    // current page and {4} the page links, which target "hiddenframe".
                    string pagerText = this["OnlineList_Pager"].Replace("{0}", total.ToString()).Replace("{1}", pageSize.ToString()).Replace("{2}", pageCount.ToString()).Replace("{3}", page.ToString()).Replace("{4}", pager.page_component(page, pageCount, pageSize, total, pager.LinkUrl, "Page", "hiddenframe"));
                    if (showMode == (int)SType.NormalTable)
                    {
                        // The rule gets a color attribute only when HRcolor is not blank.
                        html = html + "<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\"><tr><td style=\"font-family: Tahoma; font-size: 12px; line-height: 15px;\"><hr size=\"1\"" + ((hrColor.Trim().Length > 0) ? (" color=\"" + hrColor + "\"") : "") + " /></td></tr><tr><td style=\"font-family: Tahoma; font-size: 12px; line-height: 15px;\">&nbsp;&nbsp;" + pagerText + "</td></tr></table>";
                    }
                    else
                    {
                        html = html + "&nbsp;&nbsp;&nbsp;&nbsp;" + pagerText;
                    }
                }
            }
            // Wraps everything in one table; the row breaks added inside the loop split it into
            // rows.
            if (showMode == (int)SType.NormalTable)
            {
                html = "<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\"><tr>" + html + "</tr></table>";
            }
            return html;
        }

        /// <summary>
        /// Sent URL-encoded as HideString in hidden modes; BuildList does not use it.
        /// </summary>
        public string CloseShow
        {
            get
            {
                return _s[4];
            }
            set
            {
                _s[4] = value;
            }
        }

        /// <summary>
        /// Sent URL-encoded as ShowString in hidden modes.
        /// </summary>
        public string DisplayShow
        {
            get
            {
                return _s[5];
            }
            set
            {
                _s[5] = value;
            }
        }

        public string LoadingString
        {
            get
            {
                return _s[2];
            }
            set
            {
                _s[2] = value;
            }
        }

        /// <summary>
        /// Only the hidden modes read this: without it no loading script is emitted.
        /// </summary>
        public bool ShowList
        {
            get
            {
                return _b[0];
            }
            set
            {
                _b[0] = value;
            }
        }

        public bool ShowPopMenu
        {
            get
            {
                return _b[1];
            }
            set
            {
                _b[1] = value;
            }
        }

        /// <summary>
        /// False removes guests and hidden users through the row filter.
        /// </summary>
        public bool ShowGuest
        {
            get
            {
                return _b[2];
            }
            set
            {
                _b[2] = value;
            }
        }

        /// <summary>
        /// Used as the p= value of profile links and passed to the pop-up menu.
        /// </summary>
        public string UserPage
        {
            get
            {
                return _s[0];
            }
            set
            {
                _s[0] = value;
            }
        }

        public string SmsPage
        {
            get
            {
                return _s[1];
            }
            set
            {
                _s[1] = value;
            }
        }

        public bool ShowMiniPic
        {
            get
            {
                return _b[3];
            }
            set
            {
                _b[3] = value;
            }
        }

        public SType ShowMode
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// A nonzero value replaces the forum id that is derived from ClassID and ForumID.
        /// </summary>
        public int QueryForumID
        {
            get
            {
                return _i[0];
            }
            set
            {
                _i[0] = value;
            }
        }

        public int QueryDetailID
        {
            get
            {
                return _i[1];
            }
            set
            {
                _i[1] = value;
            }
        }

        /// <summary>
        /// Rows per page; at 0 the pager is skipped.
        /// </summary>
        public int PageSize
        {
            get
            {
                return _i[2];
            }
            set
            {
                _i[2] = value;
            }
        }

        /// <summary>
        /// Cells per table row in NormalTable mode.
        /// </summary>
        public int RowSize
        {
            get
            {
                return _i[3];
            }
            set
            {
                _i[3] = value;
            }
        }

        public string HRcolor
        {
            get
            {
                return _s[6];
            }
            set
            {
                _s[6] = value;
            }
        }

        /// <summary>
        /// Modes 2 and 4 render later through the hidden frame, and 1 and 3 render inline; the
        /// number itself is sent as ShowMode in the query string.
        /// </summary>
        public enum SType
        {
            NormalList = 1,
            HideTable = 2,
            NormalTable = 3,
            HideList = 4
        }
    }
}
