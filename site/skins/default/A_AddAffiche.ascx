<%@ Control Language="C#" Inherits="ixdavan.Admin.A_AddAffiche" %>
<form runat="server">
<table class="admin">
<tr><td>公告标题：</td><td><asp:TextBox ID="Topic" runat="server" Columns="60" /></td></tr>
<tr><td>发布位置：</td><td><ix:ForumBrowser ID="Forum" runat="server" IsBrowser="false" ShowTitle="全站公告" cMode="Negative" fMode="Positive" /></td></tr>
<tr><td>公告内容：</td><td><ix:HtmlEditor ID="Body" runat="server" EditorMode="TEXT"><asp:TextBox ID="BodyText" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></ix:HtmlEditor></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="发布公告" /></td></tr>
</table>
</form>
