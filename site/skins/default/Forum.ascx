<%@ Control Language="C#" %>
<%-- 分类页 (?ClassID=) 与版面页 (?ForumID=) 的子版面；版面的主题列表 (ThreadGroups) 加在其下 --%>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx"
	ForumPic_New="${skinpath}images/forum_new.gif" ForumPic_NoNew="${skinpath}images/forum_nonew.gif" ForumPic_Lock="${skinpath}images/forum_lock.gif"
	ForumLastPic_New="${skinpath}images/last_new.gif" ForumLastPic_NoNew="${skinpath}images/last_nonew.gif"
	TreeNode_Plus="${skinpath}images/plus.gif" TreeNode_Nofollow="${skinpath}images/nofollow.gif" />
<ix:ThreadGroups ID="ThreadGroups" runat="server" Template="${skinpath}ThreadGroups.ascx" ShowPopMenu="false" TreeNode_Plus="${skinpath}images/plus.svg" TreeNode_Nofollow="${skinpath}images/nofollow.svg" ThreadPage_FormatString="[{0}]"
	ThreadPic_Top="${skinpath}images/thread_top.gif" ThreadPic_Top_New="${skinpath}images/thread_top.gif" ThreadPic_TopPart="${skinpath}images/thread_top.gif" ThreadPic_TopPart_New="${skinpath}images/thread_top.gif"
	ThreadPic_TopAll="${skinpath}images/thread_top.gif" ThreadPic_TopAll_New="${skinpath}images/thread_top.gif" ThreadPic_Fav="${skinpath}images/thread_fav.gif" ThreadPic_Fav_New="${skinpath}images/thread_fav.gif"
	ThreadPic_Vote="${skinpath}images/thread_vote.gif" ThreadPic_Vote_New="${skinpath}images/thread_vote.gif" ThreadPic_Lock="${skinpath}images/thread_lock.gif" ThreadPic_Lock_New="${skinpath}images/thread_lock.gif"
	ThreadPic_New="${skinpath}images/thread_new.gif" ThreadPic_NoNew="${skinpath}images/thread_nonew.gif" ThreadPic_New_Hot="${skinpath}images/thread_hot.gif" ThreadPic_NoNew_Hot="${skinpath}images/thread_hot.gif" />
