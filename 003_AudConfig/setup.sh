#!/bin/bash
# Sets up what AudConfig reads when it runs (its start, DalvaTor's start and the tests use it): the Mono
# registry in run/audconfig/registry with the keys of AudCfgPathManager (current project "Sample", its
# Directory and configuration file name), the project folder run/audconfig/project with a copy of the
# sample aud.cfg (PATHDWG set to its Drawings folder), and a copy of the sample audconfiguration.xml in
# run/audconfig, linked from where AudCfgPathManager looks for it (CommonApplicationData, /usr/share under
# Mono, with a file name of this checkout's own). Files already in run/audconfig are kept;
# AUDCONFIG_RESET=1 copies the samples again. Source it (". 003_AudConfig/setup.sh") to keep
# MONO_REGISTRY_PATH and MONO_IOMAP, or run it and export what it prints.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SAMPLE="$ROOT/003_AudConfig/sample"
RUN="$ROOT/run/audconfig"
PROJECT="$RUN/project"
CONFIG="audconfiguration-$(printf '%s' "$ROOT" | md5sum | cut -c1-8).xml"
CONFIGDIR="/usr/share/Autodesk/Autodesk Utility Design 2009/configuration"
mkdir -p "$PROJECT/Drawings" "$CONFIGDIR" || { return 1 2>/dev/null || exit 1; }
if [ ! -f "$PROJECT/aud.cfg" ] || [ -n "$AUDCONFIG_RESET" ]; then
  sed "s|^0PATHDWG=Drawings|0PATHDWG=$PROJECT/Drawings|" "$SAMPLE/aud.cfg" >"$PROJECT/aud.cfg"
  cp "$SAMPLE/audconfiguration.xml" "$RUN/audconfiguration.xml"
fi
ln -sfn "$RUN/audconfiguration.xml" "$CONFIGDIR/$CONFIG"
registry_value() {
  mkdir -p "$RUN/registry/LocalMachine/software/autodesk/aud/2009/$1"
  printf '<values>\n%s</values>\n' "$2" >"$RUN/registry/LocalMachine/software/autodesk/aud/2009/$1/values.xml"
}
registry_value "current project" '<value name="Project" type="string">Sample</value>
'
registry_value "projects/sample" "<value name=\"Directory\" type=\"string\">$PROJECT</value>
<value name=\"configuration\" type=\"string\">$CONFIG</value>
"
export MONO_REGISTRY_PATH="$RUN/registry"
export MONO_IOMAP=all
echo "export MONO_REGISTRY_PATH=$MONO_REGISTRY_PATH MONO_IOMAP=all"
