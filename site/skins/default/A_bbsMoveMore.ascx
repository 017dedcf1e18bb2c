<%@ Control Language="C#" Inherits="ixdavan.Admin.A_bbsMoveMore" %>
<form runat="server">
<div class="form">
<h2>${A_bbsMoveMore,Title}</h2>
<p>${A_bbsMoveMore,MoveMeta} <input type="text" name="MoveMeta" size="40" /></p>
<p>${A_bbsMoveMore,MoveTag} <input type="text" name="MoveTag" size="6" /></p>
<p><input type="submit" value="${A_bbsMoveMore,Submit}" /></p>
</div>
</form>
