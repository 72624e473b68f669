<%@ Page Language="C#" Inherits="Usuario" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>Código</td><td><uc:RalsaraTexto ID="txtCodigo" runat="server" /></td></tr>
        <tr><td>Nombre</td><td><uc:RalsaraTexto ID="txtNombre" runat="server" /></td></tr>
        <tr><td>Primer apellido</td><td><uc:RalsaraTexto ID="txtApellido1" runat="server" /></td></tr>
        <tr><td>Segundo apellido</td><td><uc:RalsaraTexto ID="txtApellido2" runat="server" /></td></tr>
        <tr><td>Correo electrónico</td><td><uc:RalsaraTexto ID="txtEmail" runat="server" /></td></tr>
        <tr><td>Activo</td><td><asp:CheckBox ID="chkActivo" runat="server" Checked="true" /></td></tr>
        <tr><td>Observaciones</td><td><uc:RalsaraTexto ID="txtObservaciones" runat="server" TextMode="MultiLine" /></td></tr>
    </table>
</asp:Content>
