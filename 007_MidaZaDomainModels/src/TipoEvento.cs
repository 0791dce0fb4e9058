namespace MidaZa.Domain.Models
{
    /// <summary>
    /// The SEFAZ tpEvento codes of the cancellation events.
    /// </summary>
    public enum TipoEvento
    {
        Cancelamento = 110111,
        Substituicao = 110112
    }
}
