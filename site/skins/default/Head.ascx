<%@ Control Language="C#" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title><ix:ForumHead runat="server" /></title>
<base href="<%= ResolveUrl("~/") %>" />
<link rel="stylesheet" type="text/css" href="${path}style.css" />
<script type="text/javascript" src="${skinpath}menu.js"></script>
</head>
<body>
<div class="head">
<a href="?"><%= ixdavan.Utility.Config.Instance.Const_String[3] %></a>
</div>
<div class="nav userbar">
<% ixdavan.BaseClasses.UserControls headUser = new ixdavan.BaseClasses.UserControls(); %>
<a href="?p=query">搜索</a> |
<% if (headUser.UserID == 0) { %>
<a href="?p=login">登录</a> | <a href="?p=reg">注册</a> | <a href="?p=lostpass">取回密码</a> | <a href="?p=activecode">帐号激活</a>
<% } else { %>
<%= HttpUtility.HtmlEncode(headUser.UserName) %><%= headUser.UserHide == 1 ? "（隐身）" : "" %> | <a href="?p=profile">修改资料</a> | <a href="?Logout=1"><%= headUser.UserHide == 1 ? "取消隐身" : "隐身" %></a> | <a href="?p=smsinbox">短消息</a><%= headUser.UserIsAdmin ? " | <a href=\"?p=admin_login\">管理后台</a>" : "" %> | <a href="?Logout=0">退出</a>
<% } %>
</div>
<%-- 导航与公告 --%>
<div class="nav"><ix:ForumNav runat="server" DataFormatString="{0}" NavPic="" ShowString="" LinkCss="" ClassPage="forum" ForumPage="forum" ForumPageMeta="Page" ThreadPage="thread" SplitString=" &raquo; " ShowPopMenu="true" ShowThread="true" ClassStr="" ForumStr="" ForumStrL="" ForumStrS="&nbsp;&nbsp;" ForumStrR="" /></div>
<div class="affiche"><ix:ForumAffiche runat="server" ShowType="Marquee" /></div>
