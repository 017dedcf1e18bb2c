<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT Table_Name,Table_String FROM torralin_TableList" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="Table_Name" HeaderText="数据表名" />
<asp:BoundColumn DataField="Table_String" HeaderText="说明" />
<asp:HyperLinkColumn DataNavigateUrlField="Table_Name" DataNavigateUrlFormatString="?p=tablelist&amp;Table_Name={0}" Text="设为当前数据表" />
</Columns>
</asp:DataGrid>
