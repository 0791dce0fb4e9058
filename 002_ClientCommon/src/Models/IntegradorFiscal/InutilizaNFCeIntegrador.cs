/*
 * Number-voiding request with session, UF, homologation flag and NumeroNFCe. Serializers that use
 * property names write versaoDados in lower case as written.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    
    public class InutilizaNFCeIntegrador
    {
        public string ChaveAcessoValidador { get; set; }
        public string Dados { get; set; }
        public string Identificador { get; set; }
        public bool IndicaHomologacao { get; set; }
        public string NumeroNFCe { get; set; }
        public string NumeroSessao { get; set; }
        public string UF { get; set; }
        public string versaoDados { get; set; }
    }
}
