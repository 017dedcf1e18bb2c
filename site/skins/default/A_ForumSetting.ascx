<%@ Control Language="C#" Inherits="ixdavan.Admin.A_ForumSetting" %>
<form runat="server">
<h2>${A_ForumSetting,Title}</h2>
<p><a href="?p=admin">${A_BASE,Menu}</a></p>
<p>${A_ForumSetting,Name} <asp:TextBox ID="Name" runat="server" /></p>
<p>${A_ForumSetting,Logo} <asp:TextBox ID="Logo" runat="server" /></p>
<p>${A_ForumSetting,Link_Logo} <asp:TextBox ID="Link_Logo" runat="server" /></p>
<p>${A_ForumSetting,Mail} <asp:TextBox ID="Mail" runat="server" /></p>
<p>${A_ForumSetting,ForumIsClose} <asp:DropDownList ID="ForumIsClose" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,Session_Timeout} <asp:TextBox ID="Session_Timeout" runat="server" /></p>
<p>${A_ForumSetting,Active_Online} <asp:TextBox ID="Active_Online" runat="server" /></p>
<p>${A_ForumSetting,Uploadface_Size} <asp:TextBox ID="Uploadface_Size" runat="server" /></p>
<p>${A_ForumSetting,Forum_Num} <asp:TextBox ID="Forum_Num" runat="server" /></p>
<p>${A_ForumSetting,User_Num} <asp:TextBox ID="User_Num" runat="server" /></p>
<p>${A_ForumSetting,Vote_Num} <asp:TextBox ID="Vote_Num" runat="server" /></p>
<p>${A_ForumSetting,Query_Num} <asp:TextBox ID="Query_Num" runat="server" /></p>
<p>${A_ForumSetting,View_Num} <asp:TextBox ID="View_Num" runat="server" /></p>
<p>${A_ForumSetting,Smtp} <asp:TextBox ID="Smtp" runat="server" /></p>
<p>${A_ForumSetting,Reg_Start} <asp:DropDownList ID="Reg_Start" runat="server"><asp:ListItem Value="0" Text="0" /><asp:ListItem Value="1" Text="1" /><asp:ListItem Value="2" Text="2" /><asp:ListItem Value="3" Text="3" /><asp:ListItem Value="4" Text="4" /><asp:ListItem Value="5" Text="5" /><asp:ListItem Value="6" Text="6" /><asp:ListItem Value="7" Text="7" /><asp:ListItem Value="8" Text="8" /><asp:ListItem Value="9" Text="9" /><asp:ListItem Value="10" Text="10" /><asp:ListItem Value="11" Text="11" /><asp:ListItem Value="12" Text="12" /><asp:ListItem Value="13" Text="13" /><asp:ListItem Value="14" Text="14" /><asp:ListItem Value="15" Text="15" /><asp:ListItem Value="16" Text="16" /><asp:ListItem Value="17" Text="17" /><asp:ListItem Value="18" Text="18" /><asp:ListItem Value="19" Text="19" /><asp:ListItem Value="20" Text="20" /><asp:ListItem Value="21" Text="21" /><asp:ListItem Value="22" Text="22" /><asp:ListItem Value="23" Text="23" /><asp:ListItem Value="24" Text="24" /></asp:DropDownList></p>
<p>${A_ForumSetting,Reg_End} <asp:DropDownList ID="Reg_End" runat="server"><asp:ListItem Value="0" Text="0" /><asp:ListItem Value="1" Text="1" /><asp:ListItem Value="2" Text="2" /><asp:ListItem Value="3" Text="3" /><asp:ListItem Value="4" Text="4" /><asp:ListItem Value="5" Text="5" /><asp:ListItem Value="6" Text="6" /><asp:ListItem Value="7" Text="7" /><asp:ListItem Value="8" Text="8" /><asp:ListItem Value="9" Text="9" /><asp:ListItem Value="10" Text="10" /><asp:ListItem Value="11" Text="11" /><asp:ListItem Value="12" Text="12" /><asp:ListItem Value="13" Text="13" /><asp:ListItem Value="14" Text="14" /><asp:ListItem Value="15" Text="15" /><asp:ListItem Value="16" Text="16" /><asp:ListItem Value="17" Text="17" /><asp:ListItem Value="18" Text="18" /><asp:ListItem Value="19" Text="19" /><asp:ListItem Value="20" Text="20" /><asp:ListItem Value="21" Text="21" /><asp:ListItem Value="22" Text="22" /><asp:ListItem Value="23" Text="23" /><asp:ListItem Value="24" Text="24" /></asp:DropDownList></p>
<p>${A_ForumSetting,Default_Skin} <asp:DropDownList ID="Default_Skin" runat="server" /></p>
<p>${A_ForumSetting,Admin_Skin} <asp:DropDownList ID="Admin_Skin" runat="server" /></p>
<p>${A_ForumSetting,BBS_Table} <ix:ForumTableList ID="BBS_Table" runat="server" /></p>
<p>${A_ForumSetting,Hot_Num} <asp:TextBox ID="Hot_Num" runat="server" /></p>
<p>${A_ForumSetting,TimeSpan} <asp:DropDownList ID="TimeSpan" runat="server"><asp:ListItem Value="-12" Text="-12" /><asp:ListItem Value="-11" Text="-11" /><asp:ListItem Value="-10" Text="-10" /><asp:ListItem Value="-9" Text="-9" /><asp:ListItem Value="-8" Text="-8" /><asp:ListItem Value="-7" Text="-7" /><asp:ListItem Value="-6" Text="-6" /><asp:ListItem Value="-5" Text="-5" /><asp:ListItem Value="-4" Text="-4" /><asp:ListItem Value="-3" Text="-3" /><asp:ListItem Value="-2" Text="-2" /><asp:ListItem Value="-1" Text="-1" /><asp:ListItem Value="0" Text="0" /><asp:ListItem Value="1" Text="1" /><asp:ListItem Value="2" Text="2" /><asp:ListItem Value="3" Text="3" /><asp:ListItem Value="4" Text="4" /><asp:ListItem Value="5" Text="5" /><asp:ListItem Value="6" Text="6" /><asp:ListItem Value="7" Text="7" /><asp:ListItem Value="8" Text="8" /><asp:ListItem Value="9" Text="9" /><asp:ListItem Value="10" Text="10" /><asp:ListItem Value="11" Text="11" /><asp:ListItem Value="12" Text="12" /></asp:DropDownList></p>
<p>${A_ForumSetting,WM_Add} <asp:DropDownList ID="WM_Add" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,WM_Pic} <asp:TextBox ID="WM_Pic" runat="server" /></p>
<p>${A_ForumSetting,WM_Location} <asp:DropDownList ID="WM_Location" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,WM_Location_0}" /><asp:ListItem Value="1" Text="${A_ForumSetting,WM_Location_1}" /><asp:ListItem Value="2" Text="${A_ForumSetting,WM_Location_2}" /><asp:ListItem Value="3" Text="${A_ForumSetting,WM_Location_3}" /><asp:ListItem Value="4" Text="${A_ForumSetting,WM_Location_4}" /><asp:ListItem Value="5" Text="${A_ForumSetting,WM_Location_5}" /><asp:ListItem Value="6" Text="${A_ForumSetting,WM_Location_6}" /></asp:DropDownList></p>
<p>${A_ForumSetting,ShowIPLocation} <asp:DropDownList ID="ShowIPLocation" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,Reg_EmailActive} <asp:DropDownList ID="Reg_EmailActive" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,LostPass_EmailActive} <asp:DropDownList ID="LostPass_EmailActive" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,DownIMG_Down} <asp:DropDownList ID="DownIMG_Down" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,DownIMG_NoDomain} <asp:TextBox ID="DownIMG_NoDomain" runat="server" /></p>
<p>${A_ForumSetting,SqlDebug} <asp:DropDownList ID="SqlDebug" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,DownAtt_SpeedLimit} <asp:TextBox ID="DownAtt_SpeedLimit" runat="server" /></p>
<p>${A_ForumSetting,UserRegMail} <asp:DropDownList ID="UserRegMail" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,UserRegSms} <asp:DropDownList ID="UserRegSms" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,UserUpdateMail} <asp:DropDownList ID="UserUpdateMail" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,UserUpdateSms} <asp:DropDownList ID="UserUpdateSms" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,ReplyMail} <asp:DropDownList ID="ReplyMail" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,ReplySms} <asp:DropDownList ID="ReplySms" runat="server"><asp:ListItem Value="0" Text="${A_ForumSetting,No}" /><asp:ListItem Value="1" Text="${A_ForumSetting,Yes}" /></asp:DropDownList></p>
<p>${A_ForumSetting,Upload_Folder} <asp:TextBox ID="Upload_Folder" runat="server" /></p>
<p>${A_ForumSetting,Uploadface_Folder} <asp:TextBox ID="Uploadface_Folder" runat="server" /></p>
<p>${A_ForumSetting,Ext_Folder} <asp:TextBox ID="Ext_Folder" runat="server" /></p>
<p>${A_ForumSetting,Face_Folder} <asp:TextBox ID="Face_Folder" runat="server" /></p>
<p>${A_ForumSetting,INC_Folder} <asp:TextBox ID="INC_Folder" runat="server" /></p>
<p>${A_ForumSetting,PIC_Folder} <asp:TextBox ID="PIC_Folder" runat="server" /></p>
<p>${A_ForumSetting,Emot_Folder} <asp:TextBox ID="Emot_Folder" runat="server" /></p>
<p>${A_ForumSetting,Forum_AD_1} <asp:TextBox ID="Forum_AD_1" runat="server" /></p>
<p>${A_ForumSetting,Forum_AD_2} <asp:TextBox ID="Forum_AD_2" runat="server" /></p>
<p>${A_ForumSetting,Forum_AD_3} <asp:TextBox ID="Forum_AD_3" runat="server" /></p>
<p>${A_ForumSetting,Forum_AD_4} <asp:TextBox ID="Forum_AD_4" runat="server" /></p>
<p>${A_ForumSetting,Forum_AD_5} <asp:TextBox ID="Forum_AD_5" runat="server" /></p>
<p>${A_ForumSetting,Install_Date} <asp:TextBox ID="Install_Date" runat="server" /></p>
<p>${A_ForumSetting,Maxpost_Date} <asp:TextBox ID="Maxpost_Date" runat="server" /></p>
<p>${A_ForumSetting,Maxpost_Num} <asp:TextBox ID="Maxpost_Num" runat="server" /></p>
<p>${A_ForumSetting,Maxonline_Date} <asp:TextBox ID="Maxonline_Date" runat="server" /></p>
<p>${A_ForumSetting,Maxonline_Num} <asp:TextBox ID="Maxonline_Num" runat="server" /></p>
<p>${A_ForumSetting,Forum_PostNum} <asp:TextBox ID="Forum_PostNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_ThreadNum} <asp:TextBox ID="Forum_ThreadNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_UserNum} <asp:TextBox ID="Forum_UserNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_UploadNum} <asp:TextBox ID="Forum_UploadNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_TodayNum} <asp:TextBox ID="Forum_TodayNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_YesterdayNum} <asp:TextBox ID="Forum_YesterdayNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_NewUser} <asp:TextBox ID="Forum_NewUser" runat="server" /></p>
<p>${A_ForumSetting,Forum_FavNum} <asp:TextBox ID="Forum_FavNum" runat="server" /></p>
<p>${A_ForumSetting,Forum_TopNum} <asp:TextBox ID="Forum_TopNum" runat="server" /></p>
<p><asp:Button ID="Submit" runat="server" Text="${A_ForumSetting,Submit}" /></p>
</form>
