namespace DanfeGenerator.Models
{
    /// <summary>
    /// Picks which copy is printed; default(Via) is Estabelecimento.
    /// </summary>
    public enum Via
    {
        Estabelecimento = 0,
        Consumidor = 1
    }
}
