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
set +e
dotnet test Apps.sln --no-build -nologo -v q 2>&1 | tee /tmp/apps-test.log
rc=${PIPESTATUS[0]}
set -e
passed=$(grep -o 'Passed: *[0-9]*' /tmp/apps-test.log | awk '{s+=$2} END {print s+0}')
failed=$(grep -o 'Failed: *[0-9]*' /tmp/apps-test.log | awk '{s+=$2} END {print s+0}')
echo "$passed passed, $failed failed"
exit "$rc"
