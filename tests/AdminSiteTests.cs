/*
 * Runs back-office scenarios against the forum site shared through the xUnit "forum" collection.
 * Each test logs in with site.Admin, GETs a form page and then POSTs field name/value pairs to it.
 * It checks both the returned HTML and the database, which it reads and writes directly with
 * site.Sql. Names get a random suffix from NewName so that data left by earlier tests doesn't
 * clash. Tests that change site-wide state, such as the IP locks and the current post table, put
 * it back in finally blocks so that later tests see a normal forum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Back office, the site: announcements, links, locked IPs, skins and CSS, post tables,
    /// maintenance, files and the generic list grid.</summary>
    [Collection("forum")]
    public class AdminSiteTests
    {
        /// <summary>
        /// The same ForumSite is handed to every test in the collection, so rows and files one test
        /// creates are still there for the others.
        /// </summary>
        readonly ForumSite site;
        public AdminSiteTests(ForumSite site) { this.site = site; }

        /// <summary>
        /// Appends the first 8 hex digits of a new Guid: NewName("s") gives "s" followed by 8
        /// characters such as 0-9 and a-f, never a quote, so the result can be pasted into SQL
        /// strings.
        /// </summary>
        static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>The name of the button with this id in the grid row that shows the given text.</summary>
        static string RowButton(string page, string text, string id)
        {
            // Each row is matched lazily up to its first </tr>, with Singleline letting it span
            // line breaks; the first row containing ">text<" wins, and the button's name must end
            // in "$" + id.
            foreach (Match row in Regex.Matches(page, "<tr>.*?</tr>", RegexOptions.Singleline))
                if (row.Value.Contains(">" + text + "<"))
                    return Regex.Match(row.Value, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
            // No row shows the text, so the result is null;
            // AMemberLockedInTheMemberListCannotLogIn checks this with Assert.NotNull.
            return null;
        }

        /// <summary>
        /// Returns the page sent back by the post, so callers can check the success or error
        /// message; the skin is always added as zh-CN with Skin_IsAdmin 1 and Skin_IsUrlReWrite 0.
        /// </summary>
        static string AddSkin(Browser b, string name, string info, string path)
        {
            b.Get("Default.aspx?p=admin_addskin");
            return b.Post("Default.aspx?p=admin_addskin", "Skin_Name", name, "Skin_Info", info, "Skin_Path", path,
                "Skin_CultureInfo", "zh-CN", "Skin_IsAdmin", "1", "Skin_IsUrlReWrite", "0", "Submit", "添加皮肤");
        }

        /// <summary>Adds a class and a board to the database and rebuilds the forum's class and board caches
        /// with the maintenance buttons; returns the board id.</summary>
        string AddBoard(Browser b, string title)
        {
            // Child is 1 because one board is added below; last_insert_rowid() in the same
            // statement returns the new class id.
            string cid = site.Sql("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('" + title + "类',1,0,90); SELECT last_insert_rowid()")[0];
            // The board uses the new class as both ClassID and RootCID, and the title is pasted
            // into the SQL, so it must not contain a quote.
            string bid = site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES(" + cid + "," + cid + ",'" + title + "','说明',1); SELECT last_insert_rowid()")[0];
            // The rows were inserted behind the forum's back, so the class cache and then the
            // board cache are rebuilt before the board can be used through the site.
            b.Get("Default.aspx?p=admin_key");
            b.Post("Default.aspx?p=admin_key", "BTN_ResetClassCache", "重建分类缓存");
            b.Post("Default.aspx?p=admin_key", "BTN_ResetBoardCache", "重建版面缓存");
            return bid;
        }

        [Fact]
        public void AnAnnouncementIsShownOnTheAnnouncementLine()
        {
            Browser b = site.Admin();
            string topic = NewName("公告");
            b.Get("Default.aspx?p=admin_addaffiche");
            // An empty Forum field makes a site-wide announcement, which the next line checks is
            // stored with BoardID 0.
            Assert.Contains("公告已发布", b.Post("Default.aspx?p=admin_addaffiche", "Topic", topic, "Forum", "", "BodyText", "公告内容", "Submit", "发布公告"));
            Assert.Equal(new[] { "0" }, site.Sql("SELECT BoardID FROM torralin_Affiche WHERE Topic='" + topic + "'").ToArray());
            // The topic appears on the home page as link text.
            Assert.Contains(topic + "</a>", b.Get("Default.aspx"));

            b.Get("Default.aspx?p=admin_addaffiche");
            // An empty title is refused with a message instead of being stored.
            Assert.Contains("请填写公告标题", b.Post("Default.aspx?p=admin_addaffiche", "Topic", "", "Forum", "", "BodyText", "内容", "Submit", "发布公告"));
        }

        [Fact]
        public void AFriendLinkIsShownWithTheLinks()
        {
            Browser b = site.Admin();
            string word = NewName("友站");
            b.Get("Default.aspx?p=admin_addlink");
            // Type 0 with a word, address and description should appear on the home page as a link
            // titled by the description.
            Assert.Contains("友情链接已添加", b.Post("Default.aspx?p=admin_addlink", "Type", "0", "LinkWord", word, "Link", "http://" + word + ".example/", "Object", "朋友的网站", "Submit", "添加链接"));
            // The expected link opens in a new window (target _blank) with the word as its text.
            Assert.Contains("<a href=\"http://" + word + ".example/\" title=\"朋友的网站\" target=\"_blank\">" + word + "</a>", b.Get("Default.aspx"));

            b.Get("Default.aspx?p=admin_addlink");
            // An empty address is refused.
            Assert.Contains("请填写网站地址", b.Post("Default.aspx?p=admin_addlink", "Type", "0", "LinkWord", word, "Link", "", "Object", "x", "Submit", "添加链接"));
        }

        [Fact]
        public void ALockedIPRangeIsRefusedByTheForumUntilItIsRemoved()
        {
            Browser b = site.Admin();
            b.Get("Default.aspx?p=admin_lockip");
            // A start address with only three parts fails validation before anything is locked.
            Assert.Contains("起始 IP 格式不正确", b.Post("Default.aspx?p=admin_lockip", "IP_L", "127.0.0", "IP_R", "127.0.0.255", "Submit", "锁定"));
            try
            {
                b.Get("Default.aspx?p=admin_lockip");
                Assert.Contains("IP 已锁定", b.Post("Default.aspx?p=admin_lockip", "IP_L", "127.0.0.0", "IP_R", "127.0.0.255", "Submit", "锁定"));
                // The new lock row is found by its text end address, and its numeric start value
                // ip1 is compared with the expected number.
                Assert.Equal(new[] { "2130706431" }, site.Sql("SELECT ip1 FROM torralin_LockIP WHERE sip2='127.0.0.255'").ToArray());
                Assert.Contains("您的 IP 地址已被禁止访问本论坛", b.Get("Default.aspx"));

                // the back office still opens: the lock is removed in its list, then the lock cache is cleared
                b.Get("Default.aspx?p=admin_lockips");
                // The delete button is taken from the grid row that shows the end address.
                b.Post("Default.aspx?p=admin_lockips", RowButton(b.Page, "127.0.0.255", "DataGridTemplate_Delete"), "删除");
                Assert.Empty(site.Sql("SELECT ID FROM torralin_LockIP"));
            }
            finally
            {
                // This runs even after a failed assertion: it empties the table directly and then
                // clears the lock cache, because the cached list would otherwise still refuse
                // requests.
                site.Sql("DELETE FROM torralin_LockIP");
                b.Get("Default.aspx?p=admin_key");
                b.Post("Default.aspx?p=admin_key", "BTN_ClearLockIPCache", "清除锁定 IP 缓存");
            }
            // The forum serves its normal footer again once the lock and its cache are gone.
            Assert.Contains("Powered by", b.Get("Default.aspx"));
        }

        [Fact]
        public void ANewSkinIsInTheSkinListAndCanBeUsed()
        {
            Browser b = site.Admin();
            string name = NewName("s");
            Assert.Contains("皮肤 " + name + " 已添加", AddSkin(b, name, name + "说明", "skins/default/"));
            Assert.Contains("<a href=\"?Skin=" + name + "\">" + name + "说明</a>", b.Get("Default.aspx"));
            // The _Skin query value selects a skin for the request, and the skin list marks that
            // entry with class "now".
            Assert.Contains("<a href=\"?Skin=" + name + "\" class=\"now\">", b.Get("Default.aspx?_Skin=" + name));
            // a skin whose folder has no Page.config yet says so
            AddSkin(b, name + "x", name + "x说明", "skins/" + name + "x/");
            // This skin's folder was never created, so opening it gives the configuration error
            // text.
            Assert.Contains("Initialize PageConfiguration Error!!!", b.Get("Default.aspx?_Skin=" + name + "x"));

            // An empty skin name is refused.
            Assert.Contains("请填写皮肤名称", AddSkin(b, "", "说明", "skins/default/"));
        }

        [Fact]
        public void ANewCSSVariantBecomesTheSkinsDefaultStylesheet()
        {
            Browser b = site.Admin();
            string skin = NewName("s"), css = NewName("c");
            AddSkin(b, skin, skin, "skins/default/");
            b.Get("Default.aspx?p=admin_addcss");
            // The new skin must already be offered in the stylesheet form's skin list.
            Assert.Contains("<option value=\"" + skin + "\">", b.Page);
            Assert.Contains("配色 " + css + " 已添加", b.Post("Default.aspx?p=admin_addcss", "Skin_Name", skin, "CSS_Name", css, "CSS_Info", "绿色", "CSS_Path", "css/green/", "CSS_IsDefault", "1", "Submit", "添加配色"));
            // The stylesheet href is the skin path plus the CSS path plus style.css:
            // "skins/default/" + "css/green/" + "style.css".
            Assert.Contains("href=\"skins/default/css/green/style.css\"", b.Get("Default.aspx?_Skin=" + skin));

            b.Get("Default.aspx?p=admin_addcss");
            // An empty stylesheet name is refused.
            Assert.Contains("请填写配色名称", b.Post("Default.aspx?p=admin_addcss", "Skin_Name", skin, "CSS_Name", "", "CSS_Info", "x", "CSS_Path", "css/", "CSS_IsDefault", "0", "Submit", "添加配色"));
        }

        [Fact]
        public void ANewPostTableMadeCurrentTakesTheNextThread()
        {
            Browser b = site.Admin();
            string board = AddBoard(b, NewName("版面"));
            // The settings string is saved so it can be compared after the switch and after
            // switching back.
            string table = NewName("bbs_"), before = site.Sql("SELECT Forum_Settings FROM torralin_Config")[0];
            b.Get("Default.aspx?p=admin_tablelist");
            Assert.Contains("数据表 " + table + " 已新建", b.Post("Default.aspx?p=admin_tablelist", "Table_Name", table, "Table_String", "新帖子表", "Submit", "新建数据表"));
            // The new table exists and starts with no rows.
            Assert.Equal(new[] { "0" }, site.Sql("SELECT COUNT(*) FROM " + table).ToArray());
            // While the new table is current every new thread goes into it, so finally makes
            // torralin_bbs1 current again for the other tests.
            try
            {
                b.Get("Default.aspx?p=admin_tablelist&Table_Name=" + table);
                Assert.Contains("当前帖子数据表已设为 " + table, b.Post("Default.aspx?p=admin_tablelist&Table_Name=" + table, "Update", "设为当前数据表"));
                // only the current table changes in the settings (the download speed limit is stored back in KB)
                Assert.Equal(before.Replace("|||torralin_bbs1|||", "|||" + table + "|||"), site.Sql("SELECT Forum_Settings FROM torralin_Config")[0]);

                string topic = NewName("主题");
                b.Get("Default.aspx?p=post&ForumID=" + board);
                b.Post("Default.aspx?p=post&ForumID=" + board, "Post_Topic", topic, "Post_Body_Text", "正文", "Post_Submit", "发表");
                // A thread posted through the form records the current table in PostTable and
                // stores its body there.
                Assert.Equal(new[] { table }, site.Sql("SELECT PostTable FROM torralin_Thread WHERE Topic='" + topic + "'").ToArray());
                Assert.Equal(new[] { "正文" }, site.Sql("SELECT Body FROM " + table + " WHERE Topic='" + topic + "'").ToArray());
            }
            finally
            {
                b.Get("Default.aspx?p=admin_tablelist&Table_Name=torralin_bbs1");
                b.Post("Default.aspx?p=admin_tablelist&Table_Name=torralin_bbs1", "Update", "设为当前数据表");
            }
            // After switching back, the settings must be identical to the saved copy.
            Assert.Equal(before, site.Sql("SELECT Forum_Settings FROM torralin_Config")[0]);

            b.Get("Default.aspx?p=admin_tablelist");
            // A name starting with a digit is refused as an invalid table name.
            Assert.Contains("数据表名不正确", b.Post("Default.aspx?p=admin_tablelist", "Table_Name", "1bad", "Table_String", "x", "Submit", "新建数据表"));
        }

        [Fact]
        public void TheMaintenanceButtonsRebuildTheCachesAndRecountTheForum()
        {
            Browser b = site.Admin();
            string title = NewName("版面");
            // Child 0 and direct inserts mean that neither the home page nor the count knows about
            // this class yet.
            site.Sql("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('" + title + "类',0,0,91)");
            site.Sql("INSERT INTO torralin_Board(ClassID,RootCID,BoardTitle,BoardInfo,[Order]) VALUES((SELECT MAX(ClassID) FROM torralin_Class),(SELECT MAX(ClassID) FROM torralin_Class),'" + title + "','说明',1)");
            Assert.DoesNotContain(title, b.Get("Default.aspx"));

            b.Get("Default.aspx?p=admin_key");
            b.Post("Default.aspx?p=admin_key", "BTN_ResetClassCache", "重建分类缓存");
            b.Post("Default.aspx?p=admin_key", "BTN_ResetBoardCache", "重建版面缓存");
            // The recount sets Child to 1, because exactly one board belongs to the new class.
            b.Post("Default.aspx?p=admin_key", "BTN_ResetClassChild", "重计分类下级数");
            Assert.Contains(title, b.Get("Default.aspx"));
            Assert.Equal(new[] { "1" }, site.Sql("SELECT Child FROM torralin_Class WHERE ClassTitle='" + title + "类'").ToArray());

            // Zeroing the user count makes it visible whether the recount rewrote it.
            site.Sql("UPDATE torralin_Config SET Forum_UserNum=0");
            // a thread of the board posted today with a reply of yesterday
            string bid = site.Sql("SELECT BoardID FROM torralin_Board WHERE BoardTitle='" + title + "'")[0];
            // Builds a thread with an index row and two posts: p1 dated now by default, and reply
            // p2 dated one day earlier by SQLite datetime('now','localtime','-1 day').
            string t = site.Sql("INSERT INTO torralin_Thread(BoardID,Topic,PostTable,Author,AuthorID,AuthorIP,LastPost,Score,Emot,Recount) VALUES(" + bid + ",'" + title + "','torralin_bbs1','admin',1,'127.0.0.1','','','',1); SELECT last_insert_rowid()")[0];
            site.Sql("INSERT INTO torralin_ThreadIndex(ThreadID,BoardID,Category,IsHide) VALUES(" + t + "," + bid + ",0,0)");
            string p1 = site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Emot,PostBuyUser,Score) VALUES(" + bid + ",0," + t + ",'" + title + "','今天','admin',1,'127.0.0.1','','',''); SELECT last_insert_rowid()")[0];
            string p2 = site.Sql("INSERT INTO torralin_bbs1(BoardID,ParentID,RootID,Topic,Body,Author,AuthorID,AuthorIP,Emot,PostBuyUser,Score,Adddate) VALUES(" + bid + "," + p1 + "," + t + ",'','昨天','admin',1,'127.0.0.1','','','',datetime('now','localtime','-1 day')); SELECT last_insert_rowid()")[0];
            // Flag lists the thread's post ids as "p1,p2".
            site.Sql("UPDATE torralin_Thread SET Flag='" + p1 + "," + p2 + "' WHERE ThreadID=" + t);
            b.Get("Default.aspx?p=admin_key");
            b.Post("Default.aspx?p=admin_key", "BTN_ResetConst", "重新统计论坛数据");
            // The expected values come from live queries, so the checks hold whatever users and
            // posts other tests have added.
            Assert.Equal(site.Sql("SELECT COUNT(*) FROM torralin_User"), site.Sql("SELECT Forum_UserNum FROM torralin_Config"));
            Assert.Equal(site.Sql("SELECT COUNT(*) FROM torralin_bbs1 WHERE date(Adddate)=date('now','localtime','-1 day')"), site.Sql("SELECT Forum_YesterdayNum FROM torralin_Config"));
        }

        [Fact]
        public void ATextFileOfTheSiteIsEdited()
        {
            Browser b = site.Admin();
            string name = NewName("t") + ".txt";
            // The file is written under the site's inc folder so the editor can open it by the
            // relative FilePath inc/name.
            File.WriteAllText(Path.Combine(site.Site, "inc", name), "旧的内容");
            Assert.Contains("旧的内容", b.Get("Default.aspx?p=admin_file&FilePath=inc/" + name));
            // The Code field picks UTF-8 for saving, and the response must confirm the save.
            Assert.Contains("已保存", b.Post("Default.aspx?p=admin_file&FilePath=inc/" + name, "Code", "utf-8", "Data", "新的内容", "Submit", "保存文件"));
            // A fresh Browser that isn't logged in fetches the file as a plain URL to prove the
            // new text is on disk.
            Assert.Contains("新的内容", new Browser(site).Get("inc/" + name));

            // A path that doesn't exist is reported instead of opening an editor.
            Assert.Contains("不存在", b.Get("Default.aspx?p=admin_file&FilePath=inc/no-" + name));
        }

        [Fact]
        public void AnAttachmentIsDeletedWithItsFile()
        {
            Browser b = site.Admin();
            // File_Size 6 matches the file: the two characters are 3 bytes each in the UTF-8 that
            // File.WriteAllText writes.
            string name = NewName("a") + ".txt", file = Path.Combine(site.Site, "UploadFile", name);
            File.WriteAllText(file, "附件");
            string id = site.Sql("INSERT INTO torralin_UpFile(File_Name,File_Ext,File_Uploader,Real_Name,File_Size) VALUES('" + name + "','txt','admin','" + name + "',6); SELECT last_insert_rowid()")[0];
            // The files list links to the delete page, with the & written as &amp; in the HTML.
            Assert.Contains("?p=admin_filedelete&amp;File_ID=" + id, b.Get("Default.aspx?p=admin_files"));

            b.Get("Default.aspx?p=admin_filedelete&File_ID=" + id);
            Assert.Contains("附件 " + id + "（" + name + "）已删除", b.Post("Default.aspx?p=admin_filedelete&File_ID=" + id, "Submit", "删除附件"));
            // Deleting removes both the file on disk and its UpFile row.
            Assert.False(File.Exists(file));
            Assert.Empty(site.Sql("SELECT File_ID FROM torralin_UpFile WHERE File_ID=" + id));

            // A non-numeric File_ID is refused before any lookup.
            Assert.Contains("附件编号不正确", b.Get("Default.aspx?p=admin_filedelete&File_ID=abc"));
        }

        [Fact]
        public void TheFileManagerCreatesAndDeletesFoldersAndFiles()
        {
            Browser b = site.Admin();
            string dir = NewName("d"), path = Path.Combine(site.Site, "UploadFile", dir);
            b.Get("Default.aspx?p=admin_filemanager");
            // dirnowvar names the current folder, and the new folder is created inside it.
            b.Post("Default.aspx?p=admin_filemanager", "dirnowvar", "UploadFile", "Tool_Dir", dir, "Tool_CreateDir", "创建目录");
            Assert.True(Directory.Exists(path));
            b.Post("Default.aspx?p=admin_filemanager", "dirnowvar", "UploadFile/" + dir, "Tool_NewFile", "n.txt", "Tool_CreateFile", "创建文件");
            // Backing up writes n.txt.bak next to the file, and deleting the file then leaves only
            // the backup.
            b.Post("Default.aspx?p=admin_filemanager", "filenowvar", "UploadFile/" + dir + "/n.txt", "Tool_BackupFile", "备份当前文件");
            Assert.True(File.Exists(Path.Combine(path, "n.txt.bak")));
            b.Post("Default.aspx?p=admin_filemanager", "filenowvar", "UploadFile/" + dir + "/n.txt", "Tool_DeleteFile", "删除当前文件");
            Assert.Equal(new[] { Path.Combine(path, "n.txt.bak") }, Directory.GetFiles(path));
            // a folder name with a quote stays a string in the page's script
            b.Post("Default.aspx?p=admin_filemanager", "dirnowvar", "UploadFile/" + dir, "Tool_Dir", "Tom's", "Tool_CreateDir", "创建目录");
            Assert.Contains("document.getElementById('dirnowvar').value = 'UploadFile/" + dir + "/Tom\\u0027s';",
                b.Post("Default.aspx?p=admin_filemanager", "dirnowvar", "UploadFile/" + dir + "/Tom's", "Tool_NewFile", "t.txt", "Tool_CreateFile", "创建文件"));
            // the jobs also run from the address, as the folder tree calls them
            Assert.Contains("document.getElementById('dirnow').innerHTML = 'UploadFile';", b.Get("Default.aspx?p=admin_filemanager&job=deletedir&dirnowvar=UploadFile/" + dir));
            Assert.False(Directory.Exists(path));

            b.Get("Default.aspx?p=admin_filemanager");
            // An empty folder name gets an alert instead of a new folder.
            Assert.Contains("alert('请填写目录名')", b.Post("Default.aspx?p=admin_filemanager", "dirnowvar", "UploadFile", "Tool_Dir", "", "Tool_CreateDir", "创建目录"));
            b.Get("Default.aspx?p=admin_filemanager");
            // An unknown job name is echoed into joberror with its quote escaped the same way.
            Assert.Contains("joberror('Tom\\u0027s')", b.Post("Default.aspx?p=admin_filemanager&job=Tom's", "dirnowvar", "UploadFile", "Tool_Dir", "", "Tool_CreateDir", "创建目录"));
        }

        [Fact]
        public void AMemberLockedInTheMemberListCannotLogIn()
        {
            string name = NewName("m");
            // The member is inserted directly in group 4 and unlocked, with an MD5 password from
            // ForumSite.Md5.
            site.Sql("INSERT INTO torralin_User(UserName,UserPassword,UserEmail,UserGroupID,lockuser) VALUES('" + name + "','" + ForumSite.Md5("secret1") + "','" + name + "@example.com',4,0)");
            Browser b = site.Admin();
            b.Get("Default.aspx?p=admin_users");
            // Edit turns the member's grid row into input boxes with an Update button.
            b.Post("Default.aspx?p=admin_users", RowButton(b.Page, name, "Edit"), "编辑");
            string row = RowButton(b.Page, name, "Update");
            Assert.NotNull(row);
            // The Update button name ends in "Update", so cutting that off leaves the prefix that
            // the row's input names share, e.g. "X$Update" gives "X$".
            string prefix = row.Substring(0, row.Length - "Update".Length);
            // Posts group 5 and lockuser 1 together with the Update button, as saving the row
            // would.
            b.Post("Default.aspx?p=admin_users", prefix + "UserGroupID", "5", prefix + "lockuser", "1", row, "保存");
            Assert.Equal(new[] { "5" }, site.Sql("SELECT UserGroupID FROM torralin_User WHERE UserName='" + name + "'").ToArray());
            Assert.Equal(new[] { "1" }, site.Sql("SELECT lockuser FROM torralin_User WHERE UserName='" + name + "'").ToArray());
            // The saved row shows 锁定 two cells after the member's name.
            Assert.Matches(name + "</td><td>[^<]*</td><td>锁定</td>", b.Page);

            // Logging in with the right password is still refused because the account is locked.
            Assert.Contains("您的帐号已被锁定", site.Member(name, "secret1").Page);
        }

        [Fact]
        public void TheBoardListSavesAnEmptyCellAsEmptyAndADeletedBoardLeavesTheForum()
        {
            Browser b = site.Admin();
            string title = NewName("版面");
            string id = AddBoard(b, title);
            Assert.Contains(">" + title + "</a>", b.Get("Default.aspx"));
            b.Get("Default.aspx?p=admin_forums");
            b.Post("Default.aspx?p=admin_forums", RowButton(b.Page, title, "Edit"), "编辑");
            // the edit boxes as the browser sends them back (the moderator's is the empty cell)
            List<string> f = new List<string>();
            // HtmlDecode turns the escaped values back into the text the browser would post, so
            // unchanged fields are saved unchanged.
            foreach (Match m in Regex.Matches(b.Page, "<input type=\"text\" value=\"([^\"]*)\" name=\"([^\"]*)\""))
                f.AddRange(new[] { m.Groups[2].Value, WebUtility.HtmlDecode(m.Groups[1].Value) });
            // The row's Update button is appended last so the post saves the edit.
            f.AddRange(new[] { Regex.Match(b.Page, "name=\"([^\"]*BoardsGrid[^\"]*\\$Update)\"").Groups[1].Value, "保存" });
            b.Post("Default.aspx?p=admin_forums", f.ToArray());
            // SQLite quote() gives '' for an empty string and NULL for null, so this tells an
            // empty moderator value from a missing one.
            Assert.Equal(new[] { "''" }, site.Sql("SELECT quote(BoardMaster) FROM torralin_Board WHERE BoardID=" + id).ToArray());

            // The delete button comes from the same grid row.
            b.Post("Default.aspx?p=admin_forums", RowButton(b.Page, title, "DataGridTemplate_Delete"), "删除");
            Assert.Empty(site.Sql("SELECT BoardID FROM torralin_Board WHERE BoardID=" + id));
            // The board leaves the home page without a manual cache rebuild.
            Assert.DoesNotContain(">" + title + "</a>", b.Get("Default.aspx"));

            // a board added after it links to the number the database gave it
            string next = NewName("版面");
            b.Get("Default.aspx?p=admin_addforum");
            // The new board is added through the form under class 1 rather than by SQL.
            b.Post("Default.aspx?p=admin_addforum", "ParentCID", "1", "Name", next, "InfoText", "说明", "Order", "1", "ClassMode", "0", "Submit", "添加");
            string nextId = site.Sql("SELECT BoardID FROM torralin_Board WHERE BoardTitle='" + next + "'")[0];
            // Its link must carry the BoardID that the database gave it, read back by title.
            Assert.Contains("ForumID=" + nextId + "\">" + next + "</a>", b.Get("Default.aspx"));
        }
    }
}
