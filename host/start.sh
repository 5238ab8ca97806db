#!/bin/bash
# The start command: builds the host and the server stand-in, runs the server stand-in in the
# background on MMAF_SERVER_PORT (default 5080), runs the game's start against it, then stops the
# server. Arguments go to the host (e.g. --seconds 20).
set -euo pipefail
cd "$(dirname "$0")/.."
export MMAF_SERVER_PORT="${MMAF_SERVER_PORT:-5080}"
export MMAF_HOST="127.0.0.1:$MMAF_SERVER_PORT"

dotnet build host/Host.csproj -nologo -v q "-clp:ErrorsOnly;NoSummary"
dotnet build stubs/GameServer -nologo -v q "-clp:ErrorsOnly;NoSummary"

dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$MMAF_SERVER_PORT" &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$MMAF_SERVER_PORT") 2>/dev/null && break
    sleep 0.2
done

dotnet host/bin/Debug/net10.0/Mmaf.Host.dll "$@"
