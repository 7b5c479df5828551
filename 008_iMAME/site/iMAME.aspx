<%@ Page Language="C#" AutoEventWireup="false" Inherits="iMAME.iMAME" %><% if (lblDiagnostics.Text.Length > 0) { %>
<html><body><asp:Label id="lblDiagnostics" runat="server" /></body></html>
<% } %>