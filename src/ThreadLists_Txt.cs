/*
 * Exports a forum thread's posts as a downloadable UTF-8 text file. CreateChildControls reads the
 * rows from getData and appends each post to outputText. OnUnload then prepends a forum and topic
 * header and replaces the response with the result as an attachment. The two steps share
 * outputText, so child creation must run before unload for any posts to appear.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using ixdavan.BaseClasses;
using ixdavan.Utility;
using static ixdavan.FunctionModules.ThreadListsModule;
using static ixdavan.Utility.Global;
using static ixdavan.Utility.kItem;
using static ixdavan.Utility.SqlProvider;

namespace ixdavan
{
	// 主題內容列表
	public class ThreadLists_Txt : ixdavan.BaseClasses.PageControl
	{
		/// <summary>
		/// Filled row by row in CreateChildControls and read once in OnUnload.
		/// </summary>
		System.Text.StringBuilder outputText = new System.Text.StringBuilder();

		protected override void CreateChildControls()
		{
			{
				Sql dbEngine = createInstance();
				kCode kBB = new kCode();
				getAtts(this);
				DataTable rs = getData(this);
				string Title, Body;
				Title = Body = string.Empty;
				DataRow rows;
				for (int i = 0; i < rs.Rows.Count; i++)
				{
					rows = rs.Rows[i];
					{
						// getText returns the title at index 0 and the body at index 1.
						string[] text = getText(this, rows, dbEngine, kBB);
						Title = text[0];
						Body = text[1];
						// Each post becomes a blank line, then "Author - Adddate", a Title line,
						// the body and a dashed separator.
						string[] ttps = {
							 "\r\n",
							 rows["Author"].ToString(),
							 " - ",
							 rows["Adddate"].ToString(),
							 "\r\nTitle: ",
							 Title,
							 "\r\n\r\n",
							 Body,
							 "\r\n\r\n----------------------------------------"
						};
						outputText.Append(string.Concat(ttps));
					}
				}
			}
		}


		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);
			kCode kBB = new kCode();
			string str = string.Concat(new string[] {
				 "\r\nForum: ",
				  kBB.kbb_TXT(this.ForumTitle),
				  "\r\nTopic: ",
				  kBB.kbb_TXT(this.ThreadTopic),
				  "\r\n-----------------------\r\n",
				  outputText.ToString()
			});
			// Clearing drops any buffered page output, so the attachment holds only the header and
			// the posts.
			this.Context.Response.Clear();
			this.Context.Response.ContentType = "application/octet-stream";
			this.Context.Response.ContentEncoding = System.Text.Encoding.UTF8;
			this.Context.Response.AddHeader("Content-Disposition", "attachment; filename=" + "ThreadListsTxt" + this.ThreadID + ".txt");
			System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
			// These bytes go straight to the output stream, so ContentEncoding above does not
			// re-encode them.
			byte[] buff = utf8.GetBytes(str);
			this.Context.Response.OutputStream.Write(buff, 0, buff.Length);
			setValue(cacheItem.Cache_FLAG, true);
		}
	}
}
