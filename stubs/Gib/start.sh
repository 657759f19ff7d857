#!/usr/bin/env bash
# Starts the GİB stand-in (HTTPS address, SMTP port and routes in gib-data.json) with a fresh out/gib.
# Its TLS certificate (self-signed for 127.0.0.1) is trusted in Mono's certificate store of this user,
# as a real server's is through its issuer, so that the e-invoice library's client accepts it; its subject names
# this checkout, so that the stand-ins of other checkouts keep their own entry in that store.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
dir=$root/out/gib
pidfile=$root/out/gib.pid
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null && sleep 1
rm -rf "$dir" && mkdir -p "$dir"
dotnet build "$here/Gib.csproj" -nologo -v q > "$root/out/gib-build.log" || { cat "$root/out/gib-build.log" >&2; exit 1; }

openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/key.pem" -out "$dir/cert.pem" -days 3650 \
  -subj "/CN=127.0.0.1/O=GIB stand-in/OU=${root//\//_}" -addext "subjectAltName=IP:127.0.0.1" 2>/dev/null
trust=$HOME/.config/.mono/new-certs/Trust
mkdir -p "$trust" && cp "$dir/cert.pem" "$trust/$(openssl x509 -hash -noout -in "$dir/cert.pem").0"

nohup dotnet "$here/bin/Debug/net10.0/Gib.dll" "$here/gib-data.json" "$dir" > "$root/out/gib.log" 2>&1 &
echo $! > "$pidfile"
port=$(python3 -c "import json,sys,urllib.parse; print(urllib.parse.urlparse(json.load(open(sys.argv[1]))['Url']).port)" "$here/gib-data.json")
for _ in $(seq 60); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "GİB stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"), log out/gib.log)"; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.5
done
cat "$root/out/gib.log" >&2
exit 1
