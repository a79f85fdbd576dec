#!/usr/bin/env bash
# The start: builds, runs the server stand-in on 127.0.0.1:$PORT (its log in server.log) and the host
# pointed at it, reading commands from standard input; the server stops when the host ends.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
dotnet build Hill.sln -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$PORT" ${HIGHEST_ID:-10} > server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do curl -s "http://127.0.0.1:$PORT/v1/clock/" >/dev/null && break; sleep 0.1; done
SERVER_URL="http://127.0.0.1:$PORT/v1/" dotnet example/bin/Debug/net10.0/Hill.dll
