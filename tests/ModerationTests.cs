/*
 * End-to-end xUnit tests of the forum's moderation pages: editing a thread to pin, lock or rate
 * it, removing a rating, moving one or several threads, and deleting threads or single replies.
 * The first instance for a site seeds two boards, an author, a moderator of the first board and a
 * set of threads directly through SQL, restarts the forum once, and keeps the new IDs in static
 * fields for all later tests. Each test then works on its own seeded thread through a member's
 * Browser and checks the tables afterwards, including the per-board counters read by Counts and
 * shifted by Shift. URLs address a single post through the empty query key that Post builds.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Moderation: editing, rating, moving and deleting threads (A_bbsEdit, A_bbsMove, A_bbsMoveMore, A_bbsDeleteMore).</summary>
    [Collection("forum")]
    public class ModerationTests
    {
        readonly ForumSite site;
        /// <summary>
        /// Holds the Url of the site already seeded. xUnit creates a new instance for every test,
        /// so this static field keeps seeding to once per site.
        /// </summary>
        static string ready;
        static int boardA, boardB, author;
        // threads: edit, rating, move, move several (2), delete (thread + a reply of another)
        static int[] tEdit, tRate, tMove, tMore1, tMore2, tDel1, tDel2, tTop;

        public ModerationTests(ForumSite site)
        {
            this.site = site;
            // The static IDs from the earlier seeding stay valid for the same site.
            if (ready == site.Url) return;
            // boards are kept in memory (kCache): add them, and the threads whose counts they hold, then restart the forum
            int cls = Id("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('版务分类',2,0,20)");
            boardA = Id("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,BoardMaster,[Order]) VALUES(" + cls + "," + cls + ",'版务甲','','版务版主',1)");
            boardB = Id("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,BoardMaster,[Order]) VALUES(" + cls + "," + cls + ",'版务乙','','',2)");
            author = Id("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID) VALUES('版务作者','" + ForumSite.Md5("pass1234") + "','m10@localhost',4)");
            // a moderator of board A only: a group with the moderator right (UA field 21) and not admin or super moderator
            int mods = Id("INSERT INTO torralin_UserGroup(ParentGID,UserTitle,MinArticle,TitlePic,MiniPic,MiniTitle,MiniStyle,UA,[Order]) VALUES(0,'版主',0,'','','版主','{0}',"
                + "'1,1,1,1,1,1,1,1,0,1,0,5,20,gif|jpg,500,1,1,1,0,0,0,1,1,1,0,100,1,1,1,0,1,20,50,1,0,0,0,0,1,1,1,1,1,1,1',7)");
            site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID) VALUES('版务版主','" + ForumSite.Md5("pass1234") + "','m10b@localhost'," + mods + ")");
            tEdit = AddThread(boardA, "待置顶的主题", 1, "");
            // The seeded rating is a "$"-separated record whose first fields are the rater and the
            // time and whose third field is 3, the amount AdminRemovesARating expects to be taken
            // back from the author.
            tRate = AddThread(boardA, "有评分的主题", 0, "版主乙$2020-01-01 10:00:00$3$0$0$好");
            tMove = AddThread(boardA, "待移动的主题", 1, "");
            tMore1 = AddThread(boardA, "批量移动一", 0, "");
            tMore2 = AddThread(boardA, "批量移动二", 2, "");
            tDel1 = AddThread(boardA, "待删除的主题", 1, "");
            tDel2 = AddThread(boardA, "删除一个回复", 1, "");
            tTop = AddThread(boardA, "全站置顶的主题", 0, "");
            // TopMode 3 marks the forum-wide pin that the moderator test later expects to survive
            // an edit.
            site.Sql("UPDATE torralin_Thread SET TopMode=3 WHERE ThreadID=" + tTop[0]);
            // The author starts with 3 wealth, the same 3 as the seeded rating.
            site.Sql("UPDATE torralin_User SET UserWealth=3 WHERE UserID=" + author);
            site.Restart();
            ready = site.Url;
        }

        int Id(string insert)
        {
            // Runs the insert and SQLite's last_insert_rowid() in one call and parses the first
            // row it returns as the new ID.
            return int.Parse(site.Sql(insert + "; SELECT last_insert_rowid()")[0]);
        }

        /// <summary>A thread in torralin_Thread/ThreadIndex with its posts in torralin_bbs1; returns {ThreadID, topic post ID, reply IDs...}.</summary>
        int[] AddThread(int board, string topic, int replies, string score)
        {
            // Recount holds the number of replies.
            int t = Id("INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Author,AuthorID,AuthorIP,LastPost,Score,Emot,Recount) VALUES("
                + board + ",'" + topic + "','torralin_bbs1','版务作者'," + author + ",'127.0.0.1','','','', " + replies + ")");
            site.Sql("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID,Category,IsHide) VALUES(" + t + "," + board + ",0,0)");
            // One slot for the thread ID plus one for each post: the topic post and every reply,
            // so 2 replies give 4 slots.
            int[] ids = new int[replies + 2];
            ids[0] = t;
            // Post 0 is the topic with ParentID 0; every reply has the topic post as parent. Only
            // the topic post carries the score, and Flag numbers the posts from 1.
            for (int i = 0; i <= replies; i++)
                ids[i + 1] = Id("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Emot,PostBuyUser,Score,Flag) VALUES("
                    + board + "," + (i == 0 ? 0 : ids[1]) + "," + t + ",'" + topic + "','内容" + i + "','版务作者'," + author + ",'127.0.0.1','','','" + (i == 0 ? score : "") + "'," + (i + 1) + ")");
            // The thread's Flag lists its post IDs and skips the thread ID at index 0; for example
            // {7, 20, 21} gives "20,21".
            site.Sql("UPDATE torralin_Thread SET Flag='" + string.Join(",", Array.ConvertAll(ids, x => x.ToString()), 1, replies + 1) + "' WHERE ThreadID=" + t);
            // The board counters are raised by hand so that they match the inserted rows: one
            // topic, one reply for each reply, and every post for today.
            site.Sql("UPDATE torralin_Board SET TopicNum=TopicNum+1,ReNum=ReNum+" + replies + ",TodayNum=TodayNum+" + (replies + 1) + " WHERE BoardID=" + board);
            return ids;
        }

        // the post in the query string: key "" (ForumControl reads QueryString[""])
        static string Post(string page, int board, int[] t, int post)
        {
            // For example Post("bbsEdit", 5, {7, 20}, 20) gives
            // "Default.aspx?p=bbsEdit&ForumID=5&ThreadID=7&=20".
            return "Default.aspx?p=" + page + "&ForumID=" + board + "&ThreadID=" + t[0] + "&=" + post;
        }

        string One(string sql) { return site.Sql(sql)[0]; }

        /// <summary>The value of the thread's tick box on the board page.</summary>
        static string Tick(string page, int[] t)
        {
            // The tick box value has the form "number,ThreadID,number"; the result is "" when the
            // page shows no tick box for the thread, as for members who are not moderators.
            return Regex.Match(page, "name=\"Meta\" value=\"(\\d+," + t[0] + ",\\d+)\"").Groups[1].Value;
        }

        /// <summary>The action of the board page's form that sends the ticked threads to the page.</summary>
        static string Action(string page, string p)
        {
            // Returns the relative action, such as "?p=bbsMoveMore", which the Browser then posts
            // to.
            return Regex.Match(page, "<form method=\"post\" action=\"(\\?p=" + p + ")\"").Groups[1].Value;
        }

        [Fact]
        public void ModeratorPinsLocksAndRatesAThread()
        {
            Browser b = site.Member("admin", "admin888");
            string url = Post("bbsEdit", boardA, tEdit, tEdit[1]);
            b.Get(url);
            Assert.Contains("待置顶的主题", b.Page);
            // The wealth is read first, so the +5 and +10 checks hold whatever other tests did to
            // the author.
            int wealth = int.Parse(One("SELECT UserWealth FROM torralin_User WHERE UserID=" + author));
            // One post pins, locks and rates: TopMode 1, IsLock 1, and a wealth award of 5 with a
            // memo.
            b.Post(url, "TopMode", "1", "IsLock", "1", "Wealth", "5", "EP", "1", "Memo", "不错", "Submit", "保存");
            Assert.Contains("帖子 " + tEdit[1] + " 已保存", b.Page);
            // UNION ALL returns the two values as two rows, so "1|1" means pinned and locked.
            Assert.Equal("1|1", string.Join("|", site.Sql("SELECT TopMode FROM torralin_Thread WHERE ThreadID=" + tEdit[0] + " UNION ALL SELECT IsLock FROM torralin_Thread WHERE ThreadID=" + tEdit[0])));
            Assert.Contains(tEdit[0].ToString(), One("SELECT Flag FROM torralin_ThreadTop WHERE BoardID=" + boardA).Split(','));
            // A saved rating is stored in the post's Score with the rater's name as its first "$"
            // field.
            Assert.StartsWith("admin$", One("SELECT Score FROM torralin_bbs1 WHERE ID=" + tEdit[1]));
            Assert.Equal((wealth + 5).ToString(), One("SELECT UserWealth FROM torralin_User WHERE UserID=" + author));
            // rating a reply counts for its author as well
            url = Post("bbsEdit", boardA, tEdit, tEdit[2]);
            b.Get(url);
            Assert.Contains("帖子 " + tEdit[2] + " 已保存", b.Post(url, "Wealth", "5", "Memo", "也不错", "Submit", "保存"));
            Assert.Equal((wealth + 10).ToString(), One("SELECT UserWealth FROM torralin_User WHERE UserID=" + author));
            // the board's own moderator edits a thread pinned over the whole forum: the pin stays
            b = site.Member("版务版主", "pass1234");
            url = Post("bbsEdit", boardA, tTop, tTop[1]);
            b.Get(url);
            Assert.Contains("帖子 " + tTop[1] + " 已保存", b.Post(url, "Topic", "全站置顶的主题（改）", "Submit", "保存"));
            Assert.Equal("全站置顶的主题（改）", One("SELECT Topic FROM torralin_Thread WHERE ThreadID=" + tTop[0]));
            Assert.Equal("3", One("SELECT TopMode FROM torralin_Thread WHERE ThreadID=" + tTop[0]));
        }

        [Fact]
        public void AdminRemovesARating()
        {
            Browser b = site.Member("admin", "admin888");
            string url = Post("bbsEdit", boardA, tRate, tRate[1]);
            b.Get(url);
            Assert.Contains("版主乙 于 2020-01-01 10:00:00", b.Page);
            // The 删除 link is a postback whose quotes are HTML-encoded as &#39;; its target control
            // name is pulled out so the next post can act as a click on that link.
            string target = Regex.Match(b.Page, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">删除").Groups[1].Value;
            int wealth = int.Parse(One("SELECT UserWealth FROM torralin_User WHERE UserID=" + author));
            b.Post(url, "__EVENTTARGET", target, "__EVENTARGUMENT", "");
            Assert.Contains("评分已删除", b.Page);
            Assert.Equal("", One("SELECT Score FROM torralin_bbs1 WHERE ID=" + tRate[1]));
            // Removing the rating takes back the 3 recorded in its third field.
            Assert.Equal((wealth - 3).ToString(), One("SELECT UserWealth FROM torralin_User WHERE UserID=" + author));
        }

        [Fact]
        public void ThreadViewLinksTheModerationPagesOnlyForModerators()
        {
            // The link text is HTML-encoded, so the query separators appear as &amp;.
            string edit = "?p=bbsEdit&amp;ForumID=" + boardA + "&amp;ThreadID=" + tRate[0] + "&amp;=" + tRate[1];
            Assert.Contains(edit, site.Member("admin", "admin888").Get("Default.aspx?p=thread&ThreadID=" + tRate[0]));
            string page = site.Member("版务作者", "pass1234").Get("Default.aspx?p=thread&ThreadID=" + tRate[0]);
            Assert.DoesNotContain(edit, page);
            // The author sees only the link to edit their own post, marked Edit=1, and never the
            // moderation page.
            Assert.Contains("&amp;=" + tRate[1] + "&amp;Edit=1", page);
            Assert.Contains("name=\"Meta\"", site.Member("admin", "admin888").Get("Default.aspx?p=forum&ForumID=" + boardA));
            // Tick boxes for batch moves and deletes appear only for moderators.
            Assert.DoesNotContain("name=\"Meta\"", site.Member("版务作者", "pass1234").Get("Default.aspx?p=forum&ForumID=" + boardA));
        }

        [Fact]
        public void MemberWhoIsNotAModeratorCannotEdit()
        {
            Browser b = site.Member("版务作者", "pass1234");
            b.Get(Post("bbsEdit", boardA, tEdit, tEdit[1]));
            // No field whose name ends in "$Topic" is rendered, so the edit form itself is
            // withheld and not just disabled.
            Assert.DoesNotContain("$Topic\"", b.Page);
            Assert.Contains("您没有编辑该帖子的权限", b.Page);
        }

        [Fact]
        public void ModeratorMovesAThreadToAnotherBoard()
        {
            // Pinned first, so the move has to carry TopNum across boards as well.
            Browser b = Pin(tMove);
            string[] before = Counts();
            string url = Post("bbsMove", boardA, tMove, tMove[1]);
            b.Get(url);
            b.Post(url, "TargetForum", boardB.ToString(), "Submit", "移动");
            Assert.Contains("已移动到", b.Page);
            Assert.Equal(boardB.ToString(), One("SELECT BoardID FROM torralin_Thread WHERE ThreadID=" + tMove[0]));
            Assert.Equal(new[] { boardB.ToString(), boardB.ToString() }, site.Sql("SELECT BoardID FROM torralin_bbs1 WHERE RootID=" + tMove[0]).ToArray());
            // tMove has one reply, so board A loses one topic, one reply and one pin, and board B
            // gains the same; for example "3,5,2" becomes "2,4,1".
            Assert.Equal(new[] { Shift(before[0], -1, -1, -1), Shift(before[1], 1, 1, 1) }, Counts());
            Assert.Contains(">待移动的主题<", b.Get("Default.aspx?p=forum&ForumID=" + boardB));
            Assert.DoesNotContain(">待移动的主题<", b.Get("Default.aspx?p=forum&ForumID=" + boardA));
        }

        Browser Pin(int[] t)
        {
            // Signs in as admin and sets TopMode 1 on the thread's topic post; the returned admin
            // browser is reused by the caller.
            Browser b = site.Member("admin", "admin888");
            b.Get(Post("bbsEdit", boardA, t, t[1]));
            b.Post(Post("bbsEdit", boardA, t, t[1]), "TopMode", "1", "Submit", "保存");
            return b;
        }

        string[] Counts()
        {
            // Rows are "TopicNum,ReNum,TopNum". Ordering by BoardID puts board A first, because it
            // was inserted before board B.
            return site.Sql("SELECT TopicNum||','||ReNum||','||TopNum FROM torralin_Board WHERE BoardID IN (" + boardA + "," + boardB + ") ORDER BY BoardID").ToArray();
        }

        static string Shift(string counts, params int[] d)
        {
            string[] c = counts.Split(',');
            // Adds each delta to the matching field; fields beyond the deltas are kept as they
            // are.
            for (int i = 0; i < d.Length; i++) c[i] = (int.Parse(c[i]) + d[i]).ToString();
            return string.Join(",", c);
        }

        [Fact]
        public void MoveToTheSameBoardIsRefused()
        {
            Browser b = site.Member("admin", "admin888");
            string url = Post("bbsMove", boardA, tEdit, tEdit[1]);
            b.Get(url);
            b.Post(url, "TargetForum", boardA.ToString(), "Submit", "移动");
            Assert.Contains("目标版面错误", b.Page);
            Assert.Equal(boardA.ToString(), One("SELECT BoardID FROM torralin_Thread WHERE ThreadID=" + tEdit[0]));
        }

        [Fact]
        public void ModeratorMovesSeveralThreadsAtOnce()
        {
            Browser b = site.Member("admin", "admin888");
            b.Get("Default.aspx?p=forum&ForumID=" + boardA);
            Assert.Contains("<option value=\"" + boardB + "\">版务乙</option>", b.Page);
            // MoveMeta joins the tick box values of the chosen threads with "$", and MoveTag names
            // the target board.
            b.Post(Action(b.Page, "bbsMoveMore"), "MoveMeta", Tick(b.Page, tMore1) + "$" + Tick(b.Page, tMore2), "MoveTag", boardB.ToString());
            // The confirmation lists the topic post IDs of the moved threads, joined by commas.
            Assert.Contains("帖子 " + tMore1[1] + "," + tMore2[1] + " 已移动", b.Page);
            Assert.Equal(new[] { boardB.ToString(), boardB.ToString() }, site.Sql("SELECT BoardID FROM torralin_ThreadIndex WHERE ThreadID IN (" + tMore1[0] + "," + tMore2[0] + ")").ToArray());
        }

        [Fact]
        public void BadMoveMetaIsReported()
        {
            Browser b = site.Member("admin", "admin888");
            b.Get("Default.aspx?p=bbsMoveMore");
            // A board name in place of tick box values must be refused as a malformed list.
            b.Post("Default.aspx?p=bbsMoveMore", "MoveMeta", "版务甲", "MoveTag", boardB.ToString());
            Assert.Contains("帖子列表或目标版面格式错误", b.Page);
        }

        [Fact]
        public void ModeratorDeletesATickedThreadAndAReply()
        {
            // Pinned first, so the deletion must also lower TopNum and drop the thread from
            // ThreadTop.
            Browser b = Pin(tDel1);
            string before = Counts()[0];
            b.Get("Default.aspx?p=forum&ForumID=" + boardA);
            Assert.Contains("帖子 " + tDel1[1] + " 已删除", b.Post(Action(b.Page, "bbsDeleteMore"), "DeleteMeta", Tick(b.Page, tDel1)));
            b.Get("Default.aspx?p=thread&ThreadID=" + tDel2[0]);
            // The reply is deleted through the link next to it on the thread page, whose
            // DeleteMeta ends with the reply's ID; the href is HTML-decoded because its separators
            // are encoded as &amp;.
            Assert.Contains("帖子 " + tDel2[2] + " 已删除", b.Get(WebUtility.HtmlDecode(Regex.Match(b.Page, "href=\"([^\"]*DeleteMeta=[\\d,]*," + tDel2[2] + ")\"").Groups[1].Value)));
            Assert.Empty(site.Sql("SELECT ThreadID FROM torralin_Thread WHERE ThreadID=" + tDel1[0]));
            Assert.Empty(site.Sql("SELECT ID FROM torralin_bbs1 WHERE RootID=" + tDel1[0] + " OR ID=" + tDel2[2]));
            // Only the topic post is left in the thread's post list.
            Assert.Equal(tDel2[1].ToString(), One("SELECT Flag FROM torralin_Thread WHERE ThreadID=" + tDel2[0]));
            // Board A loses one topic and one pin. It also loses two replies: the single reply of
            // tDel1 and the deleted reply of tDel2.
            Assert.Equal(Shift(before, -1, -2, -1), Counts()[0]);
            Assert.DoesNotContain(tDel1[0].ToString(), One("SELECT Flag FROM torralin_ThreadTop WHERE BoardID=" + boardA).Split(','));
        }
    }
}
