<%@ Control Language="C#" %>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx"
	ForumPic_New="${skinpath}images/forum_new.gif" ForumPic_NoNew="${skinpath}images/forum_nonew.gif" ForumPic_Lock="${skinpath}images/forum_lock.gif"
	ForumLastPic_New="${skinpath}images/last_new.gif" ForumLastPic_NoNew="${skinpath}images/last_nonew.gif"
	TreeNode_Plus="${skinpath}images/plus.gif" TreeNode_Nofollow="${skinpath}images/nofollow.gif" />
<div class="nav"><ix:OnlineNum runat="server" DataFormatString="在线 {2} 人：会员 {4} 人，游客 {0} 人" /></div>
<%-- 在线用户、今日生日、友情链接、论坛跳转 --%>
<div class="online"><ix:OnlineNum runat="server" DataFormatString="在线会员 {1} 人，游客 {0} 人" />
<ix:OnlineList runat="server" ShowMode="NormalTable" ShowPopMenu="true" ShowGuest="true" PageSize="20" RowSize="4" /></div>
<ix:ForumBirths runat="server" Template="${skinpath}ForumBirths.ascx" />
<ix:ForumLinks runat="server" Template="${skinpath}ForumLinks.ascx" />
<form runat="server"><ix:ForumBrowser runat="server" ShowTitle="论坛跳转..." /></form>
