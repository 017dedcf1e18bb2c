/*
 * Renders the posts of one thread through a user control loaded from the Template path, and fills
 * in per-post details while its repeater binds. CreateChildControls rejects a ThreadID that is not
 * positive by sending the IDErr text to Global._ERR_Page. Otherwise it lets doFormatString rework
 * the texts settings and loads texts[0] as the template. The string properties are views onto
 * slots of the single texts array. The item-bound handler uses the file tables and excludedFiles
 * to attach score and attachment lists to each post.
 */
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
                // texts is passed by reference, so doFormatString may change or replace entries,
                // including texts[0], before the template is loaded from it.
                doFormatString(ref texts);
                Control cl = ControlLoader.LoadControl(texts[0], Page);
                InitTemplate(cl);
                Controls.Add(cl);
            }
            else
            {
                // Any ThreadID of zero or below ends here, and no template is loaded.
                Global._ERR_Page("<><><>" + this["IDErr"]);
            }
        }

        #region Public Propertys

        /// <summary>
        /// Slots: 0 template, 1 and 2 CSS names, 3 user page, 4 SMS page, 5 thread page, 6 post
        /// page, 7 to 13 contact icons (Qq, Icq, Msn, Aim, Yim, Www, Email), 14 to 17
        /// online/offline male/female icons, 18 AuthorSignSplit. Only slots 3 to 6 have non-empty
        /// defaults, and the properties below do not follow slot order, so check the index when
        /// adding one.
        /// </summary>
        private string[] texts = new string[] { "", "", "", "user", "sms", "thread", "post", "", "", "", "", "", "", "", "", "", "", "", "" };

        public string Template
        {
            get
            {
                return texts[0];
            }
            set
            {
                texts[0] = value;
            }
        }

        public string CssShow1
        {
            get
            {
                return texts[1];
            }
            set
            {
                texts[1] = value;
            }
        }

        public string CssShow2
        {
            get
            {
                return texts[2];
            }
            set
            {
                texts[2] = value;
            }
        }
        public string UserPage
        {
            get
            {
                return texts[3];
            }
            set
            {
                texts[3] = value;
            }
        }

        public string ThreadPage
        {
            get
            {
                return texts[5];
            }
            set
            {
                texts[5] = value;
            }
        }

        public string SmsPage
        {
            get
            {
                return texts[4];
            }
            set
            {
                texts[4] = value;
            }
        }

        public string PostPage
        {
            get
            {
                return texts[6];
            }
            set
            {
                texts[6] = value;
            }
        }
        public string AimPic
        {
            get
            {
                return texts[10];
            }
            set
            {
                texts[10] = value;
            }
        }

        public string YimPic
        {
            get
            {
                return texts[11];
            }
            set
            {
                texts[11] = value;
            }
        }

        public string MsnPic
        {
            get
            {
                return texts[9];
            }
            set
            {
                texts[9] = value;
            }
        }

        public string IcqPic
        {
            get
            {
                return texts[8];
            }
            set
            {
                texts[8] = value;
            }
        }

        public string QqPic
        {
            get
            {
                return texts[7];
            }
            set
            {
                texts[7] = value;
            }
        }

        public string WwwPic
        {
            get
            {
                return texts[12];
            }
            set
            {
                texts[12] = value;
            }
        }

        public string EmailPic
        {
            get
            {
                return texts[13];
            }
            set
            {
                texts[13] = value;
            }
        }
        public string OnlineMalePic
        {
            get
            {
                return texts[14];
            }
            set
            {
                texts[14] = value;
            }
        }

        public string OfflineMalePic
        {
            get
            {
                return texts[15];
            }
            set
            {
                texts[15] = value;
            }
        }

        public string OnlineFemalePic
        {
            get
            {
                return texts[16];
            }
            set
            {
                texts[16] = value;
            }
        }

        public string OfflineFemalePic
        {
            get
            {
                return texts[17];
            }
            set
            {
                texts[17] = value;
            }
        }

        /// <summary>
        /// Kept outside texts, so doFormatString never receives it.
        /// </summary>
        private bool showOnline = true;
        public bool ShowOnline
        {
            get
            {
                return showOnline;
            }
            set
            {
                showOnline = value;
            }
        }

        public string AuthorSignSplit
        {
            get
            {
                return texts[18];
            }
            set
            {
                texts[18] = value;
            }
        }
        #endregion

        /// <summary>
        /// Passed to kbb_replaceAttachment together with every post body.
        /// </summary>
        DataTable aBackupFileList = null;
        /// <summary>
        /// Attachment rows with File_bbsID and File_ID columns; its DefaultView is refiltered for
        /// each bound item.
        /// </summary>
        DataTable tThreadFileList = null;
        kCode kc = new kCode();
        /// <summary>
        /// Maps a ThreadID string to a comma-separated list of File_ID values hidden from that
        /// post's attachment list, for example "12,15".
        /// </summary>
        private StringDictionary excludedFiles = new StringDictionary();
        private void RepeaterPlus1_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no ThreadList and are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ThreadList thread = (ThreadList)e.Item.DataItem;
                thread.ThreadBody = kc.kbb_replaceAttachment(thread.ThreadBody, aBackupFileList);
                // The ThreadScore and ThreadAttachment repeaters are optional in the template, so
                // each lookup is null-checked.
                RepeaterPlus rpt = (RepeaterPlus)e.Item.FindControl("ThreadScore");
                if (rpt != null)
                {
                    rpt.DataSource = thread.ThreadScores;
                    rpt.DataBind();
                }
                Literal noAttachmentUA = (Literal)e.Item.FindControl("NoAttUA");
                if (UserAllowDownUpfile)
                {
                    rpt = (RepeaterPlus)e.Item.FindControl("ThreadAttachment");
                    if (rpt != null && tThreadFileList != null)
                    {
                        DataView files = tThreadFileList.DefaultView;
                        // DefaultView is one shared view, so the previous item's filter is cleared
                        // first; without this, the Count check would see only the previous post's
                        // files.
                        files.RowFilter = string.Empty;
                        if (files.Count > 0)
                        {
                            // Example: ThreadID 42 with excluded "12,15" gives File_bbsID=42 AND
                            // File_ID<>12 AND File_ID<>15. When the table has no rows, the filter
                            // stays empty and an empty view is bound.
                            files.RowFilter = "File_bbsID=" + thread.ThreadID;
                            string aExcluded = excludedFiles[thread.ThreadID.ToString()];
                            if (aExcluded != null)
                            {
                                files.RowFilter = files.RowFilter + " AND File_ID<>" + aExcluded.Replace(",", " AND File_ID<>");
                            }
                        }
                        rpt.DataSource = files;
                        rpt.DataBind();
                    }
                    if (noAttachmentUA != null)
                    {
                        // Users allowed to download get the list itself, so the notice literal is
                        // hidden.
                        noAttachmentUA.Visible = false;
                    }
                }
                else
                {
                    if (noAttachmentUA != null)
                    {
                        // For users without download rights, the notice shows only when the post
                        // has at least one file row.
                        noAttachmentUA.Visible = tThreadFileList.Select("File_bbsID=" + thread.ThreadID).Length > 0;
                    }
                }
            }
        }
    }
}
