<%@ Control Language="C#" Inherits="Includes_Toolbar" EnableViewState="false" %>
<div class="toolbar">
    <h2 class="titulo"><asp:Literal ID="litTitulo" runat="server" /></h2>
    <asp:Button ID="btnBuscar" runat="server" Text="Buscar" CommandName="Buscar_Click" OnClick="Pulsar" />
    <asp:Button ID="btnNuevo" runat="server" Text="Nuevo" CommandName="Nuevo_Click" OnClick="Pulsar" />
    <asp:Button ID="btnExcel" runat="server" Text="Excel" CommandName="Excel_Click" OnClick="Pulsar" />
    <asp:Button ID="btnGuardar" runat="server" Text="Guardar" CommandName="Guardar_Click" OnClick="Pulsar" />
    <asp:Button ID="BotonEliminar" runat="server" Text="Eliminar" CommandName="Eliminar_Click" OnClick="Pulsar" />
    <asp:LinkButton ID="LinkEliminar" runat="server" Text="Eliminar" CommandName="Eliminar_Click" OnClick="Pulsar" Visible="false" />
    <asp:Button ID="BotonReservar" runat="server" Text="Reservar" CommandName="Reservar_Click" OnClick="Pulsar" />
    <asp:LinkButton ID="LinkReservar" runat="server" Text="Reservar" CommandName="Reservar_Click" OnClick="Pulsar" Visible="false" />
    <asp:Button ID="btnSalir" runat="server" Text="Salir" CommandName="Salir_Click" OnClick="Pulsar" />
</div>
