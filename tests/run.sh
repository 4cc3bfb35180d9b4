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
export MONO_IOMAP=all
mono xunit.console.exe ZalviVia.Tests.dll -parallel none -noshadow "$@"
