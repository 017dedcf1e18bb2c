<%@ Control Language="C#" Inherits="ixdavan.Admin.A_FileManager" %>
<form runat="server" enctype="multipart/form-data">
<div class="admin">
<p>当前目录：<span id="dirnow"></span> <input type="text" id="dirnowvar" name="dirnowvar" value="<%= HttpUtility.HtmlAttributeEncode(Request["dirnowvar"]) %>" /></p>
<p>当前文件：<span id="filenow"></span> <input type="text" id="filenowvar" name="filenowvar" value="<%= HttpUtility.HtmlAttributeEncode(Request["filenowvar"]) %>" /></p>
<p>新目录：<asp:TextBox ID="Tool_Dir" runat="server" /> <asp:Button ID="Tool_CreateDir" runat="server" Text="创建目录" /> <asp:Button ID="Tool_DeleteDir" runat="server" Text="删除当前目录" /></p>
<p>新文件：<asp:TextBox ID="Tool_NewFile" runat="server" /> <asp:Button ID="Tool_CreateFile" runat="server" Text="创建文件" /></p>
<p>上传到当前目录：<input type="file" id="Tool_UpFile" runat="server" /> <asp:Button ID="Tool_UploadFile" runat="server" Text="上传文件" /></p>
<p><asp:Button ID="Tool_DeleteFile" runat="server" Text="删除当前文件" /> <asp:Button ID="Tool_BackupFile" runat="server" Text="备份当前文件" /></p>
</div>
</form>
<script type="text/javascript">
<!--
function joberror(job) { alert('操作失败' + (job ? '：' + job : '')); }
function jobfinish(dir) { }
//-->
</script>
