#!/usr/bin/env bash
# Builds and runs the host (arguments go to it) against the server that GAME_SERVER_URL names or, when it is unset, a game server stand-in that it starts and stops.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build host/Host.csproj -v:q -nologo -clp:NoSummary
dotnet build stubs/GameServer/GameServer.csproj -v:q -nologo -clp:NoSummary
if [ -n "${GAME_SERVER_URL:-}" ]; then dotnet host/bin/Debug/net10.0/Host.dll "$@"; exit; fi
# A new server stand-in knows no session: the host starts as on a new device.
rm -f "${TMPDIR:-/tmp}/unity-standin-persistent/PlayerPrefs.txt"
port=$(shuf -i 20000-32000 -n 1)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > /dev/null &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for i in $(seq 1 50); do curl -s -o /dev/null "http://127.0.0.1:$port/" && break; sleep 0.2; done
GAME_SERVER_URL="http://127.0.0.1:$port" dotnet host/bin/Debug/net10.0/Host.dll "$@"
