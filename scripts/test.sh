#!/bin/bash
# Installs what is missing, builds, and runs the tests under Xvfb.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
bash "$ROOT/scripts/setup.sh"
export MONO_IOMAP=all
dotnet build "$ROOT/src/KeepAlive/KeepAlive.csproj"
xvfb-run -a dotnet test "$ROOT/tests/PelneTra.Tests/PelneTra.Tests.csproj"
