<%@ Page Language="C#" Inherits="Sala" MasterPageFile="~/MasterPage.master" %>
<%@ Register Src="~/Includes/Toolbar.ascx" TagPrefix="uc" TagName="Toolbar" %>
<%@ Register Src="~/Includes/Controles/RalsaraTexto.ascx" TagPrefix="uc" TagName="RalsaraTexto" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <uc:Toolbar ID="ToolbarEdicion" runat="server" />
    <table>
        <tr><td>Código</td><td><uc:RalsaraTexto ID="txtCodigo" runat="server" /></td></tr>
        <tr><td>Nombre</td><td><uc:RalsaraTexto ID="txtNombre" runat="server" MaxLength="100" /></td></tr>
        <tr><td>País</td><td><asp:DropDownList ID="cboPais" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboPais_SelectedIndexChanged" /></td></tr>
        <tr><td>Edificio</td><td><asp:DropDownList ID="cboEdificio" runat="server" /></td></tr>
        <tr><td>Tipo</td><td><asp:DropDownList ID="cboTipoSala" runat="server" /></td></tr>
        <tr><td>Vídeo</td><td><asp:CheckBox ID="chkVideo" runat="server" /></td></tr>
        <tr><td>Audiovisual</td><td><asp:CheckBox ID="chkAudiovisual" runat="server" /></td></tr>
        <tr><td>Responsable</td><td><uc:RalsaraTexto ID="txtResponsable" runat="server" MaxLength="100" /></td></tr>
        <tr><td>Recursos</td><td><asp:CheckBoxList ID="cblTiposRecurso" runat="server" /></td></tr>
        <tr><td>Baja</td><td><asp:CheckBox ID="chkBaja" runat="server" /></td></tr>
    </table>
</asp:Content>
