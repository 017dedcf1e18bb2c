<%@ Control Language="C#" %>
<%-- 在线人数、在线列表 (隐藏框架载入)、皮肤与配色 --%>
<div class="online">
<ix:OnlineNum runat="server" DataFormatString="目前共有 {2} 人在线，其中会员 {4} 人 (隐身 {3} 人)，游客 {0} 人" />
<ix:OnlineListLink runat="server" ShowMode="HideTable" ShowPopMenu="true" ShowGuest="true" DisplayShow="[显示在线列表]" CloseShow="[关闭在线列表]" PageSize="20" RowSize="4" />
<ix:OnlineList runat="server" ShowMode="HideTable" ShowList="false" ShowPopMenu="true" ShowGuest="true" LoadingString="正在载入在线列表..." PageSize="20" RowSize="4" />
<iframe name="hiddenframe" style="display:none;" src="about:blank"></iframe>
</div>
<ix:ForumSkins runat="server" Template="${skinpath}ForumSkins.ascx" />
<div class="foot">
<asp:Literal ID="__COPYRIGHT" runat="server" />
<ix:RepeaterPlus ID="__SQLLOG" runat="server"><ItemTemplate><div class="sql"><%# Eval("Index") %>. <%# Eval("Sql") %></div></ItemTemplate></ix:RepeaterPlus>
</div>
</body>
</html>
