#!/bin/bash
# Starts the time stand-in (stubs/time/timeserver.py) for PelneTra, as root: maps nist.time.gov
# to this machine and serves on 127.0.0.1:80, shifted by the offset in minutes given (default 0).
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
grep -qE "^127\.0\.0\.1[[:space:]].*\bnist\.time\.gov\b" /etc/hosts || echo "127.0.0.1 nist.time.gov" >> /etc/hosts
exec python3 "$HERE/timeserver.py" --offset-minutes "${1:-0}"
