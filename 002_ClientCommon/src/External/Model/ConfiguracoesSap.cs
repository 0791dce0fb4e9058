/*
 * Property bag holding CNPJ, Endereco, Usuario and Senha, together with a Sucesso flag and an Erro
 * message.
 */
namespace Client.Common.External.Model
{
    public class ConfiguracoesSap
    {
        public string CNPJ { get; set; }
        public string Endereco { get; set; }
        public string Erro { get; set; }
        public string Senha { get; set; }
        public bool Sucesso { get; set; }
        public string Usuario { get; set; }
    }
}
