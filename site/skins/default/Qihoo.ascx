<%@ Control Language="C#" %>
<ix:ThreadLists_Qihoo runat="server" /><asp:Literal ID="__COPYRIGHT" runat="server" />
