#!/bin/bash
# Starts the DalvaTor wizard as a user runs it (Form1.Main): the database (db/start.sh), the registry and
# configuration files that AudConfig reads (003_AudConfig/setup.sh), then DalvaTor.exe under Mono.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
. "$ROOT/db/start.sh" >/dev/null || exit 1
. "$ROOT/003_AudConfig/setup.sh" >/dev/null || exit 1
EXE="$ROOT/004_DalvaTor/bin/Debug/net48/DalvaTor.exe"
[ -f "$EXE" ] || dotnet build "$ROOT/004_DalvaTor/DalvaTor.csproj" -v q -nologo >&2 || exit 1
exec mono "$EXE"
