#!/usr/bin/env bash
# Starts the local stand-ins for a sender's SMTP server (127.0.0.1:2525, sender@localhost /
# secret) and the FTP host with explicit TLS (localhost:21, greetings / greetings), with a local CA
# whose bundle SSL_CERT_FILE points at, so that the app's certificate check passes without touching
# the machine's trust store. With a command after it, runs that command with SSL_CERT_FILE set and
# stops the servers after; without one, leaves them running and says how to start the app.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
state=${GREETINGS_STUBS:-/tmp/greetings-stubs}

if ! /usr/bin/python3 -c 'import aiosmtpd, pyftpdlib, OpenSSL' 2>/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-aiosmtpd python3-pyftpdlib python3-openssl openssl ca-certificates >/dev/null
fi

mkdir -p "$state/mail" "$state/ftp"
if [ ! -f "$state/localhost.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=Greetings local CA" \
    -keyout "$state/ca.key" -out "$state/ca.pem" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" \
    -keyout "$state/localhost.key" -out "$state/localhost.csr" 2>/dev/null
  printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n' > "$state/localhost.ext"
  openssl x509 -req -in "$state/localhost.csr" -CA "$state/ca.pem" -CAkey "$state/ca.key" -CAcreateserial \
    -days 365 -extfile "$state/localhost.ext" -out "$state/localhost.pem" 2>/dev/null
fi
cat /etc/ssl/certs/ca-certificates.crt "$state/ca.pem" > "$state/ca-bundle.pem"

stop() {
  pkill -f "stubs/servers/(smtp|ftp)_server.py" || true
  while pgrep -f "stubs/servers/(smtp|ftp)_server.py" >/dev/null; do sleep 0.1; done
}
stop
nohup /usr/bin/python3 "$here/smtp_server.py" --port 2525 --user sender@localhost --password secret \
  --folder "$state/mail" > "$state/smtp.log" 2>&1 &
nohup /usr/bin/python3 "$here/ftp_server.py" --user greetings --password greetings --folder "$state/ftp" \
  --cert "$state/localhost.pem" --key "$state/localhost.key" > "$state/ftp.log" 2>&1 &
for port in 2525 21; do
  for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
  done
done
export SSL_CERT_FILE="$state/ca-bundle.pem" GREETINGS_STUBS="$state"

if [ $# -gt 0 ]; then
  status=0
  "$@" || status=$?
  stop
  exit $status
fi

echo "SMTP stand-in: host localhost, port 2525, address sender@localhost, password secret; mail in $state/mail"
echo "FTPS stand-in: localhost:21, greetings / greetings; cards in $state/ftp"
echo "Start the app against them from src/:"
echo "  SSL_CERT_FILE=$state/ca-bundle.pem dotnet run -p:PhotinoStandIn=true"
