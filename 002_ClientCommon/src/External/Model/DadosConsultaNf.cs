/*
 * Property bag of per-status int counts, such as Autorizadas, Canceladas, Denegadas, Inutilizadas
 * and Rejeitadas, next to CNPJ, Serie, Produto and a date range kept as strings.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaNf
    {
        public int Autorizadas { get; set; }
        public int AutorizadasForaPrazo { get; set; }
        public int AutorizadasOffline { get; set; }
        public int AutorizadasOnline { get; set; }
        public int Canceladas { get; set; }
        public int CanceladasOff { get; set; }
        public string CNPJ { get; set; }
        public int Contingencia { get; set; }
        public string DataFinal { get; set; }
        public string DataInicial { get; set; }
        public int Denegadas { get; set; }
        public int Inutilizadas { get; set; }
        public string Mensagem { get; set; }
        /// <summary>
        /// Number bounds are strings here, unlike the int nInicial and nFinal of
        /// DadosConsultaFechamento.
        /// </summary>
        public string NfNumeroFinal { get; set; }
        public string NfNumeroInicial { get; set; }
        public int Pendentes { get; set; }
        public int Produto { get; set; }
        public int Rejeitadas { get; set; }
        public int SemProtocolo { get; set; }
        public string Serie { get; set; }
        /// <summary>
        /// Nothing here derives these totals from the other counts.
        /// </summary>
        public int TotalAutorizadas { get; set; }
        public int TotalEmitidas { get; set; }
    }
}
