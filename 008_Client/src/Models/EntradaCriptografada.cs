/*
 * Pairs an integer index with a text value, both freely settable.
 */
namespace Client.Models
{
    public class EntradaCriptografada
    {
        public int Indice { get; set; }

        public string Texto { get; set; }
    }
}
