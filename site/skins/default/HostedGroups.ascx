<%@ Control Language="C#" %>
<%-- 嵌入页面 (Hosted.ascx) 的版面列表：版面链接前加 DirPath (../)，打开论坛目录下的页面 --%>
<ix:RepeaterPlus ID="ForumGroup_Class" runat="server"><ItemTemplate>
<table class="list">
<tr><th colspan="3"><%# Eval("ClassTitleText") %></th></tr>
<ix:RepeaterPlus ID="ForumGroup_Forum" runat="server"><ItemTemplate>
<tr><td><img src="<%# Eval("ForumPic") %>" alt="" /></td><td><a href="../<%# Eval("ForumUrl") %>"><%# Eval("BoardTitle") %></a></td><td><%# Eval("TopicNum") %> / <%# Eval("ReNum") %> / <%# Eval("TodayNum") %></td></tr>
</ItemTemplate></ix:RepeaterPlus>
<ix:RepeaterPlus ID="ForumGroup_Forum_Simple" runat="server"><HeaderTemplate><tr><td colspan="3"></HeaderTemplate><ItemTemplate><a href="../<%# Eval("ForumUrl") %>"><%# Eval("BoardTitle") %></a> </ItemTemplate><FooterTemplate></td></tr></FooterTemplate></ix:RepeaterPlus>
</table>
</ItemTemplate></ix:RepeaterPlus>
