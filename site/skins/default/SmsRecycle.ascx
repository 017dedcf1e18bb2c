<%@ Control Language="C#" %>
<p class="smsmenu"><a href="?p=sms">写短消息</a> | <a href="?p=smsinbox">收件箱</a> | <a href="?p=smsdraft">草稿箱</a> | <a href="?p=smssend">已发送</a> | <a href="?p=smsrecycle">回收站</a></p>
<h2>回收站</h2>
<ix:UserInfo ID="Me" runat="server" DataFormatString="{0}" Access_OnlineUA="true" Access_UAErr="请先登录再使用短消息" Visible="false" />

<ix:QueryTemplate ID="SmsRecycleList" runat="server" Template="${skinpath}SmsList.ascx" PageSize="20" ValueOptital="Me"
	Sql="SELECT MessageID,Sender,Incept,Topic,Adddate,IsRead,IsOutBox,IsSendBox FROM torralin_Message WHERE (Incept=@Me AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Me AND (IsOutBox=1 OR IsSendBox=1)) AND IsSaveBox=1 ORDER BY MessageID DESC" PQuery="@Me$3$[0]"
	SqlCount="SELECT COUNT(*) FROM torralin_Message WHERE (Incept=@Me AND IsOutBox=0 AND IsSendBox=0 OR Sender=@Me AND (IsOutBox=1 OR IsSendBox=1)) AND IsSaveBox=1" PCount="@Me$3$[0]" />
<ix:PageComponent runat="server" ControlTo="SmsRecycleList" DataFormatString="{6}" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" />
<p><input type="button" value="删除选中" onclick="__smsDelete(4)" /> <input type="button" value="清空" onclick="__smsDeleteAll(4)" /></p>
