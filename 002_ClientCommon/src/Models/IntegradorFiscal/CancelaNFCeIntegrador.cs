/*
 * Cancellation request for the integrator: validator key, Dados, identifier, session number, UF
 * and homologation flag. It has the same shape as ConsultaNFCeIntegrador.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    
    public class CancelaNFCeIntegrador
    {
        public string ChaveAcessoValidador { get; set; }
        public string Dados { get; set; }
        public string Identificador { get; set; }
        public bool IndicaHomologacao { get; set; }
        public string NumeroSessao { get; set; }
        public string UF { get; set; }
    }
}
