/*
 * GTIN lookup reply kept entirely as strings, including status code, response time, product name,
 * NCM, CEST and GTIN type.
 */
namespace Client.Common.External.Model
{
    public class RetornoConsultaGtin
    {
        public string CEST { get; set; }
        public string cStat { get; set; }
        public string dhResp { get; set; }        
        public string NCM { get; set; }
        public string tpGtin { get; set; }
        public string xMotivo { get; set; }
        public string xProd { get; set; }
    }
}
