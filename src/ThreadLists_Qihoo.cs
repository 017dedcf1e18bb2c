/*
 * Produces a BBSData XML document describing one thread and its posts, replacing the page's normal
 * output. CreateChildControls turns each row from ThreadListsModule.getData into a Post element,
 * using getText for subject and body, and collects them in sbb. OnUnload writes a header carrying
 * the highest ThreadID in the torralin_Thread table. It then writes either the forum info, thread
 * status and collected posts, or, when no posts were collected, a status with Access false.
 */
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.UrlManager;
using ixdavan.Utility;
using System;
using System.Text;
using System.Web;

namespace ixdavan
{
    public class ThreadLists_Qihoo : PageControl
    {
        /// <summary>
        /// Slot 0 is the p value for thread links, slot 1 for forum links.
        /// </summary>
        private string[] texts = new string[] { "thread", "forum" };

        public string ThreadPage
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

        public string ForumPage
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

        private StringBuilder sbb = new StringBuilder();
        protected override void CreateChildControls()
        {
            // One database instance and one kCode object are reused by getText for every row.
            Sql dbEngine = SqlProvider.createInstance();
            kCode kBB = new kCode();
            foreach (System.Data.DataRow rows in ThreadListsModule.getData(this).Rows)
            {
                string[] text = ThreadListsModule.getText(this, rows, dbEngine, kBB);
                // Times are seconds since the Unix epoch and may carry a fraction, since
                // TotalSeconds is a double; an Adddate one day after the epoch gives 86400.
                // Author, subject and body are wrapped in CDATA sections.
                sbb.Append("\r\n      <Post>\r\n        <Author><![CDATA[" + rows["Author"] + "]]></Author>\r\n        <PostTime>" + ((DateTime)rows["Adddate"] - DateTime.Parse("1970-1-1 0:0:0")).TotalSeconds + "</PostTime>\r\n        <Subject><![CDATA[" + text[0] + "]]></Subject>\r\n        <Body><![CDATA[" + text[1] + "]]></Body>\r\n      </Post>");
            }
        }
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            int lastid = 0;
            // Any exception from the query, the indexing or int.Parse is swallowed, and LastTid
            // stays 0.
            try { lastid = int.Parse(SqlProvider.createInstance().query_single("SELECT MAX(ThreadID) FROM torralin_Thread", string.Empty, new object[0][])[0]); }
            catch { }
            string hu = Global.GetHandlerUrl(false);
            Context.Response.Clear();
            Context.Response.ContentType = "text/xml";
            Context.Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n  <BBSData>\r\n    <LastTid>" + lastid + "</LastTid>\r\n    <Version>torralin " + Context.Server.HtmlEncode(Config.Instance.Const_String[4] + "(" + Config.Instance.Const_String[29] + ")") + "</Version>\r\n    <Frequency>86400</Frequency>\r\n    <Concurrent>10</Concurrent>\r\n    <BBSName><![CDATA[" + Config.Instance.Const_String[3] + "]]></BBSName>\r\n    <BBSURL><![CDATA[" + hu + "]]></BBSURL>");
            // An empty sbb means no post rows came back, which is reported as Access false with no
            // channel, thread or page data.
            if (sbb.Length > 0)
            {
                // ReplyTime and PostTime pass the thread's dates through Global.CultureTimeT
                // before taking epoch seconds. Sticky prints True or False from ThreadTopMode > 0,
                // because string concatenation uses bool.ToString.
                Context.Response.Write("\r\n    <ChannelInfo>\r\n      <ForumName><![CDATA[" + ForumTitle + "]]></ForumName>\r\n      <ForumUrl><![CDATA[" + hu + ForumUrlManager.getNavigateUrl("?p=" + ForumPage + "&ForumID=" + ForumID) + "]]></ForumUrl>\r\n      <ForumType></ForumType>\r\n      <Language>UTF8</Language>\r\n      <ForumID>" + ForumID + "</ForumID>\r\n    </ChannelInfo>\r\n    <StatusElement>\r\n      <Link><![CDATA[" + hu + ForumUrlManager.getNavigateUrl("?p=" + ThreadPage + "&ThreadID=" + ThreadID + "") + "]]></Link>\r\n      <ReplyTime>" + (Global.CultureTimeT(ThreadLastreDate) - DateTime.Parse("1970-1-1 0:0:0")).TotalSeconds + "</ReplyTime>\r\n      <PostTime>" + (Global.CultureTimeT(ThreadAdddate) - DateTime.Parse("1970-1-1 0:0:0")).TotalSeconds + "</PostTime>\r\n      <ReplyNum>" + ThreadRecount + "</ReplyNum>\r\n      <ViewNum>" + ThreadReads + "</ViewNum>\r\n      <Sticky>" + (ThreadTopMode > 0) + "</Sticky>\r\n      <Digest>" + ThreadIsFav + "</Digest>\r\n      <Deleted>false</Deleted>\r\n      <Locked>" + ThreadIsLock + "</Locked>\r\n      <Access>true</Access>\r\n    </StatusElement>\r\n    <PageInfo>\r\n");
                Context.Response.Write(sbb.ToString());
                Context.Response.Write("\r\n    </PageInfo>\r\n");
            }
            else
            {
                Context.Response.Write("\r\n    <StatusElement>\r\n       <Deleted>false</Deleted>\r\n       <Access>false</Access>\r\n    </StatusElement>\r\n");
            }
            Context.Response.Write("\r\n  </BBSData>\r\n");
            kItem.setValue(kItem.cacheItem.Cache_FLAG, true);
        }
    }
}
