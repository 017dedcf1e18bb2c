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
        private bool mu = true;
        private string[] mv = new string[] {
            "", "", "", "", "", "", "forum", "user", "sms", "thread", "", "", "", "", "", "", "forum", "╋", "　├", "　", "︱", "├", "?"
         };
        private Sql mw = SqlProvider.createInstance();

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.doFormatString(ref this.mv);
            if (!base.UserAllowViewForum)
            {
                Global._ERR_Page("<><><>" + this["UAErr"]);
            }
            Control control = ControlLoader.LoadControl(this.mv[5], this.Page);
            this.nb(control);
            this.Controls.Add(control);
        }

        private int mx(bool me, int ClassID)
        {
            int num = 0;
            DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0);
            for (int i = 0; i < rowArray.Length; i++)
            {
                DataRow row = rowArray[i];
                if ((int)row[1] == -ClassID)
                {
                    num = num + 1;
                    if (me)
                    {
                        num = num + this.mx(me, (int)row[0]);
                    }
                }
            }
            return num;
        }

        private string my(int UserID, string pfn, string title, int Child, int ForumID)
        {
            string[] strArray1 = new string[15];
            strArray1[0] = "\r\nvar ___childNode = new Object();\r\n___childNode.pIndex = ";
            strArray1[2] = ";\r\n___childNode.link = '";
            strArray1[4] = "';\r\n___childNode.title = '";
            strArray1[6] = "';\r\n___childNode.forumId = ";
            strArray1[8] = ";\r\n___childNodes[";
            strArray1[10] = "] = ___childNode;\r\n";
            string[] textArray2 = strArray1;
            textArray2[1] = Child.ToString();
            string[] textArray3 = textArray2;
            textArray3[3] = pfn.Replace("'", @"\'");
            string[] textArray4 = textArray3;
            textArray4[5] = title.Replace("'", @"\'");
            string[] textArray5 = textArray4;
            textArray5[7] = ForumID.ToString();
            string[] textArray6 = textArray5;
            textArray6[9] = UserID.ToString();
            string[] textArray1 = textArray6;
            return string.Concat(textArray1);

        }

        private string mz(int myclass, int root, bool isManager)
        {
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
                    if (((int)row["ClassID"] == ClassID) && (ForumID == 0))
                    {
                        string[] textArray1 = new string[] { str, "<a>", this.ClassStr, row["ClassTitle"].ToString(), "</a><br />" };
                        str = string.Concat(textArray1);
                    }
                    else
                    {
                        string pfn = ForumUrlManager.getNavigateUrl("?p=" + this.ClassPage + "&amp;ClassID=" + row["ClassID"]);
                        string[] textArray2 = new string[] { str, "<a href=\"", pfn, "\">", this.ClassStr, row["ClassTitle"].ToString(), "</a><br />" };
                        str = string.Concat(textArray2);
                    }
                    DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=" + row["ClassID"].ToString(), "Order ASC", 0, 0);
                    for (int j = 0; j < rowArray.Length; j++)
                    {
                        DataRow dr = rowArray[j];
                        if (isManager)
                        {
                            string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + dr["BoardID"]);
                            str = str + this.my(child, navigateUrl, dr["BoardTitle"].ToString(), child, (int)dr["BoardID"]);
                            child++;
                        }
                        else if ((int)dr["BoardID"] == myclass)
                        {
                            string[] textArray3 = new string[] { str, "<a>", this.ForumStr, dr["BoardTitle"].ToString(), "</a><br />" };
                            str = string.Concat(textArray3);
                        }
                        else
                        {
                            string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + dr["BoardID"]);
                            string[] textArray4 = new string[] { str, "<a href=\"", navigateUrl, "\">", this.ForumStr, dr["BoardTitle"].ToString(), "</a><br />" };
                            str = string.Concat(textArray4);
                        }
                        str = str + this.na(myclass, 1, (int)dr["BoardID"], isManager, ref child, child - 1);
                    }
                }
            }
            else if (root < 0)
            {
                str = str + this.na(myclass, 1, -root, isManager, ref child, child);
            }
            else
            {
                DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=" + root.ToString(), "Order ASC", 0, 0);
                for (int j = 0; j < rowArray.Length; j++)
                {
                    DataRow dr = rowArray[j];
                    if (isManager)
                    {
                        string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + dr["BoardID"]);
                        str = str + this.my(child, navigateUrl, dr["BoardTitle"].ToString(), child, (int)dr["BoardID"]);
                        child++;
                    }
                    else if ((int)dr["BoardID"] == myclass)
                    {
                        string[] textArray5 = new string[] { str, "<a>", this.ForumStr, dr["BoardTitle"].ToString(), "</a><br />" };
                        str = string.Concat(textArray5);
                    }
                    else
                    {
                        string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + dr["BoardID"]);
                        string[] textArray6 = new string[] { str, "<a href=\"", navigateUrl, "\">", this.ForumStr, dr["BoardTitle"].ToString(), "</a><br />" };
                        str = string.Concat(textArray6);
                    }
                    str = str + this.na(myclass, 1, (int)dr["BoardID"], isManager, ref child, child - 1);
                }
            }
            if (isManager)
            {
                str = str + "\r\n//-->\r\n</script>\r\n";
            }
            return str;
        }

        private string na(int BoardID, int Child, int ClassID, bool isManager, ref int num, int parentno)
        {
            string str = "";
            string str2 = "";
            for (int i = 0; i < Child; i++)
            {
                str2 = str2 + this.ForumStrS;
            }
            DataRow[] rowArray = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "ClassID=-" + ClassID.ToString(), "Order ASC", 0, 0);
            for (int j = 0; j < rowArray.Length; j++)
            {
                DataRow row = rowArray[j];
                if (isManager)
                {
                    string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + row["BoardID"]);
                    str = str + this.my(num, navigateUrl, row["BoardTitle"].ToString(), parentno, (int)row["BoardID"]);
                    num++;
                }
                else if ((int)row["BoardID"] == BoardID)
                {
                    string[] textArray1 = new string[] { str, "<a>", this.ForumStrL, str2, this.ForumStrR, row["BoardTitle"].ToString(), "</a><br />" };
                    str = string.Concat(textArray1);
                }
                else
                {
                    string navigateUrl = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + row["BoardID"]);
                    string[] textArray2 = new string[] { str, "<a href=\"", navigateUrl, "\">", this.ForumStrL, str2, this.ForumStrR, row["BoardTitle"].ToString(), "</a><br />" };
                    str = string.Concat(textArray2);
                }
                str = str + this.na(BoardID, Child + 1, (int)row["BoardID"], isManager, ref num, num - 1);
            }
            return str;
        }

        private void nc(ref ClassGroup myclass)
        {
            string str2 = ForumUrlManager.getNavigateUrl("?p=" + this.ClassPage + "&amp;ClassID=" + myclass.ClassID);
            if (myclass.ClassID < 0)
            {
                str2 = ForumUrlManager.getNavigateUrl("?p=" + this.mv[6] + "&amp;ForumID=" + myclass.ClassID.ToString().Replace("-", ""));
            }
            myclass.ClassChildLevel1 = this.mx(false, -myclass.ClassID);
            if ((kCookie.getValue("SimpleClass" + myclass.ClassID) == "1") || ((kCookie.getValue("NormalClass" + myclass.ClassID) != "1") && (myclass.ClassMode == 1)))
            {
                string[] textArray1 = new string[9];
                textArray1[0] = "<a name=\"";
                textArray1[1] = myclass.ClassID.ToString().Replace("-", "_");
                textArray1[2] = "\" href=\"";
                textArray1[3] = ForumUrlManager.getNavigateUrl(this.mv[22] + "NormalClass=" + myclass.ClassID + "#" + myclass.ClassID.ToString().Replace("-", "_"));
                textArray1[4] = "\"><img src=\"";
                textArray1[5] = this.mv[3];
                textArray1[6] = "\" alt=\"";
                textArray1[7] = this["Link_Normal"];
                textArray1[8] = "\" /></a>";
                myclass.ClassModeLink = string.Concat(textArray1);
                myclass.ClassModeNow = 1;
            }
            else
            {
                string[] textArray2 = new string[9];
                textArray2[0] = "<a name=\"";
                textArray2[1] = myclass.ClassID.ToString();
                textArray2[2] = "\" href=\"";
                textArray2[3] = ForumUrlManager.getNavigateUrl(this.mv[22] + "SimpleClass=" + myclass.ClassID + "#" + myclass.ClassID);
                textArray2[4] = "\"><img src=\"";
                textArray2[5] = this.mv[4];
                textArray2[6] = "\" alt=\"";
                textArray2[7] = this["Link_Simple"];
                textArray2[8] = "\" /></a>";
                myclass.ClassModeLink = string.Concat(textArray2);
                myclass.ClassModeNow = 0;
            }
            myclass.ClassTitleText = myclass.ClassTitle;
            string[] textArray4 = new string[7];
            textArray4[0] = "<a href=\"";
            textArray4[1] = str2;
            textArray4[2] = "\"";
            textArray4[3] = (this.mv[10].Length > 0) ? (" class=\"" + this.mv[10] + "\"") : "";
            textArray4[4] = ">";
            textArray4[5] = myclass.ClassTitle;
            textArray4[6] = "</a>";
            myclass.ClassTitle = string.Concat(textArray4);

        }

        protected void ForumGroup_Class_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            ClassGroup dataItem = (ClassGroup)e.Item.DataItem;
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
                return this.mu;
            }
            set
            {
                this.mu = value;
            }
        }

        public string ForumPic_New
        {
            get
            {
                return this.mv[0];
            }
            set
            {
                this.mv[0] = value;
            }
        }

        public string ForumPic_NoNew
        {
            get
            {
                return this.mv[1];
            }
            set
            {
                this.mv[1] = value;
            }
        }

        public string ForumPic_Lock
        {
            get
            {
                return this.mv[2];
            }
            set
            {
                this.mv[2] = value;
            }
        }

        public string ForumLastPic_New
        {
            get
            {
                return this.mv[15];
            }
            set
            {
                this.mv[15] = value;
            }
        }

        public string ForumLastPic_NoNew
        {
            get
            {
                return this.mv[14];
            }
            set
            {
                this.mv[14] = value;
            }
        }

        public string Template
        {
            get
            {
                return this.mv[5];
            }
            set
            {
                this.mv[5] = value;
            }
        }

        public string ClassPage
        {
            get
            {
                return this.mv[16];
            }
            set
            {
                this.mv[16] = value;
            }
        }

        public string ForumPage
        {
            get
            {
                return this.mv[6];
            }
            set
            {
                this.mv[6] = value;
            }
        }

        public string UserPage
        {
            get
            {
                return this.mv[7];
            }
            set
            {
                this.mv[7] = value;
            }
        }

        public string SmsPage
        {
            get
            {
                return this.mv[8];
            }
            set
            {
                this.mv[8] = value;
            }
        }

        public string ThreadPage
        {
            get
            {
                return this.mv[9];
            }
            set
            {
                this.mv[9] = value;
            }
        }

        public string ClassLinkCss
        {
            get
            {
                return this.mv[10];
            }
            set
            {
                this.mv[10] = value;
            }
        }

        public string ForumLinkCss
        {
            get
            {
                return this.mv[11];
            }
            set
            {
                this.mv[11] = value;
            }
        }

        public string ForummasterLinkCss
        {
            get
            {
                return this.mv[12];
            }
            set
            {
                this.mv[12] = value;
            }
        }

        public string LastauthorLinkCss
        {
            get
            {
                return this.mv[13];
            }
            set
            {
                this.mv[13] = value;
            }
        }

        public string TreeNode_Plus
        {
            get
            {
                return this.mv[3];
            }
            set
            {
                this.mv[3] = value;
            }
        }

        public string TreeNode_Nofollow
        {
            get
            {
                return this.mv[4];
            }
            set
            {
                this.mv[4] = value;
            }
        }

        public string ClassStr
        {
            get
            {
                return this.mv[17];
            }
            set
            {
                this.mv[17] = value;
            }
        }

        public string ForumStr
        {
            get
            {
                return this.mv[18];
            }
            set
            {
                this.mv[18] = value;
            }
        }

        public string ForumStrL
        {
            get
            {
                return this.mv[19];
            }
            set
            {
                this.mv[19] = value;
            }
        }

        public string ForumStrS
        {
            get
            {
                return this.mv[20];
            }
            set
            {
                this.mv[20] = value;
            }
        }

        public string ForumStrR
        {
            get
            {
                return this.mv[21];
            }
            set
            {
                this.mv[21] = value;
            }
        }
    }
}
