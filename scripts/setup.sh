#!/bin/bash
# Installs from Debian what the build, the tests and the program need, only where missing.
# Run as root; repeatable.
set -e
PACKAGES="mono-devel libmono-system-windows-forms4.0-cil ca-certificates-mono xvfb xauth xdotool openbox
          imagemagick gcc libx11-dev socat mariadb-server python3"
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
