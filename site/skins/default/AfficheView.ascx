<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="QueryTemplate" runat="server" BlankContent="<div class=&quot;error&quot;>公告不存在或已被删除</div>"><ItemTemplate>
<table class="list"><tr><th><%# HttpUtility.HtmlEncode(Eval("Topic").ToString()) %></th></tr>
<tr><td><%# Eval("Body") %></td></tr>
<tr><td class="smalltext"><%# HttpUtility.HtmlEncode(Eval("UserName").ToString()) %> <%# Eval("Adddate") %></td></tr></table>
</ItemTemplate></ix:RepeaterPlus>
