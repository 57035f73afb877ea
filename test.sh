#!/usr/bin/env bash
# Builds the solution and runs its tests. Later parts add here what their tests need.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Evmedex.slnx
dotnet test Evmedex.slnx --no-build
