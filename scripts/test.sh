#!/bin/bash
# Instala lo necesario, crea la base de datos, compila, arranca el sitio, pasa las pruebas y lo para.
set -e
cd "$(dirname "$0")/.."
bash scripts/db.sh
bash scripts/sitio.sh
trap 'bash scripts/sitio.sh stop' EXIT
dotnet test tests/GRSalas.Tests.csproj
