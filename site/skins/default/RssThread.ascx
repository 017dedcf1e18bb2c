<%@ Control Language="C#" %>
<ix:ThreadLists_Rss runat="server" /><asp:Literal ID="__COPYRIGHT" runat="server" />
