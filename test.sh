#!/bin/bash
# Starts the database (db/start.sh), builds every part, stand-in and test of the suite and runs the tests (under Xvfb and Mono).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
# Mono's file dialog opens in the folder it used last, else on the desktop, and saves or opens nothing while
# that folder is missing (an earlier test's deleted folder, a machine without ~/Desktop): give it a desktop.
export XDG_DESKTOP_DIR="$PWD/run"  # made by db/start.sh
# Under Mono, fonts finalized on the finalizer thread while the test thread draws can corrupt libgdiplus's
# heap and crash the test host: a large nursery keeps collections (and so finalizers) rare during the run.
export MONO_GC_PARAMS=nursery-size=256m
. db/start.sh
. 003_AudConfig/setup.sh
dotnet build Suite.slnx
xvfb-run -a dotnet test Suite.slnx --no-build
