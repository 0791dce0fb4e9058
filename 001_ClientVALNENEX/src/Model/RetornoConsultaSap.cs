/*
 * Carries EnderecoSap, Usuario and Senha strings, and holds RetornoSap results either as one
 * RetornoSap or as a list. All of these start null.
 */
using System.Collections.Generic;
namespace Client.VALNENEX.Model
{
    public class RetornoConsultaSap
    {
        public string? EnderecoSap { get; set; }
        public List<RetornoSap>? ListaRetornoSap { get; set; }
        public RetornoSap? RetornoSap { get; set; }
        public string? Senha { get; set; }
        public string? Usuario { get; set; }
    }
}
