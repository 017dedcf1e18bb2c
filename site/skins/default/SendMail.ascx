<%@ Control Language="C#" Inherits="ixdavan.SendMail" AutoEventWireup="false" %>
<form runat="server">
<table class="list">
<tr><th colspan="2">发送邮件</th></tr>
<tr><td>发件人邮件</td><td><asp:TextBox ID="Send_From" runat="server" /></td></tr>
<tr><td>发件人名称</td><td><asp:TextBox ID="Send_FromName" runat="server" /></td></tr>
<tr><td>回复地址</td><td><asp:TextBox ID="Send_ReplayTo" runat="server" /></td></tr>
<tr><td>收件人邮件</td><td><asp:TextBox ID="Send_To" runat="server" /></td></tr>
<tr><td>收件人名称</td><td><asp:TextBox ID="Send_ToName" runat="server" /></td></tr>
<tr><td>标题</td><td><asp:TextBox ID="Send_Subject" runat="server" Columns="50" /></td></tr>
<tr><td>内容</td><td><ix:HtmlEditor ID="Send_Body" runat="server" EditorMode="TEXT"><asp:TextBox ID="Send_BodyText" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></ix:HtmlEditor></td></tr>
<tr><td></td><td><asp:Button ID="Send_Submit" runat="server" Text="发送" /></td></tr>
</table>
</form>
