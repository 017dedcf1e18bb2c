<%@ Control Language="C#" Inherits="ixdavan.Admin.A_KEY" %>
<form runat="server">
<div class="admin">
<p><asp:Button ID="BTN_RestartForum" runat="server" Text="重新载入论坛设置" /> <asp:Button ID="BTN_ClearAllCache" runat="server" Text="清除全部缓存" /></p>
<p><asp:Button ID="BTN_ResetClassChild" runat="server" Text="重计分类下级数" /> <asp:Button ID="BTN_ResetBoardChild" runat="server" Text="重计版面下级数" /> <asp:Button ID="BTN_ResetBoardRootCID" runat="server" Text="重设版面所属分类" /></p>
<p><asp:Button ID="BTN_ResetClassCache" runat="server" Text="重建分类缓存" /> <asp:Button ID="BTN_ResetBoardCache" runat="server" Text="重建版面缓存" /> <asp:Button ID="BTN_ResetUserGroupCache" runat="server" Text="重建用户组缓存" /> <asp:Button ID="BTN_ClearAfficheCache" runat="server" Text="重建公告缓存" /></p>
<p><asp:Button ID="BTN_ClearTableListCache" runat="server" Text="清除数据表缓存" /> <asp:Button ID="BTN_ClearLockIPCache" runat="server" Text="清除锁定 IP 缓存" /> <asp:Button ID="BTN_ClearLinkCache" runat="server" Text="清除友情链接缓存" /> <asp:Button ID="BTN_ClearSkinCache" runat="server" Text="清除皮肤缓存" /> <asp:Button ID="BTN_ClearUAConfigCache" runat="server" Text="清除权限配置缓存" /></p>
<p><asp:Button ID="BTN_ResetConst" runat="server" Text="重新统计论坛数据" /></p>
</div>
</form>
