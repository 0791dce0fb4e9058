namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Status of a document. Each name the callers use is its own value, since the strategy and
    /// bucket maps keyed by it reject duplicates.
    /// </summary>
    public enum StatusNota
    {
        None = 0,
        Autorizado,
        Aprovada,
        Inutilizado,
        InutilizacaoReprovada,
        InutilizacaoAutorizada,
        Inutilizada_Pendente,
        Emitida_DocumentoAutorizado,
        Cancelada,
        CanceladaRecebida,
        CancelamentoAutorizado,
        Denegada,
        Rejeitada,
        RejeicaoRecebida,
        Erro_ConsultarNovamente,
        Pendente_TransmissaoContingencia,
        eAutorizado,
        eCancelado,
        eDenegado,
        eRejeitadoCancelamento,
        StatusNotaAutorizada,
        StatusNotaCancelada,
        StatusNotaEventoAutorizado,
        StatusNotaNaoTransmitidaAssinada,
        StatusNotaRejeicao,
        StatusNotaTransmitidaEConsultadaInutilizada,
        StatusNotaValidada
    }
}
