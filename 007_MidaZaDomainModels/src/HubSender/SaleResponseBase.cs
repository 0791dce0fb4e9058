/*
 * Response fields that keep lowercase names such as chNFe, cStat and xMotivo. All are strings
 * except the nullable nNF. dhRetorno is text, so callers must parse it to get a time.
 */
namespace MidaZa.Domain.Models.HubSender
{
    public class SaleResponseBase
    {
        public string chNFe { get; set; }
        public string cStat { get; set; }
        public string Danfe { get; set; }
        public string dhRetorno { get; set; }
        public long? nNF { get; set; }
        public string nProt { get; set; }
        public string nProtAut { get; set; }
        public string XmlCompactado { get; set; }
        public string xMotivo { get; set; }
        public string xUrlDanfe { get; set; }
    }
}
