#!/usr/bin/env bash
# Builds everything, then runs the tests in a private network namespace: loopback up and the
# multicast range routed on it, so no test traffic (the LAN lobby's included) leaves the machine.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
unshare -n bash -c 'ip link set lo up && ip route add 224.0.0.0/4 dev lo src 127.0.0.1 && dotnet test tests/Tests.csproj --no-build -nologo "$@"' bash "$@"
