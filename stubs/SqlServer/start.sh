#!/usr/bin/env bash
# Starts the SQL Server stand-in on 127.0.0.1 (port in settings.json) with a fresh data folder
# (out/sqlserver), loaded from the SQL files the parts ship: <part>/sql/<DATABASE>[.<more>].sql. It also
# registers FreeTDS under the ODBC driver name that 002's Python code asks for; as that connection string
# names no port, its callers export TDSPORT (FreeTDS's default port) with the stand-in's.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
mkdir -p "$root/out"
pidfile="$root/out/sqlserver.pid"
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null && sleep 1
rm -rf "$root/out/sqlserver"

dotnet build "$here/SqlServer.csproj" -nologo -v q > "$root/out/sqlserver-build.log" || { cat "$root/out/sqlserver-build.log" >&2; exit 1; }

if command -v odbcinst >/dev/null && ! odbcinst -q -d -n "SQL Server Native Client 11.0" >/dev/null 2>&1; then
  printf '[SQL Server Native Client 11.0]\nDescription=FreeTDS, for the SQL Server stand-in\nDriver=%s\n' "$(dpkg -L tdsodbc | grep '/libtdsodbc\.so$')" > "$root/out/odbcinst.tmpl"
  odbcinst -i -d -f "$root/out/odbcinst.tmpl" >/dev/null
fi

loads=()
for f in "$root"/[0-9][0-9][0-9]_*/sql/*.sql; do
  name=$(basename "$f" .sql)
  [ -e "$f" ] && loads+=(--load "${name%%.*}=$f")
done
nohup dotnet "$here/bin/Debug/net10.0/SqlServer.dll" --settings "$here/settings.json" "${loads[@]}" > "$root/out/sqlserver.log" 2>&1 &
echo $! > "$pidfile"
port=$(python3 -c "import json,sys; print(json.load(open(sys.argv[1]))['Port'])" "$here/settings.json")
for _ in $(seq 60); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "SQL Server stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"), log out/sqlserver.log)"; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.5
done
cat "$root/out/sqlserver.log" >&2
exit 1
