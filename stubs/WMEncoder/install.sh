#!/bin/sh
# Installs the Windows Media Encoder stand-in the Windows way: registers this folder's wmenc.exe under
# HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wmenc.exe in Mono's registry (MONO_REGISTRY_PATH, or Mono's
# default) and makes the Profiles folder beside it, where the recorder copies its profile.
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/Profiles"
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/windows/currentversion/app paths/wmenc.exe"
mkdir -p "$key"
printf '<values><value name="" type="string">%s</value></values>\n' "$here/wmenc.exe" > "$key/values.xml"
