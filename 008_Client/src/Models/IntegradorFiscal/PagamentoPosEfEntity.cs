/*
 * Plain container grouping card payment data, the optional AutorizaNf sale data, and the POS and
 * TEF payment lists; it has no logic.
 */
using Client.Common.Models.IntegradorFiscal;
using Client.Models.RequestPayload;

namespace Client.Models.IntegradorFiscal;

public class PagamentoPosEfEntity
{
    public List<DadosPagamentoCartaoEntity> DadosPagamentoCartaoDigitado { get; set; }
    public AutorizaNf? DadosVenda { get; set; }
    public List<VerificarStatusValidadorEntity> PagamentosPOS { get; set; }
    public List<EnviarStatusPagamentoEntity> PagamentosTEF { get; set; }
}
