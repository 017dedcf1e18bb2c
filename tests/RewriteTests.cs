/*
 * Checks that the forum serves rewritten addresses such as thread-N.aspx and forum-N.aspx with the
 * same content as their query-string forms, and that the "rewrite" skin writes its links in that
 * form. It also checks that compiled views leave no placeholders and that a host page embedding
 * the forum shows one fixed page. Each test calls Seed first, which writes one class, board,
 * thread and two posts into the shared database and restarts the site. The static board and thread
 * ids carry that data to every later test. All tests share the "forum" collection's ForumSite, so
 * they run one at a time with the other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>URL rewriting in and out (skin "rewrite" has IsUrlReWrite 1), code translators, the forum hosted in a user control.</summary>
    [Collection("forum")]
    public class RewriteTests
    {
        readonly ForumSite site;
        public RewriteTests(ForumSite site) { this.site = site; }

        /// <summary>
        /// Static because xUnit builds a new instance of the class for each test; a null board
        /// means nothing has been seeded yet in this run.
        /// </summary>
        static string board, thread;

        /// <summary>
        /// Returns the first cell of the first result row, here the MAX id of the row just
        /// inserted.
        /// </summary>
        string Id(string sql) { return site.Sql(sql)[0]; }

        /// <summary>One board with one thread of two posts, put in once; the forum is restarted to drop its board cache.</summary>
        void Seed()
        {
            // The seed runs once per test run, so later tests reuse the same ids and don't add
            // duplicate rows.
            if (board != null) return;
            site.Sql("INSERT INTO torralin_Class(ClassTitle,Child) VALUES('分区rw',1)");
            string cls = Id("SELECT MAX(ClassID) FROM torralin_Class");
            site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,BoardMaster,TopicNum,TopNum) VALUES(" + cls + "," + cls + ",'版面rw','','',1,0)");
            board = Id("SELECT MAX(BoardID) FROM torralin_Board");
            site.Sql("INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Author,AuthorID,LastPost,Score,Flag,TopMode,Recount) VALUES(" + board + ",'主题rw','torralin_bbs1','admin',1,'$$$','','',0,1)");
            thread = Id("SELECT MAX(ThreadID) FROM torralin_Thread");
            site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Flag,Score,PostBuyUser,Emot) VALUES(" + board + ",0," + thread + ",'主题rw','正文rw','admin',1,'127.0.0.1',0,'','','')");
            // The reply's ParentID is the lowest post id under the thread, which is the opening
            // post inserted just above; the reply gets Flag 1 and the opening post Flag 0.
            site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Flag,Score,PostBuyUser,Emot) VALUES(" + board + ",(SELECT MIN(ID) FROM torralin_bbs1 WHERE RootID=" + thread + ")," + thread + ",'回复rw','回复正文rw','admin',1,'127.0.0.1',1,'','','')");
            // Sets the thread's Flag to its post ids joined by commas in ascending order, for
            // example "5,6" when the two posts got ids 5 and 6.
            site.Sql("UPDATE torralin_Thread SET Flag=(SELECT group_concat(ID) FROM (SELECT ID FROM torralin_bbs1 WHERE RootID=" + thread + " ORDER BY ID)) WHERE ThreadID=" + thread);
            site.Sql("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID) VALUES(" + thread + "," + board + ")");
            site.Restart();
        }

        /// <summary>
        /// Returns the inner text of each postbody div in page order; the match is non-greedy, so a
        /// div nested inside a post body would end that post's text early.
        /// </summary>
        static string[] Posts(string page)
        {
            return Regex.Matches(page, "<div class=\"postbody\">(.*?)</div>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void RewrittenAddressesServeTheSamePages()
        {
            Seed();
            Browser b = new Browser(site);
            // The query-string address gives the reference list: the opening post, then the reply.
            string[] posts = Posts(b.Get("Default.aspx?p=thread&ThreadID=" + thread));
            Assert.Equal(new[] { "正文rw", "回复正文rw" }, posts);
            // The same bodies must come back from thread-N.aspx and from thread-N-1.aspx, the
            // address that names page 1.
            Assert.Equal(posts, Posts(b.Get("thread-" + thread + ".aspx")));
            Assert.Equal(posts, Posts(b.Get("thread-" + thread + "-1.aspx")));
            Assert.Contains(">主题rw</a>", b.Get("forum-" + board + ".aspx"));
            // a query string after the rewritten address is kept
            Assert.Contains("href=\"skins/default/css/green/style.css\"", b.Get("thread-" + thread + ".aspx?_Skin=plain"));
        }

        [Fact]
        public void RewriteSkinWritesTheLinksInTheRewrittenForm()
        {
            Seed();
            Browser b = new Browser(site);
            // With the default skin, links use the query-string form, with & written as &amp;.
            Assert.Contains("href=\"?p=forum&amp;ForumID=" + board + "\"", b.Get("Default.aspx"));

            // This request switches the browser to the "rewrite" skin, and the next plain request
            // to Default.aspx already writes forum-N.aspx links.
            b.Get("Default.aspx?Skin=rewrite");
            Assert.Contains("href=\"forum-" + board + ".aspx\"", b.Get("Default.aspx"));
            string page = b.Get("forum-" + board + ".aspx");
            Assert.Contains("href=\"thread-" + thread + ".aspx\">主题rw</a>", page);
            Assert.Contains("href=\"user-1.aspx\">admin</a>", page);
            // the views' own ?… links resolve as a browser resolves them: against the page's base address, or the page itself
            Uri at = new Uri(site.Url + "forum-" + board + ".aspx");
            // If the page has a base element, its href is resolved against the page address to
            // form the base for relative links.
            Match bs = Regex.Match(page, "<base href=\"([^\"]*)\"");
            if (bs.Success) at = new Uri(at, bs.Groups[1].Value);
            // Follows the link labelled 登录 and expects the login view, marked by Login_User.
            Assert.Contains("Login_User", b.Get(new Uri(at, b.Link("登录")).ToString()));
        }

        [Fact]
        public void ViewsAreCopiedThroughTheTranslators()
        {
            Seed();
            string compiled = Path.Combine(site.Site, "skins/default/_compiled");
            // Removes earlier compiled views so this request compiles them again from the skin
            // sources.
            if (Directory.Exists(compiled)) Directory.Delete(compiled, true);
            string page = new Browser(site).Get("Default.aspx?p=thread&ThreadID=" + thread);
            // ${path} (SystemCodeTranslator) in the header, ${Section,Key} (LanguageTranslator) in the thread view
            Assert.Contains("href=\"skins/default/css/style.css\"", page);
            // Single throws unless exactly one compiled thread view exists.
            string view = File.ReadAllText(Directory.GetFiles(compiled, "ThreadLists_*.ascx").Single());
            Assert.Contains("本帖有附件，您没有下载附件的权限", view);
            Assert.DoesNotContain("${", view);
        }

        [Fact]
        public void HostPageShowsTheFixedForumPage()
        {
            Seed();
            Browser b = new Browser(site);
            string page = b.Get("host/Embed.aspx");
            Assert.Contains("<h1>本站首页</h1>", page);
            Assert.Contains(">版面rw</a>", page);
            // The image path climbs out of host/ with ../ to reach the skin folder.
            Assert.Contains("src=\"../skins/default/images/forum_nonew.gif\"", page);
            // The board link is resolved against the host page address, and following it must list
            // the seeded thread.
            Assert.Contains(">主题rw</a>", b.Get(new Uri(new Uri(site.Url + "host/Embed.aspx"), b.Link("版面rw")).ToString()));
            Assert.Contains("Powered by", page);
            // the page id is fixed by PageParam
            page = b.Get("host/Embed.aspx?p=login");
            Assert.Contains(">版面rw</a>", page);
            Assert.DoesNotContain("Login_User", page);
        }
    }
}
