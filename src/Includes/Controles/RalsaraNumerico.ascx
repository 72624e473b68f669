<%@ Control Language="C#" Inherits="Includes_Controles_RalsaraNumerico" %>
<asp:TextBox ID="txt" runat="server" CssClass="numero" />
