<%@ Control Language="C#" Inherits="ixdavan.Admin.A_FILE" %>
<asp:Literal ID="TextPath" runat="server" Visible="false" Text="~/[FilePath]" />
<asp:Literal ID="TextSize" runat="server" Visible="false" Text="500" />
<form runat="server">
<div class="admin">
<p>文件：<%= HttpUtility.HtmlEncode(Request.QueryString["FilePath"]) %> 编码：<asp:TextBox ID="Code" runat="server" /></p>
<p><asp:TextBox ID="Data" runat="server" TextMode="MultiLine" Rows="25" Columns="100" /></p>
<p><asp:Button ID="Submit" runat="server" Text="保存文件" /></p>
</div>
</form>
