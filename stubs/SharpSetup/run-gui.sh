#!/usr/bin/env bash
# Runs the e-invoice installer wizard (008) in the SharpSetup stand-in host: run-gui.sh [NAME=value...]
# (installer properties, as msiexec takes them). Starts the SQL Server and SSO stand-ins when they aren't
# running, makes the SoftHSM2 token and offers its library (property PKCS11LIBRARY), lays out the IIS
# stand-in (its applicationHost.config under out/gui/Windows, the %windir% of this run) and writes the
# ERP's installation keys (Temelset: Software\Dorlevel\9.0 and its Ticari key) that the configuration
# step is pre-filled from. The window opens under Xvfb when there is no DISPLAY.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
export MONO_IOMAP=all
dotnet build "$here/Host/SetupHost.csproj" -nologo -v q >&2
(exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null || bash "$root/stubs/SqlServer/start.sh" >&2
(exec 3<>/dev/tcp/127.0.0.1/8733) 2>/dev/null || bash "$root/stubs/SsoService/start.sh" >&2
token=$(bash "$root/stubs/SoftHsm/make-token.sh")
export $(echo "$token" | grep ^SOFTHSM2_CONF=)
library=$(echo "$token" | sed -n 's/^LIBRARY=//p')
export windir=$root/out/gui/Windows
mkdir -p "$windir/System32/inetsrv/config"
cp "$here/applicationHost.config" "$windir/System32/inetsrv/config/"
csharp -e "var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\\Dorlevel\\9.0\");
k.SetValue(\"KokDizin\", \"$root/out/gui\"); if (k.GetValue(\"Sso\") == null) k.SetValue(\"Sso\", \"127.0.0.1:8733/SsoService\");
var t = k.CreateSubKey(\"Ticari\"); t.SetValue(\"VeriTabaniTipi\", \"MSSQL\"); t.SetValue(\"VeriTabaniSunucusu\", \"127.0.0.1\");
t.SetValue(\"VeriTabaniAdi\", \"DORLEVEL\"); t.SetValue(\"VeriTabaniKullanicisi\", \"sa\"); t.SetValue(\"VeriTabaniSifresi\", \"Dorlevel.2024\");
t.SetValue(\"ProgramDizini\", \"$root/out/gui\");" >/dev/null
cd "$root/out/gui"
run() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi; }
run mono "$here/Host/bin/Debug/net48/SetupHost.exe" "PKCS11LIBRARY=$library" "$@"
