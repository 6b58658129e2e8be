<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.DynamicPortal.WebUserPopup" %>
<asp:CheckBox id="cbEffectiveOnly" Text="Effective only" Checked="true" runat="server" /><br />
<table id="gWebUsers" runat="server" />
