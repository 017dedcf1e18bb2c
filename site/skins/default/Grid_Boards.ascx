<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT BoardID,BoardTitle,BoardMaster,[Order],ClassID FROM torralin_Board ORDER BY [Order],BoardID" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_Board SET BoardTitle=@BoardTitle,BoardMaster=@BoardMaster,[Order]=@Order WHERE BoardID=@BoardID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@BoardTitle$3$1|@BoardMaster$3$2|@Order$1$3|@BoardID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_Board WHERE BoardID=@BoardID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@BoardID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_Board WHERE BoardID IN ([Key])" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|1$$3$false$1|2$$3$false$2|3$$3$false$3" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:Literal ID="CACHE_Relation" runat="server" Visible="false" Text="cacheBoard" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="BoardID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="BoardTitle" HeaderText="版面名称" />
<asp:BoundColumn DataField="BoardMaster" HeaderText="版主" />
<asp:BoundColumn DataField="Order" HeaderText="排序" />
<asp:BoundColumn DataField="ClassID" HeaderText="所属分类 (负数为上级版面)" ReadOnly="true" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
