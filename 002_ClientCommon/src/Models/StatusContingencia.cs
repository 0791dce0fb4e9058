namespace Client.Common.Models
{
    /// <summary>
    /// Each operation has its own range: autorisation 1 to 5, cancellation 11 to 14, inutilisation
    /// 21 to 24. The last digit keeps the same stage across ranges (1 pending, 2 sending, 3 sent, 4
    /// cancelled).
    /// </summary>
    public enum StatusContingencia
    {
        Pendente = 1,
        Enviando = 2,
        Enviado = 3,
        Cancelado = 4,
        XmlAutCancInvalido = 5,
        Pendente_Cancelamento = 11,
        Enviando_Cancelamento = 12,
        Enviado_Cancelamento = 13,
        Cancelado_Cancelamento = 14,
        Pendente_Inutilizacao = 21,
        Enviando_Inutilizacao = 22,
        Enviado_Inutilizacao = 23,
        Cancelado_Inutilizacao = 24,
    }
}
