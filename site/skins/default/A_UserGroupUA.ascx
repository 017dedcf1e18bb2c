<%@ Control Language="C#" Inherits="ixdavan.Admin.A_UserGroupUA" %>
<form runat="server">
<h2>${A_UserGroupUA,Title} <asp:Literal ID="UserTitle" runat="server" /></h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_UserGroupUA,AcceptForumSetting} <asp:DropDownList ID="AcceptForumSetting" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewForum} <asp:DropDownList ID="AllowViewForum" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewBoard} <asp:DropDownList ID="AllowViewBoard" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewThread} <asp:DropDownList ID="AllowViewThread" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewFav} <asp:DropDownList ID="AllowViewFav" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowPostThread} <asp:DropDownList ID="AllowPostThread" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowPostReplay} <asp:DropDownList ID="AllowPostReplay" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowPostVote} <asp:DropDownList ID="AllowPostVote" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowPostSTopic} <asp:DropDownList ID="AllowPostSTopic" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowImgLabel} <asp:DropDownList ID="AllowImgLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowPostHtml} <asp:DropDownList ID="AllowPostHtml" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowQuery} <asp:DropDownList ID="AllowQuery" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewQuickReplay} <asp:DropDownList ID="AllowViewQuickReplay" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewOnlineList} <asp:DropDownList ID="AllowViewOnlineList" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewIP} <asp:DropDownList ID="AllowViewIP" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,IsAdmin} <asp:DropDownList ID="IsAdmin" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,IsSuperModerator} <asp:DropDownList ID="IsSuperModerator" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,IsModerator} <asp:DropDownList ID="IsModerator" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowEmail} <asp:DropDownList ID="AllowEmail" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowSms} <asp:DropDownList ID="AllowSms" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowDownUpfile} <asp:DropDownList ID="AllowDownUpfile" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowViewUserProfile} <asp:DropDownList ID="AllowViewUserProfile" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowEditSelfThread} <asp:DropDownList ID="AllowEditSelfThread" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowDelSelfThread} <asp:DropDownList ID="AllowDelSelfThread" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowVoteInPoll} <asp:DropDownList ID="AllowVoteInPoll" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowUBBLabel} <asp:DropDownList ID="AllowUBBLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowFlashLabel} <asp:DropDownList ID="AllowFlashLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowQtLabel} <asp:DropDownList ID="AllowQtLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowMpLabel} <asp:DropDownList ID="AllowMpLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowRmLabel} <asp:DropDownList ID="AllowRmLabel" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowMoneyPost} <asp:DropDownList ID="AllowMoneyPost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowEPPost} <asp:DropDownList ID="AllowEPPost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowCPPost} <asp:DropDownList ID="AllowCPPost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowArticlePost} <asp:DropDownList ID="AllowArticlePost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowReplyPost} <asp:DropDownList ID="AllowReplyPost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowBuyPost} <asp:DropDownList ID="AllowBuyPost" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,AllowAttachRef} <asp:DropDownList ID="AllowAttachRef" runat="server"><asp:ListItem Value="0" Text="${A_UserGroupUA,No}" /><asp:ListItem Value="1" Text="${A_UserGroupUA,Yes}" /></asp:DropDownList></p>
<p>${A_UserGroupUA,UploadOnceCount} <asp:TextBox ID="UploadOnceCount" runat="server" /></p>
<p>${A_UserGroupUA,UploadDayCount} <asp:TextBox ID="UploadDayCount" runat="server" /></p>
<p>${A_UserGroupUA,UploadType} <asp:TextBox ID="UploadType" runat="server" /></p>
<p>${A_UserGroupUA,UploadSize} <asp:TextBox ID="UploadSize" runat="server" /></p>
<p>${A_UserGroupUA,PostSpan} <asp:TextBox ID="PostSpan" runat="server" /></p>
<p>${A_UserGroupUA,PostDayCount} <asp:TextBox ID="PostDayCount" runat="server" /></p>
<p>${A_UserGroupUA,PostSmsDayCount} <asp:TextBox ID="PostSmsDayCount" runat="server" /></p>
<p>${A_UserGroupUA,SmsMaxCount} <asp:TextBox ID="SmsMaxCount" runat="server" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_UserGroupUA,Submit}" /></p>
</form>
