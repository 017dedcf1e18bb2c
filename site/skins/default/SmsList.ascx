<%@ Control Language="C#" %>
<script type="text/javascript">
<!--
function __smsService(method, str) {
	var x = window.XMLHttpRequest ? new XMLHttpRequest() : new ActiveXObject("Microsoft.XMLHTTP");
	x.open("POST", "ForumServices.asmx/" + method, false);
	x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
	x.send("Str=" + encodeURIComponent(str));
	return x.responseText.indexOf(">1</string>") >= 0;
}
function __smsDelete(box) {
	var ids = [], c = document.getElementsByName("SmsID");
	for (var i = 0; i < c.length; i++) if (c[i].checked) ids.push(c[i].value);
	if (ids.length > 0 && __smsService("DeleteSms", box + "|" + ids.join(","))) location.reload();
}
function __smsDeleteAll(box) {
	if (confirm("确定要清空吗？") && __smsService("DeleteAllSms", box)) location.reload();
}
//-->
</script>
<p>共 <asp:Literal ID="QueryTemplate_TotalCount" runat="server" /> 条短消息，第 <asp:Literal ID="QueryTemplate_ThisPage" runat="server" /> / <asp:Literal ID="QueryTemplate_TotalPage" runat="server" /> 页</p>
<ix:RepeaterPlus ID="QueryTemplate" runat="server" BlankContent="<p>没有短消息</p>"><ItemTemplate>
<div class="smsrow"><input type="checkbox" name="SmsID" value="<%# Eval("MessageID") %>" />
<%# Convert.ToInt32(Eval("IsRead")) == 0 && Convert.ToInt32(Eval("IsOutBox")) == 0 && Convert.ToInt32(Eval("IsSendBox")) == 0 ? "<b>[新]</b>" : "" %>
<a href="?p=smsread&amp;MessageID=<%# Eval("MessageID") %>"><%# Eval("Topic") %></a>
发件人 <%# Eval("Sender") %>，收件人 <%# Eval("Incept") %>，<%# Eval("Adddate") %></div>
</ItemTemplate></ix:RepeaterPlus>
