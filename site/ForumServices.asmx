<%@ WebService Language="C#" Class="ixdavan.ForumServices" %>
