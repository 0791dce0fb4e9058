/*
 * SAT operation names numbered 0 to 6, plus unprefixed aliases. Because Enum.Parse matches any
 * member name, "EnviarDadosVenda" and "SAT_EnviarDadosVenda" both parse to 5, and ConsultarJSON
 * and ConsultaJSON both give 0.
 */
namespace Client.Common.Models
{
    public enum MetodosSatDisponiveis
    {
        SAT_ConsultarJSON = 0,
        SAT_Consultar = 1,
        SAT_ConsultarStatus = 2,
        SAT_ConsultarNumeroSessao = 3,
        SAT_TesteFimAFim = 4,
        SAT_EnviarDadosVenda = 5,
        SAT_CancelarUltimaVenda = 6,
        /// <summary>
        /// The method names without the SAT_ prefix, as the concentrator routes call them.
        /// </summary>
        ConsultarJSON = SAT_ConsultarJSON,
        ConsultaJSON = SAT_ConsultarJSON,
        ConsultarSAT = SAT_Consultar,
        ConsultarStatus = SAT_ConsultarStatus,
        ConsultarStatusOperacional = SAT_ConsultarStatus,
        ConsultarNumeroSessao = SAT_ConsultarNumeroSessao,
        TesteFimAFim = SAT_TesteFimAFim,
        EnviarDadosVenda = SAT_EnviarDadosVenda,
        CancelarUltimaVenda = SAT_CancelarUltimaVenda
    }
}
