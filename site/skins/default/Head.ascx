<%@ Control Language="C#" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title><ix:ForumHead runat="server" /></title>
<link rel="stylesheet" type="text/css" href="${path}style.css" />
<script type="text/javascript" src="inc/menu.js"></script>
</head>
<body>
<div class="head">
<a href="?"><%= ixdavan.Utility.Config.Instance.Const_String[3] %></a>
</div>
