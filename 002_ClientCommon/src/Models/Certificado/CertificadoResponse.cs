/*
 * Plain holder of five lowercase-named strings, including an error field alongside the returned
 * content.
 */
namespace Client.Common.Models.Certificado
{
    public class CertificadoResponse
    {
        public string chave { get; set; }
        public string conteudo { get; set; }
        public string error { get; set; }
        public string numeroSerie { get; set; }
        public string vetor { get; set; }
    }
}
