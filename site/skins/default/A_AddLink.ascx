<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddLink" %>
<form runat="server">
<table class="admin">
<tr><td>链接类型：</td><td><asp:DropDownList ID="Type" runat="server"><asp:ListItem Value="0">文字链接</asp:ListItem><asp:ListItem Value="1">图片链接</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>网站名称：</td><td><asp:TextBox ID="LinkWord" runat="server" /></td></tr>
<tr><td>网站地址：</td><td><asp:TextBox ID="Link" runat="server" Columns="50" /></td></tr>
<tr><td>网站简介或图片地址：</td><td><asp:TextBox ID="Object" runat="server" Columns="50" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="添加链接" /></td></tr>
</table>
</form>
