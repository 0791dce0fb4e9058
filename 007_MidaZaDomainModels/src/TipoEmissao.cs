namespace MidaZa.Domain.Models
{
    /// <summary>
    /// The SEFAZ tpEmis codes: 1 normal, 6 SVC-AN contingency, 9 NFC-e off-line contingency.
    /// </summary>
    public enum TipoEmissao
    {
        Normal = 1,
        NORMAL = Normal,
        tpEmis_Normal = Normal,

        ContingenciaSVCAN = 6,

        CONTINGENCIA = 9,
        contingencia_off_line = CONTINGENCIA,
        tpEmis_NFCe_OffLine = CONTINGENCIA,
        ECF = CONTINGENCIA
    }
}
