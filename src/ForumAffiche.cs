/*
 * Renders the latest notice for one forum, or for a class when no forum is set, as a single HTML
 * literal. OnInit picks the board key. CreateChildControls looks that key up in a shared notice
 * cache, falls back to the newest row in the notice table or to a placeholder, and stores the
 * result in the cache for later requests. ShowType then selects one of four renderers. All four
 * share the same picture, link and date layout and differ only in the wrapper markup. The settings
 * in sformat must be set before CreateChildControls runs, since they feed both the placeholder
 * text and the links.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;

namespace ixdavan
{
    public class ForumAffiche : BaseClasses.ForumControlUI
    {
        /// <summary>
        /// The numeric values start at 1, and renderAffiche renders any unrecognised value as
        /// Normal.
        /// </summary>
        public enum SType { None = 1, Normal = 2, Fade = 3, Marquee = 4 }
        SType smode;
        public SType ShowType
        {
            get { return smode; }
            set { smode = value; }
        }
        /// <summary>
        /// Holds three string settings indexed by the fs enum: the notice page name, the picture
        /// URL and the text shown when the board has no notice.
        /// </summary>
        string[] sformat;
        public string NavPic
        {
            get { return sformat[(int)fs.picurl]; }
            set { sformat[(int)fs.picurl] = value; }
        }
        public string AffichePage
        {
            get { return sformat[(int)fs.affichepage]; }
            set { sformat[(int)fs.affichepage] = value; }
        }
        public string ShowDefault
        {
            get { return sformat[(int)fs.none]; }
            set { sformat[(int)fs.none] = value; }
        }
        /// <summary>
        /// Each member's value is its slot in sformat, so affichepage is 0, picurl 1 and none 2,
        /// matching the order of the constructor's array.
        /// </summary>
        enum fs { affichepage, picurl, none }
        int iForumID;
        public ForumAffiche()
        {
            smode = SType.Normal;
            // The defaults are a page name, no picture (an empty URL suppresses the img tag) and
            // the placeholder notice text.
            sformat = new string[] { "affiche" , "",  "当前没有公告"};
            iForumID = 0;
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A forum ID overrides the class: ForumID 0 with ClassID 3 gives board key -3, while
            // ForumID 7 gives 7 whatever the class.
            iForumID = -ClassID;
            if (ForumID != 0)
            {
                iForumID = ForumID;
            }
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Formatting runs before the settings are read, so the placeholder text and links
            // below use the formatted values.
            doFormatString(ref sformat);

            DataRow dr;
            Utility.kCache kc = Utility.kCache.Instance;
            dr = kc.searchRow(Utility.kCache.cacheTable.cacheAffiche, iForumID, "", "", false);
            if (dr == null)
            {
                string[] dp;

                // Takes only the notice with the highest AfficheID for the board and treats it as
                // the latest one.
                dp = Utility.SqlProvider.createInstance().query_single("SELECT TOP 1 Topic,Adddate,AfficheID FROM torralin_Affiche WHERE BoardID=@BoardID ORDER BY AfficheID DESC", new object[][] { new object[] { "@BoardID", (int)Utility.SqlType.Int, iForumID } }, "ixdavan_Affiche");

                if (dp.Length == 0)
                {
                    // With no notice, a placeholder is built with AfficheID 0 and the current time
                    // as its date; the renderers show AfficheID 0 as unlinked text.
                    dp = new string[] { sformat[(int)fs.none], Utility.Global.NowTimeCommon(), "0" };
                }
                else
                {
                    dp[1] = Utility.Global.CultureTimeSC(dp[1]);
                }

                dr = Utility.kCache.Instance[Utility.kCache.cacheTable.cacheAffiche].NewRow();
                dr["BoardID"] = iForumID;
                dr["AfficheID"] = int.Parse(dp[2]);
                dr["Topic"] = dp[0];
                dr["Adddate"] = DateTime.Parse(dp[1]);

                // The fallback or placeholder row is cached too, so a board without notices does
                // not repeat the query while that row stays cached.
                Utility.kCache.Instance.insertRow(Utility.kCache.cacheTable.cacheAffiche, dr, false);
            }
            this.Controls.Add(new LiteralControl(renderAffiche(dr)));
        }
        string renderAffiche(DataRow row)
        {
            string html = "";
            switch (smode)
            {
                case SType.None:
                    html = renderPlain(row);
                    break;
                case SType.Marquee:
                    html = renderMarquee(row);
                    break;
                case SType.Fade:
                    html = renderFade(row);
                    break;
                case SType.Normal:
                default:
                    html = renderNormal(row);
                    break;
            }

            return html;
        }
        private string renderPlain(DataRow row)
        {
            string[] parts = new string[5];

            parts[0] = (sformat[(int)fs.picurl].Length > 0 ? "<img src=\"" + sformat[(int)fs.picurl] + "\" alt=\"\" /> " : "");

            // The link carries the notice page, the board key and the notice ID, and topicHtml
            // HTML-encodes the topic whether it is linked or not.
            parts[1] = ((int)row["AfficheID"] != 0) ? "<a href=\"" + UrlManager.ForumUrlManager.getNavigateUrl("?p=" + sformat[(int)fs.affichepage] + "&amp;ForumID=" + iForumID + "&amp;AfficheID=" + row["AfficheID"]) + "\">" + topicHtml(row) + "</a>" : topicHtml(row);

            parts[2] = " (";

            parts[3] = row["Adddate"].ToString();

            parts[4] = ")";

            return String.Concat(parts);
        }
        private string renderNormal(DataRow row)
        {
            string[] parts = new string[6];

            parts[0] = "<div style=\"text-align: center;\">";

            parts[1] = (sformat[(int)fs.picurl].Length > 0 ? "<img src=\"" + sformat[(int)fs.picurl] + "\" alt=\"\" /> " : "");

            parts[2] = ((int)row["AfficheID"] != 0) ? "<a href=\"" + UrlManager.ForumUrlManager.getNavigateUrl("?p=" + sformat[(int)fs.affichepage] + "&amp;ForumID=" + iForumID + "&amp;AfficheID=" + row["AfficheID"]) + "\">" + topicHtml(row) + "</a>" : topicHtml(row);

            parts[3] = " (";

            parts[4] = row["Adddate"].ToString();

            parts[5] = ")</div>";

            return String.Concat(parts);
        }
        /// <summary>
        /// Emits a script tag for Fader.js, loaded from a configured folder, and sets arNews to a
        /// two-item array: the notice markup and an empty string. The elFader div is placed after
        /// the script and starts hidden.
        /// </summary>
        private string renderFade(DataRow row)
        {
            string html = "";
            html += "\r\n<div align=center>\r\n<script src=\"";

            html += Utility.Config.Instance.Const_String[40];

            html += "/Fader.js\" type=\"text/javascript\"></script>\r\n<script type=\"text/javascript\">\r\n<!--\r\nprefix=\"\";\r\narNews = [\"<acronym>";

            // Attributes use single quotes here because the markup sits inside a double-quoted
            // JavaScript string.
            html += (sformat[(int)fs.picurl].Length > 0 ? "<img src='" + sformat[(int)fs.picurl] + "' alt='' /> " : "");

            html += ((int)row["AfficheID"] != 0) ? "<a href='" + UrlManager.ForumUrlManager.getNavigateUrl("?p=" + sformat[(int)fs.affichepage] + "&amp;ForumID=" + iForumID + "&amp;AfficheID=" + row["AfficheID"]) + "'>" + HttpUtility.JavaScriptStringEncode(topicHtml(row)) + "</a>" : HttpUtility.JavaScriptStringEncode(topicHtml(row));

            html += " (";

            html += row["Adddate"].ToString();

            html += ")</acronym>\",\"\"]\r\n//-->\r\n</script>\r\n<div id=\"elFader\" style=\"visibility: hidden; position: relative; height: 16px;\"></div>\r\n</div>";
            return html;
        }
        private string renderMarquee(DataRow row)
        {
            string[] parts = new string[6];

            // Scrolling pauses while the pointer is over the notice and resumes when it leaves.
            parts[0] = "<marquee onmouseover=\"this.stop();\" onmouseout=\"this.start();\" scrollamount=\"3\">";

            parts[1] = (sformat[(int)fs.picurl].Length > 0 ? "<img src=\"" + sformat[(int)fs.picurl] + "\" alt=\"\" /> " : "");

            parts[2] = ((int)row["AfficheID"] != 0) ? "<a href=\"" + UrlManager.ForumUrlManager.getNavigateUrl("?p=" + sformat[(int)fs.affichepage] + "&amp;ForumID=" + iForumID + "&amp;AfficheID=" + row["AfficheID"]) + "\">" + topicHtml(row) + "</a>" : topicHtml(row);

            parts[3] = " (";

            parts[4] = row["Adddate"].ToString();

            parts[5] = ")</marquee>";

            return String.Concat(parts);
        }
        private string topicHtml(DataRow row)
        {
            return HttpUtility.HtmlEncode(row["Topic"].ToString());
        }
    }
}
