#!/bin/sh
# Builds the program and its tests, then runs every test under Mono (Xvfb when no DISPLAY is set).
set -e
cd "$(dirname "$0")"
dotnet build -c Release ZalviVia.Tests.csproj
cd bin/Release/net48
if [ -z "$DISPLAY" ]; then
    Xvfb :97 -screen 0 1280x800x24 >/dev/null 2>&1 &
    trap 'kill $!' EXIT
    export DISPLAY=:97
    sleep 1
fi
# The web stand-in that the tests start listens here; the program reaches every host through it.
export MONO_IOMAP=all http_proxy=http://127.0.0.1:18766 PATH="$(cd ../../../.. && pwd)/stubs/bin:$PATH"
# The scanner stand-in's port opens only with the modem lines answered (stubs/ttyioctl.c).
LD_PRELOAD="$(cd ../../../.. && pwd)/src/bin/Release/net48/libttyioctl.so" mono xunit.console.exe ZalviVia.Tests.dll -parallel none -noshadow "$@"
