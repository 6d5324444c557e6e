#!/usr/bin/env bash
# Starts the backend stand-in and the host for one app (Piano, Guzheng or Drum); commands on standard input.
set -e
cd "$(dirname "$0")"
app="${1:-Piano}"
export APP_SERVER_URL="${APP_SERVER_URL:-http://127.0.0.1:5080/}"
dotnet build host -v q -nologo >/dev/null
dotnet build stubs/server -v q -nologo >/dev/null
dotnet stubs/server/bin/Debug/net10.0/AppServer.dll &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do curl -s "${APP_SERVER_URL}start" >/dev/null && break; sleep 0.2; done
dotnet host/bin/Debug/net10.0/Host.dll "$app"
