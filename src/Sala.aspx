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
        <tr><td>Responsable</td><td><uc:RalsaraTexto ID="txtResponsable" runat="server" MaxLength="100" />
            <input type="button" value="..." title="Buscar persona" onclick="AbrirBuscarUsuario();" /></td></tr>
        <tr><td>Recursos</td><td><asp:CheckBoxList ID="cblTiposRecurso" runat="server" /></td></tr>
        <tr><td>Baja</td><td><asp:CheckBox ID="chkBaja" runat="server" /></td></tr>
    </table>
    <script type="text/javascript" src="javascript/jquery/jquery.min.js"></script>
    <script type="text/javascript" src="Includes/jquery.simplemodal.js"></script>
    <script type="text/javascript">
        // El buscador de personas se abre sobre la página; la persona elegida pasa a ser el responsable.
        function AbrirBuscarUsuario() {
            $.modal('<iframe src="BuscarUsuarioGesusu.aspx" style="width:100%;height:100%;border:0"></iframe>');
        }
        function ActualizaUsuario(nombre, email) {
            document.getElementById('<%= txtResponsable.ClientID %>_txt').value = email;
        }
    </script>
</asp:Content>
