#!/usr/bin/env bash
# Runs a transmitter and a receiver AppService on this machine, connected the way two devices are:
#   run/rxtx.sh start          builds; starts the transmitter (CIPAPI_STUB_MODE=tx) and the receiver
#                              (CIPAPI_STUB_MODE=rx), each in its own network and mount namespace,
#                              Debian's avahi-daemon and nginx in the transmitter's namespaces, and
#                              AuthService, shared (both reach its fixed socket); prints `env`
#   run/rxtx.sh reboot tx|rx   restarts one AppService on its kept state, as the device's reboot
#                              does (the board takes its stored network settings at start)
#   run/rxtx.sh stop           stops all of it and removes the namespaces
#   run/rxtx.sh env            prints the sockets, addresses and serial numbers as shell variables
# Each instance runs from $RXTX_DIR/<tx|rx>/AppService (its windows-dev-config) and sees its own
# copies of the device folders and of its socket folder: bind mounts, private to its mount
# namespace, of $RXTX_DIR/<tx|rx>/root/<path>. The two network namespaces are joined by two veth
# pairs named as the code names the device's interfaces: the control network and the media network
# (SFP1, which carries USB), with the addresses below (settings; the defaults are from the
# documentation ranges). The receiver finds the transmitter by mDNS (avahi-daemon announces the
# transmitter's DNS-SD service file, which AppService fills) and reaches its private API through
# nginx on the transmitter's control address, as on the device: AppService writes the listen files
# and cert.conf that the nginx configuration includes. Both boards run the Colibri (ProAV) firmware,
# as BOOTSKU says; JPEG XS needs a licence.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dir=${RXTX_DIR:-${TMPDIR:-/tmp}/avdevice-rxtx}
tx_address=${RXTX_TX_ADDRESS:-192.0.2.1}
rx_address=${RXTX_RX_ADDRESS:-192.0.2.2}
tx_media_address=${RXTX_TX_MEDIA_ADDRESS:-198.51.100.1}
rx_media_address=${RXTX_RX_MEDIA_ADDRESS:-198.51.100.2}
prefix=${RXTX_PREFIX_LENGTH:-24}
tx_serial=${RXTX_TX_SERIAL:-TX0000001}
rx_serial=${RXTX_RX_SERIAL:-RX0000001}
app_socket=$("$root/run/start.sh" AppService --socket)
auth_socket=$("$root/run/start.sh" AuthService --socket)
# Interface names and device paths as the code names them.
control=$(grep -oP 'Avio2Net\s*=\s*"\K[^"]+' "$root/016_InternalTypes/src/Network/NetworkConnectorUtils.cs")
media=$(grep -oP 'Avio2NetSfp1\s*=\s*"\K[^"]+' "$root/016_InternalTypes/src/Network/NetworkConnectorUtils.cs")
service_file=$(grep -oP 'DnssdAvahiServiceFilePath = "\K[^"]+' "$root/018_LinuxExt/src/Providers/DnsSdAnnouncementProvider.cs")
service_type=$(grep -oP 'ServiceType = "\K[^"]+' "$root/018_LinuxExt/src/Providers/DnsSdAnnouncementProvider.cs")
private_paths="/data /rw /run/certs /run/media /var/volatile $(dirname "$app_socket") /etc/avahi /run/avahi-daemon"

netns() { echo "avdevice-rxtx-$1"; }

answers() { curl -s -o /dev/null --max-time 5 --unix-socket "$1" "http://localhost/$2"; }

wait_for() {
  local what=$1 socket=$2 path=$3 pid=$4
  for _ in $(seq 600); do
    if answers "$socket" "$path"; then return 0; fi
    if ! kill -0 "$pid" 2>/dev/null; then break; fi
    sleep 0.5
  done
  echo "$what did not start (see $dir)" >&2
  return 1
}

