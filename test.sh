#!/usr/bin/env bash
# Builds WonderPrez and runs all its tests, under an X display (xvfb-run -a ./test.sh), with a fresh Mono registry
# that holds only the encoder stand-in.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build WonderPrez.sln || exit 1
export HOME="$(mktemp -d)" MONO_REGISTRY_PATH="$(mktemp -d)" MONO_IOMAP=all
stubs/WMEncoder/install.sh
cd tests/WonderPrez.Tests/bin/Debug/net48
timeout 900 mono xunit.console.exe WonderPrez.Tests.dll -xml "$HOME/results.xml"
rc=$?
sed -n 's/.*<assembly [^>]* passed="\([0-9]*\)" failed="\([0-9]*\)" skipped="\([0-9]*\)".*/Tests: \1 passed, \2 failed, \3 skipped/p' "$HOME/results.xml"
exit $rc
