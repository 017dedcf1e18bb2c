<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="QueryTemplate" runat="server"><ItemTemplate>
<div class="smsview">
<h2><%# Eval("Topic") %></h2>
<p>发件人 <%# Eval("Sender") %>，收件人 <%# Eval("Incept") %>，<%# Eval("Adddate") %></p>
<div class="smsbody"><%# new ixdavan.Utility.kCode().kbb_UBB(Eval("Body").ToString()) %></div>
<p><%# Convert.ToInt32(Eval("IsOutBox")) == 1 ? "<a href=\"?p=sms&amp;MessageID=" + Eval("MessageID") + "\">编辑并发送</a>" : Convert.ToInt32(Eval("IsSendBox")) == 1 ? "" : "<a href=\"?p=sms&amp;ReID=" + Eval("MessageID") + "\">回复</a> | <a href=\"?p=sms&amp;FwID=" + Eval("MessageID") + "\">转发</a>" %></p>
</div>
</ItemTemplate></ix:RepeaterPlus>
