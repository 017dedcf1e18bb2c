<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="XML_Path" runat="server" Visible="false" Text="~/skins/Skins.config" />
<asp:Literal ID="XML_Table" runat="server" Visible="false" Text="Skin" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|1$$3$false$1|2$$3$false$2|3$$3$false$3|4$$3$false$4" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="Name" HeaderText="皮肤名称" ReadOnly="true" />
<asp:BoundColumn DataField="Info" HeaderText="说明" />
<asp:BoundColumn DataField="Path" HeaderText="路径" />
<asp:BoundColumn DataField="CSS" HeaderText="默认配色" />
<asp:BoundColumn DataField="Visible" HeaderText="前台显示 (1/0)" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
