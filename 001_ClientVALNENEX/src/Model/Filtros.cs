/*
 * Holds three string filter values, which FiltrosNota repeats as nullable and extends with two
 * more.
 */
namespace Client.VALNENEX.Model
{
    public class Filtros
    {
        public string Cnpj { get; set; }
        public string Nota { get; set; }
        public string Serie { get; set; }
    }
}
