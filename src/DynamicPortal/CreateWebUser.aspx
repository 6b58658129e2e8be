<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.DynamicPortal.CreateWebUser" %>
<html>
<body>
<form id="CreateWebUser" runat="server">
	User name: <asp:TextBox id="ebUserName" runat="server" /><br />
	Secret question: <asp:DropDownList id="ddbQuestion" runat="server"><asp:ListItem Value="NONE">(none)</asp:ListItem></asp:DropDownList><br />
	Answer: <asp:TextBox id="ebAnswer" runat="server" />
</form>
</body>
</html>
