#!/usr/bin/env bash
# Starts what the program needs on this machine: PostgreSQL, Azurite (blob storage for the
# system images) and the mail stand-in, then the Server on http://127.0.0.1:5000.
# `./start.sh services` starts only the three services (as .ci/run does before the tests).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run

if ! ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
cluster=$(pg_lsclusters -h | head -n 1)
pg_ctlcluster $(echo "$cluster" | awk '{print $1, $2}') start 2>/dev/null || true
until pg_isready -h 127.0.0.1 -p 5432 -q; do sleep 1; done
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='systemmanagement'\"" | grep -q 1 ||
  su postgres -c "psql -qc \"CREATE ROLE systemmanagement LOGIN CREATEDB PASSWORD 'systemmanagement'\""
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='systemmanagement'\"" | grep -q 1 ||
  su postgres -c "createdb -O systemmanagement systemmanagement"

[ -x node_modules/.bin/azurite-blob ] || npm install --no-audit --no-fund
if ! (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null; then
  nohup node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location .run/azurite \
    --skipApiVersionCheck --silent > .run/azurite.log 2>&1 &
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/5025) 2>/dev/null; then
  dotnet build -v q stubs/SendGridMailSink
  nohup dotnet run --no-build --project stubs/SendGridMailSink -- --urls http://127.0.0.1:5025 \
    --MailFolder "$PWD/.run/mail" > .run/mail.log 2>&1 &
fi
for port in 10000 5025; do
  for _ in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 1; done
done

[ "${1:-}" = services ] && exit 0
exec dotnet run --project 007_SystemManagementServer/src
