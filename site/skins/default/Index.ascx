<%@ Control Language="C#" %>
<ix:ForumGroups runat="server" Template="${skinpath}ForumGroups.ascx" />
