<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT ID,Type,[Object],Link,LinkWord FROM torralin_bbsLink ORDER BY ID" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_bbsLink SET Type=@Type,[Object]=@Object,Link=@Link,LinkWord=@LinkWord WHERE ID=@ID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@Type$1$1|@Object$3$2|@Link$3$3|@LinkWord$3$4|@ID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_bbsLink WHERE ID=@ID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@ID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_bbsLink WHERE ID IN ([Key])" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|1$$3$false$1|2$$3$false$2|3$$3$false$3|4$$3$false$4" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="ID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="Type" HeaderText="类型 (0 文字，1 图片)" />
<asp:BoundColumn DataField="Object" HeaderText="简介或图片" />
<asp:BoundColumn DataField="Link" HeaderText="地址" />
<asp:BoundColumn DataField="LinkWord" HeaderText="网站名称" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
