#!/usr/bin/env bash
# Starts the push-notification stand-in on 127.0.0.1:5095 (TalroVia's PushNotificationServiceAddress),
# recording subscriptions and notifications to out/push-record.json.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
mkdir -p "$root/out"
pidfile="$root/out/push.pid"
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null && sleep 1
rm -f "$root/out/push-record.json"
dotnet build "$here/PushNotification.csproj" -nologo -v q > "$root/out/push-build.log" || { cat "$root/out/push-build.log" >&2; exit 1; }
nohup dotnet "$here/bin/Debug/net10.0/PushNotification.dll" http://127.0.0.1:5095/ "$root/out/push-record.json" > "$root/out/push.log" 2>&1 &
echo $! > "$pidfile"
for _ in $(seq 60); do
  (exec 3<>/dev/tcp/127.0.0.1/5095) 2>/dev/null && { echo "Push notification stand-in on 127.0.0.1:5095 (pid $(cat "$pidfile"), log out/push.log)"; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.5
done
cat "$root/out/push.log" >&2
exit 1
