#!/usr/bin/env bash
# The phone's network for a run: network namespace wfco2phone joined to the root namespace by a veth pair
# (phone 10.23.0.2/24; stand-ins 10.23.0.1/24 and 10.23.0.3/24, all brd +). The namespace has no default
# route, so nothing from the phone reaches any address but 10.23.0.0/24.
# Usage (as root):
#   phone-net.sh up          make the namespace and veth pair (again and again without harm)
#   phone-net.sh start       up, then start the cloud and both sensor stand-ins (built beforehand) in the
#                            background, logs and pid files in stubs/.run/, and wait until they listen
#   phone-net.sh stop        stop the stand-ins started by start
#   phone-net.sh run CMD...  up, then run CMD inside the namespace with every app and phone setting
#                            exported (a setting already set in the environment is kept)
set -euo pipefail

here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
run_dir="$here/.run"
ns=wfco2phone
host_if=wfco2-host
phone_if=wfco2-phone

up() {
    ip netns list | grep -qw "^$ns" || ip netns add "$ns"
    if ! ip link show "$host_if" >/dev/null 2>&1; then
        ip link add "$host_if" type veth peer name "$phone_if" netns "$ns"
    fi
    ip addr replace 10.23.0.1/24 brd + dev "$host_if"
    ip addr replace 10.23.0.3/24 brd + dev "$host_if"
    ip link set "$host_if" up
    ip -n "$ns" addr replace 10.23.0.2/24 brd + dev "$phone_if"
    ip -n "$ns" link set "$phone_if" up
    ip -n "$ns" link set lo up
    ip -n "$ns" route flush default 2>/dev/null || true
}

# start_one NAME DLL [VAR=value...]: starts DLL with dotnet unless NAME already runs.
start_one() {
    local name=$1 dll=$2
    shift 2
    if [ -f "$run_dir/$name.pid" ] && kill -0 "$(cat "$run_dir/$name.pid")" 2>/dev/null; then
        echo "$name already runs (pid $(cat "$run_dir/$name.pid"))"
        return
    fi
    if [ ! -f "$dll" ]; then
        echo "$name: ${dll#"$here"/} not built yet, skipped"
        return
    fi
    (cd "$here/.." && exec env "$@" setsid dotnet "$dll" >"$run_dir/$name.log" 2>&1 </dev/null) &
    echo $! >"$run_dir/$name.pid"
    echo "$name started (pid $!, log ${run_dir#"$here"/}/$name.log)"
}

# wait_listen NAME ADDRESS PORT
wait_listen() {
    [ -f "$run_dir/$1.pid" ] || return 0
    for _ in $(seq 1 60); do
        if ss -Htln "( src $2:$3 or src 0.0.0.0:$3 or src [::]:$3 )" | grep -q .; then
            echo "$1 listens on $2:$3"
            return
        fi
        kill -0 "$(cat "$run_dir/$1.pid")" 2>/dev/null || { echo "$1 exited, see $run_dir/$1.log" >&2; return 1; }
        sleep 0.5
    done
    echo "$1 does not listen on $2:$3, see $run_dir/$1.log" >&2
    return 1
}

start() {
    up
    mkdir -p "$run_dir"
    local sensor="$here/Sensor/bin/Debug/net10.0/Sensor.dll"
    local common=(SENSOR_NETWORKS=HomeNetwork:homepass SENSOR_CLOUD=http://10.23.0.1:8080
                  SENSOR_READINGS="$here/Sensor/readings.csv" SENSOR_VERSION=1.0.0)
    start_one cloud "$here/Cloud/bin/Debug/net10.0/Cloud.dll" CLOUD_LISTEN=http://10.23.0.1:8080
    start_one sensorA "$sensor" "${common[@]}" SENSOR_MAC=a1b2c3d4e5f6 SENSOR_MODE=ap SENSOR_ADDRESS=10.23.0.1
    start_one sensorB "$sensor" "${common[@]}" SENSOR_MAC=0a1b2c3d4e5f SENSOR_MODE=wps SENSOR_ADDRESS=10.23.0.3
    wait_listen cloud 10.23.0.1 8080
    wait_listen sensorA 10.23.0.1 60201
    wait_listen sensorB 10.23.0.3 60201
}

stop() {
    local name pid
    for name in sensorA sensorB cloud; do
        [ -f "$run_dir/$name.pid" ] || continue
        pid=$(cat "$run_dir/$name.pid")
        if kill -0 "$pid" 2>/dev/null; then
            kill "$pid"
            echo "$name stopped (pid $pid)"
        fi
        rm -f "$run_dir/$name.pid"
    done
}

run() {
    up
    mkdir -p "$run_dir"
    export WFCO2HOST=${WFCO2HOST:-http://10.23.0.1:8080/prod}
    export URI_COGNITO_SNS_LOGIN=${URI_COGNITO_SNS_LOGIN:-http://10.23.0.1:8080/login}
    export URI_COGNITO_SNS_TOKEN=${URI_COGNITO_SNS_TOKEN:-http://10.23.0.1:8080/oauth2/token}
    export INTERNET_CHECK_URL=${INTERNET_CHECK_URL:-http://10.23.0.1:8080/}
    export AWS_ENDPOINT_URL=${AWS_ENDPOINT_URL:-http://10.23.0.1:8080}
    export SENSOR_AP_ADDRESS=${SENSOR_AP_ADDRESS:-10.23.0.1}
    export PHONE_DATA=${PHONE_DATA:-$run_dir/phone}
    export PHONE_HOME_SSID=${PHONE_HOME_SSID:-HomeNetwork}
    export PHONE_WIFI=${PHONE_WIFI:-WFCO2_d4e5f6:}
    export PHONE_SDK=${PHONE_SDK:-30}
    export PHONE_BROWSER_ACCOUNT=${PHONE_BROWSER_ACCOUNT:-alice}
    mkdir -p "$PHONE_DATA"
    exec ip netns exec "$ns" "$@"
}

case "${1:-}" in
    up) up ;;
    start) start ;;
    stop) stop ;;
    run) shift; [ $# -gt 0 ] || { echo "usage: $0 run CMD..." >&2; exit 2; }; run "$@" ;;
    *) echo "usage: $0 up|start|stop|run CMD..." >&2; exit 2 ;;
esac
