#!/usr/bin/env bash
# Builds the solution, then runs each test project under Mono and Xvfb, one after another.
# Mono's test host now and then crashes by itself with no test failing ("Test host process
# crashed"); then only the project's tests that have not passed yet are run again, up to five
# times. Any failing test fails the run.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ElbeRix.Flow.sln || exit 1
rc=0
for project in tests/*/*.csproj; do
    filter=""
    for try in 1 2 3 4 5; do
        out=$(xvfb-run -a dotnet test "$project" --no-build --logger "console;verbosity=normal" ${filter:+--filter "$filter"} 2>&1); status=$?
        echo "$out"
        [ $status -eq 0 ] && break
        # A crash while a failure was being reported (TestFailed) is a failure too.
        if ! grep -q "Test host process crashed" <<< "$out" || grep -qE '\[FAIL\]|TestFailed|^ +Failed ' <<< "$out" || [ $try -eq 5 ]; then
            rc=1
            break
        fi
        for name in $(sed -nE 's/^ +Passed ([^ (]+).*/\1/p' <<< "$out"); do
            filter="${filter:+$filter&}FullyQualifiedName!=$name"
        done
        echo "(the test host crashed; running the tests of $project that have not passed yet again)"
    done
done
exit $rc
