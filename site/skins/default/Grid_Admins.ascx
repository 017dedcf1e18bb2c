<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT AdminID,AdminUser,AdminPass,UserName,LastLogin,LastLoginIP FROM torralin_Admin ORDER BY AdminID" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_Admin SET AdminUser=@AdminUser,AdminPass=@AdminPass,UserName=@UserName WHERE AdminID=@AdminID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@AdminUser$3$1|@AdminPass$3$2|@UserName$3$3|@AdminID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_Admin WHERE AdminID=@AdminID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@AdminID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_Admin WHERE AdminID IN ([Key])" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|1$$3$false$1|2$AdminPass$5$false$2|3$$3$false$3" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="AdminID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="AdminUser" HeaderText="管理员帐号" />
<asp:TemplateColumn HeaderText="密码"><ItemTemplate>******</ItemTemplate><EditItemTemplate><asp:TextBox ID="AdminPass" runat="server" /></EditItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="UserName" HeaderText="对应会员" />
<asp:BoundColumn DataField="LastLogin" HeaderText="最后登录" ReadOnly="true" />
<asp:BoundColumn DataField="LastLoginIP" HeaderText="最后登录IP" ReadOnly="true" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
