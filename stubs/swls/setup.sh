#!/bin/bash
# Sets up the stand-in for the software-list server (swls.py) on this machine; run as root, any
# number of times: its host names on a loopback address in /etc/hosts, a CA and a server
# certificate for them (made once, in /var/lib/swls-standin), and the CA trusted by the system and
# by Mono.
set -euo pipefail
ADDRESS=127.0.0.44
NAMES="swls.example software-updates.example"
DIR=/var/lib/swls-standin

grep -q "^$ADDRESS $NAMES\$" /etc/hosts || echo "$ADDRESS $NAMES" >> /etc/hosts

mkdir -p "$DIR"
if [ ! -f "$DIR/server.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Software list stand-in CA" \
        -keyout "$DIR/ca.key" -out "$DIR/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=swls.example" \
        -keyout "$DIR/server.key" -out "$DIR/server.csr" 2>/dev/null
    printf 'subjectAltName=DNS:swls.example,DNS:software-updates.example\nextendedKeyUsage=serverAuth\n' > "$DIR/server.ext"
    openssl x509 -req -in "$DIR/server.csr" -CA "$DIR/ca.crt" -CAkey "$DIR/ca.key" -CAcreateserial \
        -days 3650 -extfile "$DIR/server.ext" -out "$DIR/server.crt" 2>/dev/null
fi

cp "$DIR/ca.crt" /usr/local/share/ca-certificates/swls-standin.crt
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
