#!/bin/bash
# Builds every part, stand-in and test of the suite and runs the tests (under Xvfb and Mono).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Suite.slnx
xvfb-run -a dotnet test Suite.slnx --no-build
