/*
 * Edits the permission settings of one user group: it loads the group's cached row and shows each
 * item of its comma-separated UA string in a form control. On submit, it writes all the controls
 * back as a new UA string. OnInit finds the row from the UserGroupID query value and fills the
 * form only on the first request. Submit_Click validates the numeric boxes and rebuilds the string
 * in the same positional order. It then updates the database row, the cached row and, for one
 * configured group, a config string. The positions used in rs_detail and in Submit_Click must stay
 * in step.
 */
namespace ixdavan.Admin
{
	using System;
	using System.Data;
	using System.Web.UI.WebControls;
	using ixdavan.BaseClasses;
	using ixdavan.Utility;
	
	public class A_UserGroupUA : A_BASE
	{
		protected Literal UserTitle = new Literal();
		protected Button Submit = new Button();
		/// <summary>
		/// Each control maps to one fixed position in the UA string, and that position is set by
		/// rs_detail and Submit_Click, not by the order the fields are declared here. For example,
		/// AllowUBBLabel is item 33 while AllowQtLabel, declared right after it, is item 35.
		/// </summary>
		protected DropDownList AcceptForumSetting=new DropDownList();
		protected DropDownList AllowViewForum=new DropDownList();

		protected DropDownList AllowViewBoard=new DropDownList();
		protected DropDownList AllowViewThread=new DropDownList();
		protected DropDownList AllowViewFav=new DropDownList();
		protected DropDownList AllowPostThread=new DropDownList();	
		protected DropDownList AllowPostReplay=new DropDownList();
		protected DropDownList AllowPostVote=new DropDownList();
		protected DropDownList AllowPostSTopic=new DropDownList();
		protected DropDownList AllowImgLabel=new DropDownList();
		protected DropDownList AllowPostHtml=new DropDownList();
		protected TextBox UploadOnceCount=new TextBox();
		protected TextBox UploadDayCount=new TextBox();
		protected TextBox UploadType=new TextBox();
		protected TextBox UploadSize=new TextBox();
		protected TextBox PostSmsDayCount=new TextBox();
		protected TextBox SmsMaxCount=new TextBox();
		protected DropDownList AllowQuery=new DropDownList();
		protected DropDownList AllowViewQuickReplay=new DropDownList();
		protected DropDownList AllowViewOnlineList=new DropDownList();
		protected DropDownList AllowViewIP=new DropDownList();
		protected DropDownList IsAdmin=new DropDownList();
		protected DropDownList IsSuperModerator=new System.Web.UI.WebControls.DropDownList();
		protected DropDownList IsModerator=new System.Web.UI.WebControls.DropDownList();
		protected DropDownList AllowEmail=new DropDownList();
		protected DropDownList AllowSms=new DropDownList();
		protected TextBox PostSpan=new TextBox();
		protected TextBox PostDayCount=new TextBox();
		protected DropDownList AllowDownUpfile=new DropDownList();
		protected DropDownList AllowViewUserProfile=new DropDownList();
		protected DropDownList AllowEditSelfThread=new DropDownList();
		protected DropDownList AllowDelSelfThread=new DropDownList();
		protected DropDownList AllowVoteInPoll=new DropDownList();
		
		protected DropDownList AllowUBBLabel=new DropDownList();
		protected DropDownList AllowQtLabel=new DropDownList();
		protected DropDownList AllowRmLabel=new DropDownList();
		protected DropDownList AllowFlashLabel=new DropDownList();
		protected DropDownList AllowMpLabel=new DropDownList();
		protected DropDownList AllowMoneyPost=new DropDownList();
		protected DropDownList AllowEPPost=new DropDownList();
		protected DropDownList AllowCPPost=new DropDownList();
		protected DropDownList AllowBuyPost=new DropDownList();
		protected DropDownList AllowArticlePost=new DropDownList();
		protected DropDownList AllowReplyPost=new DropDownList();
		protected DropDownList AllowAttachRef=new DropDownList();
		
