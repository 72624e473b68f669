<%@ Page Language="C#" Inherits="Preferencia" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>Usuario</td><td><uc:RalsaraTexto ID="txtUsuario" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>País</td><td><asp:DropDownList ID="cboPais" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboPais_SelectedIndexChanged" /></td></tr>
        <tr><td>Edificio</td><td><asp:DropDownList ID="cboEdificio" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboEdificio_SelectedIndexChanged" /></td></tr>
        <tr><td>Sala</td><td><asp:DropDownList ID="cboSala" runat="server" /></td></tr>
        <tr><td>Zona horaria</td><td><asp:DropDownList ID="cboZonaHoraria" runat="server" /></td></tr>
        <tr><td>Idioma</td><td><asp:DropDownList ID="cboIdioma" runat="server" /></td></tr>
    </table>
</asp:Content>
