<%@ Control Language="C#" %>
<p class="smsmenu"><a href="?p=sms">写短消息</a> | <a href="?p=smsinbox">收件箱</a> | <a href="?p=smsdraft">草稿箱</a> | <a href="?p=smssend">已发送</a> | <a href="?p=smsrecycle">回收站</a></p>
<h2>草稿箱</h2>
<ix:UserInfo ID="Me" runat="server" DataFormatString="{0}" Access_OnlineUA="true" Access_UAErr="请先登录再使用短消息" Visible="false" />

<ix:QueryTemplate ID="SmsDraftList" runat="server" Template="${skinpath}SmsList.ascx" PageSize="20" ValueOptital="Me"
	Sql="SELECT MessageID,Sender,Incept,Topic,Adddate,IsRead,IsOutBox,IsSendBox FROM torralin_Message WHERE Sender=@Me AND IsOutBox=1 AND IsSendBox=0 AND IsSaveBox=0 ORDER BY MessageID DESC" PQuery="@Me$3$[0]"
	SqlCount="SELECT COUNT(*) FROM torralin_Message WHERE Sender=@Me AND IsOutBox=1 AND IsSendBox=0 AND IsSaveBox=0" PCount="@Me$3$[0]" />
<ix:PageComponent runat="server" ControlTo="SmsDraftList" DataFormatString="{6}" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" />
<p><input type="button" value="删除选中" onclick="__smsDelete(2)" /> <input type="button" value="清空" onclick="__smsDeleteAll(2)" /></p>
