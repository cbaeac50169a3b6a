#!/usr/bin/env bash
# Starts the server stand-in on 127.0.0.1, runs the game's start against it, then stops the server.
# Usage: bash example/run.sh [frames] [--tap]
set -euo pipefail
cd "$(dirname "$0")/.."
export CARDDEFENSE_SERVER_PORT="${CARDDEFENSE_SERVER_PORT:-18080}"
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >/dev/null
dotnet build -v q -nologo example/Example.csproj >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$CARDDEFENSE_SERVER_PORT" &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll "$@"
