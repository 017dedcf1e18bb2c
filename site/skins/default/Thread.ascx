<%@ Control Language="C#" %>
<div class="nav"><ix:ForumInfo runat="server" DataFormatString='<a href="?p=forum&amp;ForumID={ForumID}">{ForumTitle}</a> &gt; {ThreadTopic}（查看 {ThreadReads}，回复 {ThreadRecount}） <a href="?p=rssthread&amp;ThreadID={ThreadID}">RSS</a> <a href="?p=threadtxt&amp;ThreadID={ThreadID}">TXT</a>' /></div>
<ix:ThreadLists ID="ThreadLists" runat="server" Template="${skinpath}ThreadLists.ascx" CssShow1="post1" CssShow2="post2" AuthorSignSplit="<hr />" />
<ix:PageComponent runat="server" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" ControlTo="ThreadLists" DataFormatString='<div class="pager">第 {0}/{1} 页，共 {3} 篇 {6}</div>' />
