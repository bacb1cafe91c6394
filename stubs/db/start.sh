#!/bin/bash
# Database stand-in: starts a PostgreSQL cluster of its own on 127.0.0.1:54329 (the port that the
# shipped DraneRioSetting/SYVORIA_HTML_SETTING.ini names; DRANERIO_PGPORT and DRANERIO_PGDATA
# change port and data folder), creates the database and role of
# ComDef.CNST_CONNECTION_STRING and loads, afresh on every run, the schema (schema*.sql: tables
# and the functions that stand for the stored procedures) and the sample meet (sample.sql).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
DATA=${DRANERIO_PGDATA:-/tmp/dranerio-pgdata}
PORT=${DRANERIO_PGPORT:-54329}
# Database, role and password as ComDef.CNST_CONNECTION_STRING names them.
conn=$(grep -o 'CNST_CONNECTION_STRING = "[^"]*"' "$here/../../src/Module/ComDef.cs")
part() { sed -n "s/.*$1=\([^;\"]*\).*/\1/p" <<<"$conn"; }
DB=$(part "Initial Catalog"); ROLE=$(part "User ID"); PASSWORD=$(part "Password")

# initdb and the server refuse root: they run as the postgres user.
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if ! as_pg "$PGBIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1; then
    if [ ! -f "$DATA/PG_VERSION" ]; then
        mkdir -p "$DATA"
        [ "$(id -u)" = 0 ] && chown postgres "$DATA"
        as_pg "$PGBIN/initdb" -D "$DATA" -U postgres -E UTF8 --no-locale \
            --auth-local=trust --auth-host=scram-sha-256 >/dev/null
    fi
    as_pg "$PGBIN/pg_ctl" -D "$DATA" -l "$DATA/server.log" -w \
        -o "-c listen_addresses=127.0.0.1 -c port=$PORT -c unix_socket_directories=$DATA" start >/dev/null
fi

psql() { PGOPTIONS="-c client_min_messages=warning" command psql -h "$DATA" -p "$PORT" -v ON_ERROR_STOP=1 -q "$@"; }
psql -U postgres -d postgres <<SQL
DROP DATABASE IF EXISTS "$DB" WITH (FORCE);
DROP ROLE IF EXISTS "$ROLE";
CREATE ROLE "$ROLE" LOGIN PASSWORD '$PASSWORD';
CREATE DATABASE "$DB" OWNER "$ROLE" ENCODING 'UTF8';
SQL
for f in "$here"/schema*.sql "$here"/sample.sql; do
    psql -U "$ROLE" -d "$DB" -f "$f"
done
echo "database stand-in ready on 127.0.0.1:$PORT"
