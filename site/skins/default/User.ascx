<%@ Control Language="C#" %>
<ix:UserInfo runat="server" IsQueryBinding="true" DataFormatString="{0}|||{35}|||{2}|||{3}|||{4}|||{25}|||{26}|||{27}|||{7}|||{12}|||{8}|||{21}|||{6}|||{15}|||{23}">
<ItemTemplate>
<div class="profile">
<h2><%# Container[0] %></h2>
<table>
<tr><td>编号</td><td><%# Container[1] %></td></tr>
<tr><td>头衔</td><td><%# Container[2] %></td></tr>
<tr><td>主题 / 回复</td><td><%# Container[3] %> / <%# Container[4] %></td></tr>
<tr><td>金钱 / 经验 / 魅力</td><td><%# Container[5] %> / <%# Container[6] %> / <%# Container[7] %></td></tr>
<tr><td>注册时间</td><td><%# Container[8] %></td></tr>
<tr><td>上次登录</td><td><%# Container[9] %>（登录 <%# Container[10] %> 次）</td></tr>
<tr><td>来自</td><td><%# Container[11] %></td></tr>
<tr><td>主页</td><td><%# Container[12] %></td></tr>
<tr><td>QQ</td><td><%# Container[13] %></td></tr>
<tr><td>签名</td><td><%# Container[14] %></td></tr>
</table>
</div>
</ItemTemplate>
<GuestTemplate><div class="panel">您还没有登录。</div></GuestTemplate>
<OnlineTemplate><div class="panel">会员面板：<a href="?p=user">我的资料</a></div></OnlineTemplate>
<ModeratorTemplate><div class="panel">版主面板</div></ModeratorTemplate>
<AllModeratorTemplate><div class="panel">版主（全部）</div></AllModeratorTemplate>
<AdminTemplate><div class="panel">管理员面板</div></AdminTemplate>
<OnlineAdminTemplate><div class="panel">后台已登录</div></OnlineAdminTemplate>
</ix:UserInfo>
