namespace MidaZa.Domain.Models
{
    /// <summary>
    /// DANFE layout asked for in TpDanfe; any other value gives the default layout.
    /// </summary>
    public enum TipoEmissaoDanfe
    {
        FS_RETRATO = 1,
        FS_A4_SIMPLIFICADO = 2,
        FS_A4_SIMPLIFICADO_RETRATO = 3,
        FS_A4_SIMPLIFICADO_RETRATO_RESUMIDO = 4
    }
}
