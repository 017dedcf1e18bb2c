<%@ Page Language="C#" %>
<%@ Register TagPrefix="host" TagName="Forum" Src="Forum.ascx" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>本站首页</title>
<link rel="stylesheet" type="text/css" href="../skins/default/css/style.css" />
</head>
<body>
<h1>本站首页</h1>
<p>下面是嵌入本页的论坛：</p>
<div class="hostedforum">
<host:Forum runat="server" />
</div>
</body>
</html>
