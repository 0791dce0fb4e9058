namespace Client.Common.Models
{
    /// <summary>
    /// The issuer's environment, as tpAmb numbers it (2 is homologation).
    /// </summary>
    public enum TipoAmbiente
    {
        Homologacao = 2
    }
}