# The instance's config folder and device folders, as a device of that mode has them.
prepare_instance() {
  local mode=$1 serial=$2 inst="$dir/$1"
  mkdir -p "$inst/AppService" "$inst/stubs-state"
  # Only the shipped files of the config folder: the stores of a run by hand stay out.
  (cd "$root/run/AppService" && git ls-files windows-dev-config | xargs cp --parents -t "$inst/AppService/")
  if [ "$mode" = rx ]; then sed -i 's/TX/RX/' "$inst/AppService/windows-dev-config/BOOTSKU"; fi
  # mDNS announces and resolves (mode Both) on the control interface instead of lo.
  sed -i "s/\"lo\"/\"$control\"/; 0,/\"Mode\": 8/s//\"Mode\": 3/" "$inst/AppService/windows-dev-config/network-discovery-settings.json"
  if [ "$mode" = tx ]; then
    # A stored video bandwidth level that the bitrate table holds: the default level is not in it
    # and so sends an uncompressed stream, which the receiver refuses (see README).
    printf '{"VideoBandwidthByIndex":{"0":{"Level":"Level_5"}},"StreamRoutingSettings":"","AudioStreamInputSource":2}\n' \
      > "$inst/AppService/windows-dev-config/streaming-settings.json"
  fi
  for p in $private_paths; do mkdir -p "$inst/root$p"; done
  cp -r /etc/avahi/. "$inst/root/etc/avahi/"
  sed -i 's/^#\?enable-dbus=.*/enable-dbus=no/' "$inst/root/etc/avahi/avahi-daemon.conf"
  mkdir -p "$inst/root/data/updater" "$inst/root$(dirname "$service_file")"
  # The device's DNS-SD service file, which AppService fills with its serial number, mode and label.
  printf '<?xml version="1.0" standalone="no"?>\n<!DOCTYPE service-group SYSTEM "avahi-service.dtd">\n<service-group>\n  <name replace-wildcards="yes">%%h</name>\n  <service>\n    <type>%s</type>\n    <port>443</port>\n  </service>\n</service-group>\n' \
    "$service_type" > "$inst/root$service_file"
  printf '{"version":1,"serie":"%s","sku":"%s","lot":"1","date":"2024-01-01T00:00:00Z","doc":"1","skuid":0}\n' \
    "$serial" "$mode" > "$inst/root/data/updater/production-info.json"
}

start_instance() {
  local mode=$1 inst="$dir/$1"
  (
    export CIPAPI_STUB_MODE=$mode CIPAPI_STUB_CODEC=colibri PATH="$root/stubs/bin:$PATH" STUBS_STATE_DIR="$inst/stubs-state" STUBS_LOG="$inst/stubs-bin.log"
    # Mount points the host may lack (empty folders), then the private copies over them.
    setsid ip netns exec "$(netns "$mode")" unshare --mount --propagation private bash -c '
      set -e
      for p in '"$private_paths"'; do mkdir -p "$p"; mount --bind "'"$inst"'/root$p" "$p"; done
      "'"$root"'/stubs/install.sh" >/dev/null
      cd "'"$inst"'/AppService"
      exec dotnet "'"$root"'/001_AppService/bin/Debug/net10.0/AppService.dll"' \
      >> "$inst/AppService.log" 2>&1 < /dev/null &
    echo $! > "$inst/AppService.pid"
  )
  wait_for "The $mode AppService" "$inst/root$app_socket" app "$(cat "$inst/AppService.pid")"
}

# Runs a command in the background in the transmitter AppService's mount and network namespaces.
in_transmitter() {
  local name=$1; shift
  setsid nsenter --target "$(cat "$dir/tx/AppService.pid")" --mount --net "$@" > "$dir/tx/$name.log" 2>&1 < /dev/null &
  echo $! > "$dir/tx/$name.pid"
}

