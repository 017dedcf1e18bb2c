<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="ThreadCategory" runat="server" HeaderContent='<div class="category">分类：' FooterContent="</div>"><ItemTemplate><a href="?p=forum&amp;ForumID=<%# Eval("ForumID") %>&amp;CategoryID=<%# Eval("ID") %>"><%# Eval("Name") %></a> </ItemTemplate></ix:RepeaterPlus>
