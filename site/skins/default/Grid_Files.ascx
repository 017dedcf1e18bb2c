<%@ Control Language="C#" Inherits="ixdavan.DataGrid" %>
<asp:Literal ID="PageSize" runat="server" Visible="false" Text="100" />
<asp:Literal ID="SQL" runat="server" Visible="false" Text="SELECT File_ID,Real_Name,File_Name,File_Uploader,File_Size,File_Adddate FROM torralin_UpFile ORDER BY File_ID DESC" />
<asp:DataGrid ID="DataGridTemplate" runat="server" AutoGenerateColumns="false" CssClass="admin">
<Columns>
<asp:BoundColumn DataField="File_ID" HeaderText="编号" ReadOnly="true" />
<asp:BoundColumn DataField="Real_Name" HeaderText="文件名" ReadOnly="true" />
<asp:BoundColumn DataField="File_Name" HeaderText="保存位置" ReadOnly="true" />
<asp:BoundColumn DataField="File_Uploader" HeaderText="上传者" ReadOnly="true" />
<asp:BoundColumn DataField="File_Size" HeaderText="大小" ReadOnly="true" />
<asp:BoundColumn DataField="File_Adddate" HeaderText="时间" ReadOnly="true" />
<asp:TemplateColumn><ItemTemplate><a href="?p=admin_filedelete&amp;File_ID=<%# Eval("File_ID") %>">删除</a></ItemTemplate></asp:TemplateColumn>

</Columns>
</asp:DataGrid>
