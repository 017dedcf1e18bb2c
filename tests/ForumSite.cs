using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>The forum started by start.sh on a free loopback port, on a copy of site/ with a fresh database.</summary>
    public class ForumSite : IDisposable
    {
        public readonly string Root, Site, Url;
        readonly Process server;

        public ForumSite()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            Root = dir;
            // Each run gets its own temporary copy, so tests never write to the checked-in site/.
            string tmp = Path.Combine(Path.GetTempPath(), "ixdavan-test-" + Guid.NewGuid().ToString("N"));
            Site = Path.Combine(tmp, "site");
            // The copy is taken before the server starts; start.sh is pointed at it through
            // SITE_DIR.
            Copy(Path.Combine(Root, "site"), Site);
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            // The port argument and the environment variables below are what start.sh reads. The
            // FastCGI port is picked separately from the HTTP port.
            ProcessStartInfo psi = new ProcessStartInfo("bash", "start.sh " + port);
            psi.WorkingDirectory = Root;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["SITE_DIR"] = Site;
            psi.EnvironmentVariables["RUN_DIR"] = Path.Combine(tmp, "run");
            psi.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
            server = Process.Start(psi);
            string line;
            // Blocks until start.sh prints the site address. A null line means its output ended
            // without that address, so startup failed.
            while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains(Url)) { }
            if (line == null) throw new Exception("the forum did not start");
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                if (!f.EndsWith(".mdb")) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "_compiled") Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped at once,
            // leaving the port for the server.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Runs SQL on the forum's database file; returns the first column of each row.</summary>
        public List<string> Sql(string sql)
        {
            List<string> rows = new List<string>();
            // Opens a new connection for each call. The file is the copy's App_Data/ixdavan.mdb,
            // opened with SQLite.
            using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(Site, "App_Data/ixdavan.mdb")))
            {
                c.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, c))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read()) rows.Add(Convert.ToString(r[0]));
            }
            return rows;
        }

        /// <summary>Restarts the forum as a change of web.config does: Config, kCache and the other lists kept in
        /// memory are read again from the database. Waits until the browser's session gets a new id.</summary>
        public void Restart(Browser b = null)
        {
            if (b == null) b = new Browser(this);
            // The first request makes sure the browser has a session id to compare against.
            b.Get("Default.aspx?p=info");
            string sid = b.SessionID;
            // Touching web.config makes ASP.NET restart the application. Sessions kept in memory
            // are lost, so the next request gets a new session id.
            File.SetLastWriteTime(Path.Combine(Site, "web.config"), DateTime.Now);
            // Polls every 200 ms for at most 150 tries, about 30 s. Past that it returns without
            // an error.
            for (int i = 0; i < 150 && b.SessionID == sid; i++) { System.Threading.Thread.Sleep(200); b.Get("Default.aspx?p=info"); }
        }

        /// <summary>A new browser logged in as this member through the login page; the page's answer is in its Page.</summary>
        public Browser Member(string name, string pass, string days = "0")
        {
            Browser b = new Browser(this);
            b.Get("Default.aspx?p=login");
            // CookieDate is the number of days the login is remembered. "0" keeps it to the
            // session.
            b.Post("Default.aspx?p=login", "Login_User", name, "Login_Pass", pass, "CookieDate", days, "Login_Submit", "登录");
            return b;
        }

        /// <summary>A new browser logged in as the seeded admin, as a member and into the back office.</summary>
        public Browser Admin()
        {
            Browser b = Member("admin", "admin888");
            b.Get("Default.aspx?p=admin_login");
            b.Post("Default.aspx?p=admin_login", "Admin_Login_User", "admin", "Admin_Login_Pass", "admin888", "Admin_Login_Submit", "登录后台");
            return b;
        }

        /// <summary>A password as the forum stores it (upper-case md5 hex).</summary>
        public static string Md5(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
        }

        public void Dispose()
        {
            // Sends TERM to the start.sh process and waits up to 10 s. Errors are swallowed so
            // disposing never fails the run.
            try { Process.Start("kill", "-TERM " + server.Id).WaitForExit(); server.WaitForExit(10000); } catch { }
        }
    }

    [CollectionDefinition("forum")]
    public class ForumCollection : ICollectionFixture<ForumSite> { }

    /// <summary>A browser with a cookie jar: GET, and POST of a page's server form.</summary>
    public class Browser
    {
        readonly ForumSite site;
        public readonly CookieContainer Cookies = new CookieContainer();
        public string Page = "", Location = "", UserAgent;

        public Browser(ForumSite site) { this.site = site; }

        public string SessionID
        {
            get { Cookie c = Cookies.GetCookies(new Uri(site.Url))["ASP.NET_SessionId"]; return c == null ? "" : c.Value; }
        }

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>Posts the server form of the last page: its hidden fields, then the given fields,
        /// each named by the end of its control id (e.g. "User_Name" for "ctl02$User_Name").</summary>
        public string Post(string path, params string[] fields)
        {
            NameValueCollection form = new NameValueCollection();
            // Hidden fields such as __VIEWSTATE are posted back as found. Their values are
            // HTML-decoded because the page encodes them in attributes.
            foreach (Match m in Regex.Matches(Page, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
            {
                Match n = Regex.Match(m.Value, "name=\"([^\"]*)\""), v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                if (n.Success) form[n.Groups[1].Value] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            // Given fields come after the hidden ones and replace a hidden field of the same
            // resolved name. Fields go in name, value pairs.
            for (int i = 0; i < fields.Length; i += 2) form[Name(fields[i])] = fields[i + 1];
            StringBuilder body = new StringBuilder();
            foreach (string k in form.Keys)
                body.Append(body.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(k)).Append('=').Append(Uri.EscapeDataString(form[k]));
            return Send(path, body.ToString());
        }

        public string Name(string id)
        {
            // Finds the full control name ending in "$" plus the id. Without such a control the id
            // is used as is, e.g. for plain inputs named "UserName".
            Match m = Regex.Match(Page, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        /// <summary>The address of the last page's link with this text.</summary>
        public string Link(string text)
        {
            // Only the first link with exactly this text is taken. Its href is decoded from &amp;.
            Match m = Regex.Match(Page, "href=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</a>");
            Assert.True(m.Success, "no link " + text);
            return WebUtility.HtmlDecode(m.Groups[1].Value);
        }

        string Send(string path, string body)
        {
            // Redirects are followed by hand so cookies set on each hop land in the jar and
            // Location stays readable.
            for (int hop = 0; ; hop++)
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(site.Url), path));
                req.CookieContainer = Cookies;
                req.AllowAutoRedirect = false;
                req.Referer = site.Url;
                req.UserAgent = UserAgent;
                if (body != null)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    byte[] b = Encoding.UTF8.GetBytes(body);
                    using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
                }
                HttpWebResponse res;
                try { res = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
                using (res)
                {
                    Location = res.Headers["Location"] ?? "";
                    using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8)) Page = r.ReadToEnd();
                    // Stops after the seventh response (hop 6) even if it redirects again.
                    // Location then holds the unfollowed address.
                    if (Location.Length == 0 || hop > 5) return Page;
                    // A relative Location is resolved against the address just requested.
                    path = new Uri(req.RequestUri, Location).ToString();
                    // A redirect after a POST is followed with a GET.
                    body = null;
                }
            }
        }
    }
}
