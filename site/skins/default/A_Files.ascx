<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<%@ Register TagPrefix="grid" TagName="Files" Src="~/${skinpath}Grid_Files.ascx" %>
<form runat="server">
<p class="nav"><a href="?p=admin">管理后台</a> &gt; 附件管理</p>
<grid:Files ID="FilesGrid" runat="server" />
</form>
