<%@ Control Language="C#" %>
<ix:ThreadGroups_Rss runat="server" /><asp:Literal ID="__COPYRIGHT" runat="server" />
