#!/bin/bash
# Starts the program on this machine: the stand-in mixi.jp server (mixi_server.py) on
# 127.0.0.1, reached through http_proxy, and the stand-in cookie store (libwininet.so reads
# MIXI_COOKIES; cookies.txt holds the data file's session, so the program is logged in).
# Log out: MIXI_COOKIES=/dev/null bash stubs/start.sh
# stubs/ goes on PATH for the Internet Options applet's stand-in (inetcpl.cpl).
cd "$(dirname "$0")/.."
export PATH=$PWD/stubs:$PATH
PORT=${MIXI_PORT:-18080}
export MIXI_COOKIES=${MIXI_COOKIES:-$PWD/stubs/cookies.txt}
export http_proxy=http://127.0.0.1:$PORT/
python3 stubs/mixi_server.py "$PORT" stubs/mixi_data.json &
SERVER=$!
trap 'kill $SERVER' EXIT
mono src/bin/Debug/net48/mixibrowse.exe
