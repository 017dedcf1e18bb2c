<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT ClassID,ClassTitle,[Order] FROM torralin_Class ORDER BY [Order],ClassID" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_Class SET ClassTitle=@ClassTitle,[Order]=@Order WHERE ClassID=@ClassID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@ClassTitle$3$1|@Order$1$2|@ClassID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_Class WHERE ClassID=@ClassID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@ClassID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_Class WHERE ClassID IN ([Key])" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|1$$3$false$1|2$$3$false$2" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:Literal ID="CACHE_Relation" runat="server" Visible="false" Text="cacheClass" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="ClassID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="ClassTitle" HeaderText="分类名称" />
<asp:BoundColumn DataField="Order" HeaderText="排序" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
