<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="LockIPs" Src="~/${skinpath}Grid_LockIPs.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 锁定 IP 管理</p>
<grid:LockIPs ID="LockIPsGrid" runat="server" />
</form>
