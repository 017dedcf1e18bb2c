<%@ Control Language="C#" %>
<script type="text/javascript">
function __doListReply(html,targetId){document.getElementById(targetId).innerHTML=html.split('<'+'><'+'><'+'>').join('<br />');}
</script>
<iframe name="hiddenframe" style="display:none"></iframe>
<div class="nav"><ix:ForumInfo runat="server" DataFormatString='{ForumTitle}：主题 {ForumThreadNum} <a href="?p=rss&amp;ForumID={ForumID}">RSS</a> <a href="?p=forumtxt&amp;ForumID={ForumID}">TXT</a>' /></div>
<ix:ThreadCategory runat="server" Template="${skinpath}ThreadCategory.ascx" />
<table class="threads">
<tr><th></th><th>主题</th><th>作者</th><th>回复/查看</th><th>最后回复</th></tr>
<ix:RepeaterPlus ID="ThreadGroup" runat="server"><ItemTemplate>
<tr><td><%# Eval("TreeNode") %><%# Eval("ThreadPic") %></td><td><%# Eval("ThreadLink") %> <%# Eval("ThreadPages") %></td><td><%# Eval("AuthorLink") %></td><td><%# Eval("Recount") %>/<%# Eval("Reads") %></td><td><%# Eval("LastAuthorLink") %> <%# Eval("LastreDate") %> <%# Eval("LastPic") %></td></tr>
<tr id="tr<%# Eval("ThreadID") %>" style="display:none"><td id="trtd<%# Eval("ThreadID") %>" colspan="5" style="display:none"></td></tr>
</ItemTemplate></ix:RepeaterPlus>
</table>
<ix:PageComponent runat="server" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" ControlTo="ThreadGroups" DataFormatString='<div class="pager">第 {0}/{1} 页，共 {3} 个主题 {6}</div>' />
