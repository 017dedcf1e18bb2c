<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddForum" %>
<form runat="server">
<h2>${A_AddForum,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_AddForum,ParentCID} <ix:ForumBrowser ID="ParentCID" runat="server" IsBrowser="false" ShowTitle="${A_AddForum,NewClass}" cMode="Positive" fMode="Negative" /></p>
<p>${A_AddForum,Name} <asp:TextBox ID="Name" runat="server" /></p>
<p>${A_AddForum,Info}</p>
<ix:HtmlEditor ID="Info" runat="server"><asp:TextBox ID="InfoText" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></ix:HtmlEditor>
<p>${A_AddForum,Moderator} <asp:TextBox ID="Moderator" runat="server" /></p>
<p>${A_AddForum,ClassMode} <asp:DropDownList ID="ClassMode" runat="server"><asp:ListItem Value="0" Text="${A_AddForum,ClassMode_0}" /><asp:ListItem Value="1" Text="${A_AddForum,ClassMode_1}" /></asp:DropDownList></p>
<p>${A_AddForum,Order} <asp:TextBox ID="Order" runat="server" Text="0" /></p>
<p>${A_AddForum,Pic} <asp:TextBox ID="Pic" runat="server" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_AddForum,Submit}" /></p>
</form>
