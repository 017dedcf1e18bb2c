<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddSkin" %>
<form runat="server">
<table class="admin">
<tr><td>皮肤名称：</td><td><asp:TextBox ID="Skin_Name" runat="server" /></td></tr>
<tr><td>皮肤说明：</td><td><asp:TextBox ID="Skin_Info" runat="server" /></td></tr>
<tr><td>皮肤路径：</td><td><asp:TextBox ID="Skin_Path" runat="server" Text="skins/" /></td></tr>
<tr><td>语言区域：</td><td><asp:TextBox ID="Skin_CultureInfo" runat="server" Text="zh-CN" /></td></tr>
<tr><td>前台显示：</td><td><asp:DropDownList ID="Skin_IsAdmin" runat="server"><asp:ListItem Value="1">显示</asp:ListItem><asp:ListItem Value="0">不显示</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>地址重写：</td><td><asp:DropDownList ID="Skin_IsUrlReWrite" runat="server"><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="添加皮肤" /></td></tr>
</table>
</form>
