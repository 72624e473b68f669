<%@ Page Language="C#" Inherits="Error" MasterPageFile="~/MasterPageEmpty.master" Title="GRSalas - Error" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder" runat="server">
    <h2><asp:Image ID="Image1" runat="server" ImageUrl="~/Includes/error.svg" AlternateText="Error" Width="24" Height="24" /> Se ha producido un error</h2>
    <p>La aplicación ha encontrado un error inesperado y se ha avisado a los administradores.</p>
    <pre><asp:Label ID="lblDescError" runat="server" /></pre>
    <p><a href="Default.aspx">Volver al inicio</a></p>
</asp:Content>
