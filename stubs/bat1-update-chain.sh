#!/usr/bin/env bash
# The BAT1 update chain by hand, on the stand-ins for the Windows hosts (after `dotnet build Syvilin.sln`):
#   stubs/bat1-update-chain.sh prepare   # stand-in Windows folder, updater setup, BAT1 packages 8.0.0 and 8.1.0, heartbeat.json
#   stubs/bat1-update-chain.sh serve &   # stand-in heartbeat/update server on 127.0.0.1:8765
#   stubs/bat1-update-chain.sh install   # msiexec stand-in installs 8.0.0 and runs the setup's custom action (016)
#   stubs/bat1-update-chain.sh publish   # puts 8.1.0 on the server
#   stubs/bat1-update-chain.sh gui       # starts the installed BAT1 program (xvfb-run -a without a display):
#                                        # Update page -> "Install the update" runs broker -> task -f -> updater
#   stubs/bat1-update-chain.sh state     # what the stand-ins recorded: tasks, msiexec, pnputil, installed version
# Everything lives in $DEMO (default /tmp/bat1-demo), with its own Mono registry; the program's common data folder
# is Mono's /usr/share/Syvilin/Bat1/V8 (heartbeat.json, downloaded updates, logs).
set -euo pipefail
M=$(cd "$(dirname "$0")/.." && pwd)
D=${DEMO:-/tmp/bat1-demo}
export MONO_IOMAP=all SYVILIN_STANDINS_DIR=$D/standins windir=$D/Windows MONO_REGISTRY_PATH=$D/registry
export SYVILIN_ONLINE_STORE=http://127.0.0.1:8765/v1/updates/
APP="$D/Program Files/Syvilin BAT1"
DATA=/usr/share/Syvilin/Bat1/V8

package() { # VERSION FILE: a Windows Installer stand-in package of the BAT1 program, the broker and the custom action
  python3 - "$1" "$2" "$M/038_SyvilinBat1Ui/bin/Debug" "$M/012_UpdateBroker/bin/Debug" "$M/016_InstallUtil/bin/Debug" <<'PY'
import os, sys, zipfile
version, out, *folders = sys.argv[1:]
with zipfile.ZipFile(out, 'w') as z:
    z.writestr('Property', 'ProductCode={B47A1C00-5E1D-4C1B-9A11-00000000BA71}\nProductName=Syvilin BAT1\n'
               'ProductVersion=%s\nManufacturer=Syvilin\n' % version)
    names = set()
    for folder in folders:
        for base, _, files in os.walk(folder):
            for name in files:
                rel = os.path.relpath(os.path.join(base, name), folder)
                if rel not in names:
                    names.add(rel)
                    z.write(os.path.join(base, name), rel)
PY
}

case "${1:-}" in
prepare)
  rm -rf "$D" "$DATA/Updates"
  mkdir -p "$windir/Sysnative" "$D/updates" "$D/later" "$DATA"
  cp "$M/stubs/PnPutil/bin/Debug/PnPutil.exe" "$windir/Sysnative/PnPutil.exe"
  mono "$M/stubs/Sfx/bin/Debug/Sfx.exe" pack "$M/005_SyvilinBat1Update/bin/Debug" "$D/updates/Syvilin.Bat1.Update.Setup.exe"
  package 8.0.0 "$D/bat1_8.0.0.msi"
  package 8.1.0 "$D/later/bat1_8.1.0.msi"
  echo '{"Heartbeat":{"Endpoints":[{"Type":"Heartbeat","Address":"http://127.0.0.1:8765/v1"}]}}' > "$DATA/heartbeat.json"
  ;;
serve) exec mono "$M/stubs/HeartbeatServer/bin/Debug/HeartbeatServer.exe" 8765 "$D/updates" ;;
install) mono "$M/stubs/Msiexec/bin/Debug/msiexec.exe" /i "$D/bat1_8.0.0.msi" "TARGETDIR=$APP" ;;
publish) cp "$D/later/bat1_8.1.0.msi" "$D/updates/" ;;
gui) cd "$APP" && exec mono Syvilin.Bat1.Ui.exe ;;
state)
  echo "== tasks ($SYVILIN_STANDINS_DIR/tasks.json)"
  grep -E '"(Name|Path|Arguments|Started|Error)"' "$SYVILIN_STANDINS_DIR/tasks.json" || true
  for log in msiexec pnputil; do echo "== $log.log"; cat "$SYVILIN_STANDINS_DIR/$log.log" 2>/dev/null || true; done
  echo "== installed"
  grep -rh -A1 -E 'name="(DisplayName|DisplayVersion|InstallLocation)"' "$MONO_REGISTRY_PATH" | grep -o '>[^<]*<' || true
  ;;
*) sed -n '2,12p' "$0"; exit 2 ;;
esac
