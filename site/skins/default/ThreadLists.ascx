<%@ Control Language="C#" %>
<script runat="server">
ixdavan.BaseClasses.ForumControl fc = new ixdavan.BaseClasses.ForumControl();
bool Manager { get { return fc.UserIsAdmin || fc.UserIsSuperModerator || fc.UserIsThisModerator; } }
string Chart(ixdavan.Components.ThreadVote v)
{
	string data = "", body = "";
	foreach (ixdavan.Components.ThreadVoteOption o in v.VoteOptions) { data += "|" + o.OptionNum; body += "|" + HttpUtility.HtmlDecode(o.OptionName); }
	return "DrawImage.aspx?Type=0&amp;Width=400&amp;Height=300&amp;Data=" + data.Substring(1) + "&amp;Body=" + HttpUtility.UrlEncode(body.Substring(1));
}
</script>
<ix:RepeaterPlus ID="ThreadVote" runat="server"><ItemTemplate>
<div class="vote">
<h3>投票：<%# Eval("VoteTitle") %>（<%# Eval("Voters") %> 人参与）</h3>
<ix:RepeaterPlus runat="server" DataSource='<%# Eval("VoteOptions") %>'><ItemTemplate>
<div><%# Eval("OptionName") %>：<%# Eval("OptionNum") %> 票（<%# Eval("OptionPercentStr") %>%）</div>
</ItemTemplate></ix:RepeaterPlus>
<img src="<%# Chart((ixdavan.Components.ThreadVote)Container.DataItem) %>" alt="投票结果" />
<asp:PlaceHolder runat="server" Visible='<%# !(bool)Eval("IsExpired") && !(bool)Eval("Lock") && Convert.ToInt32(Eval("CurUserState")) == 0 %>'>
<form method="post" action="">
<input type="hidden" name="VoteID" value="<%# Eval("VoteID") %>" />
<ix:RepeaterPlus runat="server" DataSource='<%# Eval("VoteOptions") %>'><ItemTemplate>
<label><input type="<%# Convert.ToInt32(DataBinder.Eval(((RepeaterItem)Container.NamingContainer.NamingContainer).DataItem, "VoteType")) == 1 ? "checkbox" : "radio" %>" name="VoteData" value="<%# Eval("OptionID") %>" /><%# Eval("OptionName") %></label>
</ItemTemplate></ix:RepeaterPlus>
<input type="submit" value="投票" />
</form>
</asp:PlaceHolder>
</div>
</ItemTemplate></ix:RepeaterPlus>
<ix:RepeaterPlus ID="ThreadList" runat="server"><ItemTemplate>
<table class="post <%# Eval("ThreadCss") %>"><tr>
<td class="author"><a name="<%# Eval("ThreadTag") %>"></a>
<a href="?p=user&amp;UserID=<%# Eval("AuthorID") %>"><%# Eval("ThreadAuthor") %></a> <%# Eval("AuthorOnline") %><br />
<%# Eval("AuthorFace") %><br />
<%# Eval("AuthorUserTitle") %><br />
发帖 <%# Eval("AuthorPosts") %>，金钱 <%# Eval("AuthorWealth") %>，经验 <%# Eval("AuthorEP") %>，魅力 <%# Eval("AuthorCP") %><br />
<%# Eval("AuthorQQ") %> <%# Eval("AuthorMsn") %> <%# Eval("AuthorWeb") %> <%# Eval("AuthorEmail") %>
</td>
<td class="body">
<div class="posthead"><%# Eval("ThreadLocation") %> 楼 <%# Eval("ThreadAdddate") %> <%# Eval("ThreadAuthorIP") %></div>
<h3><%# Eval("ThreadTopic") %></h3>
<div class="postbody"><%# Eval("ThreadBody") %></div>
<ix:RepeaterPlus ID="ThreadAttachment" runat="server" HeaderContent='<div class="attach">附件：' FooterContent="</div>"><ItemTemplate><a href="?ViewUpfile=<%# Eval("File_ID") %>"><%# Eval("Real_Name") %></a>（<%# Eval("File_Size") %> 字节，下载 <%# Eval("File_ViewCount") %> 次） </ItemTemplate></ix:RepeaterPlus>
<asp:Literal ID="NoAttUA" runat="server" Text='<div class="attach">${ThreadLists,NoAttUA}</div>' />
<ix:RepeaterPlus ID="ThreadScore" runat="server" HeaderContent='<div class="score">评分：' FooterContent="</div>"><ItemTemplate><div><%# Eval("UserName") %> 金钱 <%# Eval("WealthStr") %> 经验 <%# Eval("EPStr") %> 魅力 <%# Eval("CPStr") %> <%# Eval("Memo") %> (<%# Eval("Time") %>)</div></ItemTemplate></ix:RepeaterPlus>
<div class="sign"><%# Eval("AuthorSign") %></div>
<div class="postlinks"><a href="?p=post&amp;ForumID=<%# Eval("ThreadForumID") %>&amp;ThreadID=<%# Eval("ThreadRootID") %>">回复</a>
<a href="?p=post&amp;ForumID=<%# Eval("ThreadForumID") %>&amp;ThreadID=<%# Eval("ThreadRootID") %>&amp;=<%# Eval("ThreadID") %>&amp;Quote=1">引用</a>
<asp:PlaceHolder runat="server" Visible='<%# fc.UserID > 0 && (Manager || (int)Eval("AuthorID") == fc.UserID) %>'><a href="?p=post&amp;ForumID=<%# Eval("ThreadForumID") %>&amp;ThreadID=<%# Eval("ThreadRootID") %>&amp;=<%# Eval("ThreadID") %>&amp;Edit=1">编辑</a></asp:PlaceHolder>
<asp:PlaceHolder runat="server" Visible='<%# Manager %>'>| <a href="?p=bbsEdit&amp;ForumID=<%# Eval("ThreadForumID") %>&amp;ThreadID=<%# Eval("ThreadRootID") %>&amp;=<%# Eval("ThreadID") %>">管理</a>
<a href="?p=bbsMove&amp;ForumID=<%# Eval("ThreadForumID") %>&amp;ThreadID=<%# Eval("ThreadRootID") %>&amp;=<%# Eval("ThreadID") %>">移动</a>
<a href="?p=bbsDeleteMore&amp;DeleteMeta=<%# Eval("ThreadForumID") %>,<%# Eval("ThreadRootID") %>,<%# Eval("ThreadID") %>" onclick="return confirm('确定要删除吗？');">删除</a></asp:PlaceHolder></div>
</td></tr></table>
</ItemTemplate></ix:RepeaterPlus>
