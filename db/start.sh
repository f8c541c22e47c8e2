#!/bin/bash
# Starts the suite's private MariaDB server (run/db, 127.0.0.1, its own port), creates the databases of the
# ODBC DSNs "AUD Material" and "AUD System" and their user, loads AudConfig's material schema and writes
# run/odbc.ini. Source it (". db/start.sh") to keep ODBCINI, or run it and export what it prints.
# Running it again while the server runs keeps the server and its data.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RUN="$ROOT/run/db"
PORT="${AUD_DB_PORT:-33306}"
SOCK="$RUN/mysqld.sock"
mkdir -p "$RUN"
if ! mariadb-admin --no-defaults -uroot --socket="$SOCK" ping >/dev/null 2>&1; then
  if [ ! -d "$RUN/data/mysql" ]; then
    mariadb-install-db --no-defaults --user="$(id -un)" --datadir="$RUN/data" \
      --auth-root-authentication-method=socket >"$RUN/install.log" 2>&1 || { cat "$RUN/install.log"; return 1 2>/dev/null || exit 1; }
  fi
  setsid mariadbd --no-defaults --user="$(id -un)" --datadir="$RUN/data" --socket="$SOCK" --port="$PORT" \
    --bind-address=127.0.0.1 --lower-case-table-names=1 --pid-file="$RUN/mysqld.pid" \
    --log-error="$RUN/error.log" </dev/null >/dev/null 2>&1 &
  for i in $(seq 60); do
    mariadb-admin --no-defaults -uroot --socket="$SOCK" ping >/dev/null 2>&1 && break
    sleep 0.5
  done
fi
mariadb --no-defaults -uroot --socket="$SOCK" <<SQL || { return 1 2>/dev/null || exit 1; }
CREATE DATABASE IF NOT EXISTS aud_material;
CREATE DATABASE IF NOT EXISTS aud_system;
CREATE USER IF NOT EXISTS 'aud'@'127.0.0.1' IDENTIFIED BY 'aud';
GRANT ALL ON aud_material.* TO 'aud'@'127.0.0.1';
GRANT ALL ON aud_system.* TO 'aud'@'127.0.0.1';
-- A user without rights on the databases: a DSN that stores it is refused with SQLSTATE 42000.
CREATE USER IF NOT EXISTS 'norights'@'127.0.0.1' IDENTIFIED BY 'norights';
USE aud_material;
SOURCE $ROOT/003_AudConfig/db/aud_material.sql;
SQL
cat >"$ROOT/run/odbc.ini" <<INI
[AUD Material]
Driver=MariaDB Unicode
Server=127.0.0.1
Port=$PORT
Database=aud_material
User=aud
Password=aud
# Option 2: an UPDATE reports the rows it matched, as the catalog's data adapter expects.
Option=2

[AUD System]
Driver=MariaDB Unicode
Server=127.0.0.1
Port=$PORT
Database=aud_system
User=aud
Password=aud
INI
export ODBCINI="$ROOT/run/odbc.ini"
echo "export ODBCINI=$ODBCINI"
