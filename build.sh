#!/bin/sh
# Builds Kluvan Desktop into build/, first installing the Debian packages it needs at run time.
set -e
cd "$(dirname "$0")"
pkgs="libwebkit2gtk-4.1-0 libnotify4 xvfb xauth x11-utils"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $pkgs
fi
dotnet build src -o build
# Photino.Native needs glibc 2.38 and GCC 13's libstdc++: on an older system take Debian 13's C
# runtime into build/glibc, and its loader as build/Kluvan, which run.sh starts the program through.
ver=$(ldd --version | sed -n '1s/.* //p')
if [ "$(printf '%s\n2.38\n' "$ver" | sort -V | head -n 1)" != 2.38 ] && [ ! -e build/Kluvan ]; then
  g=$PWD/build/glibc; mkdir -p "$g/lists/partial"
  uri=$(apt-get indextargets --no-release-info --format '$(REPO_URI)' 'Release: bookworm' | head -n 1)
  echo "deb [signed-by=/usr/share/keyrings/debian-archive-keyring.gpg] $uri trixie main" > "$g/sources.list"
  set -- -o Dir::Etc::SourceList="$g/sources.list" -o Dir::Etc::SourceParts=/dev/null -o Dir::State::Lists="$g/lists"
  apt-get "$@" update
  (cd "$g" && apt-get "$@" download libc6 libstdc++6 libgcc-s1 && for d in *.deb; do dpkg -x "$d" .; done)
  cp "$(ls "$g"/usr/lib/*-linux-gnu/ld-linux-* | head -n 1)" build/Kluvan
fi
