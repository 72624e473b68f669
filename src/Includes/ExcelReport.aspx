<%@ Page Language="C#" Inherits="Includes_ExcelReport" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>GRSalas - Exportar a Excel</title>
</head>
<body>
    <p>No hay ningún listado que exportar: haga una búsqueda y pulse Excel.</p>
</body>
</html>
