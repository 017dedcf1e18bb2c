<%@ Control Language="C#" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title><ix:ForumHead runat="server" /></title>
<link rel="stylesheet" type="text/css" href="${path}style.css" />
<script type="text/javascript" src="${skinpath}menu.js"></script>
</head>
<body>
<div class="head">
<a href="?"><%= ixdavan.Utility.Config.Instance.Const_String[3] %></a>
</div>
<%-- 导航与公告 --%>
<div class="nav"><ix:ForumNav runat="server" DataFormatString="{0}" NavPic="" ShowString="" LinkCss="" ClassPage="forum" ForumPage="forum" ForumPageMeta="Page" ThreadPage="thread" SplitString=" &raquo; " ShowPopMenu="true" ShowThread="true" ClassStr="" ForumStr="" ForumStrL="" ForumStrS="&nbsp;&nbsp;" ForumStrR="" /></div>
<div class="affiche"><ix:ForumAffiche runat="server" ShowType="Marquee" /></div>
