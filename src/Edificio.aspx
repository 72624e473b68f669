<%@ Page Language="C#" Inherits="Edificio" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<%@ Register Src="~/Includes/Controles/RalsaraNumerico.ascx" TagPrefix="uc" TagName="RalsaraNumerico" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>Código</td><td><uc:RalsaraTexto ID="txtCodigo" runat="server" /></td></tr>
        <tr><td>Nombre</td><td><uc:RalsaraTexto ID="txtNombre" runat="server" MaxLength="100" /></td></tr>
        <tr><td>Dirección</td><td><uc:RalsaraTexto ID="txtDireccion" runat="server" MaxLength="200" /></td></tr>
        <tr><td>País</td><td><asp:DropDownList ID="cboPais" runat="server" /></td></tr>
        <tr><td>Zona horaria</td><td><asp:DropDownList ID="cboZonaHoraria" runat="server" /></td></tr>
        <tr><td>Días de repetición</td><td><uc:RalsaraNumerico ID="txtRepeticionDias" runat="server" /></td></tr>
        <tr><td>Veces de repetición</td><td><uc:RalsaraNumerico ID="txtRepeticionVeces" runat="server" /></td></tr>
        <tr><td>Baja</td><td><asp:CheckBox ID="chkBaja" runat="server" /></td></tr>
    </table>
</asp:Content>
