<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.DynamicPortal.WebUserLookup" %>
<asp:CheckBox id="cbActive" Text="Active only" Checked="true" runat="server" /><br />
<table id="UsersList" runat="server" />
