#!/bin/sh
# Builds the C stand-ins of the native plug-ins (DllImport names) into the folder given as $1:
#   libbgtandroid.so (score engine + scoring), libnative-lib.so (audio engine), libAudioAnalyze.so (noise gate),
#   libAudioProcess.so and libtestTuner.so (tuner). Needs cc. Usage: build.sh OUTDIR
set -e
out="${1:?usage: build.sh OUTDIR}"; mkdir -p "$out"; out="$(cd "$out" && pwd)"
cd "$(dirname "$0")"
CC="${CC:-cc}"; F="-O2 -w -shared -fPIC"
$CC $F -Wl,-soname,libAudioAnalyze.so -o "$out/libAudioAnalyze.so" analyze.c
$CC $F -o "$out/libnative-lib.so" audio.c -L"$out" -lAudioAnalyze -Wl,-rpath,'$ORIGIN' -lm -lpthread
$CC $F -o "$out/libbgtandroid.so" score.c -lm
$CC $F -o "$out/libAudioProcess.so" tuner.c -lm
$CC $F -o "$out/libtestTuner.so" tuner.c -lm
