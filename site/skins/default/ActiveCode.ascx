<%@ Control Language="C#" Inherits="ixdavan.ForumActiveCode" %>
<form runat="server">
<table class="list">
<tr><th colspan="2">帐号激活 / 确认新密码</th></tr>
<tr><td>用户名</td><td><asp:TextBox ID="UserName" runat="server" /></td></tr>
<tr><td>激活码</td><td><asp:TextBox ID="Code" runat="server" /> <span class="smalltext">邮件中收到的激活码</span></td></tr>
<asp:TextBox ID="VerifyNum" runat="server" Visible="false" />
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="提交" /></td></tr>
</table>
</form>
