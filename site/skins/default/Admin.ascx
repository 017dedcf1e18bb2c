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
