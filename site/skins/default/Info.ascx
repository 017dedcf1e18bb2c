<%@ Control Language="C#" %>
<asp:PlaceHolder ID="ErrOrInfo_Err" runat="server" Visible="false">
<div class="err">
<h2><asp:Literal ID="ErrOrInfo_Err_Title" runat="server" /></h2>
<ix:RepeaterPlus ID="ErrOrInfo_Err_Body" runat="server"><ItemTemplate><p><%# Eval("Msg") %></p></ItemTemplate></ix:RepeaterPlus>
</div>
</asp:PlaceHolder>
<asp:PlaceHolder ID="ErrOrInfo_Info" runat="server" Visible="false">
<div class="info">
<h2><asp:Literal ID="ErrOrInfo_Info_Title" runat="server" /></h2>
<ix:RepeaterPlus ID="ErrOrInfo_Info_Body" runat="server"><ItemTemplate><p><%# Eval("Msg") %></p></ItemTemplate></ix:RepeaterPlus>
</div>
</asp:PlaceHolder>
