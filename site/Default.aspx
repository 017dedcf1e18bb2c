<%@ Page Language="C#" Inherits="ixdavan.UI_Page" %>
