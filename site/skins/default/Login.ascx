<%@ Control Language="C#" Inherits="ixdavan.ForumLogin" %>
<form runat="server">
<div class="login">
<p>用户名：<asp:TextBox ID="Login_User" runat="server" /></p>
<p>密码：<asp:TextBox ID="Login_Pass" runat="server" TextMode="Password" /></p>
<asp:TextBox ID="VerifyNum" runat="server" Visible="false" />
<p>保存登录：<asp:DropDownList ID="CookieDate" runat="server"><asp:ListItem Value="0">不保存</asp:ListItem><asp:ListItem Value="1">一天</asp:ListItem><asp:ListItem Value="30">一个月</asp:ListItem><asp:ListItem Value="365">一年</asp:ListItem></asp:DropDownList>
隐身：<asp:DropDownList ID="UserHide" runat="server"><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></p>
<asp:Literal ID="UrlReferrer" runat="server" Visible="false" Text="?" />
<p><asp:Button ID="Login_Submit" runat="server" Text="登录" /></p>
</div>
</form>
