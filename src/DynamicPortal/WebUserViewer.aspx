<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.DynamicPortal.WebUserViewer" %>
<html>
<body>
<h1><%= HeaderTitle %></h1>
<form id="WebUserViewer" runat="server">
	User name: <asp:TextBox id="ebUserName" runat="server" /><br />
	Secret question: <asp:DropDownList id="ddbQuestion" runat="server"><asp:ListItem Value="NONE">(none)</asp:ListItem></asp:DropDownList><br />
	Answer: <asp:TextBox id="ebAnswer" runat="server" /><br />
	<table id="gWebUserLog" runat="server" />
</form>
</body>
</html>
