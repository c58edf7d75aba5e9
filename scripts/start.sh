#!/usr/bin/env bash
# Start: the same throwaway PostgreSQL (scripts/db.sh), then builds and runs the example.
set -euo pipefail
source "$(dirname "$0")/db.sh"
cd "$ROOT"
dotnet build example/Example.csproj -nologo -v q
mono example/bin/Debug/net48/Example.exe
