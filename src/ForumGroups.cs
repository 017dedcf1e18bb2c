/*
 * Renders a forum's class and board listing from a loaded template and builds text or script menus
 * of the board tree. CreateChildControls loads the template named in the shared texts array and
 * binds it. For each class row, FormatClass and ForumGroup_Class_ItemCreated apply the same cookie
 * test to choose simple or normal display. The public string properties read and write fixed slots
 * of texts, which FormatClass and the menu builders read back. BoardMenu and SubBoardMenu walk the
 * cached board table, where a board whose ClassID holds the negative of another BoardID is that
 * board's sub-board.
 */
namespace ixdavan
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using ixdavan.BaseClasses;
    using ixdavan.Utility;
    using ixdavan.UrlManager;
    using ixdavan.Components;

    public partial class ForumGroups : ForumControlUI
    {
        /// <summary>
        /// Backing field for ShowPopMenu; defaults to true.
        /// </summary>
        private bool showPopMenu = true;
        /// <summary>
        /// Shared storage for the string properties, each property owning one fixed index. Slot 6
        /// is the default forum page used in board links, slot 16 the class page, slots 17 to 21
        /// the menu prefixes, and slot 22 the prefix placed before the cookie query in
        /// FormatClass's mode-toggle links.
        /// </summary>
        private string[] texts = new string[] {
            "", "", "", "", "", "", "forum", "user", "sms", "thread", "", "", "", "", "", "", "forum", "╋", "　├", "　", "︱", "├", "?"
         };

        protected override void CreateChildControls()
        {
            // Runs the base setup first, then passes the whole texts array through doFormatString
            // before any slot is read below.
            base.CreateChildControls();
            this.doFormatString(ref this.texts);
            if (!base.UserAllowViewForum)
            {
                // Users without view rights are sent to the error page with the localized UAErr
                // text.
                Global._ERR_Page("<><><>" + this["UAErr"]);
            }
            // Slot 5 is the Template property, so the page markup comes from whatever template
            // name was assigned.
            Control control = ControlLoader.LoadControl(this.texts[5], this.Page);
            this.BindTemplate(control);
            this.Controls.Add(control);
        }

        /// <summary>
        /// Counts boards whose second column equals -ClassID. Sub-boards store the negated parent
        /// BoardID, so a call with a board ID of 12 matches rows holding -12. With recursive set,
        /// each match's own sub-boards are added by calling again with that row's BoardID in column
        /// 0. FormatClass passes -ClassID, so class 3 counts rows holding 3.
        /// </summary>
        private int CountSubBoards(bool recursive, int ClassID)
        {
            int num = 0;
            // Loads every cached board row with no filter or sort, so each call scans the full
            // table.
            DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0);
            for (int i = 0; i < rowArray.Length; i++)
            {
                DataRow row = rowArray[i];
                if ((int)row[1] == -ClassID)
                {
                    num = num + 1;
                    if (recursive)
                    {
                        num = num + this.CountSubBoards(recursive, (int)row[0]);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Emits one JavaScript statement block that appends a node object to ___childNodes at the
        /// given index. Single quotes in the link and title are backslash-escaped so they fit
        /// inside single-quoted literals: the title Bob's becomes 'Bob\'s'.
        /// </summary>
        private string SubBoardNodeScript(int index, string link, string title, int parentIndex, int ForumID)
        {
            return "\r\nvar ___childNode = new Object();\r\n___childNode.pIndex = " + parentIndex +
                ";\r\n___childNode.link = '" + link.Replace("'", @"\'") +
                "';\r\n___childNode.title = '" + title.Replace("'", @"\'") +
                "';\r\n___childNode.forumId = " + ForumID +
                ";\r\n___childNodes[" + index + "] = ___childNode;\r\n";

        }

        /// <summary>
        /// Builds the board menu for three kinds of root. Zero lists every class in order with its
        /// boards. A negative root lists the sub-boards of board -root. A positive root lists the
        /// boards of that class. With isManager set, boards are written as script nodes inside one
        /// script block; otherwise they are anchors, and currentID is left unlinked.
        /// </summary>
        private string BoardMenu(int currentID, int root, bool isManager)
        {
            // Next free index in ___childNodes; it is shared by reference with SubBoardMenu so
            // indices stay unique across the whole tree.
            int child = 0;
            string str = "";
            if (isManager)
            {
                str = "\r\n<script type=\"text/javascript\">\r\n<!--\r\nvar ___childNodes = new Array();\r\n";
            }
            if (root == 0)
            {
                DataRow[] rowArray2 = kCache.Instance.searchRows(null, kCache.cacheTable.cacheClass, "", "Order ASC", 0, 0);
                for (int i = 0; i < rowArray2.Length; i++)
                {
                    DataRow row = rowArray2[i];
                    // The class being viewed, with no ForumID selected, is shown as plain text
                    // instead of a link.
                    if (((int)row["ClassID"] == ClassID) && (ForumID == 0))
                    {
                        str += "<a>" + this.ClassStr + row["ClassTitle"].ToString() + "</a><br />";
                    }
                    else
                    {
                        string pfn = ForumUrlManager.getNavigateUrl("?p=" + this.ClassPage + "&amp;ClassID=" + row["ClassID"]);
                        str += "<a href=\"" + pfn + "\">" + this.ClassStr + row["ClassTitle"].ToString() + "</a><br />";
                    }
                    DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=" + row["ClassID"].ToString(), "Order ASC", 0, 0);
                    for (int j = 0; j < rowArray.Length; j++)
                    {
                        DataRow dr = rowArray[j];
                        if (isManager)
                        {
                            string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + dr["BoardID"]);
                            // Top-level boards get their own index as pIndex. Their sub-boards
                            // receive child - 1, which after the increment is this board's index.
                            str = str + this.SubBoardNodeScript(child, navigateUrl, dr["BoardTitle"].ToString(), child, (int)dr["BoardID"]);
                            child++;
                        }
                        else if ((int)dr["BoardID"] == currentID)
                        {
                            str += "<a>" + this.ForumStr + dr["BoardTitle"].ToString() + "</a><br />";
                        }
                        else
                        {
                            string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + dr["BoardID"]);
                            str += "<a href=\"" + navigateUrl + "\">" + this.ForumStr + dr["BoardTitle"].ToString() + "</a><br />";
                        }
                        // Outside manager mode child never increments, so child - 1 is -1;
                        // parentno is only read in manager mode.
                        str = str + this.SubBoardMenu(currentID, 1, (int)dr["BoardID"], isManager, ref child, child - 1);
                    }
                }
            }
            else if (root < 0)
            {
                // A negative root is treated as a board ID, so its sub-boards are listed starting
                // at depth 1.
                str = str + this.SubBoardMenu(currentID, 1, -root, isManager, ref child, child);
            }
            else
            {
                DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=" + root.ToString(), "Order ASC", 0, 0);
                for (int j = 0; j < rowArray.Length; j++)
                {
                    DataRow dr = rowArray[j];
                    if (isManager)
                    {
                        string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + dr["BoardID"]);
                        str = str + this.SubBoardNodeScript(child, navigateUrl, dr["BoardTitle"].ToString(), child, (int)dr["BoardID"]);
                        child++;
                    }
                    else if ((int)dr["BoardID"] == currentID)
                    {
                        str += "<a>" + this.ForumStr + dr["BoardTitle"].ToString() + "</a><br />";
                    }
                    else
                    {
                        string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + dr["BoardID"]);
                        str += "<a href=\"" + navigateUrl + "\">" + this.ForumStr + dr["BoardTitle"].ToString() + "</a><br />";
                    }
                    str = str + this.SubBoardMenu(currentID, 1, (int)dr["BoardID"], isManager, ref child, child - 1);
                }
            }
            if (isManager)
            {
                // Closes the script block opened at the start; both steps depend on the same
                // isManager flag.
                str = str + "\r\n//-->\r\n</script>\r\n";
            }
            return str;
        }

        /// <summary>
        /// Recursively lists the sub-boards of the board whose ID is passed as ClassID, querying
        /// rows whose ClassID equals its negation. Child is the depth and BoardID the current board
        /// left unlinked. num is the shared next node index, and parentno is the index of the
        /// parent node. For example, a parent at index 0 gives its two sub-boards indices 1 and 2,
        /// each with pIndex 0.
        /// </summary>
        private string SubBoardMenu(int BoardID, int Child, int ClassID, bool isManager, ref int num, int parentno)
        {
            string str = "";
            string indent = "";
            // Depth 2 repeats ForumStrS twice, giving ForumStrL + ForumStrS + ForumStrS +
            // ForumStrR before the title.
            for (int i = 0; i < Child; i++)
            {
                indent = indent + this.ForumStrS;
            }
            DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=-" + ClassID.ToString(), "Order ASC", 0, 0);
            for (int j = 0; j < rowArray.Length; j++)
            {
                DataRow row = rowArray[j];
                if (isManager)
                {
                    string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + row["BoardID"]);
                    str = str + this.SubBoardNodeScript(num, navigateUrl, row["BoardTitle"].ToString(), parentno, (int)row["BoardID"]);
                    num++;
                }
                else if ((int)row["BoardID"] == BoardID)
                {
                    str += "<a>" + this.ForumStrL + indent + this.ForumStrR + row["BoardTitle"].ToString() + "</a><br />";
                }
                else
                {
                    string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + row["BoardID"]);
                    str += "<a href=\"" + navigateUrl + "\">" + this.ForumStrL + indent + this.ForumStrR + row["BoardTitle"].ToString() + "</a><br />";
                }
                // After the increment, num - 1 is this row's own index, so its children point back
                // to it. Each level adds one more indent step.
                str = str + this.SubBoardMenu(BoardID, Child + 1, (int)row["BoardID"], isManager, ref num, num - 1);
            }
            return str;
        }

        /// <summary>
        /// Fills in the display fields of one class row before it is bound. A negative ClassID
        /// stands for a board, so its title links to the forum page: -12 gives ForumID=12.
        /// </summary>
        private void FormatClass(ref ClassGroup myclass)
        {
            string classUrl = ForumUrlManager.getNavigateUrl("?p=" + this.ClassPage + "&amp;ClassID=" + myclass.ClassID);
            if (myclass.ClassID < 0)
            {
                classUrl = ForumUrlManager.getNavigateUrl("?p=" + this.texts[6] + "&amp;ForumID=" + myclass.ClassID.ToString().Replace("-", ""));
            }
            // Passing the negated ID makes CountSubBoards match rows whose ClassID equals this
            // class's ID, counting direct children only.
            myclass.ClassChildLevel1 = this.CountSubBoards(false, -myclass.ClassID);
            // Simple mode applies when the SimpleClass cookie is "1", or when the class defaults
            // to mode 1 and the NormalClass cookie is not "1". ForumGroup_Class_ItemCreated
            // repeats this test so the icon and the shown repeater agree.
            if ((kCookie.getValue("SimpleClass" + myclass.ClassID) == "1") || ((kCookie.getValue("NormalClass" + myclass.ClassID) != "1") && (myclass.ClassMode == 1)))
            {
                string[] link = new string[9];
                link[0] = "<a name=\"";
                // The anchor name replaces the minus sign so -12 becomes _12, and the link's
                // fragment uses the same name to return to this spot.
                link[1] = myclass.ClassID.ToString().Replace("-", "_");
                link[2] = "\" href=\"";
                // In simple mode the icon links to the NormalClass switch and uses TreeNode_Plus
                // from slot 3.
                link[3] = ForumUrlManager.getNavigateUrl(this.texts[22] + "NormalClass=" + myclass.ClassID + "#" + myclass.ClassID.ToString().Replace("-", "_"));
                link[4] = "\"><img src=\"";
                link[5] = this.texts[3];
                link[6] = "\" alt=\"";
                link[7] = this["Link_Normal"];
                link[8] = "\" /></a>";
                myclass.ClassModeLink = string.Concat(link);
                myclass.ClassModeNow = 1;
            }
            else
            {
                string[] link = new string[9];
                link[0] = "<a name=\"";
                link[1] = myclass.ClassID.ToString();
                link[2] = "\" href=\"";
                // In normal mode the icon links to the SimpleClass switch and uses
                // TreeNode_Nofollow from slot 4.
                link[3] = ForumUrlManager.getNavigateUrl(this.texts[22] + "SimpleClass=" + myclass.ClassID + "#" + myclass.ClassID);
                link[4] = "\"><img src=\"";
                link[5] = this.texts[4];
                link[6] = "\" alt=\"";
                link[7] = this["Link_Simple"];
                link[8] = "\" /></a>";
                myclass.ClassModeLink = string.Concat(link);
                myclass.ClassModeNow = 0;
            }
            // The plain title is saved before ClassTitle is overwritten with anchor markup below;
            // swapping these steps would store the markup in both fields.
            myclass.ClassTitleText = myclass.ClassTitle;
            string[] titleLink = new string[7];
            titleLink[0] = "<a href=\"";
            titleLink[1] = classUrl;
            titleLink[2] = "\"";
            // The class attribute is added only when ClassLinkCss is non-empty.
            titleLink[3] = (this.texts[10].Length > 0) ? (" class=\"" + this.texts[10] + "\"") : "";
            titleLink[4] = ">";
            titleLink[5] = myclass.ClassTitle;
            titleLink[6] = "</a>";
            myclass.ClassTitle = string.Concat(titleLink);

        }

        /// <summary>
        /// For each class item, shows one of the two nested repeaters and binds it to the forums of
        /// that class, hiding the other. A missing control is skipped. A control with that ID but
        /// of another type makes the cast throw InvalidCastException.
        /// </summary>
        protected void ForumGroup_Class_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            ClassGroup dataItem = (ClassGroup)e.Item.DataItem;
            // This instance is replaced by the FindControl result on every path and is never
            // bound.
            RepeaterPlus control = new RepeaterPlus();
            if ((kCookie.getValue("SimpleClass" + dataItem.ClassID) == "1") || ((kCookie.getValue("NormalClass" + dataItem.ClassID) != "1") && (dataItem.ClassMode == 1)))
            {
                control = (RepeaterPlus)e.Item.FindControl("ForumGroup_Forum");
                if (control != null)
                {
                    control.Visible = false;
                }
                control = (RepeaterPlus)e.Item.FindControl("ForumGroup_Forum_Simple");
                if (control != null)
                {
                    control.DataSource = ForumGroup_Forum_Source(dataItem.ClassID);
                    control.DataBind();
                }
            }
            else
            {
                control = (RepeaterPlus)e.Item.FindControl("ForumGroup_Forum_Simple");
                if (control != null)
                {
                    control.Visible = false;
                }
                control = (RepeaterPlus)e.Item.FindControl("ForumGroup_Forum");
                if (control != null)
                {
                    control.DataSource = ForumGroup_Forum_Source(dataItem.ClassID);
                    control.DataBind();
                }
            }
        }

        public bool ShowPopMenu
        {
            get
            {
                return this.showPopMenu;
            }
            set
            {
                this.showPopMenu = value;
            }
        }

        public string ForumPic_New
        {
            get
            {
                return this.texts[0];
            }
            set
            {
                this.texts[0] = value;
            }
        }

        public string ForumPic_NoNew
        {
            get
            {
                return this.texts[1];
            }
            set
            {
                this.texts[1] = value;
            }
        }

        public string ForumPic_Lock
        {
            get
            {
                return this.texts[2];
            }
            set
            {
                this.texts[2] = value;
            }
        }

        public string ForumLastPic_New
        {
            get
            {
                // This getter reads slot 15 while ForumLastPic_NoNew reads slot 14, the reverse of
                // the order used by ForumPic_New and ForumPic_NoNew.
                return this.texts[15];
            }
            set
            {
                this.texts[15] = value;
            }
        }

        public string ForumLastPic_NoNew
        {
            get
            {
                return this.texts[14];
            }
            set
            {
                this.texts[14] = value;
            }
        }

        public string Template
        {
            get
            {
                return this.texts[5];
            }
            set
            {
                this.texts[5] = value;
            }
        }

        public string ClassPage
        {
            get
            {
                return this.texts[16];
            }
            set
            {
                this.texts[16] = value;
            }
        }

        public string ForumPage
        {
            get
            {
                // Page value placed after ?p= in every board link built by BoardMenu, SubBoardMenu
                // and FormatClass.
                return this.texts[6];
            }
            set
            {
                this.texts[6] = value;
            }
        }

        public string UserPage
        {
            get
            {
                return this.texts[7];
            }
            set
            {
                this.texts[7] = value;
            }
        }

        public string SmsPage
        {
            get
            {
                return this.texts[8];
            }
            set
            {
                this.texts[8] = value;
            }
        }

        public string ThreadPage
        {
            get
            {
                return this.texts[9];
            }
            set
            {
                this.texts[9] = value;
            }
        }

        public string ClassLinkCss
        {
            get
            {
                // Used by FormatClass as the class attribute of class title links; an empty value
                // omits the attribute.
                return this.texts[10];
            }
            set
            {
                this.texts[10] = value;
            }
        }

        public string ForumLinkCss
        {
            get
            {
                return this.texts[11];
            }
            set
            {
                this.texts[11] = value;
            }
        }

        public string ForummasterLinkCss
        {
            get
            {
                return this.texts[12];
            }
            set
            {
                this.texts[12] = value;
            }
        }

        public string LastauthorLinkCss
        {
            get
            {
                return this.texts[13];
            }
            set
            {
                this.texts[13] = value;
            }
        }

        public string TreeNode_Plus
        {
            get
            {
                // Icon shown on a class in simple mode; clicking it switches that class to normal
                // mode.
                return this.texts[3];
            }
            set
            {
                this.texts[3] = value;
            }
        }

        public string TreeNode_Nofollow
        {
            get
            {
                // Icon shown on a class in normal mode; clicking it switches that class to simple
                // mode.
                return this.texts[4];
            }
            set
            {
                this.texts[4] = value;
            }
        }

        public string ClassStr
        {
            get
            {
                // Prefix written before each class title in the BoardMenu listing.
                return this.texts[17];
            }
            set
            {
                this.texts[17] = value;
            }
        }

        public string ForumStr
        {
            get
            {
                // Prefix written before each top-level board title in BoardMenu.
                return this.texts[18];
            }
            set
            {
                this.texts[18] = value;
            }
        }

        public string ForumStrL
        {
            get
            {
                // Opening part of a sub-board prefix, written once before the depth-repeated
                // ForumStrS.
                return this.texts[19];
            }
            set
            {
                this.texts[19] = value;
            }
        }

        public string ForumStrS
        {
            get
            {
                // Indent unit that SubBoardMenu repeats once per depth level.
                return this.texts[20];
            }
            set
            {
                this.texts[20] = value;
            }
        }

        public string ForumStrR
        {
            get
            {
                // Closing part of a sub-board prefix, written after the indent and directly before
                // the title.
                return this.texts[21];
            }
            set
            {
                this.texts[21] = value;
            }
        }
    }
}
