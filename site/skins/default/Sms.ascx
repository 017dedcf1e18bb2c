<%@ Control Language="C#" Inherits="ixdavan.SendSms" %>
<p class="smsmenu"><a href="?p=sms">写短消息</a> | <a href="?p=smsinbox">收件箱</a> | <a href="?p=smsdraft">草稿箱</a> | <a href="?p=smssend">已发送</a> | <a href="?p=smsrecycle">回收站</a></p>
<form runat="server">
<div class="sms">
<p>收件人：<asp:TextBox ID="SmsTo" runat="server" />
好友：<asp:DropDownList ID="Friend" runat="server" onchange="if(this.value!='')document.getElementById(this.id.replace(/Friend$/,'SmsTo')).value=this.value;"><asp:ListItem Value="">选择好友</asp:ListItem></asp:DropDownList></p>
<p>标题：<asp:TextBox ID="Topic" runat="server" /></p>
<ix:HtmlEditor ID="Body" runat="server"><asp:TextBox ID="BodyText" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></ix:HtmlEditor>
<asp:TextBox ID="VerifyNum" runat="server" Visible="false" />
<asp:Literal ID="DraftID" runat="server" Visible="false" />
<p><asp:Button ID="Submit" runat="server" Text="发送" /> <asp:Button ID="Save" runat="server" Text="存为草稿" /></p>
</div>
</form>
