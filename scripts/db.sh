#!/usr/bin/env bash
# Sourced by test.sh and start.sh: installs what is missing, starts (or reuses) a throwaway
# PostgreSQL 15 cluster on 127.0.0.1:$HIS_PGPORT, recreates database $HIS_DBNAME and loads the
# schema, DataAccess/db/schema.sql. Exports HIS_DB, the connection string the tests and the
# example read.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
HIS_PGPORT="${HIS_PGPORT:-55432}"
HIS_DBNAME="${HIS_DBNAME:-his}"
HIS_PGDATA="${HIS_PGDATA:-/tmp/his-pg-$HIS_PGPORT}"
PGBIN=/usr/lib/postgresql/15/bin

need=()
command -v mono >/dev/null || need+=(mono-devel)
[ -x "$PGBIN/initdb" ] || need+=(postgresql)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

asdb() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if ! asdb "$PGBIN/pg_ctl" -D "$HIS_PGDATA" status >/dev/null 2>&1; then
  rm -rf "$HIS_PGDATA"; mkdir -p "$HIS_PGDATA"
  [ "$(id -u)" = 0 ] && chown postgres "$HIS_PGDATA"
  asdb "$PGBIN/initdb" -D "$HIS_PGDATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >/dev/null
  asdb "$PGBIN/pg_ctl" -D "$HIS_PGDATA" -l "$HIS_PGDATA/log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $HIS_PGPORT -k $HIS_PGDATA -c fsync=off -c jit=off -c max_connections=300" start >/dev/null
fi
PSQL=(psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$HIS_PGPORT" -U postgres)
"${PSQL[@]}" -d postgres -c "DROP DATABASE IF EXISTS $HIS_DBNAME WITH (FORCE)" -c "CREATE DATABASE $HIS_DBNAME"
"${PSQL[@]}" -d "$HIS_DBNAME" -f "$ROOT/DataAccess/db/schema.sql" >/dev/null
export HIS_DB="Host=127.0.0.1;Port=$HIS_PGPORT;Username=postgres;Database=$HIS_DBNAME"
export MONO_IOMAP=all
