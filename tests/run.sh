#!/usr/bin/env bash
# Builds WelroVex.sln and runs the tests under Mono with a fresh HOME (HKCU, AppData) and machine registry (HKLM).
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build WelroVex.sln -nologo -v q

work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
mkdir -p "$work/home" "$work/machine"

set +e
HOME="$work/home" MONO_REGISTRY_PATH="$work/machine" MONO_IOMAP=all \
    mono bin/xunit.console.exe bin/WelroVex.Tests.dll -noshadow -noappdomain -xml "$work/results.xml"
rc=$?
set -e

passed=$(grep -o 'passed="[0-9]*"' "$work/results.xml" | head -1 | tr -dc 0-9 || true)
failed=$(grep -o 'failed="[0-9]*"' "$work/results.xml" | head -1 | tr -dc 0-9 || true)
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" -eq 0 ] && [ "${failed:-1}" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
