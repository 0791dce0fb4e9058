/*
 * Maps each Fabricante value to a native library file name, with one table of .so files for Linux
 * and one of .dll files for Windows. Both are ImmutableDictionary instances built once by the
 * static initializer and never changed afterward. The indexer throws KeyNotFoundException for a
 * Fabricante that a table lacks, so probe with TryGetValue.
 */
using System.Collections.Immutable;
using System.Collections.Generic;

namespace Client.Common.Models
{
    public static class LibraryNames
    {
        /// <summary>
        /// Keys must be unique: CreateRange throws ArgumentException for a repeated key with a
        /// different value, and a throw here surfaces as TypeInitializationException on first use
        /// of LibraryNames. Values may repeat, as with BEMATECH and ELGIN, which both map to
        /// libdllsat.so.
        /// </summary>
        public static readonly ImmutableDictionary<Fabricante, string> LinuxLibraryNames = ImmutableDictionary.CreateRange([
          new KeyValuePair<Fabricante, string>(Fabricante.DIMEP, "libsat.so.4.6.1"),
          new KeyValuePair<Fabricante, string>(Fabricante.URANO, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.SWEDA, "libSATDLL_Dual.so"),
          new KeyValuePair<Fabricante, string>(Fabricante.BEMATECH, "libdllsat.so"),
          new KeyValuePair<Fabricante, string>(Fabricante.GERTEC, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.ELGIN, "libdllsat.so"),
          new KeyValuePair<Fabricante, string>(Fabricante.KRYPTUS, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.TANCA, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.NITEREI, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.DARUMA, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.EPSON, "libGERSAT.so"),
          new KeyValuePair<Fabricante, string>(Fabricante.SAT_ID, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.SAT_CARE, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.DESABILITADO, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.EMULADOR, "")
          ]);

        /// <summary>
        /// Holds the same fifteen keys as the Linux table, so a manufacturer added to one table
        /// needs adding to the other for lookups to behave alike.
        /// </summary>
        public static readonly ImmutableDictionary<Fabricante, string> WindowsLibraryNames = ImmutableDictionary.CreateRange([
          new KeyValuePair<Fabricante, string>(Fabricante.DIMEP, "sat_dimep.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.URANO, "sat_urano.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.SWEDA, "sat_sweda.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.BEMATECH, "sat_bematech.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.GERTEC, "sat_gertec.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.ELGIN, "sat_elgin.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.KRYPTUS, "sat_kryptus.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.TANCA, "sat_tanca.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.NITEREI, "sat_nitere.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.DARUMA, "sat_daruma.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.EPSON, "sat_epson.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.SAT_ID, "sat_satid.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.SAT_CARE, "satcare.dll"),
          new KeyValuePair<Fabricante, string>(Fabricante.DESABILITADO, ""),
          new KeyValuePair<Fabricante, string>(Fabricante.EMULADOR, "sat.dll")
          ]);
    }
}
