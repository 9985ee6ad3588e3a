<%-- Stand-in: SharePoint's sign-out page. --%>
<%@ Page Language="C#" %>
<html><body><h1>Signed out</h1></body></html>
