#!/bin/sh
# Builds and starts ZalviVia under Mono with its stand-ins (see README).
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build -c Release "$root/src/ZalviVia.csproj" >/dev/null
cd "$root/src/bin/Release/net48"
if [ -z "$DISPLAY" ]; then
    Xvfb :98 -screen 0 1280x800x24 >/dev/null 2>&1 &
    export DISPLAY=:98
    sleep 1
fi
export MONO_IOMAP=all PATH="$root/stubs/bin:$PATH"
exec mono ZalviVia.exe "$@"
