<%@ Control Language="C#" Inherits="Includes_Controles_RalsaraTexto" %>
<asp:TextBox ID="txt" runat="server" CssClass="texto" />
