<%@ Control Language="C#" Inherits="ixdavan.ForumQuery" %>
<form runat="server">
<ix:ForumNav ID="Query_Nav" runat="server" DataFormatString="<p>{0}</p>" NavPic="" ShowString="" LinkCss="" SplitString=" » " ClassPage="forum" ForumPage="forum" ThreadPage="thread" />
<asp:Literal ID="Query_IgnoreUA" runat="server" Visible="false" Text="0" />
<asp:PlaceHolder ID="Query_Form" runat="server">
<div class="query">
<p>关键字：<asp:TextBox ID="Query_Keyword" runat="server" />
<asp:DropDownList ID="Query_Btype" runat="server"><asp:ListItem Value="1">搜索标题</asp:ListItem><asp:ListItem Value="2">搜索内容</asp:ListItem></asp:DropDownList></p>
<p>作者：<asp:TextBox ID="Query_Author" runat="server" /></p>
<p>版面：<ix:ForumBrowser ID="Query_Forum" runat="server" IsBrowser="false" ShowTitle="所有版面" cMode="None" fMode="Positive" />
数据表：<ix:ForumTableList ID="Query_TableName" runat="server" ShowTitle="默认数据表" /></p>
<p>时间：<asp:DropDownList ID="Query_Date" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="1">一天内</asp:ListItem><asp:ListItem Value="7">一周内</asp:ListItem><asp:ListItem Value="30">一个月内</asp:ListItem><asp:ListItem Value="365">一年内</asp:ListItem></asp:DropDownList>
范围：<asp:DropDownList ID="Query_Mode" runat="server"><asp:ListItem Value="1">主题和回复</asp:ListItem><asp:ListItem Value="2">只搜主题</asp:ListItem><asp:ListItem Value="3">只搜回复</asp:ListItem></asp:DropDownList></p>
<p>精华：<asp:DropDownList ID="Query_IsFav" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="1">精华</asp:ListItem><asp:ListItem Value="0">非精华</asp:ListItem></asp:DropDownList>
热门：<asp:DropDownList ID="Query_IsHot" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="1">热门</asp:ListItem><asp:ListItem Value="0">非热门</asp:ListItem></asp:DropDownList>
锁定：<asp:DropDownList ID="Query_IsLock" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="1">锁定</asp:ListItem><asp:ListItem Value="0">未锁定</asp:ListItem></asp:DropDownList>
投票：<asp:DropDownList ID="Query_IsVote" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="1">投票</asp:ListItem><asp:ListItem Value="0">非投票</asp:ListItem></asp:DropDownList></p>
<p>置顶：<asp:DropDownList ID="Query_TopMode" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="0">不置顶</asp:ListItem><asp:ListItem Value="1">版面置顶</asp:ListItem><asp:ListItem Value="2">区域置顶</asp:ListItem><asp:ListItem Value="3">总置顶</asp:ListItem></asp:DropDownList>
浏览：<asp:DropDownList ID="Query_IsRead" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="0">无人浏览</asp:ListItem><asp:ListItem Value="1">有人浏览</asp:ListItem></asp:DropDownList>
回复：<asp:DropDownList ID="Query_IsReply" runat="server"><asp:ListItem Value="">不限</asp:ListItem><asp:ListItem Value="0">无回复</asp:ListItem><asp:ListItem Value="1">有回复</asp:ListItem></asp:DropDownList></p>
<p>排序：<asp:DropDownList ID="Query_Sort" runat="server"><asp:ListItem Value="1">发表时间</asp:ListItem><asp:ListItem Value="2">帖子标题</asp:ListItem><asp:ListItem Value="3">主题标题</asp:ListItem><asp:ListItem Value="4">作者</asp:ListItem><asp:ListItem Value="5">版面</asp:ListItem></asp:DropDownList>
<asp:DropDownList ID="Query_Order" runat="server"><asp:ListItem Value="2">降序</asp:ListItem><asp:ListItem Value="1">升序</asp:ListItem></asp:DropDownList></p>
<p><asp:Button ID="Query_Search" runat="server" Text="搜索" /></p>
</div>
</asp:PlaceHolder>
<asp:PlaceHolder ID="Query_Result" runat="server">
<ix:QueryTemplate ID="Query_Template" runat="server" IsActive="false" Template="${skinpath}QueryResult.ascx" />
<input type="hidden" name="Page" />
<ix:PageComponent ID="Query_Page" runat="server" PageMode="Submit" ControlTo="Query_Template" DataFormatString="{6}" FirstString="首页" PreviousString="上一页" NextString="下一页" LastString="末页" />
</asp:PlaceHolder>
</form>
