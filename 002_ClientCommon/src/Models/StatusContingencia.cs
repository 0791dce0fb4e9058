/*
 * Contingency stages whose tens digit gives the operation and whose units digit gives the stage. 1
 * to 5 cover authorization, 11 to 14 cancellation and 21 to 24 inutilização, with units 1 pending,
 * 2 sending, 3 sent and 4 cancelled; 5, XmlAutCancInvalido, has no match in the other bands. For
 * example, 23 is 20 plus 3, an inutilização already sent, and value % 10 gives 3.
 */
namespace Client.Common.Models
{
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
        /// <summary>
        /// Other names callers use for the same stages. With several names on one value, ToString may
        /// return any of them.
        /// </summary>
        PendenteAutorizar = Pendente,
        VendaPendente = Pendente,
        EnviandoAutorizar = Enviando,
        Envio = Enviando,
        Sat = Enviando,
        AutorizadoSaida = Enviado,
        VendaLiberadaRecebimento = Enviado,
        Aut_Sefaz_Erro = XmlAutCancInvalido,
        CancelamentoPendente = Pendente_Cancelamento,
        Cancelar_Pendente = Pendente_Cancelamento,
        CancelamentoEnviando = Enviando_Cancelamento,
        Cancelar_Enviando = Enviando_Cancelamento,
        Cancelando = Enviando_Cancelamento,
        /// <summary>
        /// Four names land on 12: CancelamentoEnviando, Cancelar_Enviando, Cancelando and
        /// EnviandoCFeSatCanc.
        /// </summary>
        EnviandoCFeSatCanc = Enviando_Cancelamento,
        CancelamentoEnviado = Enviado_Cancelamento,
        CanceladoSaida = Enviado_Cancelamento,
        CancelamentoLiberadoRecebimento = Enviado_Cancelamento,
        CancelamentoCancelado = Cancelado_Cancelamento,
        InutilizacaoPendente = Pendente_Inutilizacao,
        ExclusaoPendente = Pendente_Inutilizacao,
        InutilizacaoEnviando = Enviando_Inutilizacao,
        Excluindo = Enviando_Inutilizacao,
        InutilizacaoEnviada = Enviado_Inutilizacao,
        InutilizarLiberadoRecebimento = Enviado_Inutilizacao,
        InutilizacaoCancelada = Cancelado_Inutilizacao
    }
}
