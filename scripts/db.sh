#!/bin/sh
# Starts Debian's PostgreSQL 15 (cluster "main") on 127.0.0.1:$PGPORT, creates role and
# database lorvavex and loads LorvaVex.DataLayer/Database/LorvaVex.sql. An existing database is
# kept, unless FRESH_DB=1 asks for it afresh. Runs as root.
set -eu
PGPORT="${PGPORT:-5432}"
export PGPORT
VER=15
CLUSTER=main
SQL="$(cd "$(dirname "$0")/.." && pwd)/LorvaVex.DataLayer/Database/LorvaVex.sql"

if ! command -v pg_ctlcluster >/dev/null 2>&1 || [ ! -x /usr/lib/postgresql/$VER/bin/postgres ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
[ -d /etc/postgresql/$VER/$CLUSTER ] || pg_createcluster $VER $CLUSTER >/dev/null

if [ "$(pg_conftool -s $VER $CLUSTER show port 2>/dev/null)" != "$PGPORT" ]; then
  pg_conftool $VER $CLUSTER set port "$PGPORT"
  pg_ctlcluster $VER $CLUSTER stop >/dev/null 2>&1 || true
fi
if ! pg_ctlcluster $VER $CLUSTER status >/dev/null 2>&1; then
  pg_ctlcluster $VER $CLUSTER start
fi
i=0
until su postgres -c "pg_isready -q -h 127.0.0.1 -p $PGPORT"; do
  i=$((i+1)); [ $i -lt 60 ] || { echo "PostgreSQL did not start" >&2; exit 1; }
  sleep 1
done

psu() { su postgres -c "PGOPTIONS=-cclient_min_messages=warning psql -q -v ON_ERROR_STOP=1 -p $PGPORT $*"; }
if [ "${FRESH_DB:-}" != 1 ] && su postgres -c "psql -p $PGPORT -lqt" | cut -d'|' -f1 | grep -qw lorvavex; then
  echo "PostgreSQL ready: database lorvavex on 127.0.0.1:$PGPORT (kept)"; exit 0
fi
psu "-d postgres" <<'SQL'
SELECT 'CREATE ROLE lorvavex LOGIN' WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'lorvavex')
\gexec
ALTER ROLE lorvavex LOGIN PASSWORD 'lorvavex';
DROP DATABASE IF EXISTS lorvavex WITH (FORCE);
CREATE DATABASE lorvavex OWNER lorvavex ENCODING 'UTF8' TEMPLATE template0;
SQL
PGOPTIONS=-cclient_min_messages=warning PGPASSWORD=lorvavex psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PGPORT" -U lorvavex -d lorvavex -f "$SQL" >/dev/null
echo "PostgreSQL ready: database lorvavex on 127.0.0.1:$PGPORT"
