#!/bin/bash
# Starts the mail stand-in (stubs/mail/mailserver.py) for PelneTra, as root:
# maps smtp.sendgrid.net and smtp.gmail.com to this machine, makes a self-signed certificate for
# both and lets Mono trust it, then serves on 127.0.0.1:587, saving messages in the folder given
# (default /tmp/pelnetra-mail).
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
for host in smtp.sendgrid.net smtp.gmail.com; do
    grep -qE "^127\.0\.0\.1[[:space:]].*\b$host\b" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done
if [ ! -f "$HERE/cert.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=smtp.sendgrid.net" \
        -addext "subjectAltName=DNS:smtp.sendgrid.net,DNS:smtp.gmail.com" \
        -keyout "$HERE/cert.key" -out "$HERE/cert.crt" 2>/dev/null
fi
cert-sync --user "$HERE/cert.crt" >/dev/null
exec python3 "$HERE/mailserver.py" --folder "${1:-/tmp/pelnetra-mail}"
