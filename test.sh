#!/usr/bin/env bash
# Builds everything, runs every test project under tests/ (net48 ones with Mono and the xunit console
# runner under Xvfb, net10.0 ones with dotnet test) and ends with one line: "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all TDSPORT=1433
./build.sh || { echo "0 passed, 1 failed"; exit 1; }
# The stand-ins the tests talk to, with fresh data; stopped when the tests end.
stubs/SqlServer/start.sh || { echo "0 passed, 1 failed"; exit 1; }
stubs/SsoService/start.sh || { echo "0 passed, 1 failed"; exit 1; }
stubs/PushNotification/start.sh || { echo "0 passed, 1 failed"; exit 1; }
stubs/Gib/start.sh || { echo "0 passed, 1 failed"; exit 1; }
004_Dorlevel/start-webservice.sh || { echo "0 passed, 1 failed"; exit 1; }
stubs/EInvoiceServices/start.sh || { echo "0 passed, 1 failed"; exit 1; }
# TalroVia's 64-bit helpers outlive the tests that started them.
trap 'kill $(cat out/sqlserver.pid) $(cat out/sso.pid) $(cat out/push.pid) $(cat out/gib.pid) $(cat out/efaturawebservice.pid) $(cat out/einvoice.pid) 2>/dev/null; pkill -f DorlevelRestService64.exe' EXIT

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
results=$(mktemp -d)
status=0

for project in tests/*/*.csproj; do
  name=$(basename "$project" .csproj)
  dir=$(dirname "$project")
  if grep -q '<TargetFramework>net48</TargetFramework>' "$project"; then
    xvfb-run -a mono "$runner" "$dir/bin/Debug/net48/$name.dll" -noshadow -xml "$results/$name.xml" || status=1
  else
    dotnet test "$project" --no-build -nologo --logger "trx;LogFileName=$results/$name.trx" || status=1
  fi
  ls "$results/$name".* >/dev/null 2>&1 || { echo "$name: no results"; status=1; }
done

python3 - "$results" "$status" <<'PY'
import glob, sys, xml.etree.ElementTree as ET
passed = failed = 0
for f in glob.glob(sys.argv[1] + "/*.xml"):
    for a in ET.parse(f).getroot().iter("assembly"):
        passed += int(a.get("passed")); failed += int(a.get("failed")) + int(a.get("errors", 0))
for f in glob.glob(sys.argv[1] + "/*.trx"):
    c = ET.parse(f).getroot().find(".//{*}Counters")
    passed += int(c.get("passed")); failed += int(c.get("failed")) + int(c.get("error"))
if sys.argv[2] != "0" and failed == 0:
    failed = 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
