#!/bin/bash
# Instala lo necesario, crea la base de datos, compila y pasa las pruebas: primero las de la capa de
# negocio; después, con la base de datos nueva y el sitio de nuevo en marcha, las de las páginas.
# Al final para el sitio.
set -e
cd "$(dirname "$0")/.."
bash scripts/db.sh
bash scripts/sitio.sh
trap 'bash scripts/sitio.sh stop' EXIT
dotnet test tests/GRSalas.Tests.csproj --filter "FullyQualifiedName~GRSalas.Tests.BC"
bash scripts/db.sh
bash scripts/sitio.sh
dotnet test tests/GRSalas.Tests.csproj --filter "FullyQualifiedName~GRSalas.Tests.Web"
