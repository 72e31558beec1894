#!/usr/bin/env bash
# Builds the solution, then runs each test project under Mono and Xvfb, one after another.
# Mono's test host now and then crashes by itself with no test failing ("Test host process
# crashed"); only such a run is tried again, up to five times. A crash after every test the project
# lists has passed (Mono's test host can crash on its way out) counts as passed. Any failing test
# fails the run.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ElbeRix.Flow.sln || exit 1
rc=0
for project in tests/*/*.csproj; do
    for try in 1 2 3 4 5; do
        out=$(xvfb-run -a dotnet test "$project" --no-build 2>&1); status=$?
        echo "$out"
        [ $status -eq 0 ] && break
        if grep -q "Test host process crashed" <<< "$out"; then
            listed=$(xvfb-run -a dotnet test "$project" --no-build --list-tests 2>/dev/null | grep -c '^    ')
            if grep -qE "Passed!  - Failed: +0, Passed: +$listed, Skipped: +0, Total: +$listed," <<< "$out"; then
                echo "(the test host crashed after all $listed tests of $project passed)"
                break
            fi
        fi
        if ! grep -q "Test host process crashed" <<< "$out" || [ $try -eq 5 ]; then
            rc=1
            break
        fi
        echo "(the test host crashed; running $project again)"
    done
done
exit $rc
