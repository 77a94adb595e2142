#!/usr/bin/env bash
# Starts the program: builds the site and the SQL Server stand-in, starts the stand-in on the schema,
# fastcgi-mono-server4 and nginx, and waits until the site answers on http://127.0.0.1:8080/.
# No arguments: serves until stopped (Ctrl-C). Arguments: runs them as a command, then stops all
# that it started and exits with the command's status.
set -eu
cd "$(dirname "$0")"
dotnet build src/MvcApplication1
dotnet build stubs/SqlServer
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll src/MvcApplication1/App_Data/Task.sql &
fastcgi-mono-server4 /applications=/:"$PWD/src/MvcApplication1" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c nginx.conf &
for i in $(seq 60); do
    curl -sf http://127.0.0.1:8080/DateHandle/SelectData.ashx >/dev/null && break
    [ "$i" -lt 60 ] || { echo "the site does not answer" >&2; exit 1; }
    sleep 2
done
echo "serving on http://127.0.0.1:8080/"
if [ $# -gt 0 ]; then "$@"; else wait; fi
