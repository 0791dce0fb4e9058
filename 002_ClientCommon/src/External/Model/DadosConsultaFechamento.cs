/*
 * Property bag with CNPJ, Serie, string dates DataInicial and DataFinal, an nInicial to nFinal
 * number range, and Autorizadas and Canceladas counts.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaFechamento
    {
        public int Autorizadas { get; set; }
        public int Canceladas { get; set; }
        public string CNPJ { get; set; }
        public string DataFinal { get; set; }
        public string DataInicial { get; set; }
        public string Mensagem { get; set; }
        public int nFinal { get; set; }
        public int nInicial { get; set; }
        public string Serie { get; set; }
    }
}
