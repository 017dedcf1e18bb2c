<%@ Control Language="C#" Inherits="ixdavan.Admin.A_bbsEdit" %>
<form runat="server">
<div class="form">
<h2>${A_bbsEdit,Title}</h2>
<p>${A_bbsEdit,Topic} <asp:TextBox ID="Topic" runat="server" Columns="60" /></p>
<p>${A_bbsEdit,Body}<br /><ix:HtmlEditor ID="Body" runat="server"><asp:TextBox ID="BodyText" runat="server" TextMode="MultiLine" Rows="10" Columns="70" /></ix:HtmlEditor></p>
<p>${A_bbsEdit,Emot}<ix:ForumEmot ID="Emot" runat="server" RepeatDirection="Horizontal" RepeatColumns="10" /></p>
<asp:PlaceHolder ID="threadinfo" runat="server">
<p>${A_bbsEdit,Author} <asp:TextBox ID="Author" runat="server" /> ${A_bbsEdit,AuthorID} <asp:TextBox ID="AuthorID" runat="server" Columns="6" /></p>
<p>${A_bbsEdit,AuthorIP} <asp:TextBox ID="AuthorIP" runat="server" /> ${A_bbsEdit,Adddate} <asp:TextBox ID="Adddate" runat="server" /></p>
<p>${A_bbsEdit,PostBuyUser} <asp:TextBox ID="PostBuyUser" runat="server" Columns="60" /></p>
</asp:PlaceHolder>
<p>${A_bbsEdit,SignFlag} <asp:DropDownList ID="SignFlag" runat="server"><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,SmsFlag} <asp:DropDownList ID="SmsFlag" runat="server"><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,EmailFlag} <asp:DropDownList ID="EmailFlag" runat="server"><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,AuditFlag} <asp:DropDownList ID="AuditFlag" runat="server"><asp:ListItem Value="0">${A_bbsEdit,Audited}</asp:ListItem><asp:ListItem Value="1">${A_bbsEdit,NotAudited}</asp:ListItem></asp:DropDownList></p>
<asp:PlaceHolder ID="threadplace" runat="server">
<p>${A_bbsEdit,TopMode} <asp:DropDownList ID="TopMode" runat="server"><asp:ListItem Value="0">${A_bbsEdit,Top0}</asp:ListItem><asp:ListItem Value="1">${A_bbsEdit,Top1}</asp:ListItem><asp:ListItem Value="2">${A_bbsEdit,Top2}</asp:ListItem><asp:ListItem Value="3">${A_bbsEdit,Top3}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,IsLock} <asp:DropDownList ID="IsLock" runat="server"><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,IsFav} <asp:DropDownList ID="IsFav" runat="server"><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem></asp:DropDownList>
${A_bbsEdit,IsVote} <asp:DropDownList ID="IsVote" runat="server"><asp:ListItem Value="0">${A_bbsEdit,No}</asp:ListItem><asp:ListItem Value="1">${A_bbsEdit,Yes}</asp:ListItem></asp:DropDownList></p>
<p>${A_bbsEdit,TopLocation}<br /><asp:ListBox ID="TopLocation" runat="server" SelectionMode="Multiple" Rows="6" />
${A_bbsEdit,CustomLocation}<asp:ListBox ID="CustomLocation" runat="server" SelectionMode="Multiple" Rows="6" /></p>
<asp:Literal ID="tList" runat="server" Visible="false" /><asp:Literal ID="cList" runat="server" Visible="false" />
</asp:PlaceHolder>
<h3>${A_bbsEdit,Score}</h3>
<p><asp:PlaceHolder ID="PostScore" runat="server" /></p>
<p>${A_bbsEdit,Wealth} <asp:DropDownList ID="Wealth" runat="server"><asp:ListItem>-10</asp:ListItem><asp:ListItem>-5</asp:ListItem><asp:ListItem>-1</asp:ListItem><asp:ListItem Selected="True">0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>10</asp:ListItem></asp:DropDownList>
${A_bbsEdit,EP} <asp:DropDownList ID="EP" runat="server"><asp:ListItem>-10</asp:ListItem><asp:ListItem>-5</asp:ListItem><asp:ListItem>-1</asp:ListItem><asp:ListItem Selected="True">0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>10</asp:ListItem></asp:DropDownList>
${A_bbsEdit,CP} <asp:DropDownList ID="CP" runat="server"><asp:ListItem>-10</asp:ListItem><asp:ListItem>-5</asp:ListItem><asp:ListItem>-1</asp:ListItem><asp:ListItem Selected="True">0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>10</asp:ListItem></asp:DropDownList>
${A_bbsEdit,Memo} <asp:TextBox ID="Memo" runat="server" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_bbsEdit,Submit}" /></p>
</div>
</form>
