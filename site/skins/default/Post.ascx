<%@ Control Language="C#" Inherits="ixdavan.ForumPost" %>
<%@ Register TagPrefix="FCK" Namespace="FredCK.FCKeditorV2" Assembly="ixdavan" %>
<asp:Literal ID="ShowMode" runat="server" Visible="false" Text="1" />
<asp:Literal ID="ForumPage" runat="server" Visible="false" Text="forum" />
<asp:Literal ID="ThreadPage" runat="server" Visible="false" Text="thread" />
<script type="text/javascript">
<!--
// Upload.aspx 上传成功后调用：把附件标签或图片插入正文
function UpClientJS(type, path, fileId, ext, width, height)
{
	var t = document.getElementsByTagName('textarea');
	for (var i = 0; i < t.length; i++)
		if (t[i].name.indexOf('Post_Body') >= 0) t[i].value += '[attach]' + fileId + '[/attach]\r\n';
}
//-->
</script>
<form runat="server" enctype="multipart/form-data">
<table class="post">
<tr><td>主题：</td><td><asp:TextBox ID="Post_Topic" runat="server" MaxLength="100" Columns="60" />
	<asp:DropDownList ID="Post_Topic_Css" runat="server"><asp:ListItem Value="">标题颜色</asp:ListItem><asp:ListItem Value="red">红色</asp:ListItem><asp:ListItem Value="blue">蓝色</asp:ListItem><asp:ListItem Value="green">绿色</asp:ListItem></asp:DropDownList>
	<asp:DropDownList ID="Post_Category" runat="server"><asp:ListItem Value="0">选择分类</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>心情：</td><td><ix:ForumEmot ID="Post_Emot" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></td></tr>
<asp:PlaceHolder ID="Post_Vote" runat="server">
<tr><td>投票标题：</td><td><asp:TextBox ID="Post_Vote_Topic" runat="server" Columns="60" /></td></tr>
<tr><td>投票选项：<br />(每行一项)</td><td><asp:TextBox ID="Post_Vote_Body" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></td></tr>
<tr><td>投票方式：</td><td><asp:RadioButtonList ID="Post_Vote_Type" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="0" Selected="True">单选</asp:ListItem><asp:ListItem Value="1">多选</asp:ListItem></asp:RadioButtonList>
	有效期：<asp:DropDownList ID="Post_Vote_Timeout" runat="server"><asp:ListItem Value="0">不限</asp:ListItem><asp:ListItem Value="7">7 天</asp:ListItem><asp:ListItem Value="30">30 天</asp:ListItem></asp:DropDownList></td></tr>
</asp:PlaceHolder>
<tr><td>内容：</td><td>
	<ix:HtmlEditor ID="Post_Body" runat="server" EditorMode="FCK" IsHtml="false">
		<FCK:FCKeditor ID="Post_Body_FCK" runat="server" />
		<asp:TextBox ID="Post_Body_Text" runat="server" TextMode="MultiLine" Rows="12" Columns="80" />
	</ix:HtmlEditor>
</td></tr>
<tr><td>附件：</td><td>
	<asp:DataList ID="Post_Attachment" runat="server" RepeatLayout="Flow">
		<ItemTemplate><%# Eval("Real_Name") %> ([attach]<%# Eval("File_ID") %>[/attach]) <asp:LinkButton ID="Post_Attachment_Delete" runat="server" CommandName="delete" /><br /></ItemTemplate>
	</asp:DataList>
	<input type="file" name="Post_File" />
	缩略图：<asp:DropDownList ID="Post_Imgthumb" runat="server"><asp:ListItem Value="">不生成</asp:ListItem><asp:ListItem Value="100">100</asp:ListItem><asp:ListItem Value="200">200</asp:ListItem></asp:DropDownList>
	<br /><iframe src="Upload.aspx?up_type=1&amp;ForumID=<%= FC.ForumID %>" width="100%" height="40" frameborder="0"></iframe>
</td></tr>
<tr><td>选项：</td><td>
	<asp:CheckBox ID="Post_Flag_Showsign" runat="server" Text="显示签名" Checked="true" />
	<asp:CheckBox ID="Post_Flag_UpBodyFile" runat="server" Text="保存远程图片" />
	<asp:RadioButtonList ID="Post_Flag_Replay" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="0" Selected="True">不通知</asp:ListItem><asp:ListItem Value="1">邮件通知回复</asp:ListItem><asp:ListItem Value="2">短信通知回复</asp:ListItem><asp:ListItem Value="3">邮件和短信</asp:ListItem></asp:RadioButtonList>
</td></tr>
<asp:TextBox ID="VerifyNum" runat="server" Visible="false" />
<tr><td></td><td><asp:Button ID="Post_Submit" runat="server" Text="发表" /></td></tr>
</table>
</form>
