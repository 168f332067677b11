#!/bin/bash
# Installs from Debian what the build, the tests and the program need, only where missing.
# Run as root; repeatable.
set -e
PACKAGES="mono-devel libmono-system-windows-forms4.0-cil ca-certificates-mono xvfb xauth xdotool openbox
          gcc libx11-dev socat mariadb-server python3"
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

# The MySQL server the program syncs with: Debian's MariaDB with the program's schema.
if ! mariadb-admin --silent ping >/dev/null 2>&1; then
    service mariadb start
    for i in $(seq 1 30); do
        mariadb-admin --silent ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb < "$(cd "$(dirname "$0")/.." && pwd)/src/PelneTra/Database/schema.sql"
