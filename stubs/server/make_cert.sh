#!/bin/sh
# Part of the GalvoTia server stand-in (stubs/server): makes a self-signed certificate for
# localhost and 127.0.0.1 in cert/ beside this script (once), and trusts it system-wide;
# update-ca-certificates also runs Mono's cert-sync (package ca-certificates-mono). The subject
# differs each time: cert-sync's BTLS store drops a new certificate whose subject equals the
# old one's.
set -e
cd "$(dirname "$0")"
if [ ! -f cert/server.crt ]; then
    mkdir -p cert
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 \
        -subj "/O=GalvoTia server stand-in $(date +%s)/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout cert/server.key -out cert/server.crt
fi
[ "$(id -u)" = 0 ] || SUDO=sudo
$SUDO cp cert/server.crt /usr/local/share/ca-certificates/galvotia-server-stand-in.crt
$SUDO update-ca-certificates
