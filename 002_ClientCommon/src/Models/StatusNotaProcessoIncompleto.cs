namespace Client.Common.Models
{
    /// <summary>
    /// Same stage numbering as the base range of StatusContingencia.
    /// </summary>
    public enum StatusNotaProcessoIncompleto
    {
        Pendente = 1,
        Enviando = 2,
        Enviado = 3,
        Cancelado = 4,
    }
}
