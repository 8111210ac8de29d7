#!/usr/bin/env bash
# Builds, starts the game server stand-in, runs the host against it (arguments go to the host) and stops the server.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build host/Host.csproj -v:q -nologo -clp:NoSummary
dotnet build stubs/GameServer/GameServer.csproj -v:q -nologo -clp:NoSummary
port=$(shuf -i 20000-40000 -n 1)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > /dev/null &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for i in $(seq 1 50); do curl -s -o /dev/null "http://127.0.0.1:$port/" && break; sleep 0.2; done
GAME_SERVER_URL="http://127.0.0.1:$port" dotnet host/bin/Debug/net10.0/Host.dll "$@"
