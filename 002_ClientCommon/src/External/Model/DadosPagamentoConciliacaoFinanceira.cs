/*
 * Property bag for one DetPagList entry of DadosConciliacaoFinanceira, mixing the int codes
 * indPag, tPag and tBand with CNPJ, UF and date strings.
 */
namespace Client.Common.External.Model
{
    public class DadosPagamentoConciliacaoFinanceira
    {
        public string cAut { get; set; }
        public string CNPJIF { get; set; }
        public string CNPJPag { get; set; }
        public string CnpjReceb { get; set; }
        public string dPag { get; set; }
        public int indPag { get; set; }
        public int tBand { get; set; }
        public int tPag { get; set; }
        public string UFPag { get; set; }
        public string UfReceb { get; set; }
        /// <summary>
        /// vPag is a double and dPag a string, and neither is validated here.
        /// </summary>
        public double vPag { get; set; }
        public string xPag { get; set; }
    }

}
