/*
 * Exercises search, short messages between members, and the ForumServices.asmx web methods against
 * the running site. Member inserts a user row and logs in through the login page. Send loads the
 * message form and then posts it, and Service posts a form-encoded Str to a web method, reusing
 * the member's cookies. Counters and Id read the user's message counters and a message id straight
 * from the database. Each test uses its own name prefix, so rows left by other tests don't match
 * its queries.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Search, short messages and ForumServices.asmx.</summary>
    [Collection("forum")]
    public class SearchSmsTests
    {
        readonly ForumSite site;
        public SearchSmsTests(ForumSite site) { this.site = site; }

        /// <summary>A new member (group 4), logged in through the login page.</summary>
        Browser Member(string name)
        {
            // The stored password is the Md5 of the name followed by "pw", the same text
            // site.Member types on the login page.
            string md5 = ForumSite.Md5(name + "pw");
            site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID,addDate,lockuser) VALUES('" + name + "','" + md5 + "','" + name + "@localhost',4,datetime('now','localtime'),0)");
            Browser b = site.Member(name, name + "pw");
            // 欢迎登录 on the resulting page shows that the login succeeded.
            Assert.Contains("欢迎登录", b.Page);
            return b;
        }

        /// <summary>Calls a ForumServices.asmx method as the page's script does: HTTP POST of Str to ForumServices.asmx/Method.</summary>
        string Service(Browser b, string method, string str)
        {
            // ASP.NET web services accept an HTTP POST to the .asmx path followed by the method
            // name and answer in XML, so the tests look for values such as ">1</string>".
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(site.Url + "ForumServices.asmx/" + method);
            // Sharing the browser's cookie container makes the call run as the logged-in member.
            req.CookieContainer = b.Cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // A null str sends an empty body with no Str field at all.
            byte[] body = Encoding.UTF8.GetBytes(str == null ? "" : "Str=" + Uri.EscapeDataString(str));
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            // GetResponse throws a WebException if the server answers with an error status.
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream())) return r.ReadToEnd();
        }

        string Send(Browser b, string query, params string[] fields)
        {
            // The form page is loaded first and then posted to the same address, as a browser
            // would do.
            b.Get("Default.aspx?p=sms" + query);
            return b.Post("Default.aspx?p=sms" + query, fields);
        }

        string Counters(string name)
        {
            // Gives "new/total", for example "1/1" for one unread message out of one.
            return site.Sql("SELECT NewSms || '/' || sms FROM torralin_User WHERE UserName='" + name + "'")[0];
        }

        string Id(string where)
        {
            return site.Sql("SELECT MessageID FROM torralin_Message WHERE " + where)[0];
        }

        [Fact]
        public void SearchFindsAPostByAWordOfItsBodyAndByItsAuthor()
        {
            Browser b = Member("sq_poster");
            string author = site.Sql("SELECT UserID FROM torralin_User WHERE UserName='sq_poster'")[0];
            site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo) VALUES(0,0,'搜索测试版','')");
            string board = site.Sql("SELECT MAX(BoardID) FROM torralin_Board")[0];
            site.Sql("INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Flag,Author,AuthorID) VALUES(" + board + ",'秋游','torralin_bbs1','1','sq_poster'," + author + ")");
            string thread = site.Sql("SELECT MAX(ThreadID) FROM torralin_Thread")[0];
            site.Sql("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID) VALUES(" + thread + "," + board + ")");
            site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID) VALUES(" + board + ",0," + thread + ",'秋游','一起去看银杏叶','sq_poster'," + author + ")");

            // 20 more hits by admin make two pages; the pager posts the search back with the page number (its __submit script)
            site.Sql("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i+1 FROM n WHERE i<20) INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID) SELECT " + board + ",1," + thread + ",'回帖','银杏'||i,'admin',1 FROM n");
            b.Get("Default.aspx");
            string query = b.Link("搜索");
            b.Get(query);
            string page = b.Post(query, "Query_Keyword", "银杏", "Query_Btype", "2", "Query_Search", "搜索");
            Assert.Contains("共找到 21 篇帖子，第 1 / 2 页", page);
            // Takes the page number from the __submit call of the 下一页 link and posts it as Page.
            // The page text is appended, so the thread link may be found on either page.
            page += b.Post(query, "Page", Regex.Match(page, "__submit\\((\\d+)\\);\" title=\"\\d+\">下一页").Groups[1].Value);
            Assert.Contains("共找到 21 篇帖子，第 2 / 2 页", page);
            Assert.Contains("ThreadID=" + thread + "\">秋游</a>", page);

            // Searching by author also works from the query string alone.
            page = b.Get("Default.aspx?p=query&Query_Author=sq_poster");
            Assert.Contains("ThreadID=" + thread + "\">秋游</a>", page);
            Assert.Contains("搜索测试版", page);

            // 降序 applies to the other sorts too: by post title, the reply 冬泳 comes after 秋游
            site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID) VALUES(" + board + ",1," + thread + ",'冬泳','冷','sq_poster'," + author + ")");
            b.Get("Default.aspx?p=query");
            page = b.Post("Default.aspx?p=query", "Query_Author", "sq_poster", "Query_Sort", "2", "Query_Order", "2", "Query_Search", "搜索");
            // Singleline lets . cross line breaks between the two titles.
            Assert.Matches(new Regex(">秋游</a>.*>冬泳</a>", RegexOptions.Singleline), page);

            b.Get("Default.aspx?p=query");
            // A search with neither keyword nor author returns a prompt.
            Assert.Contains("请输入要搜索的关键字或作者", b.Post("Default.aspx?p=query", "Query_Search", "搜索"));
        }

        [Fact]
        public void QueryTemplateGoesToTheErrorPageWhenItFindsNothing()
        {
            Browser b = Member("qt_member");
            // No message has this id, so the read page shows its not-found text.
            Assert.Contains("没有这条短消息", b.Get("Default.aspx?p=smsread&MessageID=987654"));
        }

        [Fact]
        public void MemberSendsAMessageAReplyAndAForward()
        {
            Browser a = Member("ss_alice"), b = Member("ss_bob");
            Member("ss_carol");
            // SendTo fills in the recipient, so only the topic and body are posted.
            Assert.Contains("短消息已发送", Send(a, "&SendTo=ss_bob", "Topic", "问候", "BodyText", "你好 bob", "Submit", "发送"));
            Assert.Equal("1/1", Counters("ss_bob"));
            // One send stores two rows: the recipient's inbox copy with IsSendBox 0, and the
            // sender's copy.
            Assert.Equal("2", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE Sender='ss_alice' AND Incept='ss_bob' AND Body='你好 bob'")[0]);

            string id = Id("Incept='ss_bob' AND IsSendBox=0");
            // ReID opens a reply form with the original sender already filled in.
            b.Get("Default.aspx?p=sms&ReID=" + id);
            Assert.Contains("value=\"ss_alice\"", b.Page);
            b.Post("Default.aspx?p=sms&ReID=" + id, "Submit", "发送");
            // The reply body quotes the original message, starting with its sender's name.
            Assert.Contains("[quote=ss_alice,", site.Sql("SELECT Body FROM torralin_Message WHERE Sender='ss_bob' AND Incept='ss_alice' AND IsSendBox=0")[0]);

            // Makes ss_carol a friend of ss_bob, so she appears in the recipient list of the
            // forward form.
            site.Sql("INSERT INTO torralin_Friend(UserID,FriendID) SELECT u.UserID,f.UserID FROM torralin_User u, torralin_User f WHERE u.UserName='ss_bob' AND f.UserName='ss_carol'");
            b.Get("Default.aspx?p=sms&FwID=" + id);
            Assert.Contains("<option value=\"ss_carol\">ss_carol</option>", b.Page);
            b.Post("Default.aspx?p=sms&FwID=" + id, "SmsTo", "ss_carol", "Submit", "发送");
            // The forwarded topic starts with "Fw:".
            Assert.StartsWith("Fw:", site.Sql("SELECT Topic FROM torralin_Message WHERE Sender='ss_bob' AND Incept='ss_carol' AND IsSendBox=0")[0]);

            Assert.Contains("收件人不存在", Send(a, "", "SmsTo", "ss_nobody", "Topic", "t", "BodyText", "b", "Submit", "发送"));
            Assert.Contains("请输入内容", Send(a, "&SendTo=ss_bob", "Topic", "t", "BodyText", "", "Submit", "发送"));
            // Neither the unknown recipient nor the empty body changed ss_bob's counters.
            Assert.Equal("1/1", Counters("ss_bob"));

            // a word beginning with "on" and a later "=" are plain text, kept as written
            Send(a, "&SendTo=ss_carol", "Topic", "见面", "BodyText", "明天 online 见，房间=301", "Submit", "发送");
            Assert.Equal("2", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE Sender='ss_alice' AND Incept='ss_carol' AND Body='明天 online 见，房间=301'")[0]);
        }

        [Fact]
        public void MemberSavesADraftAndSendsItLater()
        {
            Browser a = Member("dr_alice");
            Member("dr_bob");
            Assert.Contains("草稿已保存", Send(a, "", "SmsTo", "dr_bob", "Topic", "草稿", "BodyText", "稍后发送", "Save", "存为草稿"));
            // A saved draft counts in the sender's total but not as new.
            Assert.Equal("0/1", Counters("dr_alice"));
            string id = Id("Sender='dr_alice' AND IsOutBox=1");
            Assert.Contains("MessageID=" + id + "\">草稿</a>", a.Get("Default.aspx?p=smsdraft"));

            a.Get("Default.aspx?p=sms&MessageID=" + id);
            Assert.Contains("value=\"dr_bob\"", a.Page);
            Assert.Contains("短消息已发送", a.Post("Default.aspx?p=sms&MessageID=" + id, "Submit", "发送"));
            // Sending the draft clears IsOutBox on that same row.
            Assert.Equal("0", site.Sql("SELECT IsOutBox FROM torralin_Message WHERE MessageID=" + id)[0]);
            // Once sent, the draft no longer counts in the sender's total; the recipient gets one
            // new message.
            Assert.Equal("0/0", Counters("dr_alice"));
            Assert.Equal("1/1", Counters("dr_bob"));
        }

        /// <summary>Sends a message from a new member to another new member; returns the reader's browser and the inbox row's id.</summary>
        Browser Received(string prefix, out string id)
        {
            Browser b = Member(prefix + "_bob");
            Send(Member(prefix + "_alice"), "&SendTo=" + prefix + "_bob", "Topic", "见面", "BodyText", "明天见", "Submit", "发送");
            id = Id("Incept='" + prefix + "_bob' AND IsSendBox=0");
            return b;
        }

        [Fact]
        public void MemberReadsANewMessageFromTheInbox()
        {
            string id;
            Browser b = Received("in", out id);
            b.Get("Default.aspx");
            string inbox = b.Get(b.Link("短消息"));
            Assert.Contains("新短消息 <span id=\"NewSms\">1</span> 条", inbox);
            string link = "?p=smsread&amp;MessageID=" + id;
            // Carriage returns are removed so the check holds with either line ending.
            Assert.Contains("<b>[新]</b>\n<a href=\"" + link + "\">见面</a>", inbox.Replace("\r", ""));
            // The link is taken from HTML, so &amp; is turned back into & before the request.
            string read = b.Get("Default.aspx" + link.Replace("&amp;", "&"));
            Assert.Contains("明天见", read);
            // On the first open of an unread message, the page marks it with SmsMarked 1.
            Assert.Contains("var SmsMarked = 1;", read);
            // A browser that isn't logged in is asked to log in before using messages.
            Assert.Contains("请先登录再使用短消息", new Browser(site).Get("Default.aspx?p=smsinbox"));
        }

        [Fact]
        public void ReadSmsCountsTheOpenedMessageAsRead()
        {
            string id;
            Browser b = Received("rd", out id);
            b.Get("Default.aspx?p=smsread&MessageID=" + id);
            // The call carries no message id, only the member's cookies; the page opened just
            // before is what ties it to this message.
            Service(b, "ReadSms", null);
            Assert.Equal("1", site.Sql("SELECT IsRead FROM torralin_Message WHERE MessageID=" + id)[0]);
            Assert.Equal("0/1", Counters("rd_bob"));
            // Opening the message again shows SmsMarked 0 and leaves the counters alone, so a read
            // is never counted twice.
            Assert.Contains("var SmsMarked = 0;", b.Get("Default.aspx?p=smsread&MessageID=" + id));
            Assert.Equal("0/1", Counters("rd_bob"));
        }

        [Fact]
        public void DeleteSmsMovesToTheRecycleBinAndPurgesIt()
        {
            string id;
            Browser b = Received("rc", out id);
            // Mode 1 with the id moves the message to the recycle bin (IsSaveBox 1). The unread
            // count drops while the total stays 1.
            Assert.Contains(">1</string>", Service(b, "DeleteSms", "1|" + id));
            Assert.Equal("1", site.Sql("SELECT IsSaveBox FROM torralin_Message WHERE MessageID=" + id)[0]);
            Assert.Contains("MessageID=" + id + "\">见面</a>", b.Get("Default.aspx?p=smsrecycle"));
            Assert.Equal("0/1", Counters("rc_bob"));

            // Mode 4 removes the row entirely, and the total falls to 0.
            Assert.Contains(">1</string>", Service(b, "DeleteSms", "4|" + id));
            Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE MessageID=" + id)[0]);
            Assert.Equal("0/0", Counters("rc_bob"));
        }

        [Fact]
        public void MemberEmptiesTheSentBoxAndTheRecycleBin()
        {
            Browser a = Member("em_alice"), b = Member("em_bob");
            Send(a, "&SendTo=em_bob", "Topic", "一", "BodyText", "1", "Submit", "发送");
            Send(a, "&SendTo=em_bob", "Topic", "二", "BodyText", "2", "Submit", "发送");
            // Mode 3 clears ss_alice's sent copies, while ss_bob's inbox copies stay.
            Assert.Contains(">1</string>", Service(a, "DeleteAllSms", "3"));
            Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE Sender='em_alice' AND IsSendBox=1 AND IsSaveBox=0")[0]);
            Assert.Equal("2", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE Incept='em_bob' AND IsSendBox=0 AND IsSaveBox=0")[0]);
            Assert.Contains("没有短消息", a.Get("Default.aspx?p=smssend"));

            // emptying one's recycle bin leaves the other member's recycled copies, and each counter follows its own
            Assert.Contains(">1</string>", Service(b, "DeleteAllSms", "1"));
            Assert.Contains(">1</string>", Service(a, "DeleteAllSms", "4"));
            // ss_alice emptying her recycle bin left ss_bob's two recycled messages in place.
            Assert.Equal("2", site.Sql("SELECT COUNT(*) FROM torralin_Message WHERE Incept='em_bob' AND IsSaveBox=1")[0]);
            Assert.Contains(">1</string>", Service(b, "DeleteAllSms", "4"));
            Assert.Equal("0/0", Counters("em_bob"));
        }

        [Fact]
        public void OnlyAnAdminListsAServerFolder()
        {
            // Only the admin gets a listing of the folder; an ordinary member gets the empty
            // answer "|||".
            Assert.Contains("Skins.config", Service(site.Member("admin", "admin888"), "IOList", "~/skins"));
            Assert.Contains(">|||</string>", Service(Member("io_member"), "IOList", "~/skins"));
        }
    }
}
