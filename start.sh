#!/usr/bin/env bash
# Builds the Map Downloader and starts it against the stand-ins in stubs/: the sample map server
# on 127.0.0.1:${MAP_PORT:-2121}, and the game's install registered in Mono's registry (left out
# with NO_INSTALL=1).
set -e
cd "$(dirname "$0")"
port=${MAP_PORT:-2121}
dotnet build src -nologo -v q
work=$(mktemp -d)
bash stubs/map-server.sh "$work/maps" "$port" & server=$!
trap 'kill $server; rm -rf "$work"' EXIT
export MONO_REGISTRY_PATH=$work/registry
key=$MONO_REGISTRY_PATH/LocalMachine/software/westwood/renegade
[ -n "${NO_INSTALL:-}" ] || { mkdir -p "$key"; echo "<values><value name=\"InstallPath\" type=\"string\">$PWD/stubs/renegade/game.exe</value></values>" > "$key/values.xml"; }
exe=src/bin/Debug/net48/MapDownloader.exe
sed -i "s#<value>ftp://[^<]*</value>#<value>ftp://127.0.0.1:$port/</value>#" $exe.config
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
if [ -z "$DISPLAY" ]; then xvfb-run -a mono $exe; else mono $exe; fi
