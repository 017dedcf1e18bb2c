<%@ Control Language="C#" %>
<p class="smsmenu"><a href="?p=sms">写短消息</a> | <a href="?p=smsinbox">收件箱</a> | <a href="?p=smsdraft">草稿箱</a> | <a href="?p=smssend">已发送</a> | <a href="?p=smsrecycle">回收站</a></p>
<ix:UserInfo ID="Me" runat="server" DataFormatString="{0}" Access_OnlineUA="true" Access_UAErr="请先登录再使用短消息" Visible="false" />
<ix:QueryTemplate ID="SmsMarkRead" runat="server" ShowMode="Query" ValueOptital="Me" IsQueryHandler="true" ActiveTo="SmsNewDown" ValueJS="SmsMarked"
	Sql="UPDATE torralin_Message SET IsRead=1 WHERE MessageID=@MessageID AND Incept=@Me AND IsRead=0 AND IsOutBox=0 AND IsSendBox=0" PQuery="@MessageID$1${MessageID}|@Me$3$[0]" />
<ix:QueryTemplate ID="SmsNewDown" runat="server" ShowMode="Query" IsActive="false" ValueOptital="Me"
	Sql="UPDATE torralin_User SET NewSms=NewSms-1 WHERE UserName=@Me AND NewSms>0" PQuery="@Me$3$[0]" />
<ix:QueryTemplate ID="SmsView" runat="server" Template="${skinpath}SmsView.ascx" ValueOptital="Me" IsQueryHandler="true" SleepInfo="没有这条短消息"
	Sql="SELECT MessageID,Sender,Incept,Topic,Body,Adddate,IsRead,IsOutBox,IsSendBox,IsSaveBox FROM torralin_Message WHERE MessageID=@MessageID AND (Incept=@Me AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Me AND (IsOutBox=1 OR IsSendBox=1))" PQuery="@MessageID$1${MessageID}|@Me$3$[0]" />
<script type="text/javascript">
<!--
if (SmsMarked > 0) {
	var x = window.XMLHttpRequest ? new XMLHttpRequest() : new ActiveXObject("Microsoft.XMLHTTP");
	x.open("POST", "ForumServices.asmx/ReadSms", true);
	x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
	x.send("");
}
//-->
</script>
