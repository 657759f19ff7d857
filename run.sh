#!/usr/bin/env bash
# Starts one program of the suite: ./run.sh <name>. Programs are laid out under out/ as the installer
# lays them out (ServiceSettings beside TalroVia); without a DISPLAY the window opens under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
gui() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi; }

case "${1:-}" in
  ServiceSettings)
    dotnet build 009_ServiceSettings/ServiceSettings.csproj -nologo -v q >&2
    mkdir -p out/ServiceSettings out/TalroVia
    cp -r 009_ServiceSettings/bin/Debug/net48/. out/ServiceSettings/
    [ -f out/TalroVia/appsettings.json ] || cp 012_TalroVia/appsettings.json out/TalroVia/
    cd out/ServiceSettings && gui mono ServiceSettings.exe
    ;;
  TalroVia)
    dotnet build 012_TalroVia/TalroVia.csproj -nologo -v q >&2
    dotnet build stubs/RestService64/RestService64.csproj -nologo -v q >&2
    (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null || stubs/SqlServer/start.sh >&2
    (exec 3<>/dev/tcp/127.0.0.1/8733) 2>/dev/null || stubs/SsoService/start.sh >&2
    (exec 3<>/dev/tcp/127.0.0.1/5095) 2>/dev/null || stubs/PushNotification/start.sh >&2
    # The install folder: KokDizin (../Dorlevel from TalroVia's folder) holds the 64-bit helper
    # and the notification PDFs the ERP writes.
    mkdir -p out/TalroVia out/Dorlevel/Servis/x64 out/Dorlevel/Temelset/MobilBildirim
    cp -r stubs/RestService64/bin/Debug/net10.0/. out/Dorlevel/Servis/x64/
    cp 012_TalroVia/sql/MobilBildirim/*.pdf out/Dorlevel/Temelset/MobilBildirim/
    [ -f out/TalroVia/appsettings.json ] && cp out/TalroVia/appsettings.json out/appsettings.kept
    cp -r 012_TalroVia/bin/Debug/net10.0/. out/TalroVia/
    [ -f out/appsettings.kept ] && mv out/appsettings.kept out/TalroVia/appsettings.json
    cd out/TalroVia && exec dotnet TalroVia.dll
    ;;
  EFaturaDbConsole)
    dotnet build 010_DorlevelEFaturaDataObjects/src/EFaturaDbConsole/EFaturaDbConsole.csproj -nologo -v q >&2
    shift; mono 010_DorlevelEFaturaDataObjects/src/EFaturaDbConsole/bin/Debug/net48/EFaturaDbConsole.exe "$@"
    ;;
  EFaturaConsole)
    dotnet build 011_EFaturaConsole/EFaturaConsole.csproj -nologo -v q >&2
    export $(bash stubs/SoftHsm/make-token.sh | grep ^SOFTHSM2_CONF=)
    shift; mono 011_EFaturaConsole/bin/Debug/net48/EFaturaConsole.exe "$@"
    ;;
  EFaturaWebService)
    dotnet build 004_Dorlevel/Dorlevel.csproj -nologo -v q >&2
    (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null || stubs/SqlServer/start.sh >&2
    (exec 3<>/dev/tcp/127.0.0.1/8446) 2>/dev/null || stubs/Gib/start.sh >&2
    exec 004_Dorlevel/start-webservice.sh
    ;;
  EFaturaExample)
    ./run.sh EFaturaWebService >&2
    dotnet build 004_Dorlevel/example/Example.csproj -nologo -v q >&2
    token=$(bash stubs/SoftHsm/make-token.sh); export $(echo "$token" | grep ^SOFTHSM2_CONF=)
    mono 004_Dorlevel/example/bin/Debug/net48/Example.exe tests/EFaturaConsole.Tests/Data/invoice.xml tests/EFaturaConsole.Tests/Data/invoice.xslt \
      urn:mail:defaultpk@dorleveltest.example "$(echo "$token" | sed -n 's/^LIBRARY=//p')" "$(echo "$token" | sed -n 's/^PIN=//p')"
    ;;
  MelvoVio)
    dotnet build 002_MelvoVio/MelvoVio.csproj -nologo -v q >&2
    (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null || stubs/SqlServer/start.sh >&2
    (exec 3<>/dev/tcp/127.0.0.1/8733) 2>/dev/null || stubs/SsoService/start.sh >&2
    mkdir -p out/MelvoVio && cp -r 002_MelvoVio/bin/Debug/net48/. out/MelvoVio/
    export TDSPORT=1433
    # A stop by Environment.Exit (the licence refusal) leaves mono-service's lock behind; clear it as the service manager would.
    cd out/MelvoVio && rm -f MelvoVio.lock && exec mono-service --no-daemon -l:MelvoVio.lock MelvoVio.exe
    ;;
  AlvoDex)
    shift; exec stubs/LogoPluginHost/run-alvodex.sh "$@"
    ;;
  Gui)
    shift; exec stubs/SharpSetup/run-gui.sh "$@"
    ;;
  *)
    echo "usage: ./run.sh TalroVia | ServiceSettings | EFaturaDbConsole <verb> <args...> | EFaturaConsole <verb> <args...> | EFaturaWebService | EFaturaExample | MelvoVio | AlvoDex tiger|dorlevel [port] | Gui [NAME=value...]"; exit 2
    ;;
esac
