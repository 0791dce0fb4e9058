/*
 * Holds two nullable XML strings, and both are null on a new instance.
 */
namespace Client.VALNENEX.Model
{
    public class GuardaXml
    {
        public string? Xml { get; set; }

        public string? XmlRetornoCancelamento { get; set; }

    }
}
