<%@ Control Language="C#" Inherits="ixdavan.Admin.A_ChgAdminPass" %>
<form runat="server">
<h2>${A_ChgAdminPass,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_ChgAdminPass,Admin_Pass_Old} <asp:TextBox ID="Admin_Pass_Old" runat="server" TextMode="Password" /></p>
<p>${A_ChgAdminPass,Admin_Pass} <asp:TextBox ID="Admin_Pass" runat="server" TextMode="Password" /></p>
<p>${A_ChgAdminPass,Admin_Pass_Confirm} <asp:TextBox ID="Admin_Pass_Confirm" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_ChgAdminPass,Submit}" /></p>
</form>
