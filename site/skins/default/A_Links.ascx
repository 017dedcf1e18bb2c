<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Links" Src="~/${skinpath}Grid_Links.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 友情链接管理</p>
<grid:Links ID="LinksGrid" runat="server" />
</form>
