#!/usr/bin/env bash
# Starts the SSO stand-in (Mono, net.tcp on the address in sso-data.json) and writes the registry
# value the .NET Framework clients read for it (Mono's registry: Software\Dorlevel\9.0, value Sso).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
mkdir -p "$root/out"
pidfile="$root/out/sso.pid"
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null && sleep 1
dotnet build "$here/SsoService.csproj" -nologo -v q > "$root/out/sso-build.log" || { cat "$root/out/sso-build.log" >&2; exit 1; }
nohup mono "$here/bin/Debug/net48/SsoService.exe" "$here/sso-data.json" > "$root/out/sso.log" 2>&1 &
echo $! > "$pidfile"
address=$(python3 -c "import json,sys; print(json.load(open(sys.argv[1]))['Address'])" "$here/sso-data.json")
hostport=${address#net.tcp://}; hostport=${hostport%%/*}
csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\\Dorlevel\\9.0\").SetValue(\"Sso\", \"${address#net.tcp://}\");" >/dev/null
for _ in $(seq 60); do
  (exec 3<>"/dev/tcp/${hostport%:*}/${hostport#*:}") 2>/dev/null && { echo "SSO stand-in on $address (pid $(cat "$pidfile"), log out/sso.log)"; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.5
done
cat "$root/out/sso.log" >&2
exit 1
