<%@ Control Language="C#" Inherits="ixdavan.Admin.A_Score" %>
<form runat="server">
<h2>${A_Score,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_Score,SForum} <ix:ForumBrowser ID="SForum" runat="server" IsBrowser="false" ShowTitle="${A_Score,Default}" cMode="None" fMode="Positive" AutoPostBack="true" /></p>
<table><tr><th></th><th>${A_Score,Wealth}</th><th>${A_Score,EP}</th><th>${A_Score,CP}</th></tr>
<tr><td>${A_Score,R}</td><td><asp:TextBox ID="R_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="R_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="R_UserCP" runat="server" Columns="5" /></td></tr>
<tr><td>${A_Score,L}</td><td><asp:TextBox ID="L_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="L_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="L_UserCP" runat="server" Columns="5" /></td></tr>
<tr><td>${A_Score,AT}</td><td><asp:TextBox ID="AT_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="AT_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="AT_UserCP" runat="server" Columns="5" /></td></tr>
<tr><td>${A_Score,AR}</td><td><asp:TextBox ID="AR_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="AR_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="AR_UserCP" runat="server" Columns="5" /></td></tr>
<tr><td>${A_Score,G}</td><td><asp:TextBox ID="G_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="G_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="G_UserCP" runat="server" Columns="5" /></td></tr>
<tr><td>${A_Score,D}</td><td><asp:TextBox ID="D_UserWealth" runat="server" Columns="5" /></td><td><asp:TextBox ID="D_UserEP" runat="server" Columns="5" /></td><td><asp:TextBox ID="D_UserCP" runat="server" Columns="5" /></td></tr>
</table>
<p><asp:Button ID="Submit" runat="server" Text="${A_Score,Submit}" /></p>
</form>
