<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="ForumGroup_Class" runat="server"><ItemTemplate>
<table class="class"><tr><th colspan="4"><%# Eval("ClassModeLink") %> <%# Eval("ClassTitle") %></th></tr>
<ix:RepeaterPlus ID="ForumGroup_Forum" runat="server"><ItemTemplate>
<tr><td><%# Eval("ForumPic") %></td><td><%# Eval("ForumTitle") %><br /><%# Eval("BoardInfo") %></td>
<td>主题 <%# Eval("TopicNum") %> / 回复 <%# Eval("ReNum") %> / 今日 <%# Eval("TodayNum") %></td>
<td><%# Eval("ForumLastAuthorLink") %> <%# Eval("ForumLastDate") %></td></tr>
</ItemTemplate></ix:RepeaterPlus>
<ix:RepeaterPlus ID="ForumGroup_Forum_Simple" runat="server"><ItemTemplate>
<tr><td colspan="4"><%# Eval("ForumTitle") %> (<%# Eval("TodayNum") %>)</td></tr>
</ItemTemplate></ix:RepeaterPlus>
</table>
</ItemTemplate></ix:RepeaterPlus>
