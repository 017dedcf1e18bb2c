<%@ Control Language="C#" Inherits="ixdavan.ForumLostPass" %>
<form runat="server">
<table class="list">
<tr><th colspan="2">取回密码</th></tr>
<asp:PlaceHolder ID="Panel_1" runat="server">
<tr><td>用户名</td><td><asp:TextBox ID="Panel_1_UserName" runat="server" /></td></tr>
<asp:TextBox ID="Panel_1_VerifyNum" runat="server" Visible="false" />
<tr><td></td><td><asp:Button ID="Panel_1_Submit" runat="server" Text="下一步" /></td></tr>
</asp:PlaceHolder>
<asp:PlaceHolder ID="Panel_2" runat="server" Visible="false">
<tr><td>密码提示问题</td><td><asp:Literal ID="Panel_2_Question" runat="server" /></td></tr>
<tr><td>问题答案</td><td><asp:TextBox ID="Panel_2_Answer" runat="server" /></td></tr>
<asp:TextBox ID="Panel_2_VerifyNum" runat="server" Visible="false" />
<tr><td></td><td><asp:Button ID="Panel_2_Submit" runat="server" Text="下一步" /></td></tr>
</asp:PlaceHolder>
<asp:PlaceHolder ID="Panel_3" runat="server" Visible="false">
<tr><td>密码提示问题</td><td><asp:Literal ID="Panel_3_Question" runat="server" /><asp:Literal ID="Panel_3_Answer" runat="server" Visible="false" /></td></tr>
<tr><td>新密码</td><td><asp:TextBox ID="Panel_3_UserPass" runat="server" TextMode="Password" /> <span class="smalltext">6-20 个字符</span></td></tr>
<tr><td>确认新密码</td><td><asp:TextBox ID="Panel_3_UserPassConfirm" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:Button ID="Panel_3_Submit" runat="server" Text="设置新密码" /></td></tr>
</asp:PlaceHolder>
</table>
</form>
