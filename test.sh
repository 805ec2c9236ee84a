#!/usr/bin/env bash
# Builds everything and runs every test under Mono and Xvfb; the last line is "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build Taskulon5000.sln -nologo -v q || exit 1
export MONO_IOMAP=all
log=$(mktemp)
# Xvfb servers of other jobs that share the network (abstract sockets :99 and up) are
# passed over from a random start.
timeout 1200 xvfb-run -a -n $((RANDOM + 1000)) mono bin/xunit.console.exe bin/Taskulon.Tests.dll -noappdomain -parallel none "$@" 2>&1 | tee "$log"
rc=$?
line=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -1)
read -r total errors failed skipped <<<"$(echo "$line" | grep -o '[0-9]\+' | tr '\n' ' ')"
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, ${skipped:-0} skipped"
[ -n "$line" ] && [ "$rc" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
