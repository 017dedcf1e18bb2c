<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT AfficheID,BoardID,Topic,Body,UserName,Adddate FROM torralin_Affiche ORDER BY AfficheID DESC" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_Affiche SET Topic=@Topic,Body=@Body WHERE AfficheID=@AfficheID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@Topic$3$2|@Body$4$3|@AfficheID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_Affiche WHERE AfficheID=@AfficheID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@AfficheID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_Affiche WHERE AfficheID IN ([Key])" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|2$$3$false$2|3$$3$false$3" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:Literal ID="CACHE_Relation" runat="server" Visible="false" Text="cacheAffiche" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="AfficheID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="BoardID" HeaderText="位置 (0 全站，正数为版面，负数为分类)" ReadOnly="true" />
<asp:BoundColumn DataField="Topic" HeaderText="标题" />
<asp:BoundColumn DataField="Body" HeaderText="内容" />
<asp:BoundColumn DataField="UserName" HeaderText="发布人" ReadOnly="true" />
<asp:BoundColumn DataField="Adddate" HeaderText="时间" ReadOnly="true" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
