/*
 * Query request with the same six properties as CancelaNFCeIntegrador. The two are separate types,
 * so neither converts to the other.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    
    public class ConsultaNFCeIntegrador
    {
        public string ChaveAcessoValidador { get; set; }
        public string Dados { get; set; }
        public string Identificador { get; set; }
        public bool IndicaHomologacao { get; set; }
        public string NumeroSessao { get; set; }
        public string UF { get; set; }
    }
}
