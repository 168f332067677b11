#!/bin/bash
# Starts PelneTra under Mono: scripts/run.sh [/english|/hebrew|/chinese]
# Needs an X display ($DISPLAY) with a window manager; see README.md.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
OUT="$ROOT/src/PelneTra/bin/Release/net48"
KA_OUT="$ROOT/src/KeepAlive/bin/Release/net48"
# DataBase.getApplicationDirectory(): ProgramFiles(x86) + \PelneTra\ holds PelneTra.exe and KeepAlive.exe.
PROGRAM_FILES="${PELNETRA_PROGRAM_FILES:-/opt/ProgramFiles}"
APP_DIR="$PROGRAM_FILES/PelneTra"
# CommonApplicationData under Mono is /usr/share: the data file and the language folder live there.
DATA_DIR="/usr/share/PelneTra"

# MSBuild builds only what changed.
dotnet build "$ROOT/src/PelneTra/PelneTra.csproj" -c Release -v q -nologo >/dev/null
dotnet build "$ROOT/src/KeepAlive/KeepAlive.csproj" -c Release -v q -nologo >/dev/null
mkdir -p "$APP_DIR"
cp -a "$OUT"/. "$APP_DIR"/
cp -a "$KA_OUT"/KeepAlive.exe* "$APP_DIR"/

if [ ! -d "$DATA_DIR/language" ]; then
    mkdir -p "$DATA_DIR"
    cp -a "$ROOT/src/PelneTra/language" "$DATA_DIR"/
fi

# Windows gives the Control Panel\Desktop key; an empty WallPaper selects the built-in background.
REG="$HOME/.mono/registry/CurrentUser/control panel/desktop"
if [ ! -f "$REG/values.xml" ]; then
    mkdir -p "$REG"
    echo '<values><value name="WallPaper" type="string"></value></values>' > "$REG/values.xml"
fi
# Without a sound card Mono's SoundPlayer spins or hangs; a null ALSA device keeps it quiet.
if [ ! -e /dev/snd/controlC0 ] && [ ! -f "$HOME/.asoundrc" ]; then
    echo 'pcm.!default { type null }' > "$HOME/.asoundrc"
fi

# The serial shim (stubs/serial) lets Mono open the bike stand-in's pseudo-terminals.
SHIM="$ROOT/stubs/serial/libptyserial.so"
if [ -f "$ROOT/stubs/serial/ptyserial.c" ] && [ ! -f "$SHIM" -o "$ROOT/stubs/serial/ptyserial.c" -nt "$SHIM" ]; then
    gcc -shared -fPIC -O2 -o "$SHIM" "$ROOT/stubs/serial/ptyserial.c" -ldl
fi
[ -f "$SHIM" ] && export LD_PRELOAD="$SHIM${LD_PRELOAD:+:$LD_PRELOAD}"

export MONO_IOMAP=all
cd "$DATA_DIR"
exec env "ProgramFiles(x86)=$PROGRAM_FILES" mono "$APP_DIR/PelneTra.exe" "$@"
