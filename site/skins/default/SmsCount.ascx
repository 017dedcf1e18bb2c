<%@ Control Language="C#" %>
<ix:RepeaterPlus ID="QueryTemplate" runat="server"><ItemTemplate><p class="smscount">新短消息 <span id="NewSms"><%# Eval("NewSms") %></span> 条，信箱共 <span id="SmsCount"><%# Eval("sms") %></span> 条</p></ItemTemplate></ix:RepeaterPlus>
