#!/usr/bin/env bash
# Runs AlvoDex (001) in the host stand-in: run-alvodex.sh tiger|dorlevel [PORT]. Lays the plug-in out
# as the host ERP client does (out/AlvoDex/Plugins/AlvoDex, LogoUserForm.xml two folders above it),
# starts the collection API stand-in on 127.0.0.1:PORT (default 5381; what it receives goes to
# out/AlvoDex/collection-api.jsonl) and the SQL Server stand-in when it isn't running, then sends the
# plug-in each line of standard input as a request and prints its answers.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
export MONO_IOMAP=all
erp=${1:-tiger}
port=${2:-5381}
dotnet build "$root/001_AlvoDex/AlvoDex.csproj" -nologo -v q >&2
dotnet build "$root/stubs/CollectionApi/CollectionApi.csproj" -nologo -v q >&2
out="$root/out/AlvoDex"
plugin="$out/Plugins/AlvoDex"
mkdir -p "$plugin"
cp -r "$root/001_AlvoDex/bin/Debug/net48/." "$plugin/"
cp "$here/LogoUserForm.xml" "$out/"
echo "<appSettings><add key=\"ServiceUrl\" value=\"http://127.0.0.1:$port/etahsilatapi/api/v1\" /></appSettings>" > "$plugin/appSettings.xml"
(exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null || bash "$root/stubs/SqlServer/start.sh" >&2
mono "$root/stubs/CollectionApi/bin/Debug/net48/CollectionApi.exe" "$port" "$out/collection-api.jsonl" >&2 &
api=$!
trap 'kill $api' EXIT
sleep 1
mono "$plugin/LogoPluginHost.exe" "$plugin/AlvoDex.dll" AlvoDex.AppInit "$plugin/$erp.json"
