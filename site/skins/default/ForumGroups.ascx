<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="ForumGroup_Class" runat="server"><ItemTemplate>
<table class="list">
<tr><th colspan="4"><%# Eval("ClassModeLink") %> <%# Eval("ClassTitle") %></th></tr>
<ix:RepeaterPlus ID="ForumGroup_Forum" runat="server"><HeaderTemplate>
<tr class="category"><td></td><td>版面</td><td>主题 / 回复 / 今日</td><td>最后发表</td></tr>
</HeaderTemplate><ItemTemplate>
<tr><td><img src="<%# Eval("ForumPic") %>" alt="" /></td>
<td><%# Eval("ForumTitle") %><br /><span class="smalltext"><%# Eval("BoardInfo") %></span><br /><span class="smalltext">版主：<%# Eval("ForumMaster") %></span></td>
<td><%# Eval("TopicNum") %> / <%# Eval("ReNum") %> / <%# Eval("TodayNum") %></td>
<td><img src="<%# Eval("ForumLastPic") %>" alt="" /> <%# Eval("ForumLastAuthorLink") %> <%# Eval("ForumLastDate") %></td></tr>
</ItemTemplate></ix:RepeaterPlus>
<ix:RepeaterPlus ID="ForumGroup_Forum_Simple" runat="server"><HeaderTemplate><tr><td colspan="4"></HeaderTemplate><ItemTemplate>
<img src="<%# Eval("ForumPic") %>" alt="" /> <%# Eval("ForumTitle") %> (<%# Eval("TodayNum") %>)
</ItemTemplate><FooterTemplate></td></tr></FooterTemplate></ix:RepeaterPlus>
</table>
</ItemTemplate></ix:RepeaterPlus>
