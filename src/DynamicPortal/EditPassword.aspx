<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.DynamicPortal.EditPassword" %>
<html>
<body>
<form id="EditPassword" runat="server">
	New password: <asp:TextBox id="ebEditPassword" TextMode="Password" runat="server" /><br />
	Repeat it: <asp:TextBox id="ebEditPassword2" TextMode="Password" runat="server" />
</form>
</body>
</html>
