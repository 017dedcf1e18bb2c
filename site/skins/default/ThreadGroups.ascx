<%@ Control Language="C#" %>
<script runat="server">
ixdavan.BaseClasses.ForumControl fc = new ixdavan.BaseClasses.ForumControl();
bool Manager { get { return fc.UserIsAdmin || fc.UserIsSuperModerator || fc.UserIsThisModerator; } }
</script>
<script type="text/javascript">
function __doListReply(html,targetId){document.getElementById(targetId).innerHTML=html.split('<'+'><'+'><'+'>').join('<br />');}
</script>
<iframe name="hiddenframe" style="display:none"></iframe>
<div class="nav"><ix:ForumInfo runat="server" DataFormatString='{ForumTitle}：主题 {ForumThreadNum} <a href="?p=rss&amp;ForumID={ForumID}">RSS</a> <a href="?p=forumtxt&amp;ForumID={ForumID}">TXT</a> | <a href="?p=post&amp;ForumID={ForumID}">发表主题</a> <a href="?p=post&amp;ForumID={ForumID}&amp;Vote=1">发起投票</a>' /></div>
<ix:ThreadCategory runat="server" Template="${skinpath}ThreadCategory.ascx" />
<table class="threads">
<tr><th></th><th>主题</th><th>作者</th><th>回复/查看</th><th>最后回复</th></tr>
<ix:RepeaterPlus ID="ThreadGroup" runat="server"><ItemTemplate>
<tr><td><%# Manager ? "<input type=\"checkbox\" name=\"Meta\" value=\"" + Eval("BoardID") + "," + Eval("ThreadID") + "," + Eval("Flag").ToString().Split(',')[0] + "\" />" : "" %><%# Eval("TreeNode") %><%# Eval("ThreadPic") %></td><td><%# Eval("ThreadLink") %> <%# Eval("ThreadPages") %></td><td><%# Eval("AuthorLink") %></td><td><%# Eval("Recount") %>/<%# Eval("Reads") %></td><td><%# Eval("LastAuthorLink") %> <%# Eval("LastreDate") %> <%# Eval("LastPic") %></td></tr>
<tr id="tr<%# Eval("ThreadID") %>" style="display:none"><td id="trtd<%# Eval("ThreadID") %>" colspan="5" style="display:none"></td></tr>
</ItemTemplate></ix:RepeaterPlus>
</table>
<% if (Manager) { %>
<script type="text/javascript">
function __threadMeta(f, name) {
	var m = [], c = document.getElementsByName("Meta");
	for (var i = 0; i < c.length; i++) if (c[i].checked) m.push(c[i].value);
	f.elements[name].value = m.join("$");
	return m.length > 0;
}
</script>
<form method="post" action="?p=bbsMoveMore" onsubmit="return __threadMeta(this, 'MoveMeta')"><input type="hidden" name="MoveMeta" />
选中的主题移到 <select name="MoveTag"><% foreach (System.Data.DataRow r in ixdavan.Utility.kCache.Instance.searchRows(null, ixdavan.Utility.kCache.cacheTable.cacheBoard, "", "Order ASC", 0, 0)) { %><option value="<%= r["BoardID"] %>"><%= r["BoardTitle"] %></option><% } %></select> <input type="submit" value="批量移动" /></form>
<form method="post" action="?p=bbsDeleteMore" onsubmit="return __threadMeta(this, 'DeleteMeta') &amp;&amp; confirm('确定要删除吗？')"><input type="hidden" name="DeleteMeta" /><input type="submit" value="批量删除" /></form>
<% } %>
<ix:PageComponent runat="server" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" ControlTo="ThreadGroups" DataFormatString='<div class="pager">第 {0}/{1} 页，共 {3} 个主题 {6}</div>' />