		/// <summary>
		/// Cached user group row, used by both the first display and the submit handler; rs[0] is
		/// written back as the UserGroupID key. It stays null when the query value is missing, is
		/// not an integer, or is not greater than zero.
		/// </summary>
		private System.Data.DataRow rs=null;
	
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
            this.Submit.Click += new EventHandler(this.Submit_Click);
			// The row is looked up on every request, postbacks included, because Submit_Click
			// reads rs[0] and rs["UserTitle"] when the button is pressed.
			if(System.Web.HttpContext.Current.Request.QueryString["UserGroupID"]!=null)
			{
				if(Global.IsInteger(System.Web.HttpContext.Current.Request.QueryString["UserGroupID"]))
				{
					int UGID = Convert.ToInt32(System.Web.HttpContext.Current.Request.QueryString["UserGroupID"]);
					if(UGID > 0)
					{
						rs=kCache.Instance.searchRow(kCache.cacheTable.cacheUserGroup,Convert.ToInt32(System.Web.HttpContext.Current.Request.QueryString["UserGroupID"]),"","",false);
					} 
				}
			}
			// The controls are filled only on the first request, so that on a postback the values
			// the user posted are not overwritten before Submit_Click reads them.
			if(!this.Page.IsPostBack)
				rs_detail();
		}

		#region rs_detail
        /// <summary>
        /// Splits the UA string on commas and copies items 0 to 44 into the controls by position.
        /// The string must therefore hold at least 45 items, or indexing past the end throws. A
        /// list value that matches none of a drop-down's items makes the SelectedValue assignment
        /// throw.
        /// </summary>
        private void rs_detail()
        {
            if (rs != null)
            {
                UserTitle.Text = rs["UserTitle"].ToString();
                // Commas are only separators here: Submit_Click stores the upload type list with
                // '|' in place of commas, so that list stays one item.
                string[] arrUA = rs["UA"].ToString().Split(',');
                AcceptForumSetting.SelectedValue = arrUA[0];
                AllowViewForum.SelectedValue = arrUA[1];

                AllowViewBoard.SelectedValue = arrUA[2];
                AllowViewThread.SelectedValue = arrUA[3];
                AllowViewFav.SelectedValue = arrUA[4];
                AllowPostThread.SelectedValue = arrUA[5];

                AllowPostReplay.SelectedValue = arrUA[6];
                AllowPostVote.SelectedValue = arrUA[7];
                AllowPostSTopic.SelectedValue = arrUA[8];
                AllowImgLabel.SelectedValue = arrUA[9];

                AllowPostHtml.SelectedValue = arrUA[10];
                UploadOnceCount.Text = arrUA[11];
                UploadDayCount.Text = arrUA[12];
                UploadType.Text = arrUA[13];
                UploadSize.Text = arrUA[14];
                AllowQuery.SelectedValue = arrUA[15];

                AllowViewQuickReplay.SelectedValue = arrUA[16];
                AllowViewOnlineList.SelectedValue = arrUA[17];
                AllowViewIP.SelectedValue = arrUA[18];
                IsAdmin.SelectedValue = arrUA[19];
                IsSuperModerator.SelectedValue = arrUA[20];
                IsModerator.SelectedValue = arrUA[21];
                AllowEmail.SelectedValue = arrUA[22];
                AllowSms.SelectedValue = arrUA[23];

                PostSpan.Text = arrUA[24];
                PostDayCount.Text = arrUA[25];
                AllowDownUpfile.SelectedValue = arrUA[26];
                AllowViewUserProfile.SelectedValue = arrUA[27];
                AllowEditSelfThread.SelectedValue = arrUA[28];

                AllowDelSelfThread.SelectedValue = arrUA[29];
                AllowVoteInPoll.SelectedValue = arrUA[30];
                PostSmsDayCount.Text = arrUA[31];
                SmsMaxCount.Text = arrUA[32];
                AllowUBBLabel.SelectedValue = arrUA[33];

                AllowFlashLabel.SelectedValue = arrUA[34];
                AllowQtLabel.SelectedValue = arrUA[35];
                AllowMpLabel.SelectedValue = arrUA[36];
                AllowRmLabel.SelectedValue = arrUA[37];
                AllowMoneyPost.SelectedValue = arrUA[38];
                AllowEPPost.SelectedValue = arrUA[39];
                AllowCPPost.SelectedValue = arrUA[40];
                AllowArticlePost.SelectedValue = arrUA[41];
                AllowReplyPost.SelectedValue = arrUA[42];
                AllowBuyPost.SelectedValue = arrUA[43];
                AllowAttachRef.SelectedValue = arrUA[44];
            }
            else
            {
                // Reached when no row was found for the query value, which covers a missing,
                // non-numeric or non-positive UserGroupID.
                Global._ERR_Page("<><><>" + this["UserGroupUA_IDErr"]);
            }
        }
		#endregion
		
