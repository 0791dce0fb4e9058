namespace MidaZa.Domain.Models
{
    /// <summary>
    /// SEFAZ web-service action, part of the endpoint cache key.
    /// </summary>
    public enum SefazAction
    {
        Autorizacao,
        NfeAutorizacao,
        Inutilizacao,
        QrCode
    }
}
