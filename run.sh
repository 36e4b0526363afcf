#!/bin/sh
# Starts Kluvan Desktop from build/ with the given arguments; through build.sh's newer C runtime where it made one.
b=$(cd "$(dirname "$0")/build" && pwd)
# No LD_LIBRARY_PATH: WebKit's helper processes must keep the system's libraries.
[ -e "$b/Kluvan" ] && exec "$b/Kluvan" --library-path "$(echo "$b"/glibc/usr/lib/*-linux-gnu)" "$b/Kluvan.Desktop" "$@"
exec "$b/Kluvan.Desktop" "$@"
