/*
 * Holds three non-nullable string properties that stay null until set, since no constructor or
 * initializer assigns them.
 */
namespace Client.VALNENEX.Model
{
    public class DadosAutorizacao
    {
        public string TokenAutorizacao { get; set; }
        public string UrlAutorizacao { get; set; }
        public string UrlConsulta { get; set; }
    }
}