write_nginx_conf() {
  local n="$dir/tx/nginx"
  mkdir -p "$n/tmp"
  # The device's web server as NginxProvider keeps it: listen addresses in the listen files, the
  # certificate pair in cert.conf, the services behind it on their sockets.
  cat > "$n/nginx.conf" <<EOF
daemon off;
user root;
pid $n/nginx.pid;
error_log $n/error.log;
events {}
http {
  access_log $n/access.log;
  client_body_temp_path $n/tmp/body;
  proxy_temp_path $n/tmp/proxy;
  fastcgi_temp_path $n/tmp/fastcgi;
  uwsgi_temp_path $n/tmp/uwsgi;
  scgi_temp_path $n/tmp/scgi;
  map \$http_upgrade \$connection_upgrade { default upgrade; '' close; }
  server {
    include /var/volatile/nginx/listen-80.conf;
    return 301 https://\$host\$request_uri;
  }
  server {
    include /var/volatile/nginx/listen-443.conf;
    include /rw/config/nginx/cert.conf;
    proxy_http_version 1.1;
    proxy_set_header Host \$host;
    proxy_set_header X-Forwarded-For \$proxy_add_x_forwarded_for;
    proxy_set_header Upgrade \$http_upgrade;
    proxy_set_header Connection \$connection_upgrade;
    location /private { proxy_pass http://unix:$app_socket; }
    location /app { proxy_pass http://unix:$app_socket; }
    location /auth { proxy_pass http://unix:$auth_socket; }
  }
}
EOF
}

stop_pid() {
  local f=$1 pid
  if [ -e "$f" ]; then
    pid=$(cat "$f")
    kill -- "-$pid" 2>/dev/null || kill "$pid" 2>/dev/null || true
    for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    rm -f "$f"
  fi
}

stop_all() {
  for f in "$dir"/tx/nginx.pid "$dir"/tx/avahi.pid "$dir"/rx/AppService.pid "$dir"/tx/AppService.pid "$dir"/AuthService.pid; do
    stop_pid "$f"
  done
  for mode in tx rx; do ip netns del "$(netns $mode)" 2>/dev/null || true; done
}

case ${1:-} in
  start)
    stop_all
    rm -rf "$dir/tx" "$dir/rx"
    mkdir -p "$dir"
    dotnet build "$root/003_Org/AuthService.csproj" -v q -nologo >/dev/null
    dotnet build "$root/001_AppService/AppService.csproj" -v q -nologo >/dev/null
    ip netns add "$(netns tx)"
    ip netns add "$(netns rx)"
    for link in "$control" "$media"; do
      ip link add name "$link" netns "$(netns tx)" type veth peer name "$link" netns "$(netns rx)"
    done
    ip -n "$(netns tx)" address add "$tx_address/$prefix" dev "$control"
    ip -n "$(netns rx)" address add "$rx_address/$prefix" dev "$control"
    ip -n "$(netns tx)" address add "$tx_media_address/$prefix" dev "$media"
    ip -n "$(netns rx)" address add "$rx_media_address/$prefix" dev "$media"
    for mode in tx rx; do
      for link in lo "$control" "$media"; do ip -n "$(netns $mode)" link set "$link" up; done
    done
    prepare_instance tx "$tx_serial"
    prepare_instance rx "$rx_serial"
    start_instance tx
    start_instance rx
    in_transmitter avahi /usr/sbin/avahi-daemon --no-drop-root --no-chroot --no-rlimits
    write_nginx_conf
    in_transmitter nginx /usr/sbin/nginx -p "$dir/tx/nginx" -e "$dir/tx/nginx/error.log" -c "$dir/tx/nginx/nginx.conf"
    # The test assemblies start AuthService on the same socket one at a time under this lock; it is
    # held here for as long as the AuthService started here runs (not by its build's helpers).
    exec 9>>"${TMPDIR:-/tmp}/AuthService.socket.lock"
    flock 9
    if ! answers "$auth_socket" auth; then
      setsid "$root/run/start.sh" AuthService > "$dir/AuthService.log" 2>&1 < /dev/null 9>&- &
      echo $! > "$dir/AuthService.pid"
      setsid tail --pid="$(cat "$dir/AuthService.pid")" -f /dev/null > /dev/null 2>&1 < /dev/null &
      wait_for AuthService "$auth_socket" auth "$(cat "$dir/AuthService.pid")"
    fi
    exec 9>&-
    "$0" env ;;
  reboot)
    mode=${2:?tx or rx}
    stop_pid "$dir/$mode/AppService.pid"
    start_instance "$mode" ;;
  stop)
    stop_all ;;
  env)
    echo "TX_SOCKET=$dir/tx/root$app_socket"
    echo "RX_SOCKET=$dir/rx/root$app_socket"
    echo "AUTH_SOCKET=$auth_socket"
    echo "TX_ADDRESS=$tx_address"
    echo "TX_SERIAL=$tx_serial"
    echo "RX_SERIAL=$rx_serial"
    echo "RX_NETNS=$(netns rx)"
    echo "RXTX_DIR=$dir" ;;
  *)
    echo "usage: $0 start|reboot tx|rx|stop|env" >&2
    exit 2 ;;
esac
