<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddAdmin" %>
<form runat="server">
<h2>${A_AddAdmin,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_AddAdmin,Admin_Name} <asp:TextBox ID="Admin_Name" runat="server" /></p>
<p>${A_AddAdmin,Admin_UserName} <asp:TextBox ID="Admin_UserName" runat="server" /></p>
<p>${A_AddAdmin,Admin_Pass} <asp:TextBox ID="Admin_Pass" runat="server" TextMode="Password" /></p>
<p>${A_AddAdmin,Admin_Pass_Confirm} <asp:TextBox ID="Admin_Pass_Confirm" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_AddAdmin,Submit}" /></p>
</form>
