<%@ Control Language="C#" %>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx" />
<%-- 在线用户、今日生日、友情链接、论坛跳转 --%>
<div class="online"><ix:OnlineNum runat="server" DataFormatString="在线会员 {1} 人，游客 {0} 人" />
<ix:OnlineList runat="server" ShowMode="NormalTable" ShowPopMenu="true" ShowGuest="true" PageSize="20" RowSize="4" /></div>
<ix:ForumBirths runat="server" Template="${skinpath}ForumBirths.ascx" />
<ix:ForumLinks runat="server" Template="${skinpath}ForumLinks.ascx" />
<form runat="server"><ix:ForumBrowser runat="server" ShowTitle="论坛跳转..." /></form>
