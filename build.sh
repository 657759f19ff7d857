#!/usr/bin/env bash
# Builds every project of the solution (net48 parts with the reference-assembly package, run under Mono).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Dorlevel.sln -nologo -v q "$@"
