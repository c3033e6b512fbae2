#!/bin/sh
# Builds the stand-in for KeyManagerCtrl.dll: libKeyManagerCtrl.so (Mono finds it through
# LD_LIBRARY_PATH) and, when MinGW is there, KeyManagerCtrl.dll for Windows.
set -e
cd "$(dirname "$0")"
FLAGS="-shared -O2 -Wall -Wextra -fvisibility=hidden"
gcc $FLAGS -fPIC -o libKeyManagerCtrl.so KeyManagerCtrl.c
if command -v x86_64-w64-mingw32-gcc >/dev/null; then
    x86_64-w64-mingw32-gcc $FLAGS -static-libgcc -o KeyManagerCtrl.dll KeyManagerCtrl.c -liphlpapi -lws2_32
fi
