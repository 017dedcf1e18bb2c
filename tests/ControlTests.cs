/*
 * Checks the markup the header, footer and index controls build from rows seeded once into the
 * database. xUnit makes an instance for each test, but the static ids and the lock let only the
 * first constructor seed the rows and restart the forum; later instances reuse the stored ids.
 * Tests then read pages through fresh Browser sessions, mostly as guests, and look for markup
 * built from those ids. The two online tests each use a board of their own, so their visitor
 * counts stay apart.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>The controls of the header, footer and index: rows put in the database once, then the forum restarted
    /// (its class/board/announcement caches, links and birthdays are read once per application).</summary>
    [Collection("forum")]
    public class ControlTests
    {
        readonly ForumSite site;
        static readonly object seedLock = new object();
        /// <summary>
        /// Ids of the seeded rows. classId stays null until seeding is done and marks it.
        /// </summary>
        static string classId, boardId, subId, listId, countId, siteAfficheId, boardAfficheId;

        public ControlTests(ForumSite site)
        {
            this.site = site;
            // Guards the seeding so it runs only once for all instances.
            lock (seedLock)
            {
                if (classId != null) return;
                site.Sql("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('控件分类',1,0,50)");
                // MAX(ClassID) right after the insert gives the new row's id. The same pattern
                // follows for each table.
                classId = site.Sql("SELECT MAX(ClassID) FROM torralin_Class")[0];
                site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES(" + classId + "," + classId + ",'控件版面','',1)");
                boardId = site.Sql("SELECT MAX(BoardID) FROM torralin_Board")[0];
                // A negative ClassID makes this a sub-board of the board, while RootCID still
                // names the class.
                site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES(-" + boardId + "," + classId + ",'控件子版','',1)");
                subId = site.Sql("SELECT MAX(BoardID) FROM torralin_Board")[0];
                site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES(" + classId + "," + classId + ",'在线版甲','',2)");
                listId = site.Sql("SELECT MAX(BoardID) FROM torralin_Board")[0];
                site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES(" + classId + "," + classId + ",'在线版乙','',3)");
                countId = site.Sql("SELECT MAX(BoardID) FROM torralin_Board")[0];
                // BoardID 0 makes a site-wide announcement.
                site.Sql("INSERT INTO torralin_Affiche(BoardID,Topic,Body,UserName) VALUES(0,'全站公告甲','公告正文甲','admin')");
                siteAfficheId = site.Sql("SELECT MAX(AfficheID) FROM torralin_Affiche")[0];
                site.Sql("INSERT INTO torralin_Affiche(BoardID,Topic,Body,UserName) VALUES(" + boardId + ",'版面公告乙','公告正文乙','admin')");
                boardAfficheId = site.Sql("SELECT MAX(AfficheID) FROM torralin_Affiche")[0];
                // Type 0 is a text link; Type 1 is an image link whose Object holds the picture
                // address.
                site.Sql("INSERT INTO torralin_bbsLink(Type,[Object],Link,LinkWord) VALUES(0,'友站说明','http://link.example/','友站丙'),(1,'http://link.example/logo.gif','http://pic.example/','图片友站')");
                DateTime now = DateTime.Now;
                // The birthday is written as "year,month,day" with today's month and day and a
                // year 30 back, so today's list shows age 30.
                site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID,birthday) VALUES('寿星丁','x','d@localhost',4,'"
                    + (now.Year - 30) + "," + now.Month + "," + now.Day + "')");
                // The restart happens inside the lock, so no test reads pages before the seeded
                // rows are loaded.
                site.Restart();
            }
        }

        [Fact]
        public void BreadcrumbLinksClassAndBoardsWithPopupMenus()
        {
            string page = new Browser(site).Get("Default.aspx?p=forum&ForumID=" + subId);
            string nav = Regex.Match(page, "<div class=\"nav\">.*?</div>", RegexOptions.Singleline).Value;
            // The class link opens a pop-up menu named after the class id.
            Assert.Contains("href=\"?p=forum&amp;ClassID=" + classId + "\" onmouseover=\"showmenu(event,___nav_" + classId, nav);
            Assert.Contains(">控件版面</a>", nav);
            Assert.Contains(">控件子版</a>", nav);
            // The ___top script variable of the nav holds the parent board's link.
            Assert.Contains("?p=forum&amp;ForumID=" + boardId, Regex.Match(nav, "var ___top='[^']*'").Value);
        }

        [Fact]
        public void WindowTitleNamesForumClassBoardsAndPage()
        {
            string page = new Browser(site).Get("Default.aspx?p=forum&ForumID=" + subId);
            // The title joins the forum, class, board, sub-board and page name with "-".
            Assert.Contains("<title>ixdavan论坛-控件分类-控件版面-控件子版-论坛</title>", page);
        }

        [Fact]
        public void JumpDropdownListsClassesBoardsAndSubBoards()
        {
            string page = new Browser(site).Get("Default.aspx");
            // The prefixes mark the depth: ╋ for a class, ├ for a board, and ︱├ for a sub-board.
            Assert.Contains("<option value=\"?p=forum&amp;ClassID=" + classId + "\">╋控件分类</option>", page);
            Assert.Contains("<option value=\"?p=forum&amp;ForumID=" + boardId + "\">　├控件版面</option>", page);
            Assert.Contains("<option value=\"?p=forum&amp;ForumID=" + subId + "\">　︱├控件子版</option>", page);
        }

        [Fact]
        public void OnlineListShowsTheVisitorsOfABoard()
        {
            new Browser(site).Get("Default.aspx?p=forum&ForumID=" + listId);
            new Browser(site).Get("Default.aspx?p=forum&ForumID=" + listId);
            // The user agent carries markup, so the test can check how it is escaped.
            Browser ie = new Browser(site) { UserAgent = "Mozilla/4.0 (compatible; MSIE <b>6.0</b>; Windows NT 5.1)" };
            ie.Get("Default.aspx?p=login");
            ie.Post("Default.aspx?p=login", "Login_User", "admin", "Login_Pass", "admin888", "CookieDate", "0", "Login_Submit", "登录");
            string page = new Browser(site).Get("Default.aspx");
            // Only the two guests stand on this board. The admin session's last page is the login
            // page.
            Assert.Equal(2, Regex.Matches(page, "所在位置：在线版甲-浏览主题列表").Count);
            // the browser's name is text in the member's pop-up menu, also after the attribute is read
            string menu = WebUtility.HtmlDecode(Regex.Match(page, "onmouseover=\"(showmenu\\(event,modify\\('[^\"]*Internet Explorer[^\"]*)\"").Groups[1].Value);
            // One decode still leaves &lt;b&gt;, so the agent was escaped twice and shows as text.
            Assert.Contains("浏览器：Microsoft Internet Explorer &lt;b&gt;6.0&lt;/b&gt;[BR]", menu);
        }

        [Fact]
        public void OnlineCountersCountTheVisitorsOfABoard()
        {
            new Browser(site).Get("Default.aspx?p=forum&ForumID=" + countId);
            string page = new Browser(site).Get("Default.aspx?p=forum&ForumID=" + countId);
            // The total depends on other tests' sessions. Only this board's part is fixed: two
            // guests and no members.
            Assert.Matches("目前共有 \\d+ 人在线，其中会员 0 人 \\(隐身 0 人\\)，游客 2 人", page);
        }

        [Fact]
        public void OnlineListLinkTargetsTheHiddenFrame()
        {
            string page = new Browser(site).Get("Default.aspx");
            Assert.Contains("<iframe name=\"hiddenframe\"", page);
            // The link loads into the hidden frame and carries OnlineList=0 and Hide=On.
            Assert.Matches("<a target=\"hiddenframe\" id=\"onlineListLink\" href=\"\\?OnlineList=0&amp;[^\"]*Hide=On[^\"]*\">\\[显示在线列表\\]</a>", page);
        }

        [Fact]
        public void HiddenFrameFillsAndHidesTheOnlineList()
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx?p=forum&ForumID=" + subId);
            // The href is decoded so its &amp; separators become "&".
            string href = WebUtility.HtmlDecode(Regex.Match(b.Page, "id=\"onlineListLink\" href=\"([^\"]*)\"").Groups[1].Value);
            // The frame's answer is a script that fills the list element and changes the link
            // caption.
            string shown = b.Get("Default.aspx" + href);
            Assert.Contains("List.innerHTML='", shown);
            Assert.Contains("所在位置：控件子版-浏览主题列表", shown);
            Assert.Contains("Link.innerHTML='[关闭在线列表]'", shown);
            // Hide=Off returns a script that hides the list again.
            string hidden = b.Get("Default.aspx" + href.Replace("Hide=On", "Hide=Off"));
            Assert.Contains("List.style.display='none'", hidden);
        }

        [Fact]
        public void AnnouncementLineShowsTheSiteAndTheBoardAnnouncement()
        {
            Browser b = new Browser(site);
            Assert.Contains("<marquee", b.Get("Default.aspx"));
            // The site announcement links with ForumID=0.
            Assert.Contains("<a href=\"?p=affiche&amp;ForumID=0&amp;AfficheID=" + siteAfficheId + "\">全站公告甲</a>", b.Page);
            b.Get("Default.aspx?p=forum&ForumID=" + boardId);
            // A board page also shows that board's own announcement.
            Assert.Contains("<a href=\"?p=affiche&amp;ForumID=" + boardId + "&amp;AfficheID=" + boardAfficheId + "\">版面公告乙</a>", b.Page);
        }

        [Fact]
        public void AnnouncementPageShowsTheAnnouncementOrSaysItIsMissing()
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx?p=affiche&ForumID=" + boardId + "&AfficheID=" + boardAfficheId);
            Assert.Contains("<th>版面公告乙</th>", b.Page);
            Assert.Contains("公告正文乙", b.Page);
            // An unknown announcement id gives a message rather than an error page.
            Assert.Contains("公告不存在或已被删除", b.Get("Default.aspx?p=affiche&ForumID=0&AfficheID=999999"));
        }

        [Fact]
        public void BirthdaysOfTodayAreListed()
        {
            string page = new Browser(site).Get("Default.aspx");
            string id = site.Sql("SELECT UserID FROM torralin_User WHERE UserName='寿星丁'")[0];
            // The age shown is computed from the seeded birthday.
            Assert.Contains("<a href=\"?p=user&amp;UserID=" + id + "\">寿星丁</a> (30 岁)", page);
        }

        [Fact]
        public void FriendLinksAreListed()
        {
            string page = new Browser(site).Get("Default.aspx");
            Assert.Contains("<a href=\"http://link.example/\" title=\"友站说明\" target=\"_blank\">友站丙</a>", page);
            // An image link shows its picture, with the LinkWord as alt text.
            Assert.Contains("<img src=\"http://link.example/logo.gif\" alt=\"图片友站\" /></a>", page);
        }

        [Fact]
        public void PickingACssFromTheListChangesTheNextPage()
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx");
            Assert.Contains("href=\"skins/default/css/style.css\"", b.Page);
            Assert.Contains("<a href=\"?Skin=default\" class=\"now\">默认皮肤</a>", b.Page);
            Assert.Contains("<a href=\"?CSS=green\">绿色</a>", b.Page);
            // The CSS query switches the stylesheet path and marks that entry as current.
            b.Get("Default.aspx?CSS=green");
            Assert.Contains("href=\"skins/default/css/green/style.css\"", b.Page);
            Assert.Contains("<a href=\"?CSS=green\" class=\"now\">绿色</a>", b.Page);
        }
    }
}
