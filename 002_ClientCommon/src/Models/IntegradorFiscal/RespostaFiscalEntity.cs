/*
 * Fiscal response data: access keys, CNPJ, identifier, queue id, acquirer, brand, NSU, approval
 * and document numbers, plus ImpressaoFiscal text. IdFila is long here, while RespostaVFPe.IdFila
 * is an int.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    public class RespostaFiscalEntity
    {
        public string Adquirente { get; set; }
        public string Bandeira { get; set; }
        public string ChaveAcesso { get; set; }
        public string ChaveAcessoValidador { get; set; }
        public string Cnpj { get; set; }
        public string Identificador { get; set; }
        public long IdFila { get; set; }        
        public string ImpressaoFiscal { get; set; }
        public string Nsu { get; set; }
        public string NumerodeAprovacao { get; set; }
        public string NumeroDocumento { get; set; }
    }
}
