#!/usr/bin/env bash
# Builds Apps.sln and runs every test. Installs what a fresh machine lacks, only when it is missing.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
command -v mono >/dev/null 2>&1 || missing+=(mono-devel)
command -v xvfb-run >/dev/null 2>&1 || missing+=(xvfb)
command -v xauth >/dev/null 2>&1 || missing+=(xauth)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi

dotnet build Apps.sln -nologo -v q
logs=$(mktemp -d)
set +e
dotnet test Apps.sln --no-build -nologo -v q 2>&1 | tee "$logs/apps-test.log"
rc=${PIPESTATUS[0]}
# RFID tests (net48): the dotnet test host can't run net48 here, so xunit's console runner runs them under Mono.
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
timeout 900 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/RFID.Tests/bin/Debug/net48/RFID.Tests.dll > "$logs/rfid-test.log" 2>&1
rfid_rc=$?
grep -v -E '^(tag = |Back to sleep)' "$logs/rfid-test.log"
[ "$rfid_rc" -eq 0 ] || rc=$rfid_rc
set -e
passed=$(grep -o 'Passed: *[0-9]*' "$logs/apps-test.log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -o 'Failed: *[0-9]*' "$logs/apps-test.log" | awk '{s+=$2} END {print s+0}')
passed=$((passed + $(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$logs/rfid-test.log" | awk -F'[:,] *' '{s+=$2-$4-$6-$8} END {print s+0}')))
failed=$((failed + $(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' "$logs/rfid-test.log" | awk -F'[:,] *' '{s+=$4+$6} END {print s+0}')))
echo "$passed passed, $failed failed"
exit "$rc"
