#!/usr/bin/env bash
# Builds the solution and runs its tests. It first installs (from Debian's packages, when missing) and
# starts on 127.0.0.1 the servers that the provider tests need, and exports their connection strings.
set -euo pipefail
cd "$(dirname "$0")"

need() { dpkg -s "$1" >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "$1" >/dev/null; }; }

# PostgreSQL: its own cluster in /tmp, on 127.0.0.1:55432 only.
need postgresql
pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
# PostGIS gives the Postgres provider's tests a geometry column.
need "postgresql-$(basename "$(dirname "$pgbin")")-postgis-3"
pgdata=/tmp/evmedex-postgres
if [ ! -f "$pgdata/PG_VERSION" ]; then
  install -d -o postgres "$pgdata"
  su postgres -c "$pgbin/initdb -D $pgdata -A trust -U postgres" >/dev/null
fi
su postgres -c "$pgbin/pg_ctl -D $pgdata status" >/dev/null 2>&1 ||
  su postgres -c "$pgbin/pg_ctl -D $pgdata -l $pgdata/log -w -o \"-h 127.0.0.1 -p 55432 -k /tmp\" start" >/dev/null
pg() { psql -h 127.0.0.1 -p 55432 -U postgres -tAqc "$1"; }
[ "$(pg "SELECT 1 FROM pg_roles WHERE rolname = 'evmedex'")" = 1 ] || pg "CREATE ROLE evmedex LOGIN SUPERUSER PASSWORD 'evmedex'"
[ "$(pg "SELECT 1 FROM pg_database WHERE datname = 'evmedex'")" = 1 ] || pg "CREATE DATABASE evmedex OWNER evmedex"
psql -h 127.0.0.1 -p 55432 -U postgres -d evmedex -tAqc "SET client_min_messages = warning; CREATE EXTENSION IF NOT EXISTS postgis"
export EVMEDEX_POSTGRES="Host=127.0.0.1;Port=55432;Username=evmedex;Password=evmedex;Database=evmedex"

# MariaDB: its own data directory in /tmp, on 127.0.0.1:53306 only.
need mariadb-server
mydata=/tmp/evmedex-mariadb
if [ ! -d "$mydata/mysql" ]; then
  mariadb-install-db --user=mysql --datadir="$mydata" >/dev/null
fi
if ! mariadb-admin --socket="$mydata/sock" ping >/dev/null 2>&1; then
  (setsid mariadbd --user=mysql --datadir="$mydata" --socket="$mydata/sock" --bind-address=127.0.0.1 --port=53306 \
    --local-infile=1 >"$mydata.log" 2>&1 &)
  for _ in $(seq 60); do mariadb-admin --socket="$mydata/sock" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$mydata/sock" -uroot -e "CREATE DATABASE IF NOT EXISTS evmedex;
  CREATE USER IF NOT EXISTS 'evmedex'@'127.0.0.1' IDENTIFIED BY 'evmedex';
  GRANT ALL PRIVILEGES ON *.* TO 'evmedex'@'127.0.0.1' WITH GRANT OPTION;"
# The MySQL provider bulk-loads from client files (LOAD DATA LOCAL): the server has --local-infile=1, the client needs AllowLoadLocalInfile.
export EVMEDEX_MYSQL="Server=127.0.0.1;Port=53306;User ID=evmedex;Password=evmedex;Database=evmedex;SslMode=Disabled;AllowLoadLocalInfile=true"

# Evmedex.Vectors: OpenCV's native library needs GTK 3.
need libgtk-3-0

# Evmedex.Data.DB2: a DB2 session needs the client's native libraries, which its package copies into the output.
export LD_LIBRARY_PATH="$PWD/tests/Evmedex.Tests/bin/Debug/net10.0/clidriver/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"

dotnet build Evmedex.slnx
dotnet test Evmedex.slnx --no-build
dotnet run --project example --no-build
