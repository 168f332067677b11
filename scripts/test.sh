#!/bin/bash
# Installs what is missing, builds, and runs the tests under Xvfb.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
bash "$ROOT/scripts/setup.sh"
export MONO_IOMAP=all
# The serial shim lets the loop-back test open a pseudo-terminal as a serial port.
gcc -shared -fPIC -O2 -o "$ROOT/stubs/serial/libptyserial.so" "$ROOT/stubs/serial/ptyserial.c" -ldl
export LD_PRELOAD="$ROOT/stubs/serial/libptyserial.so"
dotnet build "$ROOT/src/KeepAlive/KeepAlive.csproj"
set -o pipefail
xvfb-run -a dotnet test "$ROOT/tests/PelneTra.Tests/PelneTra.Tests.csproj" | tee /tmp/pelnetra-test.log
# The summary in the plain form: N passed, N failed.
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' /tmp/pelnetra-test.log | tail -1
