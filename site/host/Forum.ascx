<%@ Control Language="C#" Inherits="ixdavan.UI_Control" %>
<%-- 论坛嵌入本目录的页面：DirPath 为到论坛文件(error.htm、skins)的路径前缀，PageParam 为固定显示的页面编号 --%>
<asp:Literal ID="DirPath" runat="server" Text="../" Visible="false" />
<asp:Literal ID="PageParam" runat="server" Text="hosted" Visible="false" />
