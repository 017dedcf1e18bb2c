/*
 * Drives the forum through its own web pages as logged-in members, then checks the database rows
 * that each action leaves behind. Member inserts a user row and logs in through the login page.
 * NewThread and NewPoll follow the board's links to the post form, submit it, and find the new
 * thread by its topic. PostFile builds a multipart postback by hand, so uploads carry the hidden
 * state of the last fetched page. All tests share one ForumSite through the "forum" collection, so
 * every test uses its own user names and topics, and any test that changes settings puts them back
 * and restarts the site in a finally block.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Posting: threads, polls, replies, quotes, edits, attachments, downloads, votes, paid posts.</summary>
    [Collection("forum")]
    public class PostTests
    {
        /// <summary>
        /// Shared collection fixture: it runs SQL against the forum database, logs members in and
        /// restarts the application.
        /// </summary>
        readonly ForumSite site;
        public PostTests(ForumSite site) { this.site = site; }

        /// <summary>A new member (password pass123) logged in through the login page.</summary>
        Browser Member(string name, int group = 4, int wealth = 0)
        {
            // The password is stored as the MD5 of pass123, the same password used to log in just
            // below. Group defaults to 4 and wealth to 0, so a caller can give a buyer money.
            // Values are joined straight into the SQL, so a name must not contain a quote.
            site.Sql("INSERT INTO torralin_User (UserName, UserPassword, UserEmail, UserGroupID, UserTitle, TitlePic, Sex, homepage, face, face_Width, face_Height, addDate, birthday, TimeSpan, lockuser, Question, Answer, UserLastIP, UserThisIP, ActiveCode, UserWealth) VALUES ('"
                + name + "', '" + ForumSite.Md5("pass123") + "', '" + name + "@localhost', " + group + ", '', '', 1, '', '', 64, 64, datetime('now','localtime'), '', 8, 0, '', '', '127.0.0.1', '127.0.0.1', '', " + wealth + ")");
            Browser b = site.Member(name, "pass123");
            // Checking for the login success text here makes a failed login show up at this point,
            // not later as a posting failure.
            Assert.Contains("登录成功", b.Page);
            return b;
        }

        /// <summary>
        /// Returns the first value the query yields. Indexing fails when nothing comes back, so a
        /// missing row raises an exception instead of giving a wrong value.
        /// </summary>
        string One(string sql) { return site.Sql(sql)[0]; }

        /// <summary>Opens the post form through its link on the board page; returns its address.</summary>
        string Form(Browser b, string link)
        {
            // The link is looked up on the page just loaded, so board 1 must be fetched first. The
            // form page is then loaded so that a following Post submits from it, and its address
            // is returned for posting back.
            b.Get("?p=forum&ForumID=1");
            string url = b.Link(link);
            b.Get(url);
            return url;
        }

        /// <summary>A new thread on board 1 with the form's first mood.</summary>
        string NewThread(Browser b, string topic, string body)
        {
            string post = Form(b, "发表主题");
            // The mood value is taken from the first Post_Emot input on the form page. The
            // counters test expects this to give images/emot/face1.gif in the thread row.
            b.Post(post, "Post_Topic", topic, "Post_Body_Text", body, "Post_Emot", Regex.Match(b.Page, "Post_Emot\" value=\"([^\"]*)\"").Groups[1].Value, "Post_Flag_Replay", "0", "Post_Submit", "发表");
            // Looked up by topic, so two tests that use the same topic would read each other's
            // thread.
            return One("SELECT ThreadID FROM torralin_Thread WHERE Topic='" + topic + "'");
        }

        /// <summary>A new poll on board 1 through the board page's poll link; returns its ThreadID.</summary>
        string NewPoll(Browser b, string topic, string title, string options, string timeout)
        {
            // Options are separated by CRLF and the timeout is passed through as given. The first
            // poll test passes "0" and the voting test passes "7".
            b.Post(Form(b, "发起投票"), "Post_Topic", topic, "Post_Body_Text", "请投票", "Post_Vote_Topic", title,
                "Post_Vote_Body", options, "Post_Vote_Type", "0", "Post_Vote_Timeout", timeout, "Post_Flag_Replay", "0", "Post_Submit", "发表");
            // IsVote=1 makes sure the row found is the poll thread and not an ordinary thread with
            // the same topic.
            return One("SELECT ThreadID FROM torralin_Thread WHERE Topic='" + topic + "' AND IsVote=1");
        }

        /// <summary>Posts the last page's server form as multipart/form-data with one file; returns the response body.</summary>
        string PostFile(Browser b, string url, string fileField, string fileName, byte[] data, params string[] fields)
        {
            // A fresh GUID in the boundary keeps it from appearing inside the file bytes or any
            // field value.
            string boundary = "----ix" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            Action<string> w = s => { byte[] x = Encoding.UTF8.GetBytes(s); body.Write(x, 0, x.Length); };
            // Every hidden input on the last page is copied into the body, so the server gets the
            // form state back with the upload. The pattern needs type, name and value in that
            // order inside the tag. Values are HTML-decoded because the page writes them encoded.
            foreach (Match m in Regex.Matches(b.Page, "<input[^>]*type=\"hidden\"[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase))
                w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + m.Groups[1].Value + "\"\r\n\r\n" + WebUtility.HtmlDecode(m.Groups[2].Value) + "\r\n");
            // Fields come as name/value pairs; for example "up_submit", "上传" becomes one part.
            // Names go through b.Name before being written.
            for (int i = 0; i < fields.Length; i += 2)
                w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + b.Name(fields[i]) + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            // The file part header is written as text and the raw bytes follow it unchanged, so
            // binary data is not re-encoded.
            w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + b.Name(fileField) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            body.Write(data, 0, data.Length);
            // The closing boundary ends in "--", as multipart requires, after the CRLF that ends
            // the file data.
            w("\r\n--" + boundary + "--\r\n");
            // The relative address is resolved against the site root, the same way the browser's
            // own requests are.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(site.Url), url));
            // Sharing the browser's cookie container sends the logged-in session with the upload.
            req.CookieContainer = b.Cookies;
            // A redirect is not followed, so the body of the direct response is what gets
            // returned.
            req.AllowAutoRedirect = false;
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] all = body.ToArray();
            using (Stream s = req.GetRequestStream()) s.Write(all, 0, all.Length);
            // The response is always read as UTF-8, whatever its headers say.
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }

        /// <summary>
        /// Fixed image bytes used as the picture in the upload test.
        /// </summary>
        static byte[] Png()
        {
            return Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACgAAAAeCAIAAADRv8uKAAAAK0lEQVR42u3NMQ0AAAgDsIlFE2K5kAFHk/5N9ZyIWCwWi8VisVgsFov/xgvu9ShIqSunaQAAAABJRU5ErkJggg==");
        }

        [Fact]
        public void MemberPostsANewThreadAndTheCountersFollow()
        {
            Browser b = Member("post_t1");
            // The thread counter is read first, so the check after posting is relative to whatever
            // other tests have already added.
            int threads = int.Parse(One("SELECT Forum_ThreadNum FROM torralin_Config"));
            string id = NewThread(b, "新主题一", "第一篇内容");
            // For a new thread, the thread's Flag holds the ID of its one post. The reply test
            // shows it becoming a comma list.
            Assert.Equal(One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id + " AND Body='第一篇内容'"), One("SELECT Flag FROM torralin_Thread WHERE ThreadID=" + id));
            Assert.Equal("1", One("SELECT COUNT(*) FROM torralin_ThreadIndex WHERE ThreadID=" + id));
            Assert.Equal((threads + 1).ToString(), One("SELECT Forum_ThreadNum FROM torralin_Config"));
            Assert.Equal("1", One("SELECT Article FROM torralin_User WHERE UserName='post_t1'"));
            // LastPost starts with the author's name followed by a $ separator.
            Assert.StartsWith("post_t1$", One("SELECT LastPost FROM torralin_Board WHERE BoardID=1"));
            Assert.Equal("images/emot/face1.gif", One("SELECT Emot FROM torralin_Thread WHERE ThreadID=" + id));
            b.Get("?p=post&ThreadID=" + id);
            Assert.Contains("新主题一", b.Page);

            // 保存远程图片 on: an image on the forum's own host is not fetched, and a post that saves none counts no upload
            string old = One("SELECT Forum_Settings FROM torralin_Config");
            // Settings are a |||-separated list, and entry 18 is changed. The old string is kept
            // whole so it can be written back exactly.
            string[] settings = old.Split(new string[] { "|||" }, StringSplitOptions.None);
            settings[18] = "1|example.com";
            site.Sql("UPDATE torralin_Config SET Forum_Settings='" + string.Join("|||", settings) + "'");
            // A restart is needed because the forum caches its settings; without it the change
            // would not apply.
            site.Restart();
            try
            {
                // The upload count is set to 18, so any upload counted by this post would show up
                // as a changed number.
                site.Sql("UPDATE torralin_User SET TodayUpload=18 WHERE UserName='post_t1'");
                // Logs the member in again after the restart, before opening the form.
                b = site.Member("post_t1", "pass123");
                string post = Form(b, "发表主题");
                b.Post(post, "Post_Topic", "远程图片", "Post_Body_Text", "[img]" + site.Url + "images/emot/face1.gif[/img]", "Post_Emot", Regex.Match(b.Page, "Post_Emot\" value=\"([^\"]*)\"").Groups[1].Value,
                    "Post_Flag_Replay", "0", "Post_Flag_UpBodyFile", "on", "Post_Submit", "发表");
                // An unchanged body shows the image address on the site's own host was not
                // rewritten to a saved copy.
                Assert.Equal("[img]" + site.Url + "images/emot/face1.gif[/img]", One("SELECT Body FROM torralin_bbs1 WHERE Topic='远程图片'"));
                Assert.Equal("0", One("SELECT COUNT(*) FROM torralin_UpFile WHERE Real_Name='face1.gif'"));
                Assert.Equal("18", One("SELECT TodayUpload FROM torralin_User WHERE UserName='post_t1'"));
            }
            finally
            {
                site.Sql("UPDATE torralin_Config SET Forum_Settings='" + old + "'");
                site.Restart();
            }
        }

        [Fact]
        public void MemberStartsAPoll()
        {
            Browser b = Member("post_v1");
            // a blank line between options and a space inside one are kept apart and kept
            string id = NewPoll(b, "投票一", "喜欢哪个", "青 苹果\r\n\r\n香蕉", "0");
            // The three columns are joined with spaces: the options separated by |, one zero count
            // per option, then the title.
            Assert.Equal("青 苹果|香蕉 0|0 喜欢哪个", One("SELECT vote || ' ' || votedata || ' ' || votetitle FROM torralin_Vote WHERE id=" + id));
            // On the board list, the poll icon comes right before the link to this thread.
            Assert.Contains("thread_vote.gif\" alt=\"\" /></td><td><a href=\"?p=thread&amp;ThreadID=" + id + "\">", b.Get("?p=forum&ForumID=1"));
        }

        [Fact]
        public void MembersReplyAndQuote()
        {
            string id = NewThread(Member("post_r1"), "回复主题", "原帖内容");
            string first = One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id);
            Browser b = Member("post_r2");
            b.Get("?p=post&ThreadID=" + id);
            // A plain reply. The page is fetched first so the post goes back from its form.
            b.Post("?p=post&ThreadID=" + id, "Post_Body_Text", "普通回复", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            // The post ID is carried under an empty parameter name, followed by Quote=1. The edit
            // tests use the same address shape with Edit=1.
            string quote = "?p=post&ThreadID=" + id + "&=" + first + "&Quote=1";
            b.Get(quote);
            // The quote form comes prefilled with the quoted author inside a quote tag and the
            // original body closing it.
            Assert.Contains("[quote=post_r1,", b.Page);
            Assert.Contains("原帖内容[/quote]", b.Page);
            b.Post(quote, "Post_Body_Text", "[quote=post_r1]原帖内容[/quote]同意", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            // Flag lists post IDs separated by commas: the topic post, the plain reply and the
            // quoting reply give 3.
            Assert.Equal(3, One("SELECT Flag FROM torralin_Thread WHERE ThreadID=" + id).Split(',').Length);
            // Recount counts replies only, so it is 2, not 3.
            Assert.Equal("2", One("SELECT Recount FROM torralin_Thread WHERE ThreadID=" + id));
            // The quoting reply's ParentID points at the quoted first post, not at the thread.
            Assert.Equal(first, One("SELECT ParentID FROM torralin_bbs1 WHERE RootID=" + id + " AND Body LIKE '%同意'"));
            // reann counts post_r2's replies; both replies in this test are theirs.
            Assert.Equal("2", One("SELECT reann FROM torralin_User WHERE UserName='post_r2'"));
        }

        [Fact]
        public void MemberEditsOwnPost()
        {
            Browser b = Member("post_e1");
            string id = NewThread(b, "编辑前", "旧内容");
            string post = One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id);
            string edit = "?p=post&ThreadID=" + id + "&=" + post + "&Edit=1";
            b.Get(edit);
            // The edit form is prefilled with the current topic.
            Assert.Contains("value=\"编辑前\"", b.Page);
            b.Post(edit, "Post_Topic", "编辑后", "Post_Body_Text", "新内容", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            Assert.Equal("编辑后", One("SELECT Topic FROM torralin_Thread WHERE ThreadID=" + id));
            Assert.StartsWith("新内容", One("SELECT Body FROM torralin_bbs1 WHERE ID=" + post));
            // Editing adds an edit mark to the body, made of the editor's name followed by |.
            Assert.Contains("[edit]post_e1|", One("SELECT Body FROM torralin_bbs1 WHERE ID=" + post));
        }

        [Fact]
        public void MemberUploadsAnImageWithThumbnailAndAttachesItToAPost()
        {
            Browser b = Member("post_u1");
            b.Get("Upload.aspx?up_type=1&ForumID=1");
            // The upload page shows the member how many uploads are left for today.
            Assert.Contains("今天还可上传", b.Page);
            // The thumbnail size of 100 is sent with the file through the upload page's own form.
            string page = PostFile(b, "Upload.aspx?up_type=1&ForumID=1", "up_file", "pic.png", Png(), "up_thumbnailSize", "100", "up_submit", "上传");
            string file = One("SELECT File_ID FROM torralin_UpFile WHERE File_Uploader='post_u1'");
            // The response page calls UpClientJS with the new file's ID and extension, which is
            // how the post form learns of the upload.
            Assert.Contains("UpClientJS(1,", page);
            Assert.Contains("'" + file + "','png'", page);
            // File_bbsID stays 0 until a post refers to the file.
            Assert.Equal("0", One("SELECT File_bbsID FROM torralin_UpFile WHERE File_ID=" + file));
            string id = NewThread(b, "带图主题", "看图[attach]" + file + "[/attach]");
            // Posting [attach] with the file ID links the file to the thread's first post.
            Assert.Equal(One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id), One("SELECT File_bbsID FROM torralin_UpFile WHERE File_ID=" + file));
            // The thread's FilePic becomes the icon for the attached file's extension.
            Assert.Equal("images/ext/png.gif", One("SELECT FilePic FROM torralin_Thread WHERE ThreadID=" + id));
            Assert.Equal("1", One("SELECT TodayUpload FROM torralin_User WHERE UserName='post_u1'"));

            // a .jpg that is no picture is kept as a file, counted and reported like any other
            b.Get("Upload.aspx?up_type=1&ForumID=1");
            Assert.Contains("UpClientJS(1,", PostFile(b, "Upload.aspx?up_type=1&ForumID=1", "up_file", "photo.jpg", Encoding.ASCII.GetBytes("not a picture"), "up_thumbnailSize", "100", "up_submit", "上传"));
            Assert.Equal("2", One("SELECT TodayUpload FROM torralin_User WHERE UserName='post_u1'"));
        }

        [Fact]
        public void MemberDeletesAnAttachmentWhileEditing()
        {
            Browser b = Member("post_d1");
            // Here the file goes up with the new-thread form itself, as Post_File, instead of
            // through the upload page.
            PostFile(b, Form(b, "发表主题"), "Post_File", "a.zip", Encoding.ASCII.GetBytes("PK zip"),
                "Post_Topic", "附件主题", "Post_Body_Text", "有附件", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            string id = One("SELECT ThreadID FROM torralin_Thread WHERE Topic='附件主题'");
            string post = One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id);
            Assert.Equal("1", One("SELECT COUNT(*) FROM torralin_UpFile WHERE File_bbsID=" + post));
            string edit = "?p=post&ThreadID=" + id + "&=" + post + "&Edit=1";
            b.Get(edit);
            // The delete control's postback target is read from its __doPostBack link, where the
            // apostrophes appear encoded as &#39;.
            string button = Regex.Match(b.Page, "__doPostBack\\(&#39;([^&]*Post_Attachment_Delete)&#39;").Groups[1].Value;
            // Sending __EVENTTARGET without Post_Submit acts like clicking the delete link. Topic
            // and body are sent again so the form is not treated as empty.
            b.Post(edit, "__EVENTTARGET", button, "Post_Topic", "附件主题", "Post_Body_Text", "有附件", "Post_Flag_Replay", "0");
            Assert.Equal("0", One("SELECT COUNT(*) FROM torralin_UpFile WHERE File_bbsID=" + post));
            // After the deletion, the returned edit page no longer lists the file.
            Assert.DoesNotContain("a.zip", b.Page);
        }

        [Fact]
        public void MemberDownloadsAnAttachmentAndItIsCounted()
        {
            Browser b = Member("post_w1");
            PostFile(b, Form(b, "发表主题"), "Post_File", "notes.zip", Encoding.ASCII.GetBytes("PK notes"),
                "Post_Topic", "下载主题", "Post_Body_Text", "请下载", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            string file = One("SELECT File_ID FROM torralin_UpFile WHERE Real_Name='notes.zip'");
            // A different member gets the stored bytes back unchanged through ViewUpfile.
            Assert.Equal("PK notes", Member("post_w2").Get("?ViewUpfile=" + file));
            // That one download raises the view count from 0 to 1.
            Assert.Equal("1", One("SELECT File_ViewCount FROM torralin_UpFile WHERE File_ID=" + file));
        }

        [Fact]
        public void MemberVotesInAPollAndTheChartIsDrawn()
        {
            Browser a = Member("post_p1");
            string thread = NewPoll(a, "投票二", "选一个", "红\r\n绿\r\n蓝", "7");
            string vote = One("SELECT voteid FROM torralin_Vote WHERE id=" + thread);
            Browser b = Member("post_p2");
            // VoteData is a zero-based option index, so 2 picks 蓝. The result "0|0|1 1" is the
            // per-option counts followed by the voter total.
            b.Post("?p=index", "VoteID", vote, "VoteData", "2");
            Assert.Equal("0|0|1 1", One("SELECT votedata || ' ' || voters FROM torralin_Vote WHERE voteid=" + vote));
            Assert.Equal("1", One("SELECT VoteTotal FROM torralin_Thread WHERE ThreadID=" + thread));
            Assert.Equal("2", One("SELECT VoteOption FROM torralin_VoteUser WHERE VoteID=" + vote));
            // The chart's address carries the vote counts as Data=0|0|1. It is HTML-decoded
            // because the page writes the & signs as &amp;.
            string chart = Regex.Match(b.Get("?p=thread&ThreadID=" + thread), "<img src=\"(DrawImage.aspx\\?Type=0&amp;[^\"]*&amp;Data=0\\|0\\|1&amp;[^\"]*)\"").Groups[1].Value;
            // A PNG file begins with one non-text byte and then the letters PNG, so characters 1
            // to 3 of the response are checked.
            Assert.StartsWith("PNG", b.Get(WebUtility.HtmlDecode(chart)).Substring(1, 3));
            // a second vote of the same member is refused and counts nothing; an option ticked twice counts once
            b.Post("?p=index", "VoteID", vote, "VoteData", "2");
            Assert.Contains("已经投过票了", b.Page);
            Assert.Equal("0|0|1 1", One("SELECT votedata || ' ' || voters FROM torralin_Vote WHERE voteid=" + vote));
            // With "1,1" option 1 is counted once: the counts become 0|1|1 and the voter total
            // becomes 2.
            Member("post_p3").Post("?p=index", "VoteID", vote, "VoteData", "1,1");
            Assert.Equal("0|1|1 2", One("SELECT votedata || ' ' || voters FROM torralin_Vote WHERE voteid=" + vote));
        }

        [Fact]
        public void MemberBuysTheHiddenPartOfAPaidPost()
        {
            Browser a = Member("post_m1");
            // The part inside usemoney is hidden behind a price of 3.
            string id = NewThread(a, "付费主题", "公开[usemoney=3]秘密[/usemoney]");
            string post = One("SELECT ID FROM torralin_bbs1 WHERE RootID=" + id);
            int author = int.Parse(One("SELECT UserWealth FROM torralin_User WHERE UserName='post_m1'"));
            // The buyer starts with 10, enough to pay the price of 3.
            Browser b = Member("post_m2", 4, 10);
            int buyer = int.Parse(One("SELECT UserWealth FROM torralin_User WHERE UserName='post_m2'"));
            // The buy form's action is taken from the thread page and posted to with no extra
            // fields.
            b.Post(Regex.Match(b.Get("?p=thread&ThreadID=" + id), "<form action=\"([^\"]+)\" method=\"post\"><div><input type=\"hidden\" name=\"BuyID\"").Groups[1].Value);
            Assert.Equal("post_m2", One("SELECT PostBuyUser FROM torralin_bbs1 WHERE ID=" + post));
            // The price of 3 moves from buyer to author, checked against the balances read before
            // buying.
            Assert.Equal((buyer - 3).ToString(), One("SELECT UserWealth FROM torralin_User WHERE UserName='post_m2'"));
            Assert.Equal((author + 3).ToString(), One("SELECT UserWealth FROM torralin_User WHERE UserName='post_m1'"));
        }

        [Fact]
        public void AThreadWithoutTopicIsRefused()
        {
            Browser b = Member("post_x1");
            // An empty topic is refused with a message, and no post row is written.
            b.Post(Form(b, "发表主题"), "Post_Topic", "", "Post_Body_Text", "没有主题", "Post_Flag_Replay", "0", "Post_Submit", "发表");
            Assert.Contains("主题不能为空", b.Page);
            Assert.Equal("0", One("SELECT COUNT(*) FROM torralin_bbs1 WHERE Body='没有主题'"));
        }

        [Fact]
        public void APostTooSoonAfterTheLastIsRefused()
        {
            // This member is put in group 6. After one thread, just opening the form again shows
            // the 60-second interval message.
            Browser b = Member("post_x2", 6);
            NewThread(b, "限时一", "内容");
            Form(b, "发表主题");
            Assert.Contains("两次发帖至少要间隔 60 秒", b.Page);
        }

        [Fact]
        public void AGuestCannotVote()
        {
            Browser a = Member("post_x3");
            string vote = One("SELECT voteid FROM torralin_Vote WHERE id=" + NewPoll(a, "投票三", "选", "甲\r\n乙", "0"));
            // A browser that never logs in acts as a guest.
            Browser guest = new Browser(site);
            guest.Get("?p=index");
            guest.Post("?p=index", "VoteID", vote, "VoteData", "0");
            Assert.Contains("您没有参与投票的权限", guest.Page);
            // The refused vote leaves the counts at their starting zeros.
            Assert.Equal("0|0", One("SELECT votedata FROM torralin_Vote WHERE voteid=" + vote));
        }
    }
}
