<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddCSS" %>
<form runat="server">
<table class="admin">
<tr><td>所属皮肤：</td><td><asp:DropDownList ID="Skin_Name" runat="server" /></td></tr>
<tr><td>配色名称：</td><td><asp:TextBox ID="CSS_Name" runat="server" /></td></tr>
<tr><td>配色说明：</td><td><asp:TextBox ID="CSS_Info" runat="server" /></td></tr>
<tr><td>样式表路径：</td><td><asp:TextBox ID="CSS_Path" runat="server" Text="css/" /></td></tr>
<tr><td>设为默认：</td><td><asp:DropDownList ID="CSS_IsDefault" runat="server"><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="添加配色" /></td></tr>
</table>
</form>
