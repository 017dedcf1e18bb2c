<%@ Page Language="C#" Inherits="ixdavan.Upload" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>上传文件</title>
<script type="text/javascript">
<!--
// 上传成功后由 Upload.cs 调用：交给打开本页的页面 (父框架或 opener) 的同名函数处理
function UpClientJS(type, path, fileId, ext, width, height)
{
	var w = (window.parent != window) ? window.parent : window.opener;
	if (w && w.UpClientJS) w.UpClientJS(type, path, fileId, ext, width, height);
}
//-->
</script>
</head>
<body>
<form id="up_form" runat="server" enctype="multipart/form-data">
<div>
	<asp:Literal ID="FilePath" runat="server" /> <input type="file" id="up_file" runat="server" />
	<asp:Literal ID="Options" runat="server" /> <asp:DropDownList ID="up_filter" runat="server" />
	<asp:Literal ID="Thumbnail" runat="server" />
	<asp:DropDownList ID="up_thumbnailSize" runat="server">
		<asp:ListItem Value="">不生成缩略图</asp:ListItem>
		<asp:ListItem Value="100">100</asp:ListItem>
		<asp:ListItem Value="200">200</asp:ListItem>
		<asp:ListItem Value="400">400</asp:ListItem>
	</asp:DropDownList>
	<input type="submit" id="up_submit" runat="server" />
</div>
</form>
</body>
</html>
