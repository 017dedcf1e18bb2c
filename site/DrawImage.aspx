<%@ Page Language="C#" Inherits="ixdavan.DrawImage" %>
