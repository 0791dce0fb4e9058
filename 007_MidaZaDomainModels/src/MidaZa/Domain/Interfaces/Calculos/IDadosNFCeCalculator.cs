namespace MidaZa.Domain.Interfaces.Calculos
{
    /// <summary>
    /// Marks a document request whose taxes can be calculated.
    /// </summary>
    public interface IDadosNFCeCalculator
    {
    }
}
