/*
 * Return item holding a code, a description, an error or warning location, and an XML payload.
 */
namespace Client.Common.External.Model
{
    public class RetornoEfdReinf
    {
        public string codigo { get; set; }
        public string descricao { get; set; }
        public string localizacaoErroAviso { get; set; }
        public string XML { get; set; }
    }
}
