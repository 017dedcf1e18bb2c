/*
 * Prepares the two repeaters of a thread page. It first bumps the thread's Reads counter, then
 * loads this page's attachments and keeps a copy. Next it walks the comma-separated post IDs in
 * ThreadFlag for the current page slice, turning each matching data row into a ThreadList item
 * with rendered topic, body, author profile, contact icons and scores. The ThreadList repeater is
 * bound with ItemDataBound attached. For vote threads, the vote row, its options and its voters
 * then go into a ThreadVote bound to the ThreadVote repeater, which is bound even when empty.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ixdavan.Components;
using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;

namespace ixdavan
{
    public partial class ThreadLists
    {
        /// <summary>
        /// 绑定帖子模板: RepeaterPlus "ThreadList"(本页帖子), RepeaterPlus "ThreadVote"(投票)
        /// </summary>
        private void InitTemplate(Control template)
        {
            Sql sql = SqlProvider.createInstance();

            //浏览数加一
            sql.query_none("UPDATE torralin_Thread SET Reads=Reads+1 WHERE ThreadID=@ThreadID", new object[][] { new object[] { "@ThreadID", (int)SqlType.Int, ThreadID } }, "ixdavan_ThreadReads");

            //本页附件
            tThreadFileList = ThreadListsModule.getAtts(this);
            // It is this copy, not tThreadFileList, that kbb_replaceAttachment receives for each
            // post body.
            aBackupFileList = tThreadFileList.Copy();

            //本页帖子, 按 Flag 中的顺序
            DataTable dt = ThreadListsModule.getData(this);
            ArrayList threads = new ArrayList();
            string[] flag = ThreadFlag.Split(',');
            bool isManager = UserIsAdmin || UserIsThisModerator || UserIsSuperModerator;
            // The slice runs from index (ThisPage-1)*PageSize up to ThisPage*PageSize-1, capped at
            // the flag count. For example, page 2 with PageSize 10 reads flag[10]..flag[19],
            // giving ThreadTag 1..10 and floors 11..20. Nothing is read when dt has no rows.
            for (int i = (ThisPage - 1) * PageSize; dt.Rows.Count > 0 && i < flag.Length && i < ThisPage * PageSize; i++)
            {
                DataRow[] rows = dt.Select("ID=" + flag[i]);
                // An ID in ThreadFlag with no data row is skipped, but its index still counts
                // toward the floor numbers of later posts.
                if (rows.Length == 0) continue;
                DataRow r = rows[0];
                // uc is built from the author's user group and passed to kbb_UBB_Filter for both
                // the body and the signature.
                UserControls uc = new UserControls(Convert.ToInt32(r["UserGroupID"]), null);
                ThreadList item = new ThreadList();
                item.ThreadID = Convert.ToInt32(r["ID"]);
                item.ThreadRootID = ThreadID;
                item.ThreadForumID = ForumID;
                item.ThreadTag = i % PageSize + 1;          //页内位置, 即 Global.Forum_URL 的锚点
                item.ThreadLocation = (i + 1).ToString();   //楼层
                // Even indexes take texts[1] and odd ones texts[2], so the style alternates by
                // floor.
                item.ThreadCss = (i % 2 == 0) ? texts[1] : texts[2];

                string topic = Global.ReplaceBadWord(kc.kbb_HTML(r["Topic"].ToString(), false, false));
                string body = kc.kbb_UBB(kc.kbb_UBB_Filter(r["Body"].ToString(), uc));
                body = Global.ReplaceBadWord(kc.kbb_UBB_Body(body, ThreadID, sql, r["Author"].ToString(), ForumID, r["PostBuyUser"].ToString(), ThreadPostTable, item.ThreadID));
                //正文中引用的附件不再列入附件列表; ItemDataBound 在项绑定之后才执行, 故此处先替换
                string atts = kc.kbb_getAttachment(body);
                // Attachments are taken from the body before any hide or audit replacement, so
                // they are excluded even when the body shown is a placeholder.
                if (atts.Length > 0) excludedFiles[item.ThreadID.ToString()] = atts;
                body = kc.kbb_replaceAttachment(body, aBackupFileList);
                // Managers (admin, this forum's moderator or a super moderator) always see the
                // real content. For others the audit check runs after the hide check, so when both
                // apply the audit title and body win.
                bool hide = Convert.ToInt32(r["lockuser"]) == (int)ThreadListsModule.Thread.ViewAble.Hide && !isManager;
                if (hide)
                {
                    topic = this["AuthorHide_Title"];
                    body = this["AuthorHide_Body"];
                }
                if (Convert.ToInt32(r["AuditFlag"]) != 0 && !isManager)
                {
                    topic = this["AuditTitle"];
                    body = this["AuditBody"];
                }
                item.ThreadTopic = topic;
                item.ThreadBody = body;
                item.ThreadEmot = r["Emot"].ToString();
                item.ThreadAdddate = Convert.ToDateTime(r["Adddate"]);
                item.ThreadAuthor = r["Author"].ToString();
                item.ThreadAuthorIP = UserAllowViewIP ? r["AuthorIP"].ToString() : string.Empty;

                //作者资料
                item.AuthorID = Convert.ToInt32(r["AuthorID"]);
                // Only the homepage and email icons get links. The email link is always present
                // when an address exists, since its href is never empty.
                item.AuthorQQ = ContactIcon(r["Oicq"].ToString(), texts[7], "");
                item.AuthorIcq = ContactIcon(r["icq"].ToString(), texts[8], "");
                item.AuthorMsn = ContactIcon(r["msn"].ToString(), texts[9], "");
                item.AuthorAim = ContactIcon(r["aim"].ToString(), texts[10], "");
                item.AuthorYim = ContactIcon(r["yim"].ToString(), texts[11], "");
                item.AuthorWeb = ContactIcon(r["homepage"].ToString(), texts[12], r["homepage"].ToString());
                item.AuthorEmail = ContactIcon(r["UserEmail"].ToString(), texts[13], "mailto:" + r["UserEmail"]);
                if (ShowOnline)
                {
                    bool male = r["Sex"].ToString() == "1";
                    // One of four pictures is chosen by online state and by whether Sex is "1". An
                    // empty choice leaves AuthorOnline unset.
                    string pic = kOnline.UserIsOnline(item.AuthorID) ? (male ? texts[14] : texts[16]) : (male ? texts[15] : texts[17]);
                    if (pic.Length > 0) item.AuthorOnline = "<img src=\"" + pic + "\" alt=\"\" />";
                }
                if (r["face"].ToString().Length > 0)
                {
                    item.AuthorFace = "<img src=\"" + HttpUtility.HtmlAttributeEncode(r["face"].ToString()) + "\" width=\"" + r["face_Width"] + "\" height=\"" + r["face_Height"] + "\" alt=\"\" />";
                }
                item.AuthorUserTitle = r["usertitle"].ToString();
                item.AuthorRankPic = r["TitlePic"].ToString();
                item.AuthorAdddate = Convert.ToDateTime(r["uAdddate"]);
                item.AuthorTopic = Convert.ToInt32(r["Article"]);
                item.AuthorReplay = Convert.ToInt32(r["reann"]);
                // Posts is the sum of topics and replies, for example 12 + 30 = 42.
                item.AuthorPosts = item.AuthorTopic + item.AuthorReplay;
                item.AuthorWealth = Convert.ToInt32(r["UserWealth"]);
                item.AuthorEP = Convert.ToInt32(r["UserEP"]);
                item.AuthorCP = Convert.ToInt32(r["UserCP"]);
                item.AuthorLocation = r["location"].ToString();
                // A hidden post also drops the signature; managers never have hide set.
                if (!hide && r["SignFlag"].ToString() == "1" && r["underwrite"].ToString().Length > 0)
                {
                    item.AuthorSign = texts[18] + Global.ReplaceBadWord(kc.kbb_UBB(kc.kbb_UBB_Filter(r["underwrite"].ToString(), uc)));
                }
                item.ThreadScores = bbsScores.Parse(r["Score"].ToString());
                threads.Add(item);
            }

            RepeaterPlus rpt = (RepeaterPlus)template.FindControl("ThreadList");
            if (rpt != null)
            {
                // The handler is attached before DataBind so it runs for each item.
                rpt.ItemDataBound += new RepeaterItemEventHandler(RepeaterPlus1_ItemDataBound);
                rpt.DataSource = threads;
                rpt.DataBind();
            }

            //投票
            ArrayList votes = new ArrayList();
            if (ThreadIsVote)
            {
                string[] v = sql.query_single("SELECT voteid,vote,votedata,votetype,voters,timeout,votetitle FROM torralin_Vote WHERE id=@ThreadID", new object[][] { new object[] { "@ThreadID", (int)SqlType.Int, ThreadID } }, "ixdavan_ThreadVote");
                // An empty result is treated as no vote row, which leaves votes empty.
                if (v.Length > 0)
                {
                    ThreadVote vote = new ThreadVote();
                    vote.VoteID = int.Parse(v[0]);
                    vote.VoteTitle = kc.kbb_HTML(v[6], false, false);
                    vote.VoteType = (v[3] == "1") ? ThreadVote.voteType.Multi : ThreadVote.voteType.Single;
                    vote.Lock = ThreadIsLock;
                    vote.Voters = int.Parse(v[4]);
                    // An empty timeout becomes DateTime.MaxValue, so such a vote has no end date.
                    vote.TimeOut = (v[5].Length > 0) ? DateTime.Parse(v[5]) : DateTime.MaxValue;
                    string[] names = v[1].Split('|');
                    string[] nums = v[2].Split('|');
                    int total = 0;
                    // The total sums every count, even counts without a matching name. Options
                    // stop at the shorter of the two lists.
                    for (int i = 0; i < nums.Length; i++) total += int.Parse(nums[i]);
                    for (int i = 0; i < names.Length && i < nums.Length; i++)
                    {
                        ThreadVoteOption option = new ThreadVoteOption();
                        option.OptionID = i;
                        option.OptionName = HttpUtility.HtmlEncode(names[i]);
                        option.OptionNum = int.Parse(nums[i]);
                        // The percent is a fraction. Counts 3|1 give a total of 4 and fractions
                        // 0.75 and 0.25; with a total of 0, each option gets 0.
                        option.OptionPercent = (total > 0) ? (float)option.OptionNum / total : 0;
                        vote.VoteOptions.Add(option);
                    }
                    // Voters are read by VoteID and joined to user names. VoteOptionStr keeps the
                    // stored option text as it is.
                    string[][] users = sql.query_multiline("SELECT v.UserID,u.UserName,v.VoteOption,v.VoteDate FROM torralin_VoteUser v INNER JOIN torralin_User u ON v.UserID=u.UserID WHERE v.VoteID=@VoteID", new object[][] { new object[] { "@VoteID", (int)SqlType.Int, vote.VoteID } }, "ixdavan_ThreadVoteUser");
                    foreach (string[] u in users)
                    {
                        ThreadVoteUser user = new ThreadVoteUser();
                        user.UserID = int.Parse(u[0]);
                        user.UserName = u[1];
                        user.VoteOptionStr = u[2];
                        user.VoteDate = DateTime.Parse(u[3]);
                        vote.VoteUsers.Add(user);
                    }
                    votes.Add(vote);
                }
            }
            rpt = (RepeaterPlus)template.FindControl("ThreadVote");
            if (rpt != null)
            {
                rpt.DataSource = votes;
                rpt.DataBind();
            }
        }

        /// <summary>
        /// 作者联系方式的图标: 有值时显示 pic (无图标时显示值本身), href 非空时加链接
        /// </summary>
        private string ContactIcon(string value, string pic, string href)
        {
            // A whitespace-only value gives an empty string. Without a picture the encoded value
            // itself is shown, and a non-empty href wraps the result in a link.
            if (value.Trim().Length == 0) return string.Empty;
            string html = (pic.Length > 0) ? "<img src=\"" + pic + "\" alt=\"" + HttpUtility.HtmlEncode(value.Trim()) + "\" title=\"" + HttpUtility.HtmlEncode(value.Trim()) + "\" />" : HttpUtility.HtmlEncode(value);
            return (href.Length > 0) ? "<a href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\">" + html + "</a>" : html;
        }
    }
}
