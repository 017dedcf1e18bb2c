<%@ Control Language="C#" %>
<div class="foot">
<asp:Literal ID="__COPYRIGHT" runat="server" />
<ix:RepeaterPlus ID="__SQLLOG" runat="server"><ItemTemplate><div class="sql"><%# Eval("Index") %>. <%# Eval("Sql") %></div></ItemTemplate></ix:RepeaterPlus>
</div>
</body>
</html>
