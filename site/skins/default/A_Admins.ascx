<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Admins" Src="~/${skinpath}Grid_Admins.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 管理员帐号</p>
<grid:Admins ID="AdminsGrid" runat="server" />
</form>
