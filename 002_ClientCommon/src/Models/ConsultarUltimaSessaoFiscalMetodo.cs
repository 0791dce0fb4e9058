/*
 * Which operation a last-session query covers, 1 or 2; 0 names neither.
 */
namespace Client.Common.Models
{
    public enum ConsultarUltimaSessaoFiscalMetodo
    {
        EnviarDadosVenda = 1,
        CancelarUltimaVenda = 2,
    }
}
