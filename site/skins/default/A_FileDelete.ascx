<%@ Control Language="C#" Inherits="ixdavan.Admin.A_FileDelete" %>
<form runat="server">
<div class="admin">
<p>删除附件 <ix:ForumInfo ID="FileID" runat="server" DataFormatString="{File_ID}" />：<asp:Button ID="Submit" runat="server" Text="删除附件" /></p>
</div>
</form>
