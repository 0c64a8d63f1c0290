#!/bin/sh
# Starts MariaDB, which stands in for SQL Server, on 127.0.0.1 (port $SUITE_DB_PORT, default 3406)
# with a data folder of its own (.db/ at the repository root) and lower-case table names, when it
# is not running already; then loads db/schema.sql, which makes the databases anew.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
PORT=${SUITE_DB_PORT:-3406}
DATA="$ROOT/.db/$PORT"
ping() { mariadb-admin --protocol=tcp -h127.0.0.1 -P"$PORT" -uroot ping >/dev/null 2>&1; }
if ! ping; then
    mkdir -p "$DATA"
    if [ ! -d "$DATA/data/mysql" ]; then
        mariadb-install-db --no-defaults --datadir="$DATA/data" --user="$(id -un)" >"$DATA/install.log" 2>&1
    fi
    mariadbd --no-defaults --datadir="$DATA/data" --port="$PORT" --bind-address=127.0.0.1 \
        --socket="$DATA/mariadb.sock" --pid-file="$DATA/mariadb.pid" --user="$(id -un)" \
        --skip-grant-tables --lower-case-table-names=1 --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
        >"$DATA/mariadb.log" 2>&1 &
    i=0
    until ping; do
        i=$((i + 1))
        if [ $i -gt 60 ]; then cat "$DATA/mariadb.log"; exit 1; fi
        sleep 1
    done
fi
mariadb --protocol=tcp -h127.0.0.1 -P"$PORT" -uroot < "$ROOT/db/schema.sql"
echo "MariaDB is running on 127.0.0.1:$PORT"
