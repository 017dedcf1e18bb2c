<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Classes" Src="~/${skinpath}Grid_Classes.ascx" %>
<%@ Register TagPrefix="grid" TagName="Boards" Src="~/${skinpath}Grid_Boards.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 分类与版面管理</p>
<grid:Classes ID="ClassesGrid" runat="server" />
<grid:Boards ID="BoardsGrid" runat="server" />
</form>
