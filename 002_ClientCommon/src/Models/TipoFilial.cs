namespace Client.Common.Models
{
    /// <summary>
    /// Kind of branch sent with an issuer to refresh; the head office is the first kind
    /// (Emit.TipoFilialEmissor numbers them from 1).
    /// </summary>
    public enum TipoFilial : byte
    {
        MATRIZ = 1
    }
}
