#!/usr/bin/env bash
# Starts the e-invoice integrators' stand-in (Mono, HTTPS on the address in einvoice-data.json). Its TLS
# certificate (self-signed for 127.0.0.1) is the one Mono's HttpListener takes for the port, and it is
# trusted in Mono's certificate store of this user, as a real server's is through its issuer; its subject
# names this checkout, so that other checkouts' trust entries stay.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
dir=$root/out/einvoice
pidfile=$root/out/einvoice.pid
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null && sleep 1
rm -rf "$dir" && mkdir -p "$dir"
dotnet build "$here/EInvoiceServices.csproj" -nologo -v q > "$root/out/einvoice-build.log" || { cat "$root/out/einvoice-build.log" >&2; exit 1; }

port=$(python3 -c "import json,sys,urllib.parse; print(urllib.parse.urlparse(json.load(open(sys.argv[1]))['Address']).port)" "$here/einvoice-data.json")
listener=$dir/config/.mono/httplistener
mkdir -p "$listener"
openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/key.pem" -out "$dir/cert.pem" -days 3650 \
  -subj "/CN=127.0.0.1/O=e-invoice integrators stand-in/OU=${root//\//:}" -addext "subjectAltName=IP:127.0.0.1" 2>/dev/null
openssl x509 -in "$dir/cert.pem" -outform DER -out "$listener/$port.cer"
openssl rsa -in "$dir/key.pem" -outform PVK -pvk-none -out "$listener/$port.pvk" 2>/dev/null
trust=$HOME/.config/.mono/new-certs/Trust
mkdir -p "$trust" && cp "$dir/cert.pem" "$trust/$(openssl x509 -hash -noout -in "$dir/cert.pem").0"

XDG_CONFIG_HOME=$dir/config nohup mono "$here/bin/Debug/net48/EInvoiceServices.exe" "$here/einvoice-data.json" > "$root/out/einvoice.log" 2>&1 &
echo $! > "$pidfile"
for _ in $(seq 60); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "e-invoice integrators' stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"), log out/einvoice.log)"; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.5
done
cat "$root/out/einvoice.log" >&2
exit 1
