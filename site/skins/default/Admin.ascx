<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<h2>${A_BASE,Menu}</h2>
<ul>
<li><a href="?p=admin_setting">${A_BASE,Menu_Setting}</a></li>
<li><a href="?p=admin_addforum">${A_BASE,Menu_AddForum}</a></li>
<li><a href="?p=admin_score">${A_BASE,Menu_Score}</a></li>
<li><a href="?p=admin_category">${A_BASE,Menu_Category}</a></li>
<li><a href="?p=admin_addadmin">${A_BASE,Menu_AddAdmin}</a></li>
<li><a href="?p=admin_chgpass">${A_BASE,Menu_ChgPass}</a></li>
<li><a href="?p=admin_login&amp;Logout=1">${A_BASE,Menu_Logout}</a></li>
</ul>
<h3>${A_BASE,Menu_ForumUA}</h3>
<ul>
<% foreach (System.Data.DataRow r in ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheBoard, "", "BoardID ASC", 0, 0)) { %>
<li><a href="?p=admin_forumua&amp;ForumID=<%= r["BoardID"] %>"><%= r["BoardTitle"] %></a></li>
<% } %>
</ul>
<h3>${A_BASE,Menu_UserGroupUA}</h3>
<ul>
<% foreach (System.Data.DataRow r in ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheUserGroup, "", "UserGroupID ASC", 0, 0)) { %>
<li><a href="?p=admin_usergroupua&amp;UserGroupID=<%= r["UserGroupID"] %>"><%= r["UserTitle"] %></a></li>
<% } %>
</ul>
<h3>公告、链接、IP、皮肤、数据表与文件</h3>
<ul>
<li><a href="?p=admin_addaffiche">发布公告</a></li>
<li><a href="?p=admin_affiches">公告管理</a></li>
<li><a href="?p=admin_addlink">添加友情链接</a></li>
<li><a href="?p=admin_links">友情链接管理</a></li>
<li><a href="?p=admin_lockip">锁定 IP</a></li>
<li><a href="?p=admin_lockips">锁定 IP 管理</a></li>
<li><a href="?p=admin_addskin">添加皮肤</a></li>
<li><a href="?p=admin_addcss">添加配色</a></li>
<li><a href="?p=admin_skins">皮肤管理</a></li>
<li><a href="?p=admin_tablelist">帖子数据表</a></li>
<li><a href="?p=admin_key">论坛维护</a></li>
<li><a href="?p=admin_file&amp;FilePath=skins/default/css/style.css">编辑样式表</a></li>
<li><a href="?p=admin_filemanager">文件管理</a></li>
<li><a href="?p=admin_files">附件管理</a></li>
<li><a href="?p=admin_users">会员管理</a></li>
<li><a href="?p=admin_forums">分类与版面管理</a></li>
<li><a href="?p=admin_groups">用户组管理</a></li>
<li><a href="?p=admin_admins">管理员帐号</a></li>
</ul>
