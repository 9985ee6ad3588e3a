<%-- Stand-in: the home page of a SharePoint site. --%>
<%@ Page Language="C#" %>
<html><body><h1>SharePoint site</h1></body></html>
