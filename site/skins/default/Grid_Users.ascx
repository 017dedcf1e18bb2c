<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT u.UserID,u.UserName,u.UserGroupID,u.lockuser,u.UserEmail,g.UserTitle FROM torralin_User u LEFT JOIN torralin_UserGroup g ON u.UserGroupID=g.UserGroupID ORDER BY u.UserID DESC" />
<asp:Literal ID="SQL_UPDATE" runat="server" Visible="false" Text="UPDATE torralin_User SET UserGroupID=@UserGroupID,lockuser=@lockuser WHERE UserID=@UserID" />
<asp:Literal ID="SQL_UPDATE_Params" runat="server" Visible="false" Text="@UserGroupID$1$2|@lockuser$1$3|@UserID$1$0" />
<asp:Literal ID="SQL_DELETE" runat="server" Visible="false" Text="DELETE FROM torralin_User WHERE UserID=@UserID" />
<asp:Literal ID="SQL_DELETE_Params" runat="server" Visible="false" Text="@UserID$1$0" />
<asp:Literal ID="SQL_DELETE_Checked" runat="server" Visible="false" Text="DELETE FROM torralin_User WHERE UserID IN ([Key])" />
<asp:Literal ID="SQL_DropDownList" runat="server" Visible="false" Text="2$SELECT UserGroupID,UserTitle FROM torralin_UserGroup ORDER BY UserGroupID${0}${0}" />
<asp:Literal ID="DataGrid_Params" runat="server" Visible="false" Text="0$$3$true$0|2$UserGroupID$8$false$2|3$lockuser$2$false$3" />
<asp:Literal ID="DataSource_PrimaryKeyIndex" runat="server" Visible="false" Text="0" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="UserID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="UserName" HeaderText="用户名" ReadOnly="true" />
<asp:TemplateColumn HeaderText="用户组">
<ItemTemplate><%# Eval("UserTitle") %></ItemTemplate>
<EditItemTemplate><asp:DropDownList ID="UserGroupID" runat="server" /></EditItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="状态">
<ItemTemplate><%# new string[] { "正常", "锁定", "屏蔽", "未激活" }[Convert.ToInt32(Eval("lockuser"))] %></ItemTemplate>
<EditItemTemplate><asp:DropDownList ID="lockuser" runat="server"><asp:ListItem Value="0">正常</asp:ListItem><asp:ListItem Value="1">锁定</asp:ListItem><asp:ListItem Value="2">屏蔽</asp:ListItem><asp:ListItem Value="3">未激活</asp:ListItem></asp:DropDownList></EditItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="UserEmail" HeaderText="电子邮件" ReadOnly="true" />
<asp:TemplateColumn>
<ItemTemplate><asp:Button ID="Edit" runat="server" CommandName="Edit" Text="编辑" /> <asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="删除" /> <asp:CheckBox ID="DataGridTemplate_Delete_Check" runat="server" /></ItemTemplate>
<EditItemTemplate><asp:Button ID="Update" runat="server" CommandName="Update" Text="保存" /> <asp:Button ID="Cancel" runat="server" CommandName="Cancel" Text="取消" /></EditItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p><asp:Button ID="DataGridTemplate_Delete_Checked" runat="server" Text="删除选中项" /></p>
