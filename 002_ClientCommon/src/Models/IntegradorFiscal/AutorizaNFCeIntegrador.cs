/*
 * Input for an NFC-e authorization through the integrator: validator key, Dados payload,
 * generation time, session number, UF, homologation flag, number, total and data version.
 */
using System;

namespace Client.Common.Models.IntegradorFiscal
{
    
    public class AutorizaNFCeIntegrador
    {
        public string ChaveAcessoValidador { get; set; }
        public string Dados { get; set; }
        public DateTime DataHoraNFCeGerado { get; set; }
        public string Identificador { get; set; }
        public bool IndicaHomologacao { get; set; }
        public string NumeroNFCe { get; set; }
        public string NumeroSessao { get; set; }
        public string UF { get; set; }
        public double ValorNFCe { get; set; }
        public string VersaoDados { get; set; }
    }
}
