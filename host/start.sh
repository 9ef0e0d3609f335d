# Example that plays the engine player's part: builds the game, starts the server stand-in on a free local port, runs the host against it.
# Usage: bash host/start.sh   (then type commands, one a line; "quit" ends)
set -euo pipefail
cd "$(dirname "$0")/.."
for project in stubs/GameServer/GameServer.csproj host/Host.csproj; do
    log=$(dotnet build "$project" -nologo -v q 2>&1) || { echo "$log" >&2; exit 1; }
done
port=0
for try in $(seq 50); do
    p=$((20000 + RANDOM % 40000))
    if ! (exec 3<>"/dev/tcp/127.0.0.1/$p") 2>/dev/null; then port=$p; break; fi
done
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" >&2 &
server=$!
trap 'kill -TERM $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
    kill -0 $server 2>/dev/null || { echo "server stand-in did not start" >&2; exit 1; }
    sleep 0.2
done
GAME_SERVER_URL="http://127.0.0.1:$port/" dotnet host/bin/Debug/net10.0/Host.dll
