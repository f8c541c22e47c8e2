#!/bin/bash
# Starts the database (db/start.sh), builds every part, stand-in and test of the suite and runs the tests (under Xvfb and Mono).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
. db/start.sh
. 003_AudConfig/setup.sh
dotnet build Suite.slnx
xvfb-run -a dotnet test Suite.slnx --no-build
