#!/bin/sh
# Builds and starts ZalviVia under Mono with its stand-ins (see README). Its working folder, with
# Log/ and the saved playlist, is run/; the web stand-in serves run/releases and run/content.
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build -c Release "$root/src/ZalviVia.csproj" >/dev/null
program="$root/src/bin/Release/net48"
mkdir -p "$root/run/releases" "$root/run/content" "$program/INI"
grep -qs SIGNAGE_DB_IP "$program/INI/config.ini" || printf '[Program_Setting]\nSIGNAGE_DB_IP=127.0.0.1\n' >> "$program/INI/config.ini"
if [ -z "$DISPLAY" ]; then
    Xvfb :98 -screen 0 1280x800x24 >/dev/null 2>&1 &
    export DISPLAY=:98
    sleep 1
fi
# Unless the caller names a proxy, the web stand-in is the internet (http_proxy=http://127.0.0.1:9 is none);
# Mono trusts its update server's certificate from the store it keeps in run/tls.
if [ -z "$http_proxy" ]; then
    export http_proxy=http://127.0.0.1:18765 XDG_CONFIG_HOME="$root/run/tls"
    python3 "$root/stubs/webserver.py" 18765 "$root/run/releases" "$root/run/content" "$root/run/tls" 2>/dev/null &
fi
# Mono runs under the name ZalviVia, so that Process.GetProcessesByName("ZalviVia") sees a running copy.
cp -u "$(readlink -f "$(command -v mono)")" "$root/run/ZalviVia"
cd "$root/run"
export MONO_IOMAP=all PATH="$root/stubs/bin:$PATH" LD_PRELOAD="$program/libttyioctl.so"
exec ./ZalviVia "$program/ZalviVia.exe" "$@"
