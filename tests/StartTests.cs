/*
 * Tests the kernel behind Default.aspx. It covers page ids and their views, the error and info
 * pages, skin and CSS choice from the query or the cookie, closing the forum, online counts, guest
 * fallback, the footer, and the board index and class pages. The helpers write straight into the
 * database. SetSetting replaces one field of Forum_Settings, while AddClass and AddBoard insert
 * rows and return the new id from last_insert_rowid. Tests then call site.Restart so the forum
 * reads its cached data again. Css extracts the first stylesheet link from a page, which tells the
 * tests which skin and CSS a request got.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>The kernel on Default.aspx (views, skins and CSS, closed forum, online count, login cookie, copyright line), the board index and the class page.</summary>
    [Collection("forum")]
    public class StartTests
    {
        readonly ForumSite site;
        public StartTests(ForumSite site) { this.site = site; }

        /// <summary>
        /// BlueCss is the stylesheet of the default skin; GreenCss is the one seen with the plain
        /// skin or the green CSS.
        /// </summary>
        const string BlueCss = "skins/default/css/style.css", GreenCss = "skins/default/css/green/style.css";

        // Config (torralin_Config), kCache (classes, boards, online list) and the locked IP list are read once and
        // kept in memory; as after a change of web.config, the restarted forum reads them from the database again.

        // Forum_Settings field i (fields separated by |||)
        void SetSetting(int i, string value)
        {
            // The pipes are escaped because | means alternation in a regex; an index beyond the
            // last field throws.
            string[] st = Regex.Split(site.Sql("SELECT Forum_Settings FROM torralin_Config")[0], @"\|\|\|");
            st[i] = value;
            site.Sql("UPDATE torralin_Config SET Forum_Settings='" + string.Join("|||", st) + "'");
        }

        int AddClass(string title, int mode)
        {
            // Both statements run in one call, so the last_insert_rowid of the same connection is
            // returned. Order is bracketed because it is an SQL keyword.
            return int.Parse(site.Sql("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('" + title + "',0," + mode + ",50); SELECT last_insert_rowid()")[0]);
        }

        int AddBoard(int classID, int rootCID, string title, int topics, int replies, int today)
        {
            // The three counts are topics, replies and today's posts; the index shows them as, for
            // example, "12 / 34 / 5".
            return int.Parse(site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order],TopicNum,ReNum,TodayNum) VALUES("
                + classID + "," + rootCID + ",'" + title + "','" + title + "说明',1," + topics + "," + replies + "," + today + "); SELECT last_insert_rowid()")[0]);
        }

        static string Css(string page)
        {
            // Returns an empty string when the page has no stylesheet link.
            return Regex.Match(page, "<link rel=\"stylesheet\" type=\"text/css\" href=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void DefaultPageAndPageIdLoadTheirViewsAndAnUnknownIdShowsTheErrorPage()
        {
            Browser b = new Browser(site);
            // The empty path, the site root, serves the home page.
            string page = b.Get("");
            Assert.Contains("<title>ixdavan论坛-首页</title>", page);
            Assert.Contains("在线 ", page);
            Assert.Contains("Powered by", page);
            Assert.Contains("<title>ixdavan论坛-登录</title>", b.Get("Default.aspx?p=login"));

            page = b.Get("Default.aspx?p=nosuchpage");
            Assert.Contains("<h2>页面加载错误</h2>", page);
            // The page-loading error page comes without the usual footer.
            Assert.DoesNotContain("Powered by", page);
            // the page id is shown as text in the error
            Assert.Contains("&lt;b&gt;nosuchpage&lt;/b&gt;", b.Get("Default.aspx?p=%3cb%3enosuchpage%3c/b%3e"));
        }

        [Fact]
        public void AnErrorWhileBuildingThePageEndsOnTheInfoPage()
        {
            Browser b = new Browser(site);
            // An unknown ClassID ends on the info page, which keeps the footer.
            string page = b.Get("Default.aspx?p=forum&ClassID=987654");
            Assert.Contains("<div class=\"err\">", page);
            Assert.Contains("分类不存在或编号错误", page);
            Assert.Contains("<title>ixdavan论坛-信息</title>", page);
            Assert.Contains("Powered by", page);
        }

        [Fact]
        public void SkinInTheQueryHoldsForOneRequestAndForItsErrorRedirect()
        {
            Browser b = new Browser(site);
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx?_Skin=plain")));
            // _Skin applies to one request only, so the next plain request has the default look
            // again.
            Assert.Equal(BlueCss, Css(b.Get("Default.aspx")));

            string page = b.Get("Default.aspx?_Skin=plain&p=forum&ClassID=987654");
            Assert.Contains("分类不存在或编号错误", page);
            // The error reached from a _Skin request still uses that skin.
            Assert.Equal(GreenCss, Css(page));
        }

        [Fact]
        public void ChosenSkinIsKeptInTheCookie()
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx");
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx?Skin=plain")));
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx?p=forum")));
            // Skin= is stored as SkinName in the ixdavan cookie, so later requests keep it.
            Assert.Contains("SkinName=plain", b.Cookies.GetCookies(new Uri(site.Url))["ixdavan"].Value);

            // an unknown skin changes nothing
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx?Skin=nosuchskin")));
            Assert.Equal(BlueCss, Css(b.Get("Default.aspx?Skin=default")));
        }

        [Fact]
        public void ChosenCssIsKeptInTheCookie()
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx");
            // CSS= sets the CSS, and Url sends the browser on to the given page, here the login
            // page.
            string page = b.Get("Default.aspx?CSS=green&Url=" + Uri.EscapeDataString("?p=login"));
            Assert.Contains("<title>ixdavan论坛-登录</title>", page);
            Assert.Equal(GreenCss, Css(page));
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx")));
            Assert.Contains("CSSName=green", b.Cookies.GetCookies(new Uri(site.Url))["ixdavan"].Value);

            // a CSS the skin doesn't have changes nothing
            Assert.Equal(GreenCss, Css(b.Get("Default.aspx?CSS=nosuchcss")));
        }

        [Fact]
        public void ClosedForumShowsTheErrorPage()
        {
            Browser b = new Browser(site);
            try
            {
                // Setting field 10 to 1 closes the forum; the finally block reopens it so a failed
                // check doesn't leave other tests facing a closed site.
                SetSetting(10, "1");
                site.Restart();
                string page = b.Get("Default.aspx");
                Assert.Contains("论坛暂时关闭", page);
                Assert.DoesNotContain("Powered by", page);
                // pages marked open when closed (Page.config field 3 = 1) still load
                Assert.Contains("Powered by", b.Get("Default.aspx?p=info&Mode=Info"));
            }
            finally
            {
                SetSetting(10, "0");
                site.Restart();
            }
            Assert.Contains("Powered by", b.Get("Default.aspx"));
        }

        [Fact]
        public void VisitorsAreTrackedOnlineAndTheMostOnlineIsRecorded()
        {
            Browser first = new Browser(site);
            first.Get("Default.aspx");   // online before the record is reset: no new visitor while restarting
            // After the record is set to 0, the restart keeps the first visitor online, so the
            // record becomes 1 and a new visitor raises it to 2.
            site.Sql("UPDATE torralin_Config SET Maxonline_Num=0");
            site.Restart(first);
            Assert.Equal("1", site.Sql("SELECT Maxonline_Num FROM torralin_Config")[0]);
            Assert.Contains("在线 2 人", new Browser(site).Get("Default.aspx"));
            Assert.Equal("2", site.Sql("SELECT Maxonline_Num FROM torralin_Config")[0]);
        }

        [Fact]
        public void VisitorWithoutAValidLoginCookieIsAGuest()
        {
            // the log-in from the remember-me cookie needs a member log-in to issue the cookie
            Browser first = new Browser(site);
            Match before = Regex.Match(first.Get("Default.aspx"), @"会员 (\d+) 人，游客 (\d+) 人");
            Browser b = new Browser(site);
            // A login cookie holding an arbitrary value must add one guest and no member.
            b.Cookies.Add(new Uri(site.Url), new Cookie("__ixdavan", "0123456789ABCDEF"));
            Match after = Regex.Match(b.Get("Default.aspx"), @"会员 (\d+) 人，游客 (\d+) 人");
            Assert.Equal(before.Groups[1].Value, after.Groups[1].Value);
            Assert.Equal(int.Parse(before.Groups[2].Value) + 1, int.Parse(after.Groups[2].Value));
        }

        [Fact]
        public void EveryPageEndsWithTheCopyrightAndTimingLine()
        {
            string page = new Browser(site).Get("Default.aspx?p=forum");
            Assert.Contains("Powered by: <span title=\"20060626\">torralin 4.0.1</span>", page);
            // The timing line carries seconds, a query count and memory use in kb.
            Assert.Matches(@"Processed in [0-9.]+ second\(s\), \d+ queries, Memory Use [0-9, ]+ kb", page);
        }

        [Fact]
        public void BoardIndexShowsClassesWithTheirBoardsAndTheClassPageOnlyItsOwn()
        {
            int cid = AddClass("索引测试分类", 0);
            int board = AddBoard(cid, cid, "索引测试版面甲", 12, 34, 5);
            AddBoard(cid, cid, "索引测试版面乙", 7, 8, 0);
            // The negated board id as ClassID makes this board a sub-board of 甲; it shows up on
            // 甲's own page.
            AddBoard(-board, cid, "索引测试子版面", 3, 0, 0);
            AddClass("索引测试另一分类", 0);
            // The & in a master's name must be written as &amp; in the page.
            site.Sql("UPDATE torralin_Board SET BoardMaster='版主&甲' WHERE BoardID=" + board);
            site.Restart();

            Browser b = new Browser(site);
            string page = b.Get("Default.aspx");
            Assert.Contains("<a href=\"?p=forum&amp;ClassID=" + cid + "\">索引测试分类</a>", page);
            Assert.Contains("索引测试另一分类", page);
            Assert.Matches(">索引测试版面甲</a>.*\\s*<td>12 / 34 / 5</td>", page);
            Assert.Matches(">索引测试版面乙</a>.*\\s*<td>7 / 8 / 0</td>", page);
            Assert.Contains("forum_new.gif", page);
            Assert.Contains("子版面", page);   // in the board's pop-up menu
            Assert.Contains(">版主&amp;甲</a>", page);

            page = b.Get("Default.aspx?p=forum&ClassID=" + cid);
            Assert.Contains("<title>ixdavan论坛-索引测试分类-论坛</title>", page);
            Assert.Contains("索引测试版面乙", page);
            // The class page leaves out the heading of the other class.
            Assert.DoesNotContain("\">索引测试另一分类</a></th>", page);

            page = b.Get("Default.aspx?p=forum&ForumID=" + board);
            Assert.Contains("<a href=\"?p=forum&amp;ForumID=" + board + "\">索引测试版面甲</a></th>", page);
            Assert.Matches(">索引测试子版面</a>.*\\s*<td>3 / 0 / 0</td>", page);
        }

        [Fact]
        public void ClassCanBeSwitchedBetweenNormalAndSimpleDisplay()
        {
            int cid = AddClass("显示测试分类", 0);
            AddBoard(cid, cid, "显示测试版面", 1, 2, 3);
            site.Restart();

            Browser b = new Browser(site);
            Assert.Matches(">显示测试版面</a>.*\\s*<td>1 / 2 / 3</td>", b.Get("Default.aspx"));
            // SimpleClass switches the class to compact display, which shows today's count in
            // brackets and a plus icon leading back. The choice is kept in the cookie.
            string page = b.Get("Default.aspx?SimpleClass=" + cid);
            Assert.Contains("href=\"?NormalClass=" + cid + "#" + cid + "\"><img src=\"skins/default/images/plus.gif\" alt=\"展开显示该分类的版面\"", page);
            Assert.Matches(">显示测试版面</a> \\(3\\)", page);
            Assert.DoesNotMatch(">显示测试版面</a>.*\\s*<td>1 / 2 / 3</td>", page);
            Assert.Matches(">显示测试版面</a> \\(3\\)", b.Get("Default.aspx"));   // kept in the cookie

            // NormalClass restores the full rows and shows the link back to the compact display.
            page = b.Get("Default.aspx?NormalClass=" + cid);
            Assert.Contains("href=\"?SimpleClass=" + cid + "#" + cid + "\"><img src=\"skins/default/images/nofollow.gif\" alt=\"简洁显示该分类的版面\"", page);
            Assert.Matches(">显示测试版面</a>.*\\s*<td>1 / 2 / 3</td>", page);
        }
    }
}
