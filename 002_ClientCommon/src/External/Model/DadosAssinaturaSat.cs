/*
 * Property bag of four strings: Assinatura, CNPJ, SerieSAT and a Mensagem.
 */
namespace Client.Common.External.Model
{
    public class DadosAssinaturaSat
    {
        public string Assinatura { get; set; }
        public string CNPJ { get; set; }
        public string Mensagem { get; set; }
        public string SerieSAT { get; set; }
    }
}
