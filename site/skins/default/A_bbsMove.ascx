<%@ Control Language="C#" Inherits="ixdavan.Admin.A_bbsMove" %>
<form runat="server">
<div class="form">
<h2>${A_bbsMove,Title}</h2>
<p>${A_bbsMove,TargetForum} <ix:ForumBrowser ID="TargetForum" runat="server" IsBrowser="false" />
<asp:Button ID="Submit" runat="server" Text="${A_bbsMove,Submit}" /></p>
</div>
</form>
