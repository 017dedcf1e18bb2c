/*
 * Drives a forum page that handles a new thread, a vote, a reply, a quoted reply or an edit of an
 * existing post. OnInit reads the Vote, Edit and Quote query-string flags and FC into the fields
 * isVote, editPostID, quotePostID and threadID. On a postback into an existing thread it also
 * works out nextFloor and topicControl. It then runs the permission checks and wires up the submit
 * and attachment-list events. OnLoad fills the form from FC on the first request and rebinds the
 * attachment list while editing, and the remaining helpers validate input, compute the audit lock
 * and vote strings, and track thumbImage.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.Components;
using ixdavan.Utility;


namespace ixdavan
{
	public partial class ForumPost : BaseClasses.BASE
	{
		protected ForumEmot Post_Emot = new ForumEmot();
        protected HtmlEditor Post_Body = new HtmlEditor();
		protected TextBox Post_Topic = new TextBox();
		protected DropDownList Post_Topic_Css = new DropDownList();
		protected Button Post_Submit = new Button();
		protected RadioButtonList Post_Flag_Replay = new RadioButtonList();
		protected CheckBox Post_Flag_Showsign = new CheckBox();
		protected CheckBox Post_Flag_UpBodyFile = new CheckBox();
		protected TextBox VerifyNum = new TextBox();
		protected DropDownList Post_Category = new DropDownList();
		protected DataList Post_Attachment = new DataList();
		protected DropDownList Post_Imgthumb = new DropDownList();
		protected PlaceHolder Post_Vote = new PlaceHolder();
		protected TextBox Post_Vote_Topic = new TextBox();
		protected DropDownList Post_Vote_Timeout = new DropDownList();
		protected RadioButtonList Post_Vote_Type = new RadioButtonList();
		protected TextBox Post_Vote_Body = new TextBox();
		protected Literal ForumPage = new Literal();
		protected Literal ThreadPage = new Literal();
		protected Literal ShowMode = new Literal();
        /// <summary>
        /// One instance serves every query on the page, including the transaction opened while
        /// deleting an attachment.
        /// </summary>
        private Sql db = SqlProvider.createInstance();
        private kCode ubbCode = new kCode();
        /// <summary>
        /// Taken from the first entry of FC.ThreadFlag, and only on a postback into an existing
        /// thread; otherwise it stays 0.
        /// </summary>
        private int topicPostID = 0;
        /// <summary>
        /// Set to FC.bbsID only when Edit=1 and the post lies in a thread; a nonzero value turns on
        /// the edit permission check and the attachment list.
        /// </summary>
        private int editPostID = 0;
        /// <summary>
        /// Set only when Quote=1 and both FC.bbsID and threadID are positive; a nonzero value makes
        /// LoadData prefill the body with a quote block.
        /// </summary>
        private int quotePostID = 0;
        private int threadID = 0;
        /// <summary>
        /// Stays 1 unless OnInit reads the Flag of a thread post and adds one, so a Flag of 7 gives
        /// 8.
        /// </summary>
        private int nextFloor = 1;
        private bool isVote = false;
        /// <summary>
        /// Empty means no thumbnail yet; postUpload_Complete only fills it while empty, and
        /// attachment deletion overwrites it with the rebound list's first entry.
        /// </summary>
        private string thumbImage = "";
        /// <summary>
        /// Stays null unless OnInit runs the postback branch for an existing thread.
        /// </summary>
        private ForumControl topicControl = null;
		
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

            HttpRequest request = HttpContext.Current.Request;

            // Only the exact string "1" switches vote mode on; any other value or a missing key
            // leaves isVote false.
            if (request.QueryString["Vote"] == "1") isVote = true;

			threadID = FC.ThreadID;

			// These lookups are skipped on the first render and for new threads, so nextFloor
			// stays 1 and topicControl stays null there.
			if (threadID > 0 && Page.IsPostBack)
			{
				// The first comma-separated entry is used as the topic post ID and the last as the
				// ID whose Flag is read, so "120,135" gives topic 120 and reads post 135; a single
				// entry serves as both.
				string[] flag = FC.ThreadFlag.Split(',');
				topicPostID = Convert.ToInt32(flag[0]);

				object[][] Params = new object[2][];
				Params[0] = new object[3] { "@Table", (int)SqlType.NVarChar, FC.ThreadPostTable };
				Params[1] = new object[3] { "@ID", (int)SqlType.Int, flag[flag.Length - 1] };

				string[] lastFlag = db.query_single("SELECT Flag FROM " + FC.ThreadPostTable + " WHERE ID=@ID", "ixdavan_PostbbsFlag", Params);
				// The first column of the single returned row is parsed as an integer before
				// adding one.
				nextFloor = Convert.ToInt32(lastFlag[0]) + 1;

				// When the current post is itself the topic post, FC is reused instead of loading
				// a second ForumControl.
				if (topicPostID != FC.bbsID) 
				{
					topicControl = new ForumControl(0,0,topicPostID,0);
				} 
				else 
				{
					topicControl = FC;
				}
			}

			//编辑帖子
            if (HttpContext.Current.Request.QueryString["Edit"] == "1" && FC.bbsID > 0)
			{
				// An Edit request outside a thread leaves editPostID at 0, so the page behaves as
				// if no edit were requested.
				if (threadID > 0) 
				{
					editPostID = FC.bbsID;
				}
			}

            if (HttpContext.Current.Request.QueryString["Quote"] == "1")
			{
				if (FC.bbsID > 0 && threadID > 0)
				{
					quotePostID = FC.bbsID;
				}
			}

			//检查是否允许发帖或编辑帖子
			CheckForumEditPostFlag();

			// These handlers are attached on every request because ASP.NET raises Click and
			// ItemCommand during postback processing after Init, and an unsubscribed event would
			// be lost.
			Post_Submit.Click +=new EventHandler(this.submit_Click);
			Post_Attachment.ItemCommand +=new DataListCommandEventHandler(this.postattachment_ItemCommand);
			Post_Attachment.ItemDataBound +=new DataListItemEventHandler(this.postattachment_ItemDataBound);

		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Filling only on the first request keeps what the user typed, restored from view
			// state, on postback.
			if (!Page.IsPostBack)
			{
				LoadData();
			}

			//显示附件列表
			if (editPostID > 0)
			{
				// The returned thumbnail path is discarded here; the call only rebinds the list so
				// its delete buttons can raise commands.
				LoadPostAttachment();
			}
		}

		/// <summary>
		/// 加载附件列表，返回缩略图文件名
		/// </summary>
		private string LoadPostAttachment()
		{
			// Binds the attachment rows of FC.bbsID to Post_Attachment and returns a thumbnail
			// path built from the first row's File_Ext, e.g. "jpg" gives Const_String[32] +
			// "/jpg.gif", or an empty string when there are no rows.
			string s = "";

			object[][] Params = new object[2][];
			Params[0] = new object[3] { "@Table", (int)SqlType.NVarChar, FC.ThreadPostTable };
			Params[1] = new object[3] { "@ThisFlag", (int)SqlType.NVarChar, FC.bbsID };

            DataTable dt = db.query_multiline_DataTable("SELECT * FROM torralin_UpFile WHERE File_bbsID IN (" + FC.bbsID + ")", Params, "ixdavan_ThreadAttachments");

			Post_Attachment.DataSource = dt;
			Post_Attachment.DataBind();

			if (dt.Rows.Count > 0)
			{
				DataRow dr = dt.Rows[0];
				s = Config.Instance.Const_String[32] + "/" + dr["File_Ext"].ToString() + ".gif";
			}

			return s;
		}
		
		private void postattachment_ItemCommand(object sender,DataListCommandEventArgs e)
		{
			// A delete only goes ahead when the file row matches both the ID and editPostID. The
			// file is removed from disk first, then the row delete and counter update run in one
			// transaction, the list is rebound, and the thread's FilePic is refreshed when the
			// edited post is the topic post.
			if (e.CommandName=="delete") 
			{
				int file_id = int.Parse(e.CommandArgument.ToString());

				object[][] Params = {new object[3] {"@File_ID",(int)SqlType.Int,file_id},
				                     new object[3] {"@File_bbsID",(int)SqlType.Int,editPostID}};

				string[] filesrs = db.query_single("SELECT File_Name FROM torralin_UpFile WHERE File_ID=@File_ID AND File_bbsID=@File_bbsID",Params,"ixdavan_A_FileDelete");

				if (editPostID > 0 && filesrs.Length>0)
				{
                    Global.DeleteFile(Config.Instance.Const_String[7] + "/" + filesrs[0]);
					db.BeginTrans();
					// The error text has {0} replaced by the file ID, so the failure message names
					// the attachment.
					db.RedirectPageErr = this["DeleteAtt_Err"].Replace("{0}", file_id.ToString());

					db.query_none("DELETE FROM torralin_UpFile WHERE File_ID=@File_ID",new object[][]{new object[3]{"@File_ID",(int)SqlType.Int,file_id}},"ixdavan_UploadDeleteAction");

                    // The decrement stops at zero, so a counter already at 0 stays 0 before being
                    // written back.
                    if (Config.Instance.Const_Int[13] > 0) Config.Instance.Const_Int[13]--;
						
					db.query_none("UPDATE torralin_Config SET Forum_UploadNum=@Forum_UploadNum",new object[][]{new object[3]{"@Forum_UploadNum",(int)SqlType.Int,Config.Instance.Const_Int[13]}},"ixdavan_A_FileDeleteConstUpdate");

					db.CommitTrans();

					thumbImage = LoadPostAttachment();

					// Only the topic post's attachments feed the thread's FilePic, so edits to
					// replies leave it unchanged.
					if (FC.bbsID == topicPostID)
					{
						db.query_none("UPDATE torralin_Thread SET FilePic=@FilePic WHERE ThreadID=@ThreadID",new object[][]{new object[3]{"@FilePic",(int)SqlType.NVarChar,thumbImage},
                                                                                                                           new object[3]{"@ThreadID",(int)SqlType.Int,threadID}},
                                                                                                                           "ixdavan_PostEditThreadUpdate");
					}
				}
			}
		}
		
		private void postattachment_ItemDataBound(object sender, DataListItemEventArgs e)
		{
			// Header, footer and separator rows carry no data row, so only item rows get a delete
			// button.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				DataRowView drv = (DataRowView)e.Item.DataItem;
				LinkButton delbutton = (LinkButton)e.Item.FindControl("Post_Attachment_Delete");
				if(null != delbutton)
				{
					delbutton.Attributes.Add("onclick", "return confirm('"+this["DeleteAtt_ConfirmText"]+"');"); 
					delbutton.Text = this["DeleteAtt_BtnText"];
					// ItemCommand parses this File_ID back with int.Parse.
					delbutton.CommandArgument = drv["File_ID"].ToString();
				}
			}
		}
		
		/// <summary>
		/// 加载帖子编辑数据
		/// </summary>
		private void LoadData()
		{
			ForumControl C = FC;

			int tn = C.ThreadID;

            bbsCategoryModule ca = new bbsCategoryModule(C.ForumID);
				
			// A forum without categories hides the category list rather than showing it empty.
			if (ca.Items.Count==0) 
			{
				Post_Category.Visible = false;
			}
			else 
			{
				ArrayList l = ca.Items;
				foreach (Category c in l)
				{
					Post_Category.Items.Add(new ListItem(c.Name,c.ID.ToString()));
				}
			}
			
			if (editPostID>0)
			{
				// When the topic carries colour markup, only its text group is kept for editing;
				// the colour goes to Post_Topic_Css below.
				Post_Topic.Text = (kCode.R_color.IsMatch(C.bbsTopic)) ? kCode.R_color.Replace(C.bbsTopic,"${text}") : C.bbsTopic;

				Post_Body.Text = string.Empty;
				Post_Body.AppendHtml(C.bbsBody);
				// Edit markers are stripped so that saving again does not accumulate them in the
				// body.
				Post_Body.Text = kCode.R_edit.Replace(Post_Body.Text,string.Empty);

				Post_Flag_Showsign.Checked = C.bbsSignFlag;

				// Later assignments win, so both flags give "3", only SMS gives "2" and only email
				// gives "1"; with neither, the list keeps its default.
				if (C.bbsSmsFlag) Post_Flag_Replay.SelectedValue = "2";
				if (C.bbsEmailFlag) Post_Flag_Replay.SelectedValue = "1";
				if (C.bbsEmailFlag && C.bbsSmsFlag) Post_Flag_Replay.SelectedValue = "3";

				try 
				{
					// SelectedValue throws when the stored value is not among the list items; the
					// empty catch leaves the control at its default in that case.
					Post_Emot.SelectedValue = C.bbsEmot;
				}
				catch{}

				try 
				{
					Post_Topic_Css.SelectedValue = (kCode.R_color.IsMatch(C.bbsTopic)) ? kCode.R_color.Match(C.bbsTopic).Groups["color"].Value : "";
				}
				catch{}
					
				try 
				{
					Post_Category.SelectedValue = C.ThreadCategory.ToString();
				}
				catch{}
			}

			//引用回复时加入原帖信息
			if (quotePostID > 0)
			{
                // Existing quote blocks and edit markers are removed first, so a quote of a quote
                // does not nest.
                Post_Body.Text = C.bbsBody;

				Post_Body.Text = kCode.R_quote.Replace(Post_Body.Text,"");
				Post_Body.Text = kCode.R_quote1.Replace(Post_Body.Text,"");
				Post_Body.Text = kCode.R_edit.Replace(Post_Body.Text,"");

				string bb = ubbCode.kbb_UBB(Post_Body.Text);
				Post_Body.Text = Global.ReplaceBadWord(ubbCode.kbb_UBB_Body(bb,tn,db,C.bbsAuthor,C.ForumID,C.bbsPostBuyUser,C.ThreadPostTable,C.bbsID));
				Post_Body.Text = ubbCode.kbb_UnHTML(Post_Body.Text,true,Post_Body.IsHtml);

				// The quoted text is cut to its first 500 characters and marked with a trailing
				// ellipsis line.
				if (Post_Body.Text.Length>500)
				{
					Post_Body.Text = Post_Body.Text.Substring(0,500);
					Post_Body.AppendHtml("\r\n......");
				}

				// Produces "[quote=author,date]body[/quote]" followed by two line breaks, ready
				// for the user's reply.
				string[] os = new string[7];
                os[0] = "[quote=";
                os[1] = C.bbsAuthor;
                os[2] = ",";
                os[3] = C.bbsAdddate;
                os[4] = "]";
                os[5] = Post_Body.Text;
                os[6] = "[/quote]";
                Post_Body.Text = string.Concat(os);

				Post_Body.AppendHtml("\r\n\r\n");
			}

			if (!isVote)
			{
				Post_Vote.Visible = false;
			}

			string[] upFlag = Config.Instance.Const_String[12].Split('|');
			// The setting must split into exactly two parts with "1" first; "1|x" keeps the
			// checkbox, while "0|x" or a value without '|' hides and unchecks it.
			if (upFlag.Length != 2 || upFlag[0] != "1")
			{
				Post_Flag_UpBodyFile.Checked = false;
				Post_Flag_UpBodyFile.Visible = false;
			}

			if (!FC.UserAllowPostSTopic)
			{
				Post_Topic_Css.Visible = false;
			}

		}
		
		/// <summary>
		/// 检查是否允许发帖或编辑帖子
		/// </summary>
		private void CheckForumEditPostFlag()
		{
			//编辑权限判断
            if (editPostID > 0)
            {
                // Lacking UserAllowEditSelfThread blocks even administrators; otherwise a
                // non-author needs the admin, forum-moderator or super-moderator role.
                if (!FC.UserAllowEditSelfThread || (FC.bbsAuthor != FC.UserName && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator))
                {
                    Global._ERR_Page("<><><>" + this["Edit_UAErr"]);
                }
            }

            //发帖间隔及每日发帖数量
            if (FC.UserLastPost.Length > 0 && editPostID == 0 && (ShowMode.Text == "1" || (Page.IsPostBack && ShowMode.Text == "2")))
            {
                // Interval and daily limits apply only to new posts by users with a previous post.
                // With UserPostSpan 30 and a last post 20 seconds ago, the error page is shown; a
                // UserPostDayCount of 0 disables the daily cap.
                DateTime dtServ = DateTime.Now;
                if (dtServ.Subtract(DateTime.Parse(FC.UserLastPost)).TotalSeconds < FC.UserPostSpan)
                {
                    Global._ERR_Page("<><><>" + this["Post_PostSpanErr"].Replace("{0}", FC.UserPostSpan.ToString()));
                }
                if (FC.UserPostDayCount > 0 && FC.UserTodayPost >= FC.UserPostDayCount)
                {
                    Global._ERR_Page("<><><>" + this["Post_DayCountErr"]);
                }
            }

            // Outside ShowMode 1, the remaining checks run only on postback, so the first render
            // of such a page is not blocked.
            if (ShowMode.Text != "1" && !Page.IsPostBack)
            {
                return;
            }

            //如果论坛已经锁定
            if (FC.ForumIsLock && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator)
            {
                Global._ERR_Page("<><><>" + this["Post_ForumLockErr"]);
                return;
            }

            //发表主题
            if (threadID == 0 && !isVote)
            {
                // UserAcceptForumSetting makes the forum's own ban apply as well, unless the user
                // holds an admin or moderator role.
                if (!FC.UserAllowPostThread || (FC.UserAcceptForumSetting && !FC.ForumAllowPostThread && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator))
                {
                    Global._ERR_Page("<><><>" + this["PostTopic_ForumUAErr"]);
                    return;
                }
            }

            //发表投票
            if (threadID == 0 && isVote)
            {
                if (!FC.UserAllowPostVote || (FC.UserAcceptForumSetting && !FC.ForumAllowPostVote && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator))
                {
                    Global._ERR_Page("<><><>" + this["PostVote_ForumUAErr"]);
                    return;
                }
            }

            //回复帖子
            if (threadID > 0)
            {
                if (!FC.UserAllowPostReplay || (FC.UserAcceptForumSetting && !FC.ForumAllowPostReplay && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator))
                {
                    Global._ERR_Page("<><><>" + this["PostReplay_ForumUAErr"]);
                    return;
                }

                //主题锁定且非管理员或者版主时
                if (FC.ThreadIsLock && !FC.UserIsAdmin && !FC.UserIsThisModerator && !FC.UserIsSuperModerator)
                {
                    Global._ERR_Page("<><><>" + this["Post_ThreadLockErr"]);
                }
            }
		}
		
		/// <summary>
		/// 提示内容和主题为空
		/// </summary>
		private void checkPostBodyTopicNull()
		{
			// Both missing-field messages are collected first, so a single error page lists every
			// problem at once.
			string mb_err = "";

			string topic = Post_Topic.Text.Trim();
			if (topic.Trim().Length==0) 
			{
				mb_err = mb_err + "<><><>" + this["Topic_NullErr"];
			}
				
			string body = Post_Body.Text.Trim();
			if (body.Trim().Length==0) 
			{
				mb_err = mb_err + "<><><>" + this["Body_NullErr"];
			}

			if (mb_err.Length>0) 
			{
                Global._ERR_Page(mb_err);
			}
		}

        /// <summary>
        /// 审核模式下帖子是否需要锁定
        /// </summary>
        private int getAuditLock()
        {
            // Returns 1 to lock the post pending audit and 0 otherwise. Mode 1 locks every post
            // from users without an admin or moderator role; mode 2 locks only when
            // Global.CheckBadWord returns false for the body.
            int i_Lock = 0;
            if (FC.ForumAuditMode != 0)
            {
                if (!(FC.UserIsAdmin || FC.UserIsThisModerator || FC.UserIsSuperModerator))
                {
                    if (FC.ForumAuditMode == 1)
                    {
                        i_Lock = 1;
                    }
                    else if (FC.ForumAuditMode == 2 && !Global.CheckBadWord(Post_Body.Text))
                    {
                        i_Lock = 1;
                    }
                }
            }
            return i_Lock;
        }

        /// <summary>
        /// 投票主题的提交验证
        /// </summary>
        private void checkVotePostNull()
        {
            string C_MSG = "";
            // A topic is required only for a new thread, since replies inherit the thread's topic.
            if (threadID == 0 && Post_Topic.Text.Trim().Length == 0)
            {
                C_MSG = C_MSG + "<><><>" + this["Topic_NullErr"];
            }
            if (Post_Body.Text.Trim().Length == 0)
            {
                C_MSG = C_MSG + "<><><>" + this["Body_NullErr"];
            }
            if (isVote)
            {
                if (Post_Vote_Topic.Text.Trim().Length == 0)
                {
                    C_MSG = C_MSG + "<><><>" + this["VoteTopic_NullErr"];
                }
                if (Post_Vote_Body.Text.Trim().Length == 0)
                {
                    C_MSG = C_MSG + "<><><>" + this["VoteBody_NullErr"];
                }
            }

            // The session code is cleared after every comparison, so each code serves one
            // submission; a missing session value counts as a mismatch.
            if (VerifyNum.Visible)
            {
                if (kSession.getValue(kSession.cacheSession.VCode) == null)
                {
                    C_MSG = C_MSG + "<><><>" + this["VerifyNum_EqualErr"];
                }
                else if (VerifyNum.Text.Trim() != kSession.getValue(kSession.cacheSession.VCode).ToString())
                {
                    C_MSG = C_MSG + "<><><>" + this["VerifyNum_EqualErr"];
                }
                kSession.setValue(kSession.cacheSession.VCode, null);
            }
            if (C_MSG.Length > 0)
            {
                Global._ERR_Page(C_MSG);
            }
        }

		
		private void getVoteSetting(ref string V_Setting,ref string V_Content,ref DateTime V_OverTime)
		{
			if (isVote)
			{
				// Lines become '|'-separated items, so "Red\r\n\r\nBlue" with a limit of 5 yields
				// "Red|Blue" and "0|0", one zero count per kept item.
				string[] voteItems = Post_Vote_Body.Text.Trim().Replace("\r\n","|").Split(new char[1]{'|'});

				V_Setting = "";
				V_Content = "";

				int itemCount = 0;
				foreach (string item in voteItems)
				{
					// Items beyond Const_Int[6] non-empty entries are dropped; blank lines do not
					// count toward the limit.
					if (itemCount < Config.Instance.Const_Int[6])
					{
						if(item.Trim().Length>0) 
						{
							V_Setting = V_Setting + item.Trim() + "|";
							V_Content = V_Content + "0|";
							itemCount++;
						}
					}
				}

				if(V_Setting.Length==0)
				{
					Global._ERR_Page("<><><>"+this["VoteBody_NullErr"]);
				}
				else
				{
					V_Setting = V_Setting.Remove(V_Setting.Length-1,1);
					V_Content = V_Content.Remove(V_Content.Length-1,1);
				}

				// A timeout of "0" sets the end 100 years ahead; any other value is a number of
				// days from now.
				if (Post_Vote_Timeout.SelectedValue!="0")
				{
					V_OverTime = DateTime.Now.AddDays(Convert.ToDouble(Post_Vote_Timeout.SelectedValue));
				}
				else
				{
					V_OverTime = DateTime.Now.AddYears(100);
				}

			}

		}
		
		private void postUpload_Complete(object sender,UploadEventArgs e)
		{
			// Only the first upload with a positive Identity sets the thumbnail, because later
			// calls see thumbImage already filled.
			if (thumbImage.Length==0 && e.Identity>0)
			{
				thumbImage = Config.Instance.Const_String[32] + "/" + e.FileExt + ".gif";
			}
		}


	}
}
