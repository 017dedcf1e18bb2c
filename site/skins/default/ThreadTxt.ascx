<%@ Control Language="C#" %>
<ix:ThreadLists_Txt runat="server" /><asp:Literal ID="__COPYRIGHT" runat="server" />
