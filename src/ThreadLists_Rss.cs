/*
 * Builds an RSS 2.0 feed of the posts in one thread, replacing the page's normal output.
 * CreateChildControls appends one item per row of ThreadListsModule.getData to sbb. OnUnload then
 * writes the channel header, titled with the site string, forum title and thread topic, around
 * those items.
 */
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.UrlManager;
using ixdavan.Utility;
using System;
using System.Text;
using System.Web;

namespace ixdavan
{
    public class ThreadLists_Rss : PageControl
    {
        /// <summary>
        /// Value of the p query parameter in each item link.
        /// </summary>
        private string threadPage = "thread";

        public string ThreadPage
        {
            get { return threadPage; }
            set { threadPage = value; }
        }
        private StringBuilder sbb = new StringBuilder();
        protected override void CreateChildControls()
        {
            System.Data.DataTable aT = FunctionModules.ThreadListsModule.getData(this);
            kCode kc = new kCode();
            string aTitle = string.Empty;
            string hu = Global.GetHandlerUrl(false);
            foreach (System.Data.DataRow dRow in aT.Rows)
            {
                aTitle = kc.kbb_UnHTML(Global.ReplaceBadWord(kc.kbb_UBB(dRow["Topic"].ToString())));
                // Each link targets its own post: Global.Forum_URL receives the row ID along with
                // the thread, forum, flag, page-meta and post-table values and "&", and its result
                // follows "?p=" plus ThreadPage and "&".
                sbb.Append("\r\n  <item>\r\n    <title>" + Context.Server.HtmlEncode(aTitle) + "</title> \r\n    <link>" + Context.Server.HtmlEncode(hu + ForumUrlManager.getNavigateUrl("?p=" + ThreadPage + "&" + Global.Forum_URL((int)dRow["ID"], ThreadID, ForumID, ThreadFlag, PageMeta, ThreadPostTable, "&"))) + "</link> \r\n    <pubDate>" + ((DateTime)dRow["Adddate"]).ToString("r") + "</pubDate> \r\n    <description>To browse this information please click the headline.</description>\r\n  </item>");
            }
        }
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            kCode kc = new kCode();
            Context.Response.Clear();
            Context.Response.ContentType = "text/xml";
            // The thread topic goes through kbb_UBB and then kbb_UnHTML, like the item titles, and
            // the three title parts are joined with "-" before HtmlEncode.
            Context.Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<rss version=\"2.0\">\r\n<channel>\r\n  <title>" + Context.Server.HtmlEncode(Config.Instance.Const_String[3] + "-" + kc.kbb_UnHTML(ForumTitle) + "-" + kc.kbb_UnHTML(kc.kbb_UBB(ThreadTopic))) + "</title> \r\n  <link>" + Context.Server.HtmlEncode(Global.GetOriginalUrl().ToString()) + "</link> \r\n  <language>" + Context.Server.HtmlEncode(kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()) + "</language> \r\n  <description>" + Context.Server.HtmlEncode(Config.Instance.Const_String[3]) + "</description> \r\n  <webMaster>" + Context.Server.HtmlEncode(Config.Instance.Const_String[13]) + "</webMaster>" + sbb.ToString() + "\r\n</channel>\r\n</rss>");
            kItem.setValue(kItem.cacheItem.Cache_FLAG, true);
        }
    }
}
