#!/usr/bin/env bash
# Stand-in for the site's SQL Server: MariaDB on 127.0.0.1:3306 with sql_mode=MSSQL.
# Usage: stubs/sqlserver.sh [database]
# Starts the server unless it answers, makes the login MS_DB_USER / MS_DB_PASSWORD (default
# msuser / msexport) and, given a database name that does not exist yet, creates it with
# src/schema.sql. Safe to run twice.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
user=${MS_DB_USER:-msuser}
password=${MS_DB_PASSWORD:-msexport}

if ! command -v mariadbd >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql /run/mysqld
  setsid mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 --sql-mode=MSSQL \
    > /tmp/mariadbd.log 2>&1 < /dev/null &
  for i in $(seq 60); do
    mariadb-admin ping >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb-admin ping >/dev/null 2>&1 || { cat /tmp/mariadbd.log; exit 1; }
fi

# Debian's anonymous users shadow a login made only for '%', so it is made for 'localhost' too.
mariadb -uroot <<SQL
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$password';
CREATE USER IF NOT EXISTS '$user'@'%' IDENTIFIED BY '$password';
GRANT ALL PRIVILEGES ON *.* TO '$user'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO '$user'@'%';
SQL

if [ -n "${1:-}" ] && ! mariadb -uroot -e "USE \`$1\`" 2>/dev/null; then
  mariadb -uroot -e "CREATE DATABASE \`$1\`"
  mariadb -uroot "$1" < "$here/../src/schema.sql"
fi
