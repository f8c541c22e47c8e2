#!/bin/bash
# Starts AudConfig as its host does, through examples/AudConfigLauncher: the database (db/start.sh), the
# registry and configuration files (003_AudConfig/setup.sh), then the dialog under Mono. A job file given as
# the argument opens with it, the dialogs shown through the host stand-in (stubs/Host).
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
. "$ROOT/db/start.sh" >/dev/null || exit 1
. "$ROOT/003_AudConfig/setup.sh" >/dev/null || exit 1
EXE="$ROOT/examples/AudConfigLauncher/bin/Debug/net48/AudConfigLauncher.exe"
[ -f "$EXE" ] || dotnet build "$ROOT/examples/AudConfigLauncher/AudConfigLauncher.csproj" -v q -nologo >&2 || exit 1
exec mono "$EXE" "$@"
