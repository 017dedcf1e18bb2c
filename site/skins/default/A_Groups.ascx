<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Groups" Src="~/${skinpath}Grid_Groups.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 用户组管理</p>
<grid:Groups ID="GroupsGrid" runat="server" />
</form>
