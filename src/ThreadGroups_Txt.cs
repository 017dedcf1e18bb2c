/*
 * Exports the thread list from ThreadGroupsModule.getData as a downloadable UTF-8 text file.
 * CreateChildControls gathers one line per row into sbb. OnUnload adds a forum heading and a
 * dashed underline in front, discards the page output and streams the text as an attachment.
 */
using ixdavan.BaseClasses;
using ixdavan.Components;
using ixdavan.Utility;
using System;
using System.Data;
using System.Text;
using System.Web.UI;

namespace ixdavan
{
    public class ThreadGroups_Txt : PageControl
    {
        private StringBuilder sbb = new StringBuilder();
        protected override void CreateChildControls()
        {
            DataTable aT = FunctionModules.ThreadGroupsModule.getData(this);
            kCode kc = new kCode();
            string aTitle = string.Empty;
            foreach (DataRow dRow in aT.Rows)
            {
                aTitle = kc.kbb_UnHTML(Global.ReplaceBadWord(kc.kbb_UBB(dRow["Topic"].ToString())));
                // Each line reads "topic - author (date)", where the date is the column value's
                // own ToString() form.
                sbb.Append("\r\n" + aTitle + " - " + dRow["Author"].ToString() + " (" + dRow["Adddate"].ToString() + ")");
            }
        }
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            kCode akc = new kCode();
            string atxt = "\r\nForum: " + akc.kbb_TXT(ForumTitle) + "\r\n-----------------------\r\n" + sbb.ToString();
            Context.Response.Clear();
            Context.Response.ContentType = "application/octet-stream";
            // With ForumID 7 the suggested file name is ThreadGroupsTxt7.txt.
            Context.Response.AddHeader("Content-Disposition", "attachment; filename=" + "ThreadGroupsTxt" + ForumID + ".txt");
            Context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            // The text is encoded to bytes here and written straight to OutputStream, instead of
            // going through Response.Write.
            byte[] abytes = new UTF8Encoding().GetBytes(atxt);
            Context.Response.OutputStream.Write(abytes, 0, abytes.Length);
            kItem.setValue(kItem.cacheItem.Cache_FLAG, true);

        }
    }
}
