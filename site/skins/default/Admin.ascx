<%@ Control Language="C#" Inherits="ixdavan.BaseClasses.A_BASE" %>
<div class="admin">
<p>管理后台 | <a href="?p=adminlogin&amp;Logout=1">退出管理</a></p>
<ul>
<li><a href="?p=addaffiche">发布公告</a> | <a href="?p=adminaffiches">公告管理</a></li>
<li><a href="?p=addlink">添加友情链接</a> | <a href="?p=adminlinks">友情链接管理</a></li>
<li><a href="?p=lockip">锁定 IP</a> | <a href="?p=adminlockips">锁定 IP 管理</a></li>
<li><a href="?p=addskin">添加皮肤</a> | <a href="?p=addcss">添加配色</a> | <a href="?p=adminskins">皮肤管理</a></li>
<li><a href="?p=tablelist">帖子数据表</a></li>
<li><a href="?p=key">论坛维护</a></li>
<li><a href="?p=filemanager">文件管理</a> | <a href="?p=file&amp;FilePath=skins/default/css/style.css">编辑样式表</a></li>
<li><a href="?p=adminusers">会员管理</a> | <a href="?p=admingroups">用户组管理</a> | <a href="?p=adminforums">分类与版面管理</a> | <a href="?p=adminadmins">管理员帐号</a> | <a href="?p=adminfiles">附件管理</a></li>
</ul>
</div>
