#!/usr/bin/env bash
# Stand-in for the map server: fills DIR with a few sample maps (random bytes) and serves it
# read-only to anonymous users over FTP on 127.0.0.1:PORT with Debian's python3-pyftpdlib.
# Usage: bash stubs/map-server.sh DIR PORT
set -e
dir=$1 port=$2
mkdir -p "$dir"
cd "$dir"
head -c 1572864 /dev/urandom > 'C&C_Field.mix'
head -c 786432 /dev/urandom > Islands.mix
/usr/bin/python3 - <<'PY'
import os, zipfile
with zipfile.ZipFile('MapPack.zip', 'w') as pack:
    pack.writestr('C&C_Canyon.mix', os.urandom(524288))
    pack.writestr('C&C_Walls.mix', os.urandom(262144))
    pack.writestr('readme.txt', 'Two sample maps.\n')
PY
head -c 4096 /dev/urandom > notes.txt
exec /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$port" -d "$dir"
