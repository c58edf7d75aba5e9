#!/usr/bin/env bash
# Build and test: starts the throwaway PostgreSQL (scripts/db.sh), builds the solution and runs
# every test under Mono, with a virtual display for the message boxes. Extra arguments go to
# dotnet test (for example --filter G1).
set -euo pipefail
source "$(dirname "$0")/db.sh"
cd "$ROOT"
dotnet build Program.sln -nologo -v q
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo "$@"
