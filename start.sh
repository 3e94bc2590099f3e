#!/usr/bin/env bash
# Starts the stand-in game server in the background, waits until it listens, runs the game with
# the console on standard input, and stops the server when the game quits.
# Server console: append a command line to .server/console (e.g. echo 'notice hello' >> .server/console);
# its output goes to .server/log.
set -u
cd "$(dirname "$0")"
dotnet build Game.sln -c Release -v q -nologo >/tmp/game-build.log 2>&1 || { cat /tmp/game-build.log; exit 1; }
mkdir -p .server
: > .server/console
tail -n +1 -f .server/console | dotnet stubs/GameServer/bin/Release/net10.0/GameServer.dll "$@" > .server/log 2>&1 &
server=$!
trap 'pkill -P $$ tail 2>/dev/null; kill $server 2>/dev/null' EXIT
for _ in $(seq 1 100); do
  grep -q '\[server\] ready' .server/log 2>/dev/null && break
  kill -0 $server 2>/dev/null || { cat .server/log; exit 1; }
  sleep 0.1
done
dotnet example/bin/Release/net10.0/Example.dll
