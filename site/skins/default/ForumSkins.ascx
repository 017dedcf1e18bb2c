<%@ Control Language="C#" %>
<div class="skins">
皮肤：<ix:RepeaterPlus ID="ForumSkin" runat="server"><ItemTemplate><a href="?Skin=<%# Eval("Name") %>"<%# (int)Eval("IsNow") == 1 ? " class=\"now\"" : "" %>><%# Eval("Info") %></a> </ItemTemplate></ix:RepeaterPlus>
配色：<ix:RepeaterPlus ID="ForumSkinCSS" runat="server"><ItemTemplate><a href="?CSS=<%# Eval("Name") %>"<%# (int)Eval("IsNow") == 1 ? " class=\"now\"" : "" %>><%# Eval("Info") %></a> </ItemTemplate></ix:RepeaterPlus>
</div>
