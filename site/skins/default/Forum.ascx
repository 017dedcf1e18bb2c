<%@ Control Language="C#" %>
<%-- 分类页 (?ClassID=) 与版面页 (?ForumID=) 的子版面；版面的主题列表 (ThreadGroups) 加在其下 --%>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx"
	ForumPic_New="${skinpath}images/forum_new.gif" ForumPic_NoNew="${skinpath}images/forum_nonew.gif" ForumPic_Lock="${skinpath}images/forum_lock.gif"
	ForumLastPic_New="${skinpath}images/last_new.gif" ForumLastPic_NoNew="${skinpath}images/last_nonew.gif"
	TreeNode_Plus="${skinpath}images/plus.gif" TreeNode_Nofollow="${skinpath}images/nofollow.gif" />
<ix:ThreadGroups ID="ThreadGroups" runat="server" Template="${skinpath}ThreadGroups.ascx" ShowPopMenu="false" TreeNode_Plus="${skinpath}images/plus.svg" TreeNode_Nofollow="${skinpath}images/nofollow.svg" ThreadPage_FormatString="[{0}]" />
