/*
 * Writes boards, threads, posts, polls and files straight into the database, then reads them back
 * as a guest through the board list, thread pages, profiles, inline replies, feeds and text views,
 * checking the markup. Board builds one class, board and member, a set of ordinary threads plus
 * one pinned thread, each with a first post and index rows. Replies adds posts to a board's first
 * thread and rebuilds its Flag list. GuestUA turns on guest rights by position. Each test gets a
 * fresh name from the static seq counter, restarts the site after writing, and restores any
 * settings or rights it changed in finally. The feed tests share one board built once by Feed.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Reading: thread lists, threads, profiles, inline replies, feeds.
    /// Boards, threads and posts are put into the database here; the forum caches boards, pinned threads,
    /// groups and settings, so each test reloads the application (web.config touched) after writing them.</summary>
    [Collection("forum")]
    public class ReadingTests
    {
        readonly ForumSite site;
        public ReadingTests(ForumSite site) { this.site = site; }

        /// <summary>
        /// Static because xUnit makes a new instance for every test. A per-instance counter would
        /// hand out the same names again.
        /// </summary>
        static int seq;
        /// <summary>
        /// Stay 0 until Feed has built the shared feed board; after that, Feed reuses them for the
        /// rest of the run.
        /// </summary>
        static int feedBoard, feedThread;

        /// <summary>
        /// Returns the first value of the query's result and fails if there is none.
        /// </summary>
        string Id(string sql) { return site.Sql(sql)[0]; }

        /// <summary>A board with its own member and <paramref name="threads"/> threads (one topic post each) plus one pinned thread.</summary>
        int Board(string name, int threads)
        {
            site.Sql("INSERT INTO torralin_Class(ClassTitle,Child) VALUES('分区" + name + "',1)");
            string cls = Id("SELECT MAX(ClassID) FROM torralin_Class");
            // TopicNum is threads+1 and TopNum is 1. They are set by hand to match the threads
            // inserted below, pinned one included.
            site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,BoardMaster,TopicNum,TopNum) VALUES(" + cls + "," + cls + ",'版面" + name + "','','', " + (threads + 1) + ",1)");
            string board = Id("SELECT MAX(BoardID) FROM torralin_Board");
            // Article is threads+1, one for each first post. Wealth, location, Oicq and signature
            // are what the profile and thread pages are checked against.
            site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID,UserTitle,Article,reann,location,UserWealth,Oicq,underwrite) VALUES('" + name + "','x','" + name + "@example.com',2,'注册会员'," + (threads + 1) + ",0,'杭州',123,'10001','签名" + name + "')");
            string user = Id("SELECT UserID FROM torralin_User WHERE UserName='" + name + "'");
            // The recursive CTE counts from 1 to threads, giving topics 主题name-1, -2 and so on.
            // Its base row always exists, so a count below 1 still makes one thread.
            site.Sql("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i+1 FROM n WHERE i<" + threads + ") INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Author,AuthorID,LastPost,Score,Flag,TopMode) SELECT " + board + ",'主题" + name + "-'||i,'torralin_bbs1','" + name + "'," + user + ",'$$$','','',0 FROM n");
            site.Sql("INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Author,AuthorID,LastPost,Score,Flag,TopMode) VALUES(" + board + ",'置顶" + name + "','torralin_bbs1','" + name + "'," + user + ",'$$$','','',1)");
            // One first post per thread, with ParentID 0, RootID set to the thread, and a body of
            // 正文 followed by the topic.
            site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Flag,Score,PostBuyUser,Emot) SELECT BoardID,0,ThreadID,Topic,'正文'||Topic,Author,AuthorID,'127.0.0.1',0,'','','' FROM torralin_Thread WHERE BoardID=" + board);
            // Each thread's Flag becomes its single post's ID. Replies later reads this Flag as
            // the parent of its new posts, so this step must come first.
            site.Sql("UPDATE torralin_Thread SET Flag=(SELECT ID FROM torralin_bbs1 b WHERE b.RootID=torralin_Thread.ThreadID) WHERE BoardID=" + board);
            site.Sql("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID) SELECT ThreadID,BoardID FROM torralin_Thread WHERE BoardID=" + board + " ORDER BY ThreadID");
            // The pinned thread is registered in ThreadTop, with its ThreadID stored in Flag.
            site.Sql("INSERT INTO torralin_ThreadTop(BoardID,Flag) SELECT BoardID,ThreadID FROM torralin_Thread WHERE Topic='置顶" + name + "'");
            return int.Parse(board);
        }

        /// <summary>Adds <paramref name="n"/> replies to the board's first thread, alternately by its member and by admin,
        /// the first one scored, the last one with an attachment; returns the thread id.</summary>
        int Replies(int board, int n)
        {
            // The lowest ThreadID on the board, which is the thread 主题name-1.
            string thread = Id("SELECT MIN(ThreadID) FROM torralin_Thread WHERE BoardID=" + board);
            // Odd replies are by the board's member and even ones by admin (UserID 1). Only reply
            // 1 gets a score string. Every reply's ParentID is the thread's current Flag, the
            // first post's ID.
            site.Sql("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i+1 FROM n WHERE i<" + n + ") INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Flag,Score,PostBuyUser,Emot,SignFlag) SELECT t.BoardID,t.Flag,t.ThreadID,'回复'||i,'回复正文'||i,CASE i%2 WHEN 0 THEN 'admin' ELSE t.Author END,CASE i%2 WHEN 0 THEN 1 ELSE t.AuthorID END,'127.0.0.1',i,CASE i WHEN 1 THEN 'admin$2024-01-01 12:00:00$5$1$0$好帖' ELSE '' END,'','',1 FROM n, torralin_Thread t WHERE t.ThreadID=" + thread);
            // Recount becomes n, and Flag becomes all the thread's post IDs in ID order, joined by
            // commas. With n=2 that is three IDs.
            site.Sql("UPDATE torralin_Thread SET Recount=" + n + ",Flag=(SELECT group_concat(ID) FROM (SELECT ID FROM torralin_bbs1 WHERE RootID=" + thread + " ORDER BY ID)) WHERE ThreadID=" + thread);
            // The attachment goes on the newest post of the thread and is named 资料 followed by the
            // thread ID and .zip.
            site.Sql("INSERT INTO torralin_UpFile(File_BoardID,File_Name,File_Ext,File_Uploader,File_UploaderID,File_Size,File_bbsID,Real_Name,File_Type) VALUES(" + board + ",'a.zip','zip','admin',1,2048,(SELECT MAX(ID) FROM torralin_bbs1 WHERE RootID=" + thread + "),'资料" + thread + ".zip','zip')");
            return int.Parse(thread);
        }

        /// <summary>Sets guest rights (group 1 UA fields) and returns the old UA.</summary>
        string GuestUA(params int[] fields)
        {
            // UA is a comma list. Each given position is set to "1", and the old string is
            // returned for the caller to write back. The caller must restart the site for the
            // change to apply.
            string old = Id("SELECT UA FROM torralin_UserGroup WHERE UserGroupID=1");
            string[] ua = old.Split(',');
            foreach (int f in fields) ua[f] = "1";
            site.Sql("UPDATE torralin_UserGroup SET UA='" + string.Join(",", ua) + "' WHERE UserGroupID=1");
            return old;
        }

        [Fact]
        public void BoardListIsPagedWithThePinnedThreadFirst()
        {
            string name = "rd" + (++seq) + "list";
            int board = Board(name, 25);
            site.Restart();
            Browser b = new Browser(site);
            string page = b.Get("Default.aspx?p=forum&ForumID=" + board);
            MatchCollection topics = Regex.Matches(page, "ThreadID=\\d+\">(置顶|主题)" + name + "[^<]*<");
            // 25 threads plus the pinned one make 26. Page 1 shows the pinned thread first and
            // then 20 more, 21 in all; the newest thread, -25, is among them.
            Assert.Equal(21, topics.Count);
            Assert.Contains(">置顶" + name + "<", topics[0].Value);
            Assert.Contains("主题" + name + "-25<", page);
            Assert.Contains("第 1/2 页，共 26 个主题", page);
            Assert.Contains("版面" + name + "：主题 26", page);
            page = b.Get("Default.aspx?p=forum&ForumID=" + board + "&Page=2");
            // Page 2 holds the remaining 5, including the oldest, -1, and does not show the pinned
            // thread again.
            Assert.Equal(5, Regex.Matches(page, "ThreadID=\\d+\">主题" + name).Count);
            Assert.Contains("主题" + name + "-1<", page);
            Assert.DoesNotContain("置顶" + name, page);

            // A board page with no ForumID gives the board-number error.
            Assert.Contains("版面编号错误", b.Get("Default.aspx?p=forum"));
        }

        [Fact]
        public void BoardCategoriesListAndFilterItsThreads()
        {
            string name = "rd" + (++seq) + "cat";
            int board = Board(name, 3);
            string thread = Id("SELECT MAX(ThreadID) FROM torralin_Thread WHERE BoardID=" + board + " AND TopMode=0");
            // Only the newest ordinary thread is put in category 7.
            site.Sql("UPDATE torralin_ThreadIndex SET Category=7 WHERE ThreadID=" + thread);
            string old = Id("SELECT Forum_Settings FROM torralin_Config");
            string[] settings = old.Split(new string[] { "|||" }, StringSplitOptions.None);
            // Entry 21 lists categories as id$title$board, separated by |. Both categories belong
            // to this board; only 7 has a thread.
            settings[21] = "7$讨论区$" + board + "|8$公告区$" + board;
            site.Sql("UPDATE torralin_Config SET Forum_Settings='" + string.Join("|||", settings) + "'");
            site.Restart();
            try
            {
                Browser b = new Browser(site);
                string page = b.Get("Default.aspx?p=forum&ForumID=" + board);
                Assert.Contains("CategoryID=7\">讨论区</a>", page);
                Assert.Contains("CategoryID=8\">公告区</a>", page);
                page = b.Get("Default.aspx?p=forum&ForumID=" + board + "&CategoryID=7");
                Assert.Single(Regex.Matches(page, "ThreadID=\\d+\">主题" + name));
                Assert.Contains("ThreadID=" + thread + "\">", page);
            }
            finally
            {
                site.Sql("UPDATE torralin_Config SET Forum_Settings='" + old + "'");
                site.Restart();
            }
        }

        [Fact]
        public void ThreadShowsEachPostWithItsAuthorAttachmentScoreAndPoll()
        {
            string name = "rd" + (++seq) + "view";
            int board = Board(name, 1);
            // One first post plus 11 replies make 12 posts. Page 1 shows floors 1 to 10 and page 2
            // shows floor 12.
            int thread = Replies(board, 11);
            site.Sql("UPDATE torralin_Thread SET IsVote=1 WHERE ThreadID=" + thread);
            // Counts of 3 and 1 out of 4 voters give the 75% checked below. The far timeout keeps
            // the poll open.
            site.Sql("INSERT INTO torralin_Vote(id,votetitle,vote,votedata,votetype,voters,timeout) VALUES(" + thread + ",'同意吗','赞成|反对','3|1',0,4,'2099-01-01 00:00:00')");
            string file = Id("SELECT MAX(File_ID) FROM torralin_UpFile");
            string ua = GuestUA(26);
            site.Restart();
            try
            {
                Browser b = new Browser(site);
                string page = b.Get("Default.aspx?p=thread&ThreadID=" + thread);
                Assert.Contains("版面" + name + "</a> > 主题" + name + "-1", page);
                for (int i = 1; i <= 10; i++) Assert.Contains(">" + i + " 楼 ", page);
                Assert.DoesNotContain(">11 楼 ", page);
                Assert.Contains(">" + name + "</a>", page);
                Assert.Contains("UserID=1\">admin</a>", page);
                Assert.Contains("回复正文2", page);
                Assert.Contains("签名" + name, page);
                // The score string on reply 1 shows up as its scorer with +5 money and +1
                // experience.
                Assert.Contains("admin 金钱 +5 经验 +1", page);
                // 3 of 3+1 votes is 75%.
                Assert.Contains("赞成：3 票（75%）", page);
                Assert.Contains("<h3>投票：同意吗（", page);
                Assert.Contains("第 1/2 页，共 12 篇", page);
                page = b.Get("Default.aspx?p=thread&ThreadID=" + thread + "&Page=2");
                Assert.Contains(">12 楼 ", page);
                Assert.Contains("<a href=\"?ViewUpfile=" + file + "\">资料" + thread + ".zip</a>", page);
                // Two page views of the thread make Reads 2.
                Assert.Equal("2", Id("SELECT Reads FROM torralin_Thread WHERE ThreadID=" + thread));
                // From thread -1, the next thread is the pinned one, which was inserted later.
                // From there, the previous link leads back to -1.
                Assert.Contains("<h3>置顶" + name + "</h3>", b.Get(b.Link("下一主题")));
                Assert.Contains("<h3>主题" + name + "-1</h3>", b.Get(b.Link("上一主题")));

                // lockuser=2 hides the member's posts behind a notice and drops their signature.
                site.Sql("UPDATE torralin_User SET lockuser=2 WHERE UserName='" + name + "'");
                page = b.Get("Default.aspx?p=thread&ThreadID=" + thread);
                Assert.Contains("该用户的发言已被屏蔽", page);
                Assert.DoesNotContain("签名" + name, page);

                // An ID with no thread gives the not-found message instead of an error page.
                Assert.Contains("主题不存在或编号错误", b.Get("Default.aspx?p=thread&ThreadID=999999"));
            }
            finally
            {
                site.Sql("UPDATE torralin_UserGroup SET UA='" + ua + "' WHERE UserGroupID=1");
                site.Restart();
            }
        }

        [Fact]
        public void ThreadListExpandsRepliesInline()
        {
            string name = "rd" + (++seq) + "tree";
            int board = Board(name, 1);
            int thread = Replies(board, 3);
            string ua = GuestUA(16);
            site.Restart();
            try
            {
                Browser b = new Browser(site);
                string page = b.Get("Default.aspx?p=forum&ForumID=" + board);
                Assert.Contains("<tr id=\"tr" + thread + "\"", page);
                Assert.Contains("function __doListReply", page);
                // The row's expand link targets the hidden frame and loads the thread's replies
                // through LoadReplay; it is HTML-decoded before use.
                string link = WebUtility.HtmlDecode(Regex.Match(page, "id=\"link" + thread + "\" href=\"([^\"]*)\" target=\"hiddenframe\"").Groups[1].Value);
                Assert.StartsWith("?LoadReplay=" + thread, link);
                page = b.Get("Default.aspx" + link);
                // The response runs script in the parent page to put the replies into the thread's
                // row cell.
                Assert.Contains("parent.__doListReply(", page);
                Assert.Contains("'trtd" + thread + "'", page);
                // A reply line links the reply's title and then its author's profile.
                Assert.Contains(">回复3</a> - <a href=\"?p=user&amp;UserName=" + name + "\">", page);
                Assert.Contains(">回复2</a>", page);
                // The script flips the link's Hide=On to Hide=Off, so the next click collapses the
                // list.
                Assert.Contains("Link.href=Link.href.replace('Hide=On','Hide=Off')", page);
                // a tree picture with an apostrophe and a label with markup stay inside their attribute and script strings
                page = b.Get("Default.aspx" + link.Replace("TreeNodePic=", "TreeNodePic=it%27s%2f").Replace("TreeNodeString1=", "TreeNodeString1=%3cb%3e收起%3c%2fb%3e"));
                // The apostrophe is HTML-encoded inside the img attribute.
                Assert.Contains("<img src=\"it&#39;s/skins/default/images/", page);
                Assert.Contains("Tree.src='it\\u0027s/skins/default/images/", page);
                Assert.Contains("Tree.alt='\\u003cb\\u003e收起\\u003c/b\\u003e'", page);
            }
            finally
            {
                site.Sql("UPDATE torralin_UserGroup SET UA='" + ua + "' WHERE UserGroupID=1");
                site.Restart();
            }
        }

        [Fact]
        public void ProfileShowsTheMembersRow()
        {
            string name = "rd" + (++seq) + "user";
            site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID,UserTitle,Article,reann,location,UserWealth,Oicq,underwrite) VALUES('" + name + "','x','" + name + "@example.com',2,'注册会员',7,3,'苏州',321,'20002','签名" + name + "')");
            string id = Id("SELECT UserID FROM torralin_User WHERE UserName='" + name + "'");
            Browser b = new Browser(site);
            string page = b.Get("Default.aspx?p=user&UserName=" + name);
            Assert.Contains("<h2>" + name + "</h2>", page);
            Assert.Contains("<td>" + id + "</td>", page);
            // Posts and replies are shown as Article / reann, here 7 / 3.
            Assert.Contains("<td>7 / 3</td>", page);
            // Wealth comes first, followed by two more values that are zero for this member.
            Assert.Contains("<td>321 / 0 / 0</td>", page);
            Assert.Contains("<td>苏州</td>", page);
            Assert.Contains("签名" + name, page);
            // The same profile is also reached by UserID.
            Assert.Contains("<h2>" + name + "</h2>", b.Get("Default.aspx?p=user&UserID=" + id));

            // An unknown name gives the not-found message.
            Assert.Contains("该用户不存在", b.Get("Default.aspx?p=user&UserName=nobody" + name));
        }

        [Fact]
        public void OwnPanelShowsTheGuestTemplate()
        {
            // Without a login, the own panel shows the guest template and neither panel link.
            string page = new Browser(site).Get("Default.aspx?p=user");
            Assert.Contains("<h2>游客</h2>", page);
            Assert.Contains("您还没有登录。", page);
            Assert.DoesNotContain("会员面板", page);
            Assert.DoesNotContain("管理员面板", page);
        }

        void Feed()
        {
            // Builds the shared board only once; later calls return straight away.
            if (feedBoard > 0) return;
            feedBoard = Board("rdfeed", 2);
            // Two replies go on the first thread, so its feed holds the first post plus two
            // replies.
            feedThread = Replies(feedBoard, 2);
            site.Restart();
        }

        [Fact]
        public void BoardRssListsItsThreads()
        {
            Feed();
            string page = new Browser(site).Get("Default.aspx?p=rss&ForumID=" + feedBoard);
            Assert.Contains("<title>ixdavan论坛-版面rdfeed</title>", page);
            Assert.Contains("<title>主题rdfeed-1</title>", page);
            Assert.Contains("<title>主题rdfeed-2</title>", page);
            Assert.Contains("?p=thread&amp;ThreadID=" + feedThread + "</link>", page);
        }

        [Fact]
        public void ThreadRssListsItsPosts()
        {
            Feed();
            string page = new Browser(site).Get("Default.aspx?p=rssthread&ThreadID=" + feedThread);
            Assert.Contains("<title>ixdavan论坛-版面rdfeed-主题rdfeed-1</title>", page);
            Assert.Contains("<title>回复1</title>", page);
            Assert.Contains("<title>回复2</title>", page);
            // One item for the first post and one for each of the two replies.
            Assert.Equal(3, Regex.Matches(page, "<item>").Count);
        }

        [Fact]
        public void BoardAsText()
        {
            Feed();
            string page = new Browser(site).Get("Default.aspx?p=forumtxt&ForumID=" + feedBoard);
            Assert.Contains("Forum: 版面rdfeed", page);
            Assert.Contains("主题rdfeed-2 - rdfeed (", page);
        }

        [Fact]
        public void ThreadAsText()
        {
            Feed();
            string page = new Browser(site).Get("Default.aspx?p=threadtxt&ThreadID=" + feedThread);
            Assert.Contains("Topic: 主题rdfeed-1", page);
            Assert.Contains("Title: 回复2", page);
            Assert.Contains("回复正文2", page);
            Assert.Contains("admin - ", page);
        }

        [Fact]
        public void QihooFeedReportsTheLastThread()
        {
            Feed();
            string page = new Browser(site).Get("Default.aspx?p=qihoo&ThreadID=" + feedThread);
            // LastTid is the highest ThreadID in the whole database, not only on the feed board.
            Assert.Contains("<LastTid>" + Id("SELECT MAX(ThreadID) FROM torralin_Thread") + "</LastTid>", page);
            Assert.Contains("<BBSName><![CDATA[ixdavan论坛]]></BBSName>", page);
            Assert.Contains("<Access>true</Access>", page);
            Assert.Contains("<Author><![CDATA[rdfeed]]></Author>", page);
            Assert.Contains("<Subject><![CDATA[主题rdfeed-1]]></Subject>", page);
            Assert.Contains("<Author><![CDATA[admin]]></Author>", page);
            Assert.Contains("<Subject><![CDATA[回复2]]></Subject>", page);
            // ThreadID=0 matches no thread, so Access is false.
            Assert.Contains("<Access>false</Access>", new Browser(site).Get("Default.aspx?p=qihoo&ThreadID=0"));
        }
    }
}
