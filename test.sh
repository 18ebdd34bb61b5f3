#!/usr/bin/env bash
# Installs what is missing, starts MariaDB, RabbitMQ, the HTTP stand-in and the SMTP sink, loads
# db/ and stubs/db/ afresh, builds and runs the tests. `bash test.sh services` stops after the
# databases are loaded (example.sh uses it).
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
export MONO_IOMAP=all
export MONO_MESSAGING_PROVIDER=Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

# 1. Packages
PKGS="mono-devel libmono-system-messaging4.0-cil libmono-messaging-rabbitmq4.0-cil mariadb-server rabbitmq-server"
MISSING=""
for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || MISSING="$MISSING $p"; done
if [ -n "$MISSING" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $MISSING >/dev/null
fi

# 2. Services
if ! mysqladmin ping --silent >/dev/null 2>&1; then
  (service mariadb start || service mysql start) >/dev/null
  for i in $(seq 1 30); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
if ! rabbitmqctl status >/dev/null 2>&1; then
  service rabbitmq-server start >/dev/null 2>&1 || (rabbitmq-server -detached >/dev/null 2>&1 || true)
  for i in $(seq 1 60); do rabbitmqctl status >/dev/null 2>&1 && break; sleep 1; done
fi
# The HTTP stand-in keeps its cache in memory: restarted, each run starts with an empty one.
pkill -f stubs/services/server.js && sleep 0.5 || true
if [ -f stubs/services/server.js ] && ! (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; then
  nohup node stubs/services/server.js >/tmp/adminbl-services.log 2>&1 &
  for i in $(seq 1 60); do (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null && break; sleep 0.5; done
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  nohup python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >/tmp/adminbl-smtp.log 2>&1 &
  for i in $(seq 1 60); do (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && break; sleep 0.5; done
fi

# 3. Databases, loaded afresh
DBS="webadmin odinconfig pg odin odinfeed ocprofile"
{
  for d in $DBS; do echo "DROP DATABASE IF EXISTS $d; CREATE DATABASE $d;"; done
  echo "CREATE USER IF NOT EXISTS 'adminbl'@'localhost' IDENTIFIED BY 'adminbl';"
  echo "CREATE USER IF NOT EXISTS 'adminbl'@'127.0.0.1' IDENTIFIED BY 'adminbl';"
  for d in $DBS; do
    echo "GRANT ALL PRIVILEGES ON $d.* TO 'adminbl'@'localhost'; GRANT ALL PRIVILEGES ON $d.* TO 'adminbl'@'127.0.0.1';"
  done
  echo "GRANT SELECT ON mysql.proc TO 'adminbl'@'localhost'; GRANT SELECT ON mysql.proc TO 'adminbl'@'127.0.0.1'; FLUSH PRIVILEGES;"
} | mysql -uroot
for d in $DBS; do
  for f in db/$d/*.sql stubs/db/$d/*.sql; do
    [ -f "$f" ] && mysql -uroot "$d" < "$f"
  done
done
[ "${1:-}" = "services" ] && exit 0

# 4. Build and test
dotnet build tests/AdminBL.Tests -nologo -v q
dotnet test tests/AdminBL.Tests --no-build -nologo
