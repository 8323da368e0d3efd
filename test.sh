#!/usr/bin/env bash
# Builds everything and runs every test under Mono (under Xvfb, as the tests create controls).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GSI2.slnx -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
results=$(mktemp)
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/net48/GSI2Tests.dll -noshadow -xml "$results" || status=$?
passed=$(grep -o 'passed="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
rm -f "$results"
exit $status
