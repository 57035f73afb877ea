#!/usr/bin/env bash
# Builds the solution and runs its tests. Later parts add here what their tests need.
set -euo pipefail
cd "$(dirname "$0")"

# Evmedex.Vectors: OpenCV's native library needs GTK 3.
dpkg -s libgtk-3-0 >/dev/null 2>&1 || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libgtk-3-0 >/dev/null; }

dotnet build Evmedex.slnx
dotnet test Evmedex.slnx --no-build
