#!/usr/bin/env bash
# Build and test: starts the throwaway PostgreSQL (scripts/db.sh), builds the solution and runs
# every test under Mono, with a virtual display for the message boxes. Extra arguments go to
# dotnet test (for example --filter G1).
set -euo pipefail
source "$(dirname "$0")/db.sh"
cd "$ROOT"
dotnet build Program.sln -nologo -v q
log="$(mktemp)"
set +e
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo "$@" | tee "$log"
rc=${PIPESTATUS[0]}
set -e
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+), Skipped: +([0-9]+).*/tests: \2 passed, \1 failed, \3 skipped/p' "$log"
rm -f "$log"
exit $rc
