// 弹出菜单：showmenu(event, html, 0) 在鼠标处显示 html，delayhidemenu() 稍后隐藏（ForumGroups、ForumNav、OnlineList 的链接使用）
var __menuTimer = null;
function __menuBox() {
	var box = document.getElementById("__popmenu");
	if (!box) {
		box = document.createElement("div");
		box.id = "__popmenu";
		box.className = "popmenu";
		box.style.position = "absolute";
		box.style.display = "none";
		box.onmouseover = function () { clearTimeout(__menuTimer); };
		box.onmouseout = delayhidemenu;
		document.body.appendChild(box);
	}
	return box;
}
function showmenu(e, html, width) {
	e = e || window.event;
	var box = __menuBox();
	clearTimeout(__menuTimer);
	box.innerHTML = html;
	if (width > 0) box.style.width = width + "px";
	box.style.left = (e.pageX || e.clientX + document.documentElement.scrollLeft) + "px";
	box.style.top = ((e.pageY || e.clientY + document.documentElement.scrollTop) + 10) + "px";
	box.style.display = "block";
}
function hidemenu() {
	__menuBox().style.display = "none";
}
function delayhidemenu() {
	clearTimeout(__menuTimer);
	__menuTimer = setTimeout(hidemenu, 500);
}
