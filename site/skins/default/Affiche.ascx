<%@ Control Language="C#" %>
<ix:QueryTemplate runat="server" IsQueryHandler="true" Sql="SELECT Topic,Body,UserName,Adddate FROM torralin_Affiche WHERE AfficheID=@AfficheID" PQuery="@AfficheID$1${AfficheID}" Template="${skinpath}AfficheView.ascx" />
