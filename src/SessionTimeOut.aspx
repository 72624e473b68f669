<%@ Page Language="C#" Inherits="SessionTimeOut" MasterPageFile="~/MasterPageEmpty.master" Title="GRSalas - Sesión caducada" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <h2>La sesión ha caducado</h2>
    <p>Su sesión ha terminado por inactividad o no existe. Vuelva a conectarse para continuar.</p>
    <asp:Button ID="btnConectar" runat="server" Text="Conectar" OnClick="btnConectar_Click" />
</asp:Content>
