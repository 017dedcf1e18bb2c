<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Affiches" Src="~/${skinpath}Grid_Affiches.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 公告管理</p>
<grid:Affiches ID="AffichesGrid" runat="server" />
</form>
