/*
 * Pairs a nullable Cnpj string with a nullable XmlDistribuicao string.
 */
namespace Client.VALNENEX.Model
{
    public class DataGuardaXml
    {
        public string? Cnpj { get; set; }
        public string? XmlDistribuicao { get; set; }
    }
}
