/*
 * Certificate kind 1 or 2; AcSat is an alias of 1, and 0 matches neither.
 */
namespace Client.Common.Models
{
    public enum TipoCertificado
    {
        ACSAT_SEFAZ = 1,
        ICP_BRASIL = 2,
        AcSat = ACSAT_SEFAZ
    }
}
