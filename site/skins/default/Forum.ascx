<%@ Control Language="C#" %>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx" />
<ix:ThreadGroups ID="ThreadGroups" runat="server" Template="${skinpath}ThreadGroups.ascx" ShowPopMenu="false" TreeNode_Plus="${skinpath}images/plus.svg" TreeNode_Nofollow="${skinpath}images/nofollow.svg" ThreadPage_FormatString="[{0}]" />
