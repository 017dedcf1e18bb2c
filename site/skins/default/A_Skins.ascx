<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Skins" Src="~/${skinpath}Grid_Skins.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 皮肤管理</p>
<grid:Skins ID="SkinsGrid" runat="server" />
</form>
