<%@ Control Language="C#" Inherits="ixdavan.Admin.A_Login" %>
<form runat="server">
<h2>${A_Login,Title}</h2>
<asp:Literal ID="Admin_Login_RedirectURL" runat="server" Visible="false" Text="?_Skin={0}&p=admin" />
<p>${A_Login,User} <asp:TextBox ID="Admin_Login_User" runat="server" /></p>
<p>${A_Login,Pass} <asp:TextBox ID="Admin_Login_Pass" runat="server" TextMode="Password" /></p>
<asp:TextBox ID="Admin_Login_VerifyNum" runat="server" Visible="false" />
<p><asp:Button ID="Admin_Login_Submit" runat="server" Text="${A_Login,Submit}" /></p>
</form>
