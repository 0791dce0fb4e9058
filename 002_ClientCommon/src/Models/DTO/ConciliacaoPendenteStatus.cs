namespace Client.Common.Models.DTO
{
    /// <summary>
    /// Status of a stored financial reconciliation; it shares the numbers of StatusSincronizacaoMid,
    /// which the reconciliation worker writes.
    /// </summary>
    public enum ConciliacaoPendenteStatus
    {
        Pendente = StatusSincronizacaoMid.Pendente
    }
}
