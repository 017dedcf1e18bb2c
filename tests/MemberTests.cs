/*
 * End-to-end xUnit tests of the forum's member features, run against a live ForumSite. They cover
 * registration, mailed activation, login with a remembered cookie, logout and the invisible
 * toggle, lost password, profile edits, the send-mail page, two SOAP service methods and the
 * captcha image. Each test drives Browser sessions through Default.aspx and then checks the
 * outcome in the database through site.Sql, comparing stored passwords and answers with
 * ForumSite.Md5. Tests that expect mail open an SmtpSink first, so the forum's outgoing mail is
 * captured in memory and Find can poll for it. Tests that need another setting change one
 * Forum_Settings field and write a fixed value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>
    /// xUnit never runs two tests of one collection in parallel, so the Forum_Settings changes and
    /// the shared SMTP port cannot overlap between tests of the "forum" collection.
    /// </summary>
    [Collection("forum")]
    public class MemberTests
    {
        readonly ForumSite site;
        public MemberTests(ForumSite site) { this.site = site; }

        /// <summary>
        /// Gives an "m" followed by 8 hex digits, so every test registers a member no other test
        /// has used, and the name can be put into SQL strings without quoting.
        /// </summary>
        static string NewName() { return "m" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Returns one column, or any SQL expression passed as column, from the first row for that
        /// user name; the name is spliced into the SQL as is.
        /// </summary>
        string User(string name, string column)
        {
            return site.Sql("SELECT " + column + " FROM torralin_User WHERE UserName='" + name + "'")[0];
        }

        Browser Register(string name, string pass)
        {
            return Register(name, pass, name);
        }

        Browser Register(string name, string pass, string mailbox)
        {
            Browser b = new Browser(site);
            b.Get("Default.aspx?p=reg");
            // The registration form has two steps: this post accepts the terms, and the next post
            // sends the member's fields.
            b.Post("Default.aspx?p=reg", "Panel_1_Submit", "同意以上条款，继续注册");
            // Every member gets the same security question and the answer "blue", which the
            // lost-password and profile tests depend on.
            b.Post("Default.aspx?p=reg", "User_Name", name, "User_Pass", pass, "User_Pass_Confirm", pass,
                "User_Question", "最喜欢的颜色", "User_Answer", "blue", "User_Email", mailbox + "@example.com", "Panel_2_Submit", "注册");
            // The returned Browser keeps the session, and the register test shows that session is
            // already logged in.
            return b;
        }

        /// <summary>Sets field i of Forum_Settings and restarts the application so that Config reads it again.</summary>
        void Setting(int i, string value)
        {
            // Forum_Settings is one string of fields separated by "|||"; for example "a|||b|||c"
            // with Setting(1, "x") becomes "a|||x|||c". The value goes into the SQL unquoted, so
            // only plain values such as "0" and "1" fit.
            string[] s = site.Sql("SELECT Forum_Settings FROM torralin_Config")[0].Split(new string[] { "|||" }, StringSplitOptions.None);
            s[i] = value;
            site.Sql("UPDATE torralin_Config SET Forum_Settings='" + string.Join("|||", s) + "'");
            site.Restart();
        }

        /// <summary>
        /// Besides the stored MD5 hashes of password and answer, registration must raise
        /// Forum_UserNum by exactly one and record the name as Forum_NewUser.
        /// </summary>
        [Fact]
        public void RegisterAddsTheMemberWithMd5PasswordCountsItAndLogsIn()
        {
            string name = NewName();
            // Read before registering, so the check below is relative to whatever earlier tests
            // left behind.
            int users = int.Parse(site.Sql("SELECT Forum_UserNum FROM torralin_Config")[0]);
            Browser b = Register(name, "secret1");
            Assert.Contains("注册成功", b.Page);
            Assert.Contains(name + " | <a href=\"?p=profile\">", b.Page);
            Assert.Equal(ForumSite.Md5("secret1"), User(name, "UserPassword"));
            Assert.Equal(ForumSite.Md5("blue"), User(name, "Answer"));
            Assert.Equal((users + 1).ToString(), site.Sql("SELECT Forum_UserNum FROM torralin_Config")[0]);
            Assert.Equal(name, site.Sql("SELECT Forum_NewUser FROM torralin_Config")[0]);

            // The second registration uses a different mailbox, so only the user name collides,
            // and the name alone must be refused.
            Assert.Contains("该用户名已被注册", Register(name, "secret1", "other-" + name).Page);
        }

        [Fact]
        public void EmailActivationLeavesTheMemberLockedUntilTheMailedCodeIsEntered()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                // Setting(16, "1") makes new registrations wait for the mailed code, as the
                // assertions below show; the finally block writes "0" back.
                Setting(16, "1");
                try
                {
                    string name = NewName();
                    Assert.Contains("激活码已发送到您的邮箱", Register(name, "secret1").Page);
                    // A fresh unactivated member has lockuser 3, and the login below is refused
                    // until activation sets it to 0.
                    Assert.Equal("3", User(name, "lockuser"));
                    string code = User(name, "ActiveCode");
                    // The code is read from the database and must be found in the mail sent to the
                    // member's address.
                    Assert.Contains(code, smtp.Find(name + "@example.com"));
                    // the welcome mail does not carry the password
                    Assert.Contains("密码：******", smtp.Find("用户名：" + name));
                    Assert.Contains("您的帐号尚未通过邮件激活", site.Member(name, "secret1").Page);

                    Browser b = new Browser(site);
                    // Each post is preceded by a GET of the same page, so the wrong-code attempt
                    // and the right-code attempt are separate submissions of a fresh form.
                    b.Get("Default.aspx?p=activecode");
                    Assert.Contains("激活码错误", b.Post("Default.aspx?p=activecode", "UserName", name, "Code", "WRONG", "Submit", "提交"));
                    b.Get("Default.aspx?p=activecode");
                    Assert.Contains("激活成功", b.Post("Default.aspx?p=activecode", "UserName", name, "Code", code, "Submit", "提交"));
                    Assert.Equal("0", User(name, "lockuser"));
                    Assert.Contains("登录成功", site.Member(name, "secret1").Page);
                }
                finally { Setting(16, "0"); }
            }
        }

        /// <summary>
        /// Only the cookies whose names start with "__" are moved to a new Browser, so the check
        /// proves those cookies alone restore the login with no session.
        /// </summary>
        [Fact]
        public void LoginWithRememberedDaysLetsANewSessionInFromTheCookie()
        {
            string name = NewName();
            Register(name, "secret1");
            Assert.Contains("用户名或密码错误", site.Member(name, "wrong1").Page);

            // The third argument is the number of days to remember the login; "30" is what makes
            // the cookie outlive the session.
            Browser b = site.Member(name, "secret1", "30");
            Assert.Contains("登录成功", b.Page);
            Browser later = new Browser(site);
            foreach (Cookie c in b.Cookies.GetCookies(new Uri(site.Url)))
                if (c.Name.StartsWith("__")) later.Cookies.Add(c);
            Assert.Contains(name + " | <a href=\"?p=profile\">", later.Get("Default.aspx"));
        }

        [Fact]
        public void LogoutAndInvisibleToggleFromTheQueryString()
        {
            string name = NewName();
            Register(name, "secret1");
            Browser b = site.Member(name, "secret1", "30");
            // Logout=1 does not log out: the first call switches the member to invisible, shown by
            // the suffix after the name, and the second call switches back.
            Assert.Contains(name + "（隐身）", b.Get("Default.aspx?Logout=1"));
            Assert.Contains(name + " | ", b.Get("Default.aspx?Logout=1"));
            // The real logout is the link labelled 退出, found by regex in the page and followed.
            string page = b.Get(Regex.Match(b.Page, "href=\"([^\"]*)\">退出").Groups[1].Value);
            Assert.Contains("?p=login", page);
            Assert.DoesNotContain(name, page);
            // a remembered login ends too: a new session with the cookies left is a guest
            Browser later = new Browser(site);
            foreach (Cookie c in b.Cookies.GetCookies(new Uri(site.Url)))
                if (c.Name.StartsWith("__")) later.Cookies.Add(c);
            Assert.DoesNotContain(name, later.Get("Default.aspx"));
        }

        /// <summary>
        /// Setting(17, "0") makes a correct answer set the new password at once; the next test
        /// relies on "1", which the finally block writes back.
        /// </summary>
        [Fact]
        public void LostPasswordByTheSecurityQuestionSetsTheNewPassword()
        {
            Setting(17, "0");
            try
            {
                string name = NewName();
                Register(name, "secret1");
                Browser b = new Browser(site);
                b.Get("Default.aspx?p=lostpass");
                Assert.Contains("最喜欢的颜色", b.Post("Default.aspx?p=lostpass", "Panel_1_UserName", name, "Panel_1_Submit", "下一步"));
                // the page's view state holds neither the answer's hash nor the e-mail address
                string state = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(b.Page, "__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value));
                Assert.DoesNotContain(ForumSite.Md5("blue"), state);
                Assert.DoesNotContain(name + "@example.com", state);
                // After a wrong answer the flow starts again from the GET, so the name, the answer
                // and the new password go through all three panels in order.
                Assert.Contains("问题答案错误", b.Post("Default.aspx?p=lostpass", "Panel_2_Answer", "red", "Panel_2_Submit", "下一步"));
                b.Get("Default.aspx?p=lostpass");
                b.Post("Default.aspx?p=lostpass", "Panel_1_UserName", name, "Panel_1_Submit", "下一步");
                b.Post("Default.aspx?p=lostpass", "Panel_2_Answer", "blue", "Panel_2_Submit", "下一步");
                Assert.Contains("新密码已设置", b.Post("Default.aspx?p=lostpass", "Panel_3_UserPass", "newpass1", "Panel_3_UserPassConfirm", "newpass1", "Panel_3_Submit", "设置新密码"));
                Assert.Equal(ForumSite.Md5("newpass1"), User(name, "UserPassword"));
            }
            finally { Setting(17, "1"); }
        }

        /// <summary>
        /// With field 17 at "1", the third panel does not change the password: it mails a
        /// confirmation code, and only entering that code on the activation page applies the new
        /// password.
        /// </summary>
        [Fact]
        public void LostPasswordByMailedCodeIsFinishedOnTheActivationPage()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                string name = NewName();
                Register(name, "secret1");
                Browser b = new Browser(site);
                b.Get("Default.aspx?p=lostpass");
                b.Post("Default.aspx?p=lostpass", "Panel_1_UserName", name, "Panel_1_Submit", "下一步");
                b.Post("Default.aspx?p=lostpass", "Panel_2_Answer", "blue", "Panel_2_Submit", "下一步");
                Assert.Contains("确认码已发送到您的注册邮箱", b.Post("Default.aspx?p=lostpass", "Panel_3_UserPass", "mailed12", "Panel_3_UserPassConfirm", "mailed12", "Panel_3_Submit", "设置新密码"));
                // Still the old hash, which proves the password waits for the code.
                Assert.Equal(ForumSite.Md5("secret1"), User(name, "UserPassword"));
                // The code is the run of word characters after "确认码是：" in the captured mail.
                string code = Regex.Match(smtp.Find("确认码是"), "确认码是：(\\w+)").Groups[1].Value;

                b.Get("Default.aspx?p=activecode");
                Assert.Contains("激活成功", b.Post("Default.aspx?p=activecode", "UserName", name, "Code", code, "Submit", "提交"));
                Assert.Equal(ForumSite.Md5("mailed12"), User(name, "UserPassword"));
                Assert.Contains("登录成功", site.Member(name, "mailed12").Page);
            }
        }

        /// <summary>
        /// A profile save must check the old password, change the password only when that check
        /// passes, and leave other fields alone when they are sent blank.
        /// </summary>
        [Fact]
        public void ProfileChangesThePasswordOnlyWithTheRightOldOne()
        {
            string name = NewName();
            Browser b = Register(name, "secret1");
            b.Get("Default.aspx?p=profile");
            Assert.Contains("原密码错误", b.Post("Default.aspx?p=profile", "User_Pass_Old", "wrong1", "User_Pass", "changed1", "User_Pass_Confirm", "changed1",
                "User_Question", "最喜欢的颜色", "User_Answer", "x", "User_Email", name + "@example.com", "Panel_2_Submit", "保存"));
            b.Get("Default.aspx?p=profile");
            Assert.Contains("资料修改成功", b.Post("Default.aspx?p=profile", "User_Pass_Old", "secret1", "User_Pass", "changed1", "User_Pass_Confirm", "changed1",
                "User_Question", "最喜欢的颜色", "User_Answer", "x", "User_Email", name + "@example.com", "User_QQ", "12345", "Panel_2_Submit", "保存"));
            Assert.Equal(ForumSite.Md5("changed1"), User(name, "UserPassword"));
            // The post above sent "x" as the answer, yet the stored hash stays that of "blue".
            Assert.Equal(ForumSite.Md5("blue"), User(name, "Answer"));
            Assert.Equal("12345", User(name, "Oicq"));
            // a second save in the same session, without a new password, keeps the changed one
            string answer = Regex.Match(b.Get("Default.aspx?p=profile"), "User_Answer\" value=\"([^\"]*)\"").Groups[1].Value;
            // The first avatar choice on the form; it is posted back and then expected, unchanged,
            // as the preview image source.
            string face = Regex.Match(b.Page, "<option value=\"(images/face/[^\"]*)\"").Groups[1].Value;
            Assert.Contains("资料修改成功", b.Post("Default.aspx?p=profile", "User_Question", "最喜欢的颜色", "User_Answer", answer, "User_Email", name + "@example.com", "User_Location", "杭州", "User_Face_Url", face, "Panel_2_Submit", "保存"));
            // One query reads both columns joined with "|", SQLite's string concatenation, so a
            // single assertion covers the new location and the unchanged password.
            Assert.Equal("杭州|" + ForumSite.Md5("changed1"), User(name, "location || '|' || UserPassword"));
            // the avatar preview is resolved from the site root
            Assert.Contains("User_Face\" width=\"64\" height=\"64\" src=\"" + face + "\"", b.Get("Default.aspx?p=profile"));
        }

        [Fact]
        public void SendMailPageSendsThroughTheForumSmtpServer()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                string name = NewName();
                Browser b = Register(name, "secret1");
                b.Get("Default.aspx?p=sendmail");
                // An empty recipient is rejected before any mail is sent.
                Assert.Contains("请输入收件人邮件", b.Post("Default.aspx?p=sendmail", "Send_To", "", "Send_BodyText", "x", "Send_Submit", "发送"));
                // The recipient is taken from the To query string on the GET, which is why the
                // following post has no Send_To field.
                b.Get("Default.aspx?p=sendmail&To=friend@example.com");
                Assert.Contains("alert('邮件已发送')", b.Post("Default.aspx?p=sendmail", "Send_From", "boss@example.com", "Send_FromName", "Boss",
                    "Send_ToName", "Friend", "Send_Subject", "hello", "Send_BodyText", "body of " + name, "Send_Submit", "发送"));
                // the sender is the member's own name and registered address, whatever the form says
                string mail = smtp.Find("body of " + name);
                Assert.Contains("From: \"" + name + "\" <" + name + "@example.com>", mail);
                // The recipient from the query string reaches the mail headers.
                Assert.Contains("<friend@example.com>", mail);
            }
        }

        /// <summary>
        /// Calls one ForumServices.asmx method through a hand-built SOAP 1.1 envelope with a single
        /// Str argument. The browser's cookie container goes with the request, so the service sees
        /// that browser's logged-in member.
        /// </summary>
        static string Soap(Browser b, ForumSite site, string method, string str)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(site.Url + "ForumServices.asmx");
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            // SOAP 1.1 expects the SOAPAction header to be the quoted namespace plus method name.
            req.Headers["SOAPAction"] = "\"http://www.forum.example/" + method + "\"";
            req.CookieContainer = b.Cookies;
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + " xmlns=\"http://www.forum.example\"><Str>" + WebUtility.HtmlEncode(str) + "</Str></" + method + "></soap:Body></soap:Envelope>");
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            // The result is the text of the first MethodResult element, read by a non-greedy regex
            // up to the next closing tag; no match gives "".
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream()))
                return Regex.Match(r.ReadToEnd(), "<" + method + "Result>(.*?)</").Groups[1].Value;
        }

        [Fact]
        public void ServiceSendMailSendsOneMailFromTheMembersAddress()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                string name = NewName();
                Browser b = Register(name, "secret1");
                // The argument packs the fields with "|": from address, from name, to address, to
                // name, subject, body. The service answers "1", and the mail's From is still the
                // member's own.
                Assert.Equal("1", Soap(b, site, "SendMail", "boss@example.com|Boss|to@example.com|To|subject|service body " + name));
                Assert.Contains("From: \"" + name + "\" <" + name + "@example.com>", smtp.Find("service body " + name));
            }
        }

        [Fact]
        public void ServiceChkUserTellsTakenNameAndEmail()
        {
            string name = NewName();
            Browser b = Register(name, "secret1");
            // The answers seen here are 1 for a taken name, 2 for a taken address, 3 when both are
            // free, and 0 for an empty name.
            Assert.Equal("1", Soap(b, site, "ChkUser", name + "|free-" + name + "@example.com"));
            Assert.Equal("2", Soap(b, site, "ChkUser", "free" + name + "|" + name + "@example.com"));
            Assert.Equal("3", Soap(b, site, "ChkUser", "free" + name + "|free-" + name + "@example.com"));
            Assert.Equal("0", Soap(b, site, "ChkUser", "|free-" + name + "@example.com"));
        }

        [Fact]
        public void CaptchaImageIsAJpegOfTheAskedSize()
        {
            // a height above 500 (the width's limit too) gives the default height, 50
            foreach (int[] height in new[] { new[] { 24, 24 }, new[] { 600, 50 } })
            {
                // Width stays at 80 in both cases, and the second case sends 600 as the height.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(site.Url + "DrawImage.aspx?Type=2&Width=80&Height=" + height[0] + "&Len=4");
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    Assert.Equal("image/jpeg", res.ContentType);
                    MemoryStream jpeg = new MemoryStream();
                    res.GetResponseStream().CopyTo(jpeg);
                    byte[] j = jpeg.ToArray();
                    // The JPEG is scanned by its markers: offset 2 follows the FFD8 start marker,
                    // and each segment holds FF, a marker byte and a big-endian length that
                    // excludes the marker. An APP0 segment of length 16 at offset 2 moves the scan
                    // to 2 + 2 + 16 = 20, and the loop stops at the baseline frame header C0.
                    int sof = 2;
                    while (j[sof + 1] != 0xC0) sof += 2 + (j[sof + 2] << 8 | j[sof + 3]);
                    // In the C0 header the length and the precision byte come first, so the height
                    // is bytes 5–6 and the width bytes 7–8, both big-endian.
                    Assert.Equal(height[1], j[sof + 5] << 8 | j[sof + 6]);
                    Assert.Equal(80, j[sof + 7] << 8 | j[sof + 8]);
                }
            }
        }
    }

    /// <summary>A tiny SMTP server on 127.0.0.1:2525 (the forum's seeded SMTP setting) that keeps each mail, body decoded.</summary>
    public class SmtpSink : IDisposable
    {
        /// <summary>
        /// The port is fixed, so only one sink can listen at a time; xUnit runs the tests of this
        /// collection one after another.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
        readonly List<string> mails = new List<string>();

        public SmtpSink()
        {
            // Start is retried every 500 ms while the port is busy, and the 62nd failure, at about
            // 30 seconds, is rethrown.
            for (int i = 0; ; i++)
            {
                try { listener.Start(); break; }
                catch (SocketException) { if (i > 60) throw; Thread.Sleep(500); }
            }
            // Run is a background thread, so an open listener never keeps the test process alive.
            new Thread(Run) { IsBackground = true }.Start();
        }

        void Run()
        {
            // Clients are served one at a time. Stop in Dispose makes AcceptTcpClient throw, and
            // the empty catch ends the thread quietly.
            try
            {
                while (true)
                    using (TcpClient c = listener.AcceptTcpClient())
                    {
                        StreamReader r = new StreamReader(c.GetStream(), Encoding.ASCII);
                        StreamWriter w = new StreamWriter(c.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        // Only the framing is simulated: 220 greets, DATA gets 354, QUIT gets 221,
                        // and every other command gets 250 without being checked.
                        w.WriteLine("220 test");
                        string line;
                        while ((line = r.ReadLine()) != null)
                        {
                            if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                            {
                                w.WriteLine("354 go on");
                                // Message lines are collected up to the lone "." that ends DATA,
                                // each line followed by CRLF again.
                                StringBuilder sb = new StringBuilder();
                                while ((line = r.ReadLine()) != null && line != ".") sb.Append(line).Append("\r\n");
                                // The list is locked because Find reads it from the test thread
                                // while this thread adds to it.
                                lock (mails) mails.Add(Decode(sb.ToString()));
                                w.WriteLine("250 ok");
                            }
                            else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase)) { w.WriteLine("221 bye"); break; }
                            else w.WriteLine("250 ok");
                        }
                    }
            }
            catch { }
        }

        static string Decode(string mail)
        {
            // The headers end at the first blank line.
            int i = mail.IndexOf("\r\n\r\n");
            // Unchanged when there is no blank line or when "base64" does not appear in the
            // headers; a "base64" that appears only in the body does not count.
            if (i < 0 || mail.IndexOf("base64", 0, i, StringComparison.OrdinalIgnoreCase) < 0) return mail;
            // All whitespace is stripped from the body before decoding, so line-wrapped base64
            // decodes in one piece and the text is read as UTF-8.
            return mail.Substring(0, i) + "\r\n\r\n" + Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(mail.Substring(i), "\\s", "")));
        }

        /// <summary>The first mail that contains the text (or "" when none came).</summary>
        public string Find(string text)
        {
            // Mail arrives on the sink's thread after the page has already answered, so the list
            // is polled 50 times at 100 ms, about 5 seconds, before giving up.
            for (int n = 0; n < 50; n++)
            {
                lock (mails)
                    foreach (string m in mails)
                        if (m.Contains(text)) return m;
                Thread.Sleep(100);
            }
            return "";
        }

        /// <summary>
        /// Stopping the listener frees the port for the next sink and ends Run.
        /// </summary>
        public void Dispose() { listener.Stop(); }
    }
}
