#!/usr/bin/env bash
# Builds the program and starts it as the console would: /Application is the package (src/),
# /Documents its own storage (Documents/). Touch lines are read from standard input.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$here/Documents"
ln -sfn "$here/src" /Application
ln -sfn "$here/Documents" /Documents
dotnet build "$here/src/MusicMatrix.csproj" -nologo -v q >&2
exec dotnet "$here/src/bin/Debug/net10.0/MusicMatrix.dll"
