<%@ Control Language="C#" Inherits="ixdavan.Admin.A_LockIP" %>
<form runat="server">
<table class="admin">
<tr><td>起始 IP：</td><td><asp:TextBox ID="IP_L" runat="server" /></td></tr>
<tr><td>结束 IP：</td><td><asp:TextBox ID="IP_R" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="锁定" /></td></tr>
</table>
</form>
