<%@ Control Language="C#" %>
<ix:ThreadGroups_Txt runat="server" /><asp:Literal ID="__COPYRIGHT" runat="server" />
