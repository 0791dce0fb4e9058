#!/usr/bin/env bash
# Builds the plain stand-in for the SAT device (sat.c) with the machine's C compiler into the folder
# SatDeviceDriver searches beside Client's executable, LIBSAT/<Fabricante>_<modelo>/<file>: here
# fabricante DIMEP (0), model D-SAT (modeloSAT 1), whose Linux file is libsat.so.4.6.1 (LibraryNames).
# It is built in stubs/sat/LIBSAT, which Client's build copies into its output folder (and so into
# its tests'); it is also copied into any output folder given as an argument.
set -euo pipefail
cd "$(dirname "$0")"
pasta=LIBSAT/DIMEP_D-SAT
mkdir -p "$pasta"
"${CC:-cc}" -shared -fPIC -O2 -Wall -o "$pasta/libsat.so.4.6.1" sat.c
for saida in "$@"; do
    mkdir -p "$saida/$pasta"
    cp "$pasta/libsat.so.4.6.1" "$saida/$pasta/"
done
