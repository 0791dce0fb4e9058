/*
 * Byte-backed maker codes: 0 to 13 name makers, with SAT_CARE at 13 declared after 90 and 99.
 * DIMEP is 0, the default, so an unset value reads as that maker rather than as DESABILITADO.
 * Being a byte, the type cannot hold numbers above 255.
 */
namespace Client.Common.Models
{
    public enum Fabricante : byte
    {
        DIMEP = 0,
        URANO = 1,
        SWEDA = 2,
        BEMATECH = 3,
        GERTEC = 4,
        ELGIN = 5,
        KRYPTUS = 6,
        TANCA = 7,
        NITERE = 8,
        DARUMA = 9,
        EPSON = 10,
        SATID = 11,
        CSDEVICES = 12,
        DESABILITADO = 90,
        HOMOLOGACAO = 99,
        SAT_CARE = 13,
        /// <summary>
        /// Other spellings callers use: 99 is the emulator used in homologation, 90 means no device.
        /// </summary>
        NITEREI = NITERE,
        SAT_ID = SATID,
        Vazio = DESABILITADO,
        Unknown = DESABILITADO,
        EMULADOR = HOMOLOGACAO,
        Emulador = HOMOLOGACAO,
        SAT_Emulador = HOMOLOGACAO,
        EMULADORESSSTCF_IDEAL_WS = HOMOLOGACAO,
        ELGIN_OU_HOMOLOGACAO_MFE = HOMOLOGACAO
    }
}
