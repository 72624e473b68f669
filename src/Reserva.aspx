<%@ Page Language="C#" Inherits="Reserva" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<%@ Register Src="~/Includes/Controles/RalsaraNumerico.ascx" TagPrefix="uc" TagName="RalsaraNumerico" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>País</td><td><asp:DropDownList ID="cboPais" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboPais_SelectedIndexChanged" /></td></tr>
        <tr><td>Edificio</td><td><asp:DropDownList ID="cboEdificio" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboEdificio_SelectedIndexChanged" /></td></tr>
        <tr><td>Sala</td><td><asp:DropDownList ID="cboSala" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboSala_SelectedIndexChanged" /></td></tr>
        <tr><td>Fecha</td><td><uc:RalsaraTexto ID="txtFecha" runat="server" MaxLength="10" /></td></tr>
        <tr><td>Hora inicio</td><td><uc:RalsaraTexto ID="txtHoraInicio" runat="server" MaxLength="5" /></td></tr>
        <tr><td>Hora fin</td><td><uc:RalsaraTexto ID="txtHoraFin" runat="server" MaxLength="5" /></td></tr>
        <tr><td>Asunto</td><td><uc:RalsaraTexto ID="txtAsunto" runat="server" MaxLength="200" /></td></tr>
        <tr><td>Repeticiones</td><td><uc:RalsaraNumerico ID="txtRepeticiones" runat="server" /></td></tr>
        <tr><td>Recursos</td><td><asp:CheckBoxList ID="cblTiposRecurso" runat="server" /></td></tr>
    </table>
</asp:Content>
