<%@ Control Language="C#" Inherits="ixdavan.Admin.A_Login" %>
<form runat="server">
<div class="login">
<p>管理员帐号：<asp:TextBox ID="Admin_Login_User" runat="server" /></p>
<p>管理员密码：<asp:TextBox ID="Admin_Login_Pass" runat="server" TextMode="Password" /></p>
<asp:TextBox ID="Admin_Login_VerifyNum" runat="server" Visible="false" />
<asp:Literal ID="Admin_Login_RedirectURL" runat="server" Visible="false" Text="?p=admin" />
<p><asp:Button ID="Admin_Login_Submit" runat="server" Text="登录管理后台" /></p>
</div>
</form>
