<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="ForumBirth" runat="server" HeaderContent="<div class=&quot;births&quot;>今日生日：" FooterContent="</div>"><ItemTemplate><a href="?p=user&amp;UserID=<%# Eval("ID") %>"><%# Eval("Name") %></a> (<%# Eval("Year") %> 岁) </ItemTemplate></ix:RepeaterPlus>
