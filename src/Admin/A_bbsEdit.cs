/*
 * Admin page for editing an existing forum post and, when the post's parent ID is 0, the thread
 * that post starts. OnInit wires the change and click handlers and rebuilds the score list on
 * every request. OnLoad fills the form from FC only on the first request, and BindData also saves
 * the starting top-location selections into the tList and cList literals. Submit_Click later
 * compares against those literals through TopChanged and CustomChanged. Submit_Click validates the
 * input, then updates the post row, the thread row, the author's point totals, the forum-wide
 * counters and the thread-top rows, keeping kCache and the database in step. CheckUA lets only
 * admins, moderators of this forum and super moderators in.
 */
namespace ixdavan.Admin
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using ixdavan.Utility;
    using ixdavan.FunctionModules;
    using ixdavan.Components;
    /// <summary>
    /// Every request first passes CheckUA, which runs the base check and then the role check below.
    /// </summary>
    public class A_bbsEdit:BaseClasses.BASE
    {
        protected TextBox Topic = new TextBox();
        protected HtmlEditor Body = new HtmlEditor();
        protected TextBox Author = new TextBox();
        protected TextBox AuthorID = new TextBox();
        protected TextBox AuthorIP = new TextBox();
        protected TextBox Adddate = new TextBox();
        protected DropDownList SignFlag = new DropDownList();
        protected DropDownList SmsFlag = new DropDownList();
        protected DropDownList EmailFlag = new DropDownList();
        protected TextBox PostBuyUser = new TextBox();
        protected ForumEmot Emot = new ForumEmot();
        protected Button Submit = new Button();
        protected DropDownList TopMode = new DropDownList();
        protected DropDownList IsLock = new DropDownList();
        protected DropDownList IsFav = new DropDownList();
        protected DropDownList IsVote = new DropDownList();
        protected ListBox TopLocation = new ListBox();
        protected DropDownList AuditFlag = new DropDownList();
        protected ListBox CustomLocation = new ListBox();
        protected DropDownList Wealth = new DropDownList();
        protected DropDownList EP = new DropDownList();
        protected DropDownList CP = new DropDownList();
        protected TextBox Memo=new TextBox();
        protected PlaceHolder threadplace = new PlaceHolder();
        protected PlaceHolder threadinfo = new PlaceHolder();
        protected PlaceHolder PostScore = new PlaceHolder();
        protected Literal tList = new Literal();
        protected Literal cList = new Literal();
        /// <summary>
        /// Each action sets RedirectPageErr on this instance before its queries run, so the message
        /// matches the action being done.
        /// </summary>
        Sql sql = SqlProvider.createInstance();
        /// <summary>
        /// AddTop sets this only when the thread is topped in its own forum. Submit_Click then
        /// skips resetting IsHide to 0, so the index row stays hidden.
        /// </summary>
        bool indexHidden = false;
        /// <summary>
        /// OnInit replaces this with FC.bbsScore before any handler runs, so the initial instance
        /// is never read.
        /// </summary>
        bbsScores scores = new bbsScores();
        /// <summary>
        /// The Memo, Wealth, EP and CP change handlers set this. ASP.NET raises change events
        /// before the button's Click, so Submit_Click already sees the flag. The current user's
        /// score entry is rewritten only when the flag is set.
        /// </summary>
        bool scoreChanged = false;
        /// <summary>
        /// The handlers are wired and BindScores is called in OnInit because BindScores creates the
        /// delete LinkButtons at runtime. They must exist again on the postback before events are
        /// processed, or delScore_Click never fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            scores = FC.bbsScore;
            Submit.Click += new EventHandler(Submit_Click);
            Memo.TextChanged += new EventHandler(Memo_TextChanged);
            Wealth.SelectedIndexChanged += new EventHandler(Wealth_SelectedIndexChanged);
            EP.SelectedIndexChanged += new EventHandler(EP_SelectedIndexChanged);
            CP.SelectedIndexChanged += new EventHandler(CP_SelectedIndexChanged);
            BindScores();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // On postback the controls keep their values through view state, and tList/cList still
            // hold the selections from the first load. Calling BindData again would overwrite the
            // user's edits with the stored values.
            if (!IsPostBack)
                BindData();
        }
        void Memo_TextChanged(object sender, EventArgs e)
        {
            scoreChanged = true;
            // Both characters are stripped from the memo before it reaches scores.Update, so
            // "a$b|c" is stored as "abc".
            Memo.Text = Memo.Text.Replace("$", "").Replace("|", "");
        }

        /// <summary>
        /// This handler and the EP and CP handlers below fire only when the posted selection
        /// differs from the previous one. All three only mark the score as changed.
        /// </summary>
        void Wealth_SelectedIndexChanged(object sender, EventArgs e)
        {
            scoreChanged = true;
        }

        void EP_SelectedIndexChanged(object sender, EventArgs e)
        {
            scoreChanged = true;
        }

        void CP_SelectedIndexChanged(object sender, EventArgs e)
        {
            scoreChanged = true;
        }

        /// <summary>
        /// Builds the score panel from scores. The current user's own entry is loaded into the
        /// Wealth/EP/CP/Memo editors and is not listed. Every other entry becomes one formatted
        /// row, followed by a delete link when the viewer is an admin.
        /// </summary>
        private void BindScores()
        {
            if (scores != null)
            {
                int iScoreCount = scores.Count;
                if (iScoreCount > 0)
                {
                    // BindScores also runs again after a deletion, and clearing first keeps the
                    // rows from appearing twice.
                    PostScore.Controls.Clear();
                    string scoreRow = this["scoreRow"];
                    string lb_Title = this["delScore"];
                    string lb_ConfirmText = this["delScore_ConfirmText"];
                    foreach (bbsScore score in scores)
                    {
                        if (score.UserName == FC.UserName)
                        {
                            // SelectedValue throws when the value is not one of the list's items.
                            // The catch leaves the remaining editors at their defaults, e.g. if EP
                            // fails, Wealth keeps its new value but CP and Memo are untouched.
                            // Either path continues, so the user's own entry is never listed.
                            try
                            {
                                Wealth.SelectedValue = score.Wealth.ToString();
                                EP.SelectedValue = score.EP.ToString();
                                CP.SelectedValue = score.CP.ToString();
                                Memo.Text = score.Memo;
                                continue;
                            }
                            catch { continue; }
                        }
                        // The scoreRow format string receives five arguments, {0} to {4}: user
                        // name, time, and the three score strings.
                        PostScore.Controls.Add(new LiteralControl(String.Format(scoreRow, new object[] { score.UserName, score.Time, score.WealthStr, score.EPStr, score.CPStr })));
                        if (FC.UserIsAdmin)
                        {
                            LinkButton lbtnAdmin = new LinkButton();
                            lbtnAdmin.Text = lb_Title;
                            // The user name travels as the command argument, so delScore_Click
                            // knows which entry to remove without any other state.
                            lbtnAdmin.CommandArgument = score.UserName;
                            lbtnAdmin.Command += new CommandEventHandler(delScore_Click);
                            // The client-side confirm returns false when the admin cancels, and no
                            // postback happens then.
                            lbtnAdmin.Attributes.Add("onclick", "return confirm('" + lb_ConfirmText + "');");
                            PostScore.Controls.Add(lbtnAdmin);
                        }
                        PostScore.Controls.Add(new LiteralControl("<br/>"));
                    }

                }
            }
        }

        /// <summary>
        /// Removes one user's entry from scores. It adds the difference between the new totals and
        /// FC.bbsScore's totals to the post author's user row, e.g. 7 against 10 adds -3 to
        /// UserWealth. It then stores scores.OutString on the post, rebinds the panel and shows a
        /// message.
        /// </summary>
        void delScore_Click(object src, CommandEventArgs e)
        {
            scores.RemoveByName(e.CommandArgument.ToString());

            sql.RedirectPageErr = this["delScoreErr"];
            bbsScores lastScore = FC.bbsScore;
            object[][] point_info;
            point_info = new object[][]
				{
					new object[]{"@UserWealthAdd",(int)SqlType.Int,scores.TotalWealth-lastScore.TotalWealth },
					new object[]{"@UserEPAdd",(int)SqlType.Int,scores.TotalEP-lastScore.TotalEP },
					new object[]{"@UserCPAdd",(int)SqlType.Int,scores.TotalCP-lastScore.TotalCP },
					new object[]{"@UserID",(int)SqlType.Int,FC.bbsAuthorID }
				};
            sql.query_none("UPDATE torralin_User SET UserWealth=UserWealth+@UserWealthAdd,UserEP=UserEP+@UserEPAdd,UserCP=UserCP+@UserCPAdd WHERE UserID=@UserID", point_info, "ixdavan_A_UpdateUserScore");

            // When the author is the signed-in user, the same deltas are applied to FC's in-memory
            // totals so they agree with the database row just updated.
            if (FC.bbsAuthorID == FC.UserID)
            {
                FC.UserWealth += (int)point_info[0][2];
                FC.UserEP += (int)point_info[1][2];
                FC.UserCP += (int)point_info[2][2];
            }

            object[][] obj_info; obj_info = new object[][]
				{
					new object[] { "@Table",(int)SqlType.NVarChar,FC.ThreadPostTable},
					new object[] { "@Score",(int)SqlType.NVarChar,scores.OutString},
					new object[] { "@ID",(int)SqlType.Int,FC.bbsID}
				};
            // The table name is spliced into the SQL text because a table name cannot be passed as
            // a query parameter.
            sql.query_none("UPDATE " + FC.ThreadPostTable + " SET Score=@Score WHERE ID=@ID", obj_info, "ixdavan_A_UpdatebbsScore");
            // Rebinding clears PostScore and rebuilds it from the reduced list, so the deleted row
            // disappears in this response.
            BindScores();

            JsInfo(this["jsInfo1"]);
        }

        protected override void CheckUA()
        {
            base.CheckUA();
            // Access is denied only when all three role checks are false. Any one of admin,
            // moderator of this forum or super moderator is enough to pass.
            if (FC.UserIsAdmin == false)
            {
                if (FC.UserIsThisModerator == false)
                {
                    if(FC.UserIsSuperModerator==false)
                        Global._ERR_Page("<><><>" + this["UAErr"]);
                }
            }
        }

        /// <summary>
        /// Fills the editors from FC's post and thread values and restricts controls by role. For a
        /// thread's first post it also builds TopLocation and records both location snapshots.
        /// </summary>
        private void BindData()
        {
            Topic.Text = FC.bbsTopic;
            Body.Text = FC.bbsBody;
            Author.Text = FC.bbsAuthor;
            AuthorID.Text = FC.bbsAuthorID.ToString();
            AuthorIP.Text = FC.bbsAuthorIP;
            Adddate.Text = FC.bbsAdddate;
            // Non-admins cannot see threadinfo and cannot change CustomLocation or IsVote, but the
            // values shown are still posted back unchanged.
            if (FC.UserIsAdmin == false)
            {
                threadinfo.Visible = false;
                CustomLocation.Enabled = false;
                IsVote.Enabled = false;
            }
            if (FC.UserIsAdmin == false && FC.UserIsSuperModerator == false)
            {
                // Items to remove are gathered first because removing from TopMode.Items inside
                // the foreach would break the enumeration.
                ArrayList removelist = new ArrayList();
                foreach (ListItem li in TopMode.Items)
                {
                    // Modes "2" and "3" are removed for users who are neither admin nor super
                    // moderator, except the thread's current mode. This keeps the SelectedValue
                    // assignment further down from throwing, e.g. with ThreadTopMode 2 only "3" is
                    // removed.
                    if ((li.Value == "2" || li.Value == "3") && li.Value != FC.ThreadTopMode.ToString()) { removelist.Add(li); }
                }
                foreach (ListItem li in removelist)
                    TopMode.Items.Remove(li);
                TopLocation.Enabled = false;
            }
            // Boolean post flags map to the list values "1" and "0". These same strings are posted
            // back as integers in Submit_Click.
            AuditFlag.SelectedValue = (FC.bbsAuditFlag ? "1" : "0");
            SmsFlag.SelectedValue = (FC.bbsSmsFlag ? "1" : "0");
            SignFlag.SelectedValue = (FC.bbsSignFlag ? "1" : "0");
            EmailFlag.SelectedValue = (FC.bbsEmailFlag ? "1" : "0");
            try
            {
                // An emotion value not present in Emot's items is ignored, leaving the control's
                // default selection.
                Emot.SelectedValue = FC.bbsEmot;
            }
            catch { }
            PostBuyUser.Text = FC.bbsPostBuyUser;

            // Replies hide the thread panel and return early, so tList and cList stay empty.
            // Submit_Click skips all thread-level work for them anyway.
            if (FC.bbsParentID != 0)
            {
                threadplace.Visible = false;
                return;
            }
            IsFav.SelectedValue = (FC.ThreadIsFav ? "1" : "0");
            IsLock.SelectedValue = (FC.ThreadIsLock ? "1" : "0");
            IsVote.SelectedValue = (FC.ThreadIsVote ? "1" : "0");
            TopMode.SelectedValue = FC.ThreadTopMode.ToString();

            kCode kb = new kCode();
            // All cached board rows become TopLocation items, with the board ID as the value and
            // the unescaped title as the text.
            DataRow[] rows_All = kCache.Instance.searchRows(null, kCache.cacheTable.cacheBoard, "", "", 0, 0);
            foreach (DataRow row in rows_All)
            {
                ListItem li = new ListItem(kb.kbb_UnHTML(row["BoardTitle"].ToString()), row["BoardID"].ToString());
                TopLocation.Items.Add(li);
            }
            // Each board's cacheTop Flag is a comma list of thread IDs. Wrapping it and the ID in
            // commas avoids partial matches: for Flag "12,345" and ThreadID 34, ",12,345," does
            // not contain ",34,". tList gets one "1," or "0," per item, e.g. "0,1,0,".
            for (int i = 0; i < TopLocation.Items.Count; i++)
            {
                DataRow rowt = kCache.Instance.searchRow(kCache.cacheTable.cacheTop, Convert.ToInt32(TopLocation.Items[i].Value), "", "", false);
                if (rowt != null)
                {
                    string nt = "," + rowt["Flag"].ToString() + ",";
                    if (nt.IndexOf("," + FC.ThreadID.ToString() + ",") != -1)
                    {
                        this.TopLocation.Items[i].Selected = true;
                    }
                }
                this.tList.Text = tList.Text + (this.TopLocation.Items[i].Selected ? "1," : "0,");
            }
            // Does the same for CustomLocation and builds the cList snapshot that CustomChanged
            // compares against on submit.
            for (int i = 0; i < CustomLocation.Items.Count; i++)
            {
                DataRow row = kCache.Instance.searchRow(kCache.cacheTable.cacheTop, Convert.ToInt32(CustomLocation.Items[i].Value), "", "", false);
                if (row != null)
                {
                    string br = "," + row["Flag"].ToString() + ",";
                    if (br.IndexOf("," + FC.ThreadID.ToString() + ",") != -1)
                    {
                        this.CustomLocation.Items[i].Selected = true;
                    }
                }
                this.cList.Text = cList.Text + (this.CustomLocation.Items[i].Selected ? "1," : "0,");
            }
        }

        /// <summary>
        /// Collects every failed check into one string and shows a single error page. Only AuthorID
        /// is checked for format. The date and the other fields are only checked to be non-empty
        /// after trimming.
        /// </summary>
        private void CheckInput()
        {
            string errtxt = "";
            if (Topic.Text.Trim().Length == 0)
            {
                errtxt += "<><><>" + this["Topic_NullErr"];
            }
            if (Body.Text.Trim().Length == 0)
            {
                errtxt += "<><><>" + this["Body_NullErr"];
            }
            if (Author.Text.Trim().Length == 0)
            {
                errtxt += "<><><>" + this["Author_NullErr"];
            }
            if (Global.IsInteger(AuthorID.Text.Trim()) == false)
            {
                errtxt += "<><><>" + this["AuthorID_NumErr"];
            }
            if (AuthorIP.Text.Trim().Length == 0)
            {
                errtxt += "<><><>" + this["AuthorIP_NullErr"];
            }
            if (Adddate.Text.Trim().Length == 0)
            {
                errtxt += "<><><>" + this["Adddate_NullErr"];
            }
            if (errtxt.Length > 0)
            {
                Global._ERR_Page(errtxt);
            }
        }

        /// <summary>
        /// Order of work: validate, update the score list, update the post row, then the thread row
        /// for parent 0. Next come the author's points and fav count, the forum counters, and
        /// finally the top and custom locations.
        /// </summary>
        private void Submit_Click(object sender, EventArgs e)
        {
            this.CheckInput();
            // The {0} in the error text becomes the post ID.
            sql.RedirectPageErr = this["editErr"].Replace("{0}", FC.bbsID.ToString());
            if (scoreChanged == true)
            {
                // Only the current user's entry is replaced, using the selected values. int.Parse
                // requires every Wealth/EP/CP item value to be an integer string.
                scores.Update(FC.UserName, int.Parse(Wealth.SelectedValue), int.Parse(EP.SelectedValue), int.Parse(CP.SelectedValue), Memo.Text);
            }
            object[][] obj_info;
            obj_info = new object[][]
				{
					new object[]{"@Table",(int)SqlType.NVarChar,FC.ThreadPostTable},
					new object[]{"@Topic",(int)SqlType.NVarChar,sql.DBHelper.FilterSStr(Topic.Text.Trim())},
					new object[]{"@Body",(int)SqlType.NText,sql.DBHelper.FilterSStr(Body.Text.Trim())},
					new object[]{"@Author",(int)SqlType.NVarChar,sql.DBHelper.FilterSStr(Author.Text.Trim())},
					new object[]{"@AuthorID",(int)SqlType.Int,sql.DBHelper.FilterSStr(AuthorID.Text.Trim())},
					new object[]{"@AuthorIP",(int)SqlType.NVarChar,sql.DBHelper.FilterSStr(AuthorIP.Text.Trim())},
					new object[]{"@Adddate",(int)SqlType.DateTime,sql.DBHelper.FilterSStr(Adddate.Text.Trim())},
					new object[]{"@EmailFlag",(int)SqlType.Int,EmailFlag.SelectedValue},
					new object[]{"@SignFlag",(int)SqlType.Int,SignFlag.SelectedValue},
					new object[]{"@SmsFlag",(int)SqlType.Int,SmsFlag.SelectedValue},
					new object[]{"@Emot",(int)SqlType.NVarChar,sql.DBHelper.FilterSStr(Emot.SelectedValue)},
					new object[]{"@PostBuyUser",(int)SqlType.NText,sql.DBHelper.FilterSStr(PostBuyUser.Text.Trim())},
					new object[]{"@Length",(int)SqlType.Int,Global.ChkStrLength(Body.Text.Trim())},
					new object[]{"@AuditFlag",(int)SqlType.Int,AuditFlag.SelectedValue},
					new object[]{"@Score",(int)SqlType.NVarChar,scores.OutString},
					new object[]{"@ID",(int)SqlType.Int,FC.bbsID}
				};
            // Text fields pass through FilterSStr before being stored in the post row. The flag
            // lists pass their selected "0"/"1" values directly.
            sql.query_none("UPDATE " + FC.ThreadPostTable + " SET Topic=@Topic,Body=@Body,Author=@Author,AuthorID=@AuthorID,AuthorIP=@AuthorIP,Adddate=@Adddate,EmailFlag=@EmailFlag,SmsFlag=@SmsFlag,SignFlag=@SignFlag,Emot=@Emot,PostBuyUser=@PostBuyUser,Length=@Length,AuditFlag=@AuditFlag,Score=@Score WHERE ID=@ID", obj_info, "ixdavan_A_EditbbsUpdate");
            // Only a thread's first post also rewrites the thread row, which copies the post's
            // topic, author, date and emotion plus the thread options.
            if (this.FC.bbsParentID == 0)
            {
                obj_info = new object[][]
					{
						new object[]{"@Topic",(int)SqlType.NVarChar,Topic.Text.Trim()},
						new object[]{"@Author",(int)SqlType.NVarChar,Author.Text.Trim()},
						new object[]{"@AuthorID",(int)SqlType.Int,AuthorID.Text.Trim()},
						new object[]{"@AuthorIP",(int)SqlType.NVarChar,AuthorIP.Text.Trim()},
						new object[]{"@Adddate",(int)SqlType.DateTime,Adddate.Text.Trim()},
						new object[]{"@Emot",(int)SqlType.NVarChar,Emot.SelectedValue},
						new object[]{"@TopMode",(int)SqlType.Int,TopMode.SelectedValue},
						new object[]{"@IsVote",(int)SqlType.Int,IsVote.SelectedValue},
						new object[]{"@IsLock",(int)SqlType.Int,IsLock.SelectedValue},
						new object[]{"@IsFav",(int)SqlType.Int,IsFav.SelectedValue},
						new object[]{"@Score",(int)SqlType.NVarChar,scores.OutString},
						new object[]{"@ThreadID",(int)SqlType.Int,FC.ThreadID}
					};
                sql.query_none("UPDATE torralin_Thread SET Topic=@Topic,Author=@Author,AuthorID=@AuthorID,AuthorIP=@AuthorIP,Adddate=@Adddate,Emot=@Emot,TopMode=@TopMode,IsVote=@IsVote,IsLock=@IsLock,IsFav=@IsFav,Score=@Score WHERE ThreadID=@ThreadID", obj_info, "ixdavan_A_EditThreadUpdate");
            }

                // obj_info has five slots; slots 0–2 stay null unless the favorite state or the
                // score changed. Unfavoriting subtracts the module's G_ amounts and sets favAdd to
                // -1, e.g. G_UserWealth 5 gives -5. Favoriting adds them and sets favAdd to +1.
                bbsScoreModule scoreModule = new bbsScoreModule(FC.ForumID);
                obj_info = new object[5][];
                int favAdd = 0;
                if (this.FC.bbsParentID == 0 && this.IsFav.SelectedValue == "0" && this.FC.ThreadIsFav)
                {
                    favAdd--;
                    obj_info[0] = new object[] { "@UserWealthAdd", (int)SqlType.Int, -scoreModule.Score.G_UserWealth };
                    obj_info[1] = new object[] { "@UserEPAdd", (int)SqlType.Int, -scoreModule.Score.G_UserEP };
                    obj_info[2] = new object[] { "@UserCPAdd", (int)SqlType.Int, -scoreModule.Score.G_UserCP };
                }
                else if (this.FC.bbsParentID == 0 && this.IsFav.SelectedValue == "1" && this.FC.ThreadIsFav == false)
                {
                    favAdd++;
                    obj_info[0] = new object[] { "@UserWealthAdd", (int)SqlType.Int, scoreModule.Score.G_UserWealth };
                    obj_info[1] = new object[] { "@UserEPAdd", (int)SqlType.Int, scoreModule.Score.G_UserEP };
                    obj_info[2] = new object[] { "@UserCPAdd", (int)SqlType.Int, scoreModule.Score.G_UserCP };
                }

                // The score delta is current totals minus FC.bbsScore totals. It either fills the
                // empty slots or is added onto the favorite amounts, e.g. favorite +5 and score
                // delta -2 give 3.
                if (scoreChanged == true)
                {
                    bbsScores lastScore = FC.bbsScore;
                    if (obj_info[0] == null)
                    {
                        obj_info[0] = new object[] { "@UserWealthAdd", (int)SqlType.Int, scores.TotalWealth - lastScore.TotalWealth };
                        obj_info[1] = new object[] { "@UserEPAdd", (int)SqlType.Int, scores.TotalEP - lastScore.TotalEP };
                        obj_info[2] = new object[] { "@UserCPAdd", (int)SqlType.Int, scores.TotalCP - lastScore.TotalCP };
                    }
                    else
                    {
                        obj_info[0][2] = (int)obj_info[0][2] + (scores.TotalWealth - lastScore.TotalWealth);
                        obj_info[1][2] = (int)obj_info[1][2] + (scores.TotalEP - lastScore.TotalEP);
                        obj_info[2][2] = (int)obj_info[2][2] + (scores.TotalCP - lastScore.TotalCP);
                    }
                }

                // The user row is updated only when a favorite change or a score change filled
                // slot 0. Slots 3 and 4 are filled only here, just before the query.
                if (obj_info[0] != null)
                {
                    obj_info[3] = new object[] { "@UserFavAdd", (int)SqlType.Int, favAdd };
                    obj_info[4] = new object[] { "@UserID", (int)SqlType.Int, FC.bbsAuthorID };
                    sql.query_none("UPDATE torralin_User SET UserWealth=UserWealth+@UserWealthAdd,UserEP=UserEP+@UserEPAdd,UserCP=UserCP+@UserCPAdd,UserFav=UserFav+@UserFavAdd WHERE UserID=@UserID", obj_info, "ixdavan_A_EditThreadUpdateScore");

                    // Keeps FC's cached totals for the signed-in user equal to the database row
                    // when they edit their own post.
                    if (this.FC.bbsAuthorID == this.FC.UserID)
                    {
                        this.FC.UserWealth += (int)obj_info[0][2];
                        this.FC.UserEP += (int)obj_info[1][2];
                        this.FC.UserCP += (int)obj_info[2][2];
                        this.FC.UserFav += favAdd;
                    }
                }

            if (this.FC.bbsParentID == 0)
            {
                // topAdd is +1 when a thread with mode 0 gets any nonzero mode and -1 when a
                // topped thread goes back to "0". Switching between nonzero modes leaves it at 0.
                int topAdd = 0;
                if (this.TopMode.SelectedValue != "0" && this.FC.ThreadTopMode == 0)
                {
                    topAdd++;
                }
                else if (this.TopMode.SelectedValue == "0" && this.FC.ThreadTopMode != 0)
                {
                    topAdd--;
                }
                if (favAdd != 0 || topAdd != 0)
                {
                    // The in-memory counters at indexes 17 and 19 are adjusted first. Their new
                    // values are then written to Forum_FavNum and Forum_TopNum, and the UPDATE has
                    // no WHERE, so it sets every row of the config table.
                    Config.Instance.Const_Int[17] += favAdd;
                    Config.Instance.Const_Int[19] += topAdd;
                    obj_info = new object[][]
						{
							new object[] { "@Forum_FavNum", (int)SqlType.Int, Config.Instance.Const_Int[17] },
							new object[] { "@Forum_TopNum", (int)SqlType.Int, Config.Instance.Const_Int[19] }
						};
                    sql.query_none("UPDATE torralin_Config SET Forum_FavNum=@Forum_FavNum,Forum_TopNum=@Forum_TopNum", obj_info, "ixdavan_A_EditConstUpdate");
                }

                // A change removes the thread from every non-custom top row, then re-adds it. Mode
                // "1" adds it to its own forum, "2" to each selected TopLocation board, and "3" to
                // board "0". Mode "0" adds it nowhere.
                if (this.TopChanged())
                {
                    this.ClearTop();
                    if (this.TopMode.SelectedValue == "1")
                    {
                        this.AddTop(this.FC.ForumID.ToString());
                    }
                    else if (this.TopMode.SelectedValue == "2")
                    {
                        for (int i = 0; i < this.TopLocation.Items.Count; i++)
                        {
                            if (this.TopLocation.Items[i].Selected)
                            {
                                string item = this.TopLocation.Items[i].Value;
                                this.AddTop(item);
                            }
                        }
                    }
                    else if (this.TopMode.SelectedValue == "3")
                    {
                        this.AddTop("0");
                    }
                    // If no AddTop call targeted the thread's own forum, IsHide is reset to 0 so
                    // the thread is listed in the normal index again.
                    if (this.indexHidden == false)
                    {
                        obj_info = new object[][]
							{
								new object[]{"@IsHide",(int)SqlType.Int,0},
								new object[]{"@ThreadID",(int)SqlType.Int,FC.ThreadID}
							};
                        sql.query_none("UPDATE torralin_ThreadIndex SET IsHide=@IsHide WHERE ThreadID=@ThreadID", obj_info, "ixdavan_A_EditIndexUpdate");
                    }
                }

                // Custom locations are rebuilt on their own, clearing only rows with negative
                // board IDs and adding every selected item, regardless of TopMode.
                if (this.CustomChanged())
                {
                    ClearTop(true);
                    for (int i = 0; i < CustomLocation.Items.Count; i++)
                    {
                        if (CustomLocation.Items[i].Selected == false)
                        {
                            continue;
                        }
                        this.AddTop(CustomLocation.Items[i].Value);
                    }
                }
            }
            string jsInfo = this["jsInfo"];
            // The {0} in the success message becomes the post ID.
            JsInfo(jsInfo.Replace("{0}", FC.bbsID.ToString()));
        }

        /// <summary>
        /// Returns true whenever the mode differs from the stored one. With the same mode it
        /// returns false unless the mode is "2" and the current TopLocation selection differs from
        /// tList, e.g. "0,1,0," against "1,1,0,". The new string is then saved into tList.
        /// </summary>
        private bool TopChanged()
        {
            if (this.TopMode.SelectedValue == this.FC.ThreadTopMode.ToString())
            {
                if (this.TopMode.SelectedValue != "2")
                {
                    return false;
                }
                string listvalue = "";
                for (int i = 0; i < this.TopLocation.Items.Count; i++)
                {
                    if (this.TopLocation.Items[i].Selected == false)
                    {
                        listvalue += "0,";
                        continue;
                    }
                    listvalue += "1,";
                }
                if (this.tList.Text == listvalue)
                {
                    return false;
                }
                else
                {
                    this.tList.Text = listvalue;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the same "1,"/"0," string for CustomLocation and returns true only if it differs
        /// from cList. The new string is then saved so a later call sees it as unchanged.
        /// </summary>
        private bool CustomChanged()
        {
            string listvalue = "";
            for (int i = 0; i < this.CustomLocation.Items.Count; i++)
            {
                if (this.CustomLocation.Items[i].Selected == false)
                {
                    listvalue += "0,";
                    continue;
                }
                listvalue += "1,";
            }
            if (this.cList.Text == listvalue)
            {
                return false;
            }
            else
            {
                this.cList.Text = listvalue;
            }
            return true;
        }

        private void ClearTop()
        {
            ClearTop(false);
        }

        /// <summary>
        /// isCustom picks the cached top rows with BoardID&lt;0 or with BoardID&gt;=0. For each row
        /// whose Flag lists the thread, that ID is removed and the row is written back, e.g.
        /// "5,9,12" without 9 becomes "5,12". The cached DataRow is edited in place.
        /// </summary>
        private void ClearTop(bool isCustom)
        {
            bool IsTop = false;
            kCache kcd = kCache.Instance;
            string cachectxt = (isCustom ? "BoardID<0" : "BoardID>=0");
            DataRow[] rowsall = kcd.searchRows(null, kCache.cacheTable.cacheTop, cachectxt, "", 0, 0);
            foreach (DataRow row in rowsall)
            {
                IsTop = false;
                // An empty Flag gives an empty array instead of Split's single empty string, so no
                // row is matched.
                string[] flags = (row["Flag"].ToString().Length > 0 ? row["Flag"].ToString().Split(new char[] { ',' }) : new string[0]);
                for (int i = 0; i < flags.Length; i++)
                {
                    if (flags[i] == FC.ThreadID.ToString())
                    {
                        IsTop = true;
                        flags[i] = "";
                        // Only the first matching entry is blanked. A duplicated ID would remain
                        // in the rebuilt Flag.
                        break;
                    }
                }
                if (IsTop == false)
                {
                    continue;
                }
                row["Flag"] = "";
                for (int i = 0; i < flags.Length; i++)
                {
                    if (flags[i].Length > 0)
                    {
                        // Surviving IDs are appended each with a trailing comma, and the last
                        // comma is trimmed below. If the removed ID was the only one, Flag stays
                        // "" because it contains no comma.
                        row["Flag"] = row["Flag"] + flags[i] + ",";
                    }
                }
                if (row["Flag"].ToString().IndexOf(",") != -1)
                {
                    row["Flag"] = row["Flag"].ToString().Remove(row["Flag"].ToString().Length - 1, 1);
                }

                object[][] obj_info = new object[][]
				        {
					        new object[] { "@Flag", (int)SqlType.NText, row["Flag"].ToString() },
					        new object[] { "@BoardID", (int)SqlType.Int, (int)row["BoardID"] }
				        };
                sql.query_none("UPDATE torralin_ThreadTop SET Flag=@Flag WHERE BoardID=@BoardID", obj_info, "ixdavan_A_EditTopUpdate");

                // For the thread's own forum or board 0, TopNum is set to FC.ForumTopNum minus
                // one, floored at 0 (3 becomes 2, 0 stays 0), in both the board cache and the
                // database. The value comes from FC rather than from the row.
                if ((int)row["BoardID"] == FC.ForumID || (int)row["BoardID"] == 0)
                {
                    obj_info = new object[][]
				        {
					        new object[] { "TopNum", (FC.ForumTopNum > 0 ? FC.ForumTopNum - 1 : 0), kCache.columnType.Int32 }
				        };
                    kcd.updateRow(kCache.cacheTable.cacheBoard, "", "", obj_info, true, FC.ForumID);

                    obj_info = new object[][]
				        {
					        new object[] { "@TopNum", (int)SqlType.Int, (FC.ForumTopNum > 0 ? FC.ForumTopNum - 1 : 0) },
					        new object[] { "@BoardID", (int)SqlType.Int, FC.ForumID }
				        };
                    sql.query_none("UPDATE torralin_Board SET TopNum=@TopNum WHERE BoardID=@BoardID", obj_info, "ixdavan_A_EditBoardUpdate");
                }
            }
        }

        /// <summary>
        /// Adds the thread to one board's top list: the board's Flag is extended, or a new row is
        /// created. Board 0 and the own forum also raise TopNum, and the own forum hides the
        /// thread's index row.
        /// </summary>
        private void AddTop(string boardID)
        {
            kCache kcd = kCache.Instance;
            DataRow row = kcd.searchRow(kCache.cacheTable.cacheTop, Convert.ToInt32(boardID), "", "", false);
            object[][] obj_info = null;
            if (row != null)
            {
                // The ID is appended with a separating comma unless Flag is empty, e.g. "" becomes
                // "42" and "5,12" becomes "5,12,42".
                string flag = (row["Flag"].ToString().Length == 0 ? FC.ThreadID.ToString() : row["Flag"].ToString() + "," + FC.ThreadID.ToString());
                obj_info = new object[][]
					{
						new object[] { "Flag", flag, kCache.columnType.String }
					};
                kcd.updateRow(kCache.cacheTable.cacheTop, "", "", obj_info, true, Convert.ToInt32(boardID));

                obj_info = new object[][]
					{
						new object[] { "@Flag", (int)SqlType.NText, row["Flag"].ToString() },
						new object[] { "@BoardID", (int)SqlType.Int, boardID }
					};
                sql.query_none("UPDATE torralin_ThreadTop SET Flag=@Flag WHERE BoardID=@BoardID", obj_info, "ixdavan_A_EditTopUpdate");
            }
            else
            {
                // No top row exists for this board yet, so it is inserted into the database and a
                // matching new row is inserted into the cache with the thread ID as its only Flag
                // entry.
                obj_info = new object[2][];
                obj_info[0] = new object[] { "@BoardID", (int)SqlType.Int, boardID };
                obj_info[1] = new object[] { "@Flag", (int)SqlType.NText, FC.ThreadID.ToString() };
                sql.query_none("INSERT INTO torralin_ThreadTop(BoardID,Flag) VALUES(@BoardID,@Flag)", obj_info, "ixdavan_A_EditIndexInsert");

                row = kcd[kCache.cacheTable.cacheTop].NewRow();
                row["BoardID"] = int.Parse(boardID);
                row["Flag"] = FC.ThreadID.ToString();
                kcd.insertRow(kCache.cacheTable.cacheTop, row, false);
            }

            // Board "0" and the own forum both add one to the own forum's TopNum. The cache value
            // is read from the cached board row plus 1, while the database increments its own
            // column.
            if (boardID == FC.ForumID.ToString() || boardID == "0")
            {
                row = kcd.searchRow(kCache.cacheTable.cacheBoard, FC.ForumID, "", "", false);
                obj_info = new object[][] { new object[] { "TopNum", (int)row["TopNum"] + 1, kCache.columnType.Int32 } };
                kcd.updateRow(kCache.cacheTable.cacheBoard, "", "", obj_info, true, FC.ForumID);

                obj_info = new object[1][]
					{
						new object[] { "@BoardID", (int)SqlType.Int, FC.ForumID }
					};
                sql.query_none("UPDATE torralin_Board SET TopNum=TopNum+1 WHERE BoardID=@BoardID", obj_info, "ixdavan_A_EditBoardUpdateOther");
            }

            // Only the own forum hides the thread's index row. indexHidden then stops Submit_Click
            // from setting IsHide back to 0 after all AddTop calls.
            if (FC.ForumID.ToString() == boardID)
            {
                obj_info = new object[2][];
                obj_info[0] = new object[] { "@IsHide", (int)SqlType.Int, 1 };
                obj_info[1] = new object[] { "@ThreadID", (int)SqlType.Int, FC.ThreadID };
                sql.query_none("UPDATE torralin_ThreadIndex SET IsHide=@IsHide WHERE ThreadID=@ThreadID", obj_info, "ixdavan_A_EditIndexUpdate");
                indexHidden = true;
            }
        }
    }
}
