namespace MidaZa.Domain.Models
{
    /// <summary>
    /// The SEFAZ tpAmb codes; None means not informed.
    /// </summary>
    public enum SefazEnvironment
    {
        None = 0,
        Production = 1,
        Prod = Production,
        Homologation = 2
    }
}
