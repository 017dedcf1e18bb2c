<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT Table_Name,Table_String FROM torralin_TableList" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="Table_Name" HeaderText="数据表名" />
<asp:BoundColumn DataField="Table_String" HeaderText="说明" />
<asp:TemplateColumn><ItemTemplate><a href="?p=admin_tablelist&amp;Table_Name=<%# Eval("Table_Name") %>">设为当前数据表</a></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
