#!/bin/bash
# Prepares this machine to run the services off the device, as root: puts the stand-ins of
# stubs/bin that the code starts by absolute path at those paths, each ONLY where nothing is there
# yet (a real file is never replaced), and creates the device folders and files the services
# need, with a self-signed test certificate for the web server. Safe to run again.
set -euo pipefail
bin="$(cd "$(dirname "$0")/bin" && pwd)"
src="$(cd "$(dirname "$0")/.." && pwd)"
# Paths and names the code fixes, read from the code itself.
validator=$(grep -rhoP 'UpdaterValidationPath = "\K[^"]+' "$src/019_MgmtService/src" | head -1)
migration=$(grep -rhoP -- '--skip \K\w+' "$src/019_MgmtService/src" | head -1)
certname=$(grep -hoP 'CertificatesPath, "\K[^"]+' "$src/018_LinuxExt/src/Providers/NginxProvider.cs" | head -1)

place() {
  if [ -e "$2" ] || [ -L "$2" ]; then
    echo "kept      $2"
  else
    mkdir -p "$(dirname "$2")"
    sed "s/@MIGRATION_COMPONENT@/$migration/" "$bin/$1" > "$2"
    chmod 755 "$2"
    echo "installed $2"
  fi
}

place reset_config.sh /usr/local/bin/reset_config.sh
place fsencrypted.sh /usr/local/bin/fsencrypted.sh
place init-chromium.sh /usr/local/bin/init-chromium.sh
place udevadm /bin/udevadm
place setxkbmap /usr/bin/setxkbmap
place validator_pkg.py "$validator"
place local_updater.py /data/updater/store/pkg/local_updater.py

# Folders the services write into and do not create themselves.
mkdir -p /data/updater/Sessions /data/logs /data/audits /rw/config/nginx /rw/edid \
  /var/volatile/nginx /run/certs

# NginxProvider takes the web server's default certificates from /run/certs (RSA and EC pairs).
certs=/run/certs/$certname
if ! ls "$certs".* >/dev/null 2>&1; then
  openssl req -x509 -nodes -days 3650 -subj /CN=localhost -newkey rsa:2048 \
    -keyout "$certs.key" -out "$certs.pem" 2>/dev/null
  openssl req -x509 -nodes -days 3650 -subj /CN=localhost -newkey ec -pkeyopt ec_paramgen_curve:prime256v1 \
    -keyout "$certs.ec.key" -out "$certs.ec.pem" 2>/dev/null
  echo "created   $certs.{pem,key,ec.pem,ec.key} (self-signed test certificates)"
fi

# The web server's certificate settings, which NginxProvider rewrites when the certificate changes.
if [ ! -e /rw/config/nginx/cert.conf ]; then
  printf 'ssl_certificate "%s";\nssl_certificate_key "%s";\n' "$certs.pem" "$certs.key" > /rw/config/nginx/cert.conf
  echo "created   /rw/config/nginx/cert.conf"
fi
