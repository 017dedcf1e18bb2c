<%@ Control Language="C#" Inherits="ixdavan.Admin.A_Category" %>
<form runat="server">
<h2>${A_Category,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_Category,SForum} <ix:ForumBrowser ID="SForum" runat="server" IsBrowser="false" ShowTitle="${A_Category,AllForum}" cMode="None" fMode="Positive" AutoPostBack="true" /></p>
<asp:DataGrid ID="List" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:EditCommandColumn EditText="${A_Category,Edit}" UpdateText="${A_Category,Update}" CancelText="${A_Category,Cancel}" />
<asp:TemplateColumn><ItemTemplate><asp:Button ID="DataGridTemplate_Delete" runat="server" CommandName="Delete" Text="${A_Category,Delete}" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="ID" HeaderText="${A_Category,ID}" ReadOnly="true" />
<asp:BoundColumn DataField="Name" HeaderText="${A_Category,Name}" />
<asp:BoundColumn DataField="NewID" HeaderText="${A_Category,NewID}" />
<asp:TemplateColumn HeaderText="${A_Category,Forum}"><ItemTemplate><asp:Literal ID="ForumTitle" runat="server" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="ForumID" HeaderText="${A_Category,ForumID}" ReadOnly="true" />
</Columns>
</asp:DataGrid>
<p>${A_Category,Name} <asp:TextBox ID="Name" runat="server" /> <asp:Button ID="Submit" runat="server" Text="${A_Category,Submit}" /></p>
</form>