		#region CheckInput
        /// <summary>
        /// Checks the seven count and size boxes that are stored as integers. Each failure appends
        /// its own message, so one error page can list every bad field at once. UploadType is free
        /// text and is not checked here.
        /// </summary>
        private void CheckInput()
        {
            string errmsg = "";
            if(!(Global.IsInteger(UploadOnceCount.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["UploadOnce_NumErr"];
            }
            if(!(Global.IsInteger(UploadDayCount.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["UploadDay_NumErr"];
            }
            if(!(Global.IsInteger(UploadSize.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["UploadSize_NumErr"];
            }
            if(!(Global.IsInteger(PostSpan.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["PostSpan_NumErr"];
            }
            if(!(Global.IsInteger(PostDayCount.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["PostDay_NumErr"];
            }
            if(!(Global.IsInteger(PostSmsDayCount.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" + this["PostSmsDay_NumErr"];
            }
            if(!(Global.IsInteger(SmsMaxCount.Text.Trim())))
            {
                errmsg = errmsg + "<><><>" +this["SmsMaxCount_NumErr"];
            }

            // An empty errmsg means every checked box held an integer.
            if(errmsg.Length>0) Global._ERR_Page(errmsg);
		}
		#endregion

		#region 按钮提交
		/// <summary>
		/// Rebuilds the UA string from the controls, writes it to the database, then updates the
		/// cache and, if needed, the config copy, in that order.
		/// </summary>
		private void Submit_Click(object sender, System.EventArgs e)
		{
			CheckInput();
			// The array has 89 slots: 45 values at the even indices and 44 commas at the odd ones.
			// For example, if slots 0 and 2 hold "1" and "0", the string begins "1,0,". Concat
			// then gives a string with no trailing comma, which splits back into exactly 45 items.
			string[] arrUA=new string[89];
			arrUA[0] = AcceptForumSetting.SelectedValue;
			arrUA[1] = ",";
			arrUA[2] = AllowViewForum.SelectedValue;
			arrUA[3] = ",";
			arrUA[4] = AllowViewBoard.SelectedValue;
			arrUA[5] = ",";
			arrUA[6] = AllowViewThread.SelectedValue;
			arrUA[7] = ",";
			arrUA[8] = AllowViewFav.SelectedValue;
			arrUA[9] = ",";
			arrUA[10] = AllowPostThread.SelectedValue;
			arrUA[11] = ",";
			arrUA[12] = AllowPostReplay.SelectedValue;	
			arrUA[13] = ",";		
			arrUA[14] = AllowPostVote.SelectedValue;
			arrUA[15] = ",";
			arrUA[16] = AllowPostSTopic.SelectedValue;
			arrUA[17] = ",";
			arrUA[18] = AllowImgLabel.SelectedValue;
			arrUA[19] = ",";
			arrUA[20] = AllowPostHtml.SelectedValue;
			arrUA[21] = ",";
			arrUA[22] = UploadOnceCount.Text.Trim();
			arrUA[23] = ",";
			arrUA[24]= UploadDayCount.Text.Trim();	
			arrUA[25] = ",";		
			// Commas in the upload type list are turned into '|', so "jpg,gif" is stored as
			// "jpg|gif". Without this the list would add extra items and shift every later
			// position read by rs_detail.
			arrUA[26] = UploadType.Text.Trim().Replace(",", "|");
			arrUA[27] = ",";
			arrUA[28] = UploadSize.Text.Trim();
			arrUA[29] = ",";
			arrUA[30] = AllowQuery.SelectedValue;
			arrUA[31] = ",";
			arrUA[32] = AllowViewQuickReplay.SelectedValue;
			arrUA[33] = ",";
			arrUA[34] = AllowViewOnlineList.SelectedValue;
			arrUA[35] = ",";
			arrUA[36] = AllowViewIP.SelectedValue;
			arrUA[37] = ",";
			arrUA[38] = IsAdmin.SelectedValue;
			arrUA[39] = ",";
			arrUA[40] = IsSuperModerator.SelectedValue;
			arrUA[41] = ",";
			arrUA[42] = IsModerator.SelectedValue;
			arrUA[43] = ",";
			arrUA[44] = AllowEmail.SelectedValue;
			arrUA[45] = ",";
			arrUA[46] = AllowSms.SelectedValue;
			arrUA[47] = ",";
			arrUA[48] = PostSpan.Text.Trim();
			arrUA[49] = ",";
			arrUA[50] = PostDayCount.Text.Trim();	
			arrUA[51] = ",";		
			arrUA[52] = AllowDownUpfile.SelectedValue;
			arrUA[53] = ",";
			arrUA[54] = AllowViewUserProfile.SelectedValue;
			arrUA[55] = ",";
			arrUA[56] = AllowEditSelfThread.SelectedValue;			
			arrUA[57] = ",";
			arrUA[58] = AllowDelSelfThread.SelectedValue;
			arrUA[59] = ",";
			arrUA[60] = AllowVoteInPoll.SelectedValue;
			arrUA[61] = ",";
			arrUA[62] = PostSmsDayCount.Text.Trim();
			arrUA[63] = ",";
			arrUA[64] = SmsMaxCount.Text.Trim();
			arrUA[65] = ",";
			arrUA[66] = AllowUBBLabel.SelectedValue;
			arrUA[67] = ",";
			arrUA[68] = AllowFlashLabel.SelectedValue;
			arrUA[69] = ",";
			arrUA[70] = AllowQtLabel.SelectedValue;	
			arrUA[71] = ",";		
			arrUA[72] = AllowMpLabel.SelectedValue;
			arrUA[73] = ",";
			arrUA[74] = AllowRmLabel.SelectedValue;
			arrUA[75] = ",";
			arrUA[76] = AllowMoneyPost.SelectedValue;
			arrUA[77] = ",";
			arrUA[78] = AllowEPPost.SelectedValue;
			arrUA[79] = ",";
			arrUA[80] = AllowCPPost.SelectedValue;
			arrUA[81] = ",";
			arrUA[82] = AllowArticlePost.SelectedValue;
			arrUA[83] = ",";
			arrUA[84] = AllowReplyPost.SelectedValue;
			arrUA[85] = ",";
			arrUA[86] = AllowBuyPost.SelectedValue;	
			arrUA[87] = ",";		
			arrUA[88] = AllowAttachRef.SelectedValue;
			string UASTR = string.Concat(arrUA);
			object[][] parms = {
									new object[] { "@UA",(int)SqlType.NText,UASTR },
									new object[] { "@UserGroupID",(int)SqlType.Int,rs[0]}
						};
			Sql sql = SqlProvider.createInstance();
			// A result of zero or less is treated as no row updated. The error page is shown and
			// the method returns before the cache or config is touched.
			if (sql.query_none("UPDATE torralin_UserGroup SET UA=@UA WHERE UserGroupID=@UserGroupID", parms, "ixdavan_A_UserGroupUpdate") <= 0)
			{
				Global._ERR_Page("<><><>" + this["UserGroupUA_UpdateErr"]);
				return;
			}
			object[][] values = {
									new object[] { "UA",UASTR,kCache.columnType.String }
						};
			// The cached row is changed only after the database update succeeds, so the cache does
			// not get ahead of the table. The row is found by the same id, rs[0].
			kCache.Instance.updateRow(kCache.cacheTable.cacheUserGroup,"", "", values, true, (int)rs[0]);
			// When the edited group's id equals the one held in Config.Instance.Const_Int[26], the
			// in-memory copy in Const_String[31] is replaced as well, so it matches the new UA
			// string.
			if ((int)rs[0] == Config.Instance.Const_Int[26])
			{
				Config.Instance.Const_String[31] = UASTR;
			}
			// Builds the confirmation message by putting the group's title in place of the {0} in
			// the localized text.
			this.JsInfo(this["jsInfo"].Replace("{0}", rs["UserTitle"].ToString()));
		}
		#endregion
	}
}
