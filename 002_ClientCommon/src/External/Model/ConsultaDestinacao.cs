/*
 * Property bag of query inputs; UltimoNSU defaults to zero, while IndicaResumo and SituacaoNFe may
 * stay null.
 */
namespace Client.Common.External.Model
{
    public class ConsultaDestinacao
    {
        public string chNFe { get; set; }
        public string CNPJ { get; set; }
        public bool? IndicaResumo { get; set; }
        public int? SituacaoNFe { get; set; }
        public int UltimoNSU { get; set; }
    }
}
