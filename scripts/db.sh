#!/bin/bash
# Instala (si falta) y arranca PostgreSQL, y crea de nuevo la base de datos grsalas desde db/
# (con --conservar, solo si aún no existe).
# Idempotente; se ejecuta como root en Debian.
set -euo pipefail
export PGOPTIONS='-c client_min_messages=warning'
cd "$(dirname "$0")/.."

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi

version=$(ls /usr/lib/postgresql | sort -V | tail -1)
if ! pg_lsclusters -h | grep -q "^$version main"; then
    pg_createcluster "$version" main
fi
if pg_lsclusters -h | grep -q "^$version main .* down"; then
    pg_ctlcluster "$version" main start
fi
for i in $(seq 30); do
    pg_isready -q -h 127.0.0.1 -p 5432 && break
    sleep 1
done

como_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }

if [ "$(como_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'grsalas'")" != "1" ]; then
    como_postgres -c "CREATE ROLE grsalas LOGIN PASSWORD 'grsalas'"
fi
if [ "${1:-}" = "--conservar" ] && [ "$(como_postgres -c "SELECT 1 FROM pg_database WHERE datname = 'grsalas'")" = "1" ]; then
    exit 0
fi
como_postgres -c "DROP DATABASE IF EXISTS grsalas WITH (FORCE)"
como_postgres -c "CREATE DATABASE grsalas OWNER grsalas ENCODING 'UTF8' LC_COLLATE 'C.UTF-8' LC_CTYPE 'C.UTF-8' TEMPLATE template0"

export PGPASSWORD=grsalas
for fichero in db/schema.sql db/datos.sql; do
    psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U grsalas -d grsalas -f "$fichero" >/dev/null
done
echo "Base de datos grsalas lista"
