<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Users" Src="~/${skinpath}Grid_Users.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 会员管理</p>
<grid:Users ID="UsersGrid" runat="server" />
</form>
