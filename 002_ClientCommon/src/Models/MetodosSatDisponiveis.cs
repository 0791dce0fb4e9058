namespace Client.Common.Models
{
    /// <summary>
    /// Zero-based, unlike most enums here; the default value is SAT_ConsultarJSON.
    /// </summary>
    public enum MetodosSatDisponiveis
    {
        SAT_ConsultarJSON = 0,
        SAT_Consultar = 1,
        SAT_ConsultarStatus = 2,
        SAT_ConsultarNumeroSessao = 3,
        SAT_TesteFimAFim = 4,
        SAT_EnviarDadosVenda = 5,
        SAT_CancelarUltimaVenda = 6
    }
}
