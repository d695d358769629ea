#!/usr/bin/env bash
# Installs what the program needs on a fresh Debian machine (the dotnet SDK is already there), then restores and builds.
set -euo pipefail
cd "$(dirname "$0")/.."
need=""
for pkg in mono-complete mono-fastcgi-server4 nginx-light python3-aiosmtpd postgresql; do
    dpkg -s "$pkg" >/dev/null 2>&1 || need="$need $pkg"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
dotnet build LorvaVex.sln -nologo -v q -clp:ErrorsOnly
