#!/usr/bin/env bash
# Builds the solution and runs every test project under Mono, inside a private network namespace
# that holds only loopback and a veth pair of link-local addresses, so that the tests' mDNS
# traffic and stand-in servers reach no other machine. The test projects run one after another, as
# some share a stand-in server's address. Run as root (unshare needs it).
set -euo pipefail
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 MONO_IOMAP=all
dotnet build LfpInstaller.sln
exec unshare --net --mount -- bash -c '
  set -e
  mount -t sysfs sysfs /sys
  ip link set lo up
  ip link add mdns0 type veth peer name mdns1
  ip addr add 169.254.77.1/24 dev mdns0
  ip addr add 169.254.77.2/24 dev mdns1
  ip link set mdns0 up
  ip link set mdns1 up
  ip route add 224.0.0.0/4 dev mdns0
  exec dotnet test --no-build -m:1 LfpInstaller.sln "$@"' bash "$@"
