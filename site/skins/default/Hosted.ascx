<%@ Control Language="C#" %>
<%-- 嵌入页面 (host/Embed.aspx, DirPath 为 ../) 中显示的版面列表；没有页头页脚，版权信息在本页 --%>
<ix:ForumGroups runat="server" Template="../${skinpath}HostedGroups.ascx"
	ForumPic_New="../${skinpath}images/forum_new.gif" ForumPic_NoNew="../${skinpath}images/forum_nonew.gif" ForumPic_Lock="../${skinpath}images/forum_lock.gif"
	ForumLastPic_New="../${skinpath}images/last_new.gif" ForumLastPic_NoNew="../${skinpath}images/last_nonew.gif"
	TreeNode_Plus="../${skinpath}images/plus.gif" TreeNode_Nofollow="../${skinpath}images/nofollow.gif" />
<div class="nav"><ix:OnlineNum runat="server" DataFormatString="在线 {2} 人：会员 {4} 人，游客 {0} 人" /></div>
<div class="foot"><asp:Literal ID="__COPYRIGHT" runat="server" /></div>
