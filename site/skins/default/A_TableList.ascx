<%@ Control Language="C#" Inherits="ixdavan.Admin.A_TableList" %>
<%@ Register TagPrefix="grid" TagName="TableList" Src="~/${skinpath}Grid_TableList.ascx" %>
<form runat="server">
<p>当前帖子数据表：<%= ixdavan.Utility.Config.Instance.Const_String[24] %></p>
<grid:TableList ID="TableListGrid" runat="server" />
<% if (Request.QueryString["Table_Name"] != null) { %>
<p>把 <%= HttpUtility.HtmlEncode(Request.QueryString["Table_Name"]) %> 设为当前帖子数据表：<asp:Button ID="Update" runat="server" Text="设为当前数据表" /></p>
<% } %>
<table class="admin">
<tr><td>数据表名：</td><td><asp:TextBox ID="Table_Name" runat="server" /></td></tr>
<tr><td>数据表说明：</td><td><asp:TextBox ID="Table_String" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit" runat="server" Text="新建数据表" /></td></tr>
</table>
</form>
