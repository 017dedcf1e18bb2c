<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="ForumLink" runat="server" HeaderContent="<div class=&quot;links&quot;>友情链接：" FooterContent="</div>"><ItemTemplate><a href="<%# Eval("Url") %>" title="<%# Eval("Info") %>" target="_blank"><%# Eval("Obj") %></a> </ItemTemplate></ix:RepeaterPlus>
