/*
 * Property bag with Nome, IdSolucao, IdentificacaoDigital and two version strings, Versao and
 * VersaoClient.
 */
namespace Client.Common.External.Model
{
    public class DadosPdv
    {
        public string IdentificacaoDigital { get; set; }
        public int IdSolucao { get; set; }
        public string Nome { get; set; }
        public string Versao { get; set; }
        public string VersaoClient { get; set; }
    }
}
