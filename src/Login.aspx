<%@ Page Language="C#" Inherits="Login" Title="GRSalas - Acceso" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>GRSalas - Acceso</title>
    <link rel="stylesheet" href="Includes/Estilos.css" />
</head>
<body>
    <h2>GRSalas: gestión de reservas de salas</h2>
    <asp:Label ID="lblError" runat="server" CssClass="error" Visible="false" />
    <form method="post" action="Default.aspx">
        <p><label for="correo">Correo</label><br /><input type="text" id="correo" name="correo" /></p>
        <p><label for="passwd">Contraseña</label><br /><input type="password" id="passwd" name="passwd" /></p>
        <p><label for="Idioma">Idioma</label><br />
            <select id="Idioma" name="Idioma"><asp:Literal ID="litIdiomas" runat="server" /></select></p>
        <p><input type="submit" value="Entrar" /></p>
    </form>
</body>
</html>
