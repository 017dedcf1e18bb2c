<%@ Control Language="C#" Inherits="ixdavan.Admin.A_bbsDeleteMore" %>
<form runat="server">
<div class="form">
<h2>${A_bbsDeleteMore,Title}</h2>
<p>${A_bbsDeleteMore,DeleteMeta} <input type="text" name="DeleteMeta" size="40" /></p>
<p><input type="submit" value="${A_bbsDeleteMore,Submit}" /></p>
</div>
</form>
