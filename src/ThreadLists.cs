using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using ixdavan.Components;
using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.UrlManager;
using System.Collections.Specialized;

namespace ixdavan
{
    public partial class ThreadLists : PageControl
    {
        protected override void CreateChildControls()
        {
            if (ThreadID > 0)
            {
                base.CreateChildControls();
                doFormatString(ref t);
                Control cl = ControlLoader.LoadControl(t[0], Page);
                InitTemplate(cl);
                Controls.Add(cl);
            }
            else
            {
                Global._ERR_Page("<><><>" + this["IDErr"]);
            }
        }

        #region Public Propertys

        private string[] t = new string[] { "", "", "", "user", "sms", "thread", "post", "", "", "", "", "", "", "", "", "", "", "", "" };

        public string Template
        {
            get
            {
                return t[0];
            }
            set
            {
                t[0] = value;
            }
        }

        public string CssShow1
        {
            get
            {
                return t[1];
            }
            set
            {
                t[1] = value;
            }
        }

        public string CssShow2
        {
            get
            {
                return t[2];
            }
            set
            {
                t[2] = value;
            }
        }
        public string UserPage
        {
            get
            {
                return t[3];
            }
            set
            {
                t[3] = value;
            }
        }

        public string ThreadPage
        {
            get
            {
                return t[5];
            }
            set
            {
                t[5] = value;
            }
        }

        public string SmsPage
        {
            get
            {
                return t[4];
            }
            set
            {
                t[4] = value;
            }
        }

        public string PostPage
        {
            get
            {
                return t[6];
            }
            set
            {
                t[6] = value;
            }
        }
        public string AimPic
        {
            get
            {
                return t[10];
            }
            set
            {
                t[10] = value;
            }
        }

        public string YimPic
        {
            get
            {
                return t[11];
            }
            set
            {
                t[11] = value;
            }
        }

        public string MsnPic
        {
            get
            {
                return t[9];
            }
            set
            {
                t[9] = value;
            }
        }

        public string IcqPic
        {
            get
            {
                return t[8];
            }
            set
            {
                t[8] = value;
            }
        }

        public string QqPic
        {
            get
            {
                return t[7];
            }
            set
            {
                t[7] = value;
            }
        }

        public string WwwPic
        {
            get
            {
                return t[12];
            }
            set
            {
                t[12] = value;
            }
        }

        public string EmailPic
        {
            get
            {
                return t[13];
            }
            set
            {
                t[13] = value;
            }
        }
        public string OnlineMalePic
        {
            get
            {
                return t[14];
            }
            set
            {
                t[14] = value;
            }
        }

        public string OfflineMalePic
        {
            get
            {
                return t[15];
            }
            set
            {
                t[15] = value;
            }
        }

        public string OnlineFemalePic
        {
            get
            {
                return t[16];
            }
            set
            {
                t[16] = value;
            }
        }

        public string OfflineFemalePic
        {
            get
            {
                return t[17];
            }
            set
            {
                t[17] = value;
            }
        }

        private bool su = true;
        public bool ShowOnline
        {
            get
            {
                return su;
            }
            set
            {
                su = value;
            }
        }

        public string AuthorSignSplit
        {
            get
            {
                return t[18];
            }
            set
            {
                t[18] = value;
            }
        }
        #endregion

        private StringBuilder sbb = new StringBuilder();
        DataTable aBackupFileList = null;
        DataTable tThreadFileList = null;
        kCode kc = new kCode();
        private StringDictionary excludedFiles = new StringDictionary();
        private void RepeaterPlus1_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ThreadList thread = (ThreadList)e.Item.DataItem;
                thread.ThreadBody = kc.kbb_replaceAttachment(thread.ThreadBody, aBackupFileList);
                RepeaterPlus rpt = (RepeaterPlus)e.Item.FindControl("ThreadScore");
                if (rpt != null)
                {
                    rpt.DataSource = thread.ThreadScores;
                    rpt.DataBind();
                }
                Literal theOther1 = (Literal)e.Item.FindControl("NoAttUA");
                bool UserAllowDown = UserAllowDownUpfile;
                if (UserAllowDown == true)
                {
                    rpt = (RepeaterPlus)e.Item.FindControl("ThreadAttachment");
                    if (rpt != null && tThreadFileList != null)
                    {
                        DataView aPointSystem_PostP = tThreadFileList.DefaultView;
                        aPointSystem_PostP.RowFilter = string.Empty;
                        if (aPointSystem_PostP.Count > 0)
                        {
                            aPointSystem_PostP.RowFilter = "File_bbsID=" + thread.ThreadID;
                            string aExcluded = excludedFiles[thread.ThreadID.ToString()];
                            if (aExcluded != null)
                            {
                                aPointSystem_PostP.RowFilter = aPointSystem_PostP.RowFilter + " AND File_ID<>" + aExcluded.Replace(",", " AND File_ID<>");
                            }
                        }
                        rpt.DataSource = aPointSystem_PostP;
                        rpt.DataBind();
                    }
                    if (theOther1 != null)
                    {
                        theOther1.Visible = false;
                    }
                }
                else
                {
                    if (theOther1 != null)
                    {
                        theOther1.Visible = tThreadFileList.Select("File_bbsID=" + thread.ThreadID).Length > 0;
                    }
                }
            }
        }
    }
}
