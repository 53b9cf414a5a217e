#!/usr/bin/env bash
# Starts, on 127.0.0.1: MariaDB (port 3306) with the schema, the bank gateway stand-in (8091), the
# service under fastcgi-mono-server4 (9000) and nginx in front of it (8080). Runtime files go to $RUN.
set -euo pipefail
cd "$(dirname "$0")"
RUN=${RUN:-/tmp/zaltetec}
mkdir -p "$RUN"
dotnet build src/ZALTETEC
dotnet build stubs/BankGateway

[ -d "$RUN/db" ] || mariadb-install-db --user=root --datadir="$RUN/db" > "$RUN/mariadb-install.log"
mariadbd --user=root --datadir="$RUN/db" --bind-address=127.0.0.1 --port=3306 --socket="$RUN/mariadb.sock" \
    --pid-file="$RUN/mariadb.pid" > "$RUN/mariadb.log" 2>&1 &
until mariadb --socket="$RUN/mariadb.sock" -e 'SELECT 1' > /dev/null 2>&1; do sleep 1; done
mariadb --socket="$RUN/mariadb.sock" < src/ZALTETEC/schema.sql
mariadb --socket="$RUN/mariadb.sock" -e "CREATE USER IF NOT EXISTS zaltetec@localhost IDENTIFIED BY 'zaltetec';
    GRANT ALL ON zaltetec.* TO zaltetec@localhost;"

nohup dotnet stubs/BankGateway/bin/Debug/net10.0/BankGateway.dll --urls http://127.0.0.1:8091 > "$RUN/gateway.log" 2>&1 &
nohup fastcgi-mono-server4 /applications=/:"$PWD/src/ZALTETEC" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
sed "s|@SITE@|$PWD/src/ZALTETEC|" nginx.conf > "$RUN/nginx.conf"
nginx -p "$RUN" -c "$RUN/nginx.conf"
until curl -sf -o /dev/null http://127.0.0.1:8080/Service1.svc; do sleep 1; done
echo "Service: http://127.0.0.1:8080/Service1.svc"
