/*
 * Property bag in which every field is a string, including Data, dhRetorno, NrNota and Serie, so
 * no value is parsed or checked here.
 */
namespace Client.Common.External.Model
{
    public class DadosConsultaProcessoIncompleto
    {
        public string CNPJ { get; set; }
        public string cStat { get; set; }
        public string Data { get; set; }
        public string dhRetorno { get; set; }
        public string nProt { get; set; }
        public string NrNota { get; set; }
        public string Serie { get; set; }
        public string Status { get; set; }
        public string xMotivo { get; set; }
    }
}
