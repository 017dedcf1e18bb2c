// 弹出菜单：ForumNav / OnlineList 调用 showmenu(event,html,宽度)、delayhidemenu()、modify(...)
var __menu = null, __menuTimer = null;
function showmenu(e, html, width) {
	if (!__menu) {
		__menu = document.createElement('div');
		__menu.className = 'popmenu';
		__menu.style.position = 'absolute';
		__menu.onmouseover = function () { clearTimeout(__menuTimer); };
		__menu.onmouseout = delayhidemenu;
		document.body.appendChild(__menu);
	}
	clearTimeout(__menuTimer);
	e = e || window.event;
	__menu.innerHTML = html;
	__menu.style.width = width > 0 ? width + 'px' : '';
	__menu.style.left = (e.clientX + document.documentElement.scrollLeft) + 'px';
	__menu.style.top = (e.clientY + document.documentElement.scrollTop + 12) + 'px';
	__menu.style.display = '';
}
function delayhidemenu() {
	__menuTimer = setTimeout(function () { if (__menu) __menu.style.display = 'none'; }, 500);
}
// 在线列表的用户信息菜单：信息([BR] 分行)，会员时加上短信与资料链接
function modify(info, name, smsPage, userPage, isMember, smsLink, profileLink) {
	var s = info.split('[BR]').join('<br />');
	if (isMember)
		s += '<br /><a href="?p=' + smsPage + '&amp;SendTo=' + name + '">' + smsLink + '</a> <a href="?p=' + userPage + '&amp;UserName=' + name + '">' + profileLink + '</a>';
	return s;
}
