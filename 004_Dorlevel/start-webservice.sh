#!/usr/bin/env bash
# Lays out the e-invoice web service as IIS would host it (out/EFaturaWebService: EFaturaWebService.asmx,
# InternalService.svc, Web.config and bin/ with Dorlevel.dll and what it loads) and serves it on
# http://127.0.0.1:8085 through Debian's nginx (in IIS's place) and Mono's fastcgi-mono-server4 (ASP.NET);
# logs in out/efaturawebservice*.log. Needs a built 004 (./build.sh). Stop: kill $(cat out/efaturawebservice.pid).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/.." && pwd)
site=$root/out/EFaturaWebService
host=$root/out/efaturawebservice-host
pidfile=$root/out/efaturawebservice.pid
[ -f "$pidfile" ] && kill $(cat "$pidfile") 2>/dev/null && sleep 1
rm -rf "$site" "$host" && mkdir -p "$site/bin" "$host"
cp "$here"/src/Dorlevel/EFatura/WebService/{EFaturaWebService.asmx,InternalService.svc,Web.config} "$site/"
cp -r "$here"/bin/Debug/net48/. "$site/bin/"
cat > "$host/nginx.conf" <<CONF
daemon off;
pid $host/nginx.pid;
error_log $root/out/efaturawebservice-nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $host/body; fastcgi_temp_path $host/fastcgi; proxy_temp_path $host/proxy; uwsgi_temp_path $host/uwsgi; scgi_temp_path $host/scgi;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:8085;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9085;
    }
  }
}
CONF
cd "$site"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:9085 > "$root/out/efaturawebservice.log" 2>&1 &
echo $! > "$pidfile"
nohup nginx -c "$host/nginx.conf" -p "$host" > /dev/null 2>&1 &
echo $! >> "$pidfile"
for _ in $(seq 60); do
  curl -sf -o /dev/null "http://127.0.0.1:8085/EFaturaWebService.asmx?wsdl" && { echo "EFaturaWebService on http://127.0.0.1:8085/EFaturaWebService.asmx (pids $(cat "$pidfile" | tr '\n' ' '))"; exit 0; }
  sleep 1
done
cat "$root/out/efaturawebservice.log" >&2
exit 1
