/*
 * Drives the forum's back office through Browser sessions on the shared ForumSite and checks each
 * result both in the returned page and directly in the database through Sql. Most posts come right
 * after a Get of the same page, because Post resends the hidden fields of the last page fetched.
 * Form rebuilds a whole form from that page so a save changes only the named fields. AddForum
 * creates classes and boards and returns their ids for later steps. Tests that change shared
 * settings put them back, since the tests of the "forum" collection share one site and database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ixdavan.Tests
{
    /// <summary>Back office, the forum: admin login, admins, forum settings, boards, access rules, user groups, points, categories.</summary>
    [Collection("forum")]
    public class AdminTests
    {
        readonly ForumSite site;
        public AdminTests(ForumSite site) { this.site = site; }

        /// <summary>Every text box and selected option of the last page, with the given changes.</summary>
        static string[] Form(Browser b, params string[] changes)
        {
            // Keys are the short field names that Post maps back to full control names. Entries
            // are set in order, so the changes written last replace values read from the page.
            Dictionary<string, string> f = new Dictionary<string, string>();
            // Only text and password inputs are read. Checkboxes and radios are not, and hidden
            // fields are left for Post to add.
            foreach (Match m in Regex.Matches(b.Page, "<input type=\"(?:text|password)\"[^>]*>"))
            {
                Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                // The key is the part of the name after the last "$". For example,
                // name="ctl02$Name" value="ixdavan论坛" gives Name → ixdavan论坛. Values are
                // HTML-decoded because Post escapes them again, and an input without a value
                // attribute maps to "".
                f[Regex.Match(m.Value, "name=\"[^\"]*\\$([^\"$]*)\"").Groups[1].Value] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            foreach (Match m in Regex.Matches(b.Page, "<select name=\"[^\"]*\\$([^\"$]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // Only an option written as selected="selected" followed by value is found. A
                // select without one adds no entry, so that field is not posted.
                Match s = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (s.Success) f[m.Groups[1].Value] = WebUtility.HtmlDecode(s.Groups[1].Value);
            }
            // changes are name/value pairs, so an odd count throws on the missing value.
            for (int i = 0; i < changes.Length; i += 2) f[changes[i]] = changes[i + 1];
            List<string> list = new List<string>();
            // Flattened back into the alternating name, value order that Post's params array
            // expects.
            foreach (KeyValuePair<string, string> kv in f) { list.Add(kv.Key); list.Add(kv.Value); }
            return list.ToArray();
        }

        /// <summary>Adds a class (parent "") or a board (parent = ClassID, or -BoardID for a sub-board); returns its id
        /// as the form's list then offers it.</summary>
        static string AddForum(Browser b, string parent, string name)
        {
            // Fetching the page first gives the Post below that page's hidden fields.
            b.Get("?p=admin_addforum");
            b.Post("?p=admin_addforum", "ParentCID", parent, "Name", name, "InfoText", name + "简介", "Order", "1", "ClassMode", "0", "Submit", "添加");
            // After the post, the parent list offers the new item. The pattern skips an optional
            // "-" and any non-word characters before the name, so <option
            // value="-12">├后台版面</option> yields "12". With no match it returns "".
            return Regex.Match(b.Page, "<option value=\"-?(\\d+)\">[^<\\w]*" + name + "</option>").Groups[1].Value;
        }

        [Fact]
        public void AdminLoginOpensTheBackOfficeOnlyForAnAdminWithTheRightPassword()
        {
            // Creates an ordinary member in group 2 straight in the database, with the password in
            // the form Md5 produces.
            site.Sql("INSERT INTO torralin_User (UserName, UserPassword, UserEmail, UserGroupID, UserTitle, TitlePic, Sex, homepage, face, face_Width, face_Height, addDate, birthday, TimeSpan, lockuser, Question, Answer, UserLastIP, UserThisIP, ActiveCode)"
                + " VALUES ('member11', '" + ForumSite.Md5("pass1234") + "', 'm11@localhost', 2, '', '', 1, '', '', 64, 64, datetime('now','localtime'), '', 8, 0, '', '', '', '', '')");
            Browser m = site.Member("member11", "pass1234");
            // A non-admin member must not be offered the back-office link.
            Assert.DoesNotContain(">管理后台</a>", m.Get("Default.aspx"));
            Assert.Contains("您不是管理员，不能登录管理后台", m.Get("?p=admin_login"));

            Browser b = site.Member("admin", "admin888");
            // Being logged in as a member alone does not open the back office.
            Assert.Contains("您没有登录管理后台", b.Get("?p=admin"));
            // Following the link makes the login page the last page, whose hidden fields the next
            // Post resends.
            b.Get(b.Link("管理后台"));
            Assert.Contains("后台帐号或密码错误", b.Post("?p=admin_login", "Admin_Login_User", "admin", "Admin_Login_Pass", "wrong1", "Admin_Login_Submit", "登录后台"));
            // Reloaded so the second attempt posts hidden fields taken from the login form again.
            b.Get("?p=admin_login");
            // A successful login answers with the settings page address.
            Assert.Contains("?p=admin_setting", b.Post("?p=admin_login", "Admin_Login_User", "admin", "Admin_Login_Pass", "admin888", "Admin_Login_Submit", "登录后台"));
            Assert.Equal("127.0.0.1", site.Sql("SELECT LastLoginIP FROM torralin_Admin WHERE AdminUser='admin'")[0]);

            // After logout the back-office gate refuses again.
            b.Get("?p=admin_login&Logout=1");
            Assert.Contains("您没有登录管理后台", b.Get("?p=admin"));
        }

        [Fact]
        public void AddAdminCreatesABackOfficeAccount()
        {
            Browser b = site.Admin();
            b.Get("?p=admin_addadmin");
            // Mismatched passwords are refused before anything is stored. Admin_UserName ties the
            // new account to member "admin", as the query below confirms.
            Assert.Contains("两次输入的密码不一致", b.Post("?p=admin_addadmin", "Admin_Name", "boss", "Admin_UserName", "admin", "Admin_Pass", "secret1", "Admin_Pass_Confirm", "secret2", "Submit", "添加"));
            b.Get("?p=admin_addadmin");
            Assert.Contains("管理员 boss 添加成功", b.Post("?p=admin_addadmin", "Admin_Name", "boss", "Admin_UserName", "admin", "Admin_Pass", "secret1", "Admin_Pass_Confirm", "secret1", "Submit", "添加"));
            Assert.Equal("admin", site.Sql("SELECT UserName FROM torralin_Admin WHERE AdminUser='boss'")[0]);

            // A separate session, logged in as member admin, enters the back office with the new
            // account's name and password.
            Browser c = site.Member("admin", "admin888");
            c.Get("?p=admin_login");
            Assert.Contains("?p=admin_setting", c.Post("?p=admin_login", "Admin_Login_User", "boss", "Admin_Login_Pass", "secret1", "Admin_Login_Submit", "登录后台"));
        }

        [Fact]
        public void ChangeAdminPasswordChecksTheOldOneAndStoresTheNewOne()
        {
            Browser b = site.Admin();
            b.Get("?p=admin_chgpass");
            // A mismatch between the new password and its confirmation is refused.
            Assert.Contains("两次输入的新密码不一致", b.Post("?p=admin_chgpass", "Admin_Pass_Old", "admin888", "Admin_Pass", "newpass1", "Admin_Pass_Confirm", "newpass2", "Submit", "修改"));
            b.Get("?p=admin_chgpass");
            Assert.Contains("后台密码修改成功", b.Post("?p=admin_chgpass", "Admin_Pass_Old", "admin888", "Admin_Pass", "newpass1", "Admin_Pass_Confirm", "newpass1", "Submit", "修改"));
            // Checks the exact value AdminPass holds after the change, which is not the typed
            // text.
            Assert.Equal("FCCCCA750F896AF3625966911A276BC8", site.Sql("SELECT AdminPass FROM torralin_Admin WHERE AdminUser='admin'")[0]);
            b.Get("?p=admin_chgpass");
            // Puts admin888 back, because ForumSite.Admin and the other tests log into the back
            // office with it on the shared database.
            Assert.Contains("后台密码修改成功", b.Post("?p=admin_chgpass", "Admin_Pass_Old", "newpass1", "Admin_Pass", "admin888", "Admin_Pass_Confirm", "admin888", "Submit", "修改"));
        }

        [Fact]
        public void ForumSettingsAreShownSavedAndReloaded()
        {
            Browser b = site.Admin();
            // Saving the settings must rewrite skins/Skins.config, so its write time is taken
            // first for the comparison below.
            string skins = Path.Combine(site.Site, "skins/Skins.config");
            DateTime written = File.GetLastWriteTimeUtc(skins);
            string page = b.Get("?p=admin_setting");
            Assert.Contains("value=\"ixdavan论坛\"", page);
            Assert.Contains("value=\"127.0.0.1:2525\"", page);
            // Form resends every current field, so only Name and DownIMG_NoDomain change.
            // DownIMG_NoDomain is emptied here and restored below.
            Assert.Contains("论坛设置已保存", b.Post("?p=admin_setting", Form(b, "Name", "改名论坛", "DownIMG_NoDomain", "", "Submit", "保存设置")));
            // Forum_Info joins its fields with "|||", with the forum name third, after the logo
            // and the home page.
            Assert.StartsWith("images/logo.gif|||Default.aspx|||改名论坛|||", site.Sql("SELECT Forum_Info FROM torralin_Config")[0]);
            // The header shows the new name on the next page, without a restart.
            Assert.Contains("<a href=\"?\">改名论坛</a>", b.Get("?"));
            Assert.NotEqual(written, File.GetLastWriteTimeUtc(skins));

            b.Get("?p=admin_setting");
            // Restores the seeded name and DownIMG_NoDomain for the other tests.
            b.Post("?p=admin_setting", Form(b, "Name", "ixdavan论坛", "DownIMG_NoDomain", "127.0.0.1", "Submit", "保存设置"));
            Assert.Contains("<a href=\"?\">ixdavan论坛</a>", b.Get("?"));
        }

        [Fact]
        public void AddForumCreatesAClassABoardAndASubBoardSeenOnTheIndex()
        {
            Browser b = site.Admin();
            b.Get("?p=admin_addforum");
            // An empty name is refused.
            Assert.Contains("请输入名称", b.Post("?p=admin_addforum", "ParentCID", "", "Name", "", "Order", "1", "ClassMode", "0", "Submit", "添加"));
            string cls = AddForum(b, "", "后台分类");
            string board = AddForum(b, cls, "后台版面");
            // A "-" before a board id makes the new board a sub-board of that board.
            AddForum(b, "-" + board, "后台子版面");
            // A board stores its class id in ClassID, and a sub-board stores the negative id of
            // its parent board.
            Assert.Equal(cls, site.Sql("SELECT ClassID FROM torralin_Board WHERE BoardTitle='后台版面'")[0]);
            Assert.Equal("-" + board, site.Sql("SELECT ClassID FROM torralin_Board WHERE BoardTitle='后台子版面'")[0]);

            // A new Browser sees the index as a guest.
            string index = new Browser(site).Get("?");
            Assert.Contains("后台分类", index);
            Assert.Contains("后台版面", index);
            Assert.Contains("后台子版面", index);
        }

        [Fact]
        public void BoardAccessRuleKeepsGuestsOut()
        {
            Browser b = site.Admin();
            // The inner call creates the class and the outer call creates a board in it.
            string board = AddForum(b, AddForum(b, "", "权限分类"), "会员版面");
            b.Get("?p=admin_forumua&ForumID=" + board);
            // Setting __EVENTTARGET to the AccessIsUA control imitates the postback it raises on
            // change. Its answer becomes the page whose hidden fields the save post resends.
            b.Post("?p=admin_forumua&ForumID=" + board, "__EVENTTARGET", b.Name("AccessIsUA"), "AccessIsUA", "1");
            Assert.Contains("版面 会员版面 的权限已保存", b.Post("?p=admin_forumua&ForumID=" + board, "AccessIsUA", "1", "AccessGID", "2", "AccessTimeL", "99999", "AccessTimeR", "99999", "Submit", "保存"));
            // Compares the whole UA string the save stores for the board.
            Assert.Equal("99999|99999,1,1,1,1,gif|jpg|jpeg|png|bmp|zip|rar,2,0,,1", site.Sql("SELECT UA FROM torralin_Board WHERE BoardID=" + board)[0]);

            // A guest is turned away, while the admin's session can open the board.
            Assert.Contains("该版面只允许指定的用户组或用户访问", new Browser(site).Get("?p=forum&ForumID=" + board));
            Assert.DoesNotContain("该版面只允许指定的用户组或用户访问", b.Get("?p=forum&ForumID=" + board));
        }

        [Fact]
        public void UserGroupPermissionsAreSavedAndEnforced()
        {
            Browser b = site.Admin();
            string board = AddForum(b, AddForum(b, "", "组权限分类"), "组权限版面");
            b.Get("?p=admin_usergroupua&UserGroupID=1");
            // A non-integer upload size is refused.
            Assert.Contains("上传大小必须是整数", b.Post("?p=admin_usergroupua&UserGroupID=1", Form(b, "UploadSize", "abc", "Submit", "保存")));
            b.Get("?p=admin_usergroupua&UserGroupID=1");
            // Group 1, named 游客 in the reply, loses the right to view boards.
            Assert.Contains("用户组 游客 的权限已保存", b.Post("?p=admin_usergroupua&UserGroupID=1", Form(b, "AllowViewBoard", "0", "Submit", "保存")));
            // The group's UA is comma-separated, and its third field turns 0 after the change.
            Assert.StartsWith("1,1,0,", site.Sql("SELECT UA FROM torralin_UserGroup WHERE UserGroupID=1")[0]);
            Assert.Contains("您没有浏览该版面的权限", new Browser(site).Get("?p=forum&ForumID=" + board));
            // upload types typed with commas keep the other permissions in their places
            b.Get("?p=admin_usergroupua&UserGroupID=1");
            b.Post("?p=admin_usergroupua&UserGroupID=1", Form(b, "UploadType", "gif,jpg", "Submit", "保存"));
            // A comma left in the upload types would split them into extra fields. 45 fields with
            // "gif|jpg" at index 13 show the commas were stored as "|".
            string[] ua = site.Sql("SELECT UA FROM torralin_UserGroup WHERE UserGroupID=1")[0].Split(',');
            Assert.Equal(45, ua.Length);
            Assert.Equal("gif|jpg", ua[13]);

            b.Get("?p=admin_usergroupua&UserGroupID=1");
            // Restores viewing and clears the upload types, so guests in other tests can browse
            // again.
            b.Post("?p=admin_usergroupua&UserGroupID=1", Form(b, "AllowViewBoard", "1", "UploadType", "", "Submit", "保存"));
            Assert.DoesNotContain("您没有浏览该版面的权限", new Browser(site).Get("?p=forum&ForumID=" + board));
        }

        [Fact]
        public void PointRulesAreSavedPerBoardAndTheDefaultLoginPointsApply()
        {
            Browser b = site.Admin();
            string board = AddForum(b, AddForum(b, "", "积分分类"), "积分版面");
            b.Get("?p=admin_score");
            // The current login wealth is read from the page so it can be restored at the end.
            string loginWealth = Regex.Match(b.Page, "value=\"(\\d+)\" name=\"[^\"]*L_UserWealth\"").Groups[1].Value;
            // A non-integer value is refused.
            Assert.Contains("积分必须是整数", b.Post("?p=admin_score", Form(b, "L_UserWealth", "x", "Submit", "保存")));
            b.Get("?p=admin_score");
            // With no board chosen, the form edits the Default settings.
            Assert.Contains("Default 的积分设置已保存", b.Post("?p=admin_score", Form(b, "L_UserWealth", "7", "Submit", "保存")));
            // Logging in as admin again must add L_UserWealth (7) to the stored wealth; for
            // example, 100 becomes 107.
            int wealth = int.Parse(site.Sql("SELECT UserWealth FROM torralin_User WHERE UserName='admin'")[0]);
            site.Member("admin", "admin888");
            Assert.Equal(wealth + 7, int.Parse(site.Sql("SELECT UserWealth FROM torralin_User WHERE UserName='admin'")[0]));

            // Chooses the board in SForum through its change postback, so the answer shows that
            // board's values.
            b.Post("?p=admin_score", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            Assert.Contains("积分版面 的积分设置已保存", b.Post("?p=admin_score", Form(b, "AT_UserWealth", "33", "Submit", "保存")));
            // Forum_Settings keeps "|"-separated entries ending in "$" plus a board id. The regex
            // takes this board's entry, for example "...$33$...$12" for board 12, and 33 must
            // appear in it between "$" signs.
            Assert.Contains("$33$", Regex.Match(site.Sql("SELECT Forum_Settings FROM torralin_Config")[0], "[^|]*\\$" + board + "(?=\\||$)").Value);
            b.Post("?p=admin_score", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            // Choosing the board again shows the saved 33.
            Assert.Contains("value=\"33\"", b.Page);

            // Returns to the Default settings ("") and puts the login wealth back.
            b.Post("?p=admin_score", "__EVENTTARGET", b.Name("SForum"), "SForum", "");
            b.Post("?p=admin_score", Form(b, "L_UserWealth", loginWealth, "Submit", "保存"));
        }

        [Fact]
        public void ThreadCategoriesAreAddedPerBoard()
        {
            Browser b = site.Admin();
            string board = AddForum(b, AddForum(b, "", "分类测试分类"), "分类测试版面");
            b.Get("?p=admin_category");
            b.Post("?p=admin_category", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            // An empty category name is refused.
            Assert.Contains("请输入分类名称", b.Post("?p=admin_category", "SForum", board, "Name", "", "Submit", "添加分类"));
            // The page is reloaded and the board chosen again before the next add.
            b.Get("?p=admin_category");
            b.Post("?p=admin_category", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            Assert.Contains("分类 求助 添加成功", b.Post("?p=admin_category", "SForum", board, "Name", "求助", "Submit", "添加分类"));
            // Categories sit in the 22nd "|||" field of Forum_Settings as "|"-separated
            // id$name$board entries. A "|" is put in front so the first entry matches too; the new
            // category gets id 1.
            Assert.Contains("|1$求助$" + board, "|" + site.Sql("SELECT Forum_Settings FROM torralin_Config")[0].Split(new string[] { "|||" }, StringSplitOptions.None)[21]);
            // The grid row shows the name, the id and the board.
            Assert.Contains("<td>求助</td><td>1</td><td>分类测试版面</td>", b.Page);

            // another board's category 1 is renamed in its list, then the first board's is deleted in its list
            string other = AddForum(b, AddForum(b, "", "分类测试分类二"), "分类测试版面二");
            b.Get("?p=admin_category");
            b.Post("?p=admin_category", "__EVENTTARGET", b.Name("SForum"), "SForum", other);
            b.Post("?p=admin_category", "SForum", other, "Name", "答疑", "Submit", "添加分类");
            // Matches the HTML-encoded __doPostBack('target','') call of a grid link. Group 1 is
            // the event target, and sending it as __EVENTTARGET acts as a click on that link.
            string link = @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">";
            // Edit on the other board's only row turns its cells into text boxes.
            b.Post("?p=admin_category", "__EVENTTARGET", Regex.Match(b.Page, link + "编辑").Groups[1].Value, "SForum", other);
            // Update posts the text box found by its current value "答疑", with "提问" as the new
            // name.
            b.Post("?p=admin_category", "__EVENTTARGET", Regex.Match(b.Page, link + "更新").Groups[1].Value, "SForum", other,
                Regex.Match(b.Page, "value=\"答疑\" name=\"([^\"]*)\"").Groups[1].Value, "提问");
            // Bars on both sides make each check an exact entry match: "|1$求助$5|" is not found in
            // "|11$求助$5|".
            Func<string> cats = () => "|" + site.Sql("SELECT Forum_Settings FROM torralin_Config")[0].Split(new string[] { "|||" }, StringSplitOptions.None)[21] + "|";
            Assert.Contains("|1$求助$" + board + "|", cats());
            Assert.Contains("|1$提问$" + other + "|", cats());
            b.Post("?p=admin_category", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            // The delete button is posted by its name with its caption as value, as a submit click
            // would be.
            b.Post("?p=admin_category", "SForum", board, Regex.Match(b.Page, "name=\"([^\"]*DataGridTemplate_Delete)\"").Groups[1].Value, "删除");
            Assert.Contains("|1$提问$" + other + "|", cats());
            // No entry of the board remains. The leading "$" keeps board 5 from matching "$15|".
            Assert.DoesNotContain("$" + board + "|", cats());

            // categories 1 and 11, 2 and 12 of one name: deleting 1 and renaming 2 leave 11 and 12 as they are
            b.Post("?p=admin_category", "__EVENTTARGET", b.Name("SForum"), "SForum", board);
            // Adds four more categories of the same name to the board.
            for (int i = 0; i < 4; i++)
                b.Post("?p=admin_category", "SForum", board, "Name", "求助", "Submit", "添加分类");
            // Clicks the edit link of the given row, fills that row's two text boxes (names
            // containing $List$) with the name and the id, then clicks update.
            Action<int, string, string> edit = (row, id, name) =>
            {
                b.Post("?p=admin_category", "__EVENTTARGET", Regex.Matches(b.Page, link + "编辑")[row].Groups[1].Value, "SForum", board);
                // The name box must come before the id box in page order for box[0] and box[1] to
                // match.
                MatchCollection box = Regex.Matches(b.Page, "value=\"[^\"]*\" name=\"([^\"]*\\$List\\$[^\"]*)\"");
                b.Post("?p=admin_category", "__EVENTTARGET", Regex.Match(b.Page, link + "更新").Groups[1].Value, "SForum", board,
                    box[0].Groups[1].Value, name, box[1].Groups[1].Value, id);
            };
            edit(2, "11", "求助");
            edit(3, "12", "求助");
            // The first delete button on the page removes the first row of the list.
            b.Post("?p=admin_category", "SForum", board, Regex.Match(b.Page, "name=\"([^\"]*DataGridTemplate_Delete)\"").Groups[1].Value, "删除");
            Assert.Contains("|11$求助$" + board + "|", cats());
            // After the delete, row 0 is the next row of the list, which this edit gives id 2 and
            // the name 答疑.
            edit(0, "2", "答疑");
            Assert.Contains("|12$求助$" + board + "|", cats());
            Assert.Contains("|2$答疑$" + board + "|", cats());
        }
    }
}
