namespace MidaZa.Domain.Interfaces.SefazXml
{
    /// <summary>
    /// The stored XML of a document.
    /// </summary>
    public interface INotaFromRepository
    {
        string XmlDistribuicao { get; }

        string XmlLote { get; }

        string XmlRespostaSefaz { get; }
    }
}
