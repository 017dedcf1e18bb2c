// 公告渐显 (ForumAffiche ShowType="Fade")：依次把 arNews 的各项 (prefix 开头) 渐显在 elFader 里
var __faderIndex = 0, __faderLevel = 0;
function __fader() {
	var el = document.getElementById('elFader');
	if (!el) return;
	if (__faderLevel == 0) {
		while (arNews[__faderIndex] == '') __faderIndex = (__faderIndex + 1) % arNews.length;
		el.innerHTML = prefix + arNews[__faderIndex];
		__faderIndex = (__faderIndex + 1) % arNews.length;
		el.style.visibility = 'visible';
	}
	__faderLevel = (__faderLevel + 1) % 40;
	var o = __faderLevel < 10 ? __faderLevel / 10 : (__faderLevel > 30 ? (40 - __faderLevel) / 10 : 1);
	el.style.opacity = o;
	setTimeout(__fader, 100);
}
if (window.addEventListener) window.addEventListener('load', __fader, false); else window.attachEvent('onload', __fader);
