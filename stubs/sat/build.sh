#!/usr/bin/env bash
# Builds the plain stand-in for the SAT device (sat.c) with the machine's C compiler into the folder
# SatDeviceDriver searches beside Client's executable, LIBSAT/<Fabricante>_<modelo>/<file>: here
# fabricante DIMEP (0), model D-SAT (modeloSAT 1), whose Linux file is libsat.so.4.6.1 (LibraryNames);
# the same file is also the MF-e library, LIBMFE/libmfe.so, loaded for an issuer on the Integrador.
# It is built in stubs/sat/LIBSAT and LIBMFE, which Client's build copies into its output folder (and
# so into its tests'); both are also copied into any output folder given as an argument.
set -euo pipefail
cd "$(dirname "$0")"
pasta=LIBSAT/DIMEP_D-SAT
mkdir -p "$pasta" LIBMFE
"${CC:-cc}" -shared -fPIC -O2 -Wall -o "$pasta/libsat.so.4.6.1" sat.c
cp "$pasta/libsat.so.4.6.1" LIBMFE/libmfe.so
for saida in "$@"; do
    mkdir -p "$saida/$pasta" "$saida/LIBMFE"
    cp "$pasta/libsat.so.4.6.1" "$saida/$pasta/"
    cp LIBMFE/libmfe.so "$saida/LIBMFE/"
done
