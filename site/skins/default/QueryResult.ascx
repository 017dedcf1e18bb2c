<%@ Control Language="C#" %>
<p>共找到 <asp:Literal ID="QueryTemplate_TotalCount" runat="server" /> 篇帖子，第 <asp:Literal ID="QueryTemplate_ThisPage" runat="server" /> / <asp:Literal ID="QueryTemplate_TotalPage" runat="server" /> 页</p>
<ix:RepeaterPlus ID="QueryTemplate" runat="server" BlankContent="<p>没有找到符合条件的帖子</p>"><ItemTemplate>
<div class="queryrow"><a href="?p=thread&amp;ThreadID=<%# Eval("RootID") %>"><%# Eval("Topic") %></a>
作者 <a href="?p=user&amp;UserID=<%# Eval("AuthorID") %>"><%# Eval("Author") %></a>，
<a href="?p=forum&amp;ForumID=<%# Eval("BoardID") %>"><%# Eval("BoardTitle") %></a>，<%# Eval("Adddate") %></div>
</ItemTemplate></ix:RepeaterPlus>
