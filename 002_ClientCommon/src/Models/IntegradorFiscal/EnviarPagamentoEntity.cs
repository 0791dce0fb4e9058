/*
 * Payment request for the integrator: CNPJ, establishment, POS serial, currency code, sale total
 * and ICMS base as decimals, plus a Guid ChaveRequisicao. Each of the three bool? flags can stay
 * unset instead of false. ChaveRequisicao is a struct and is not generated automatically.
 */
using System;
namespace Client.Common.Models.IntegradorFiscal
{
    public class EnviarPagamentoEntity
    {
        public string ChaveAcessoValidador { get; set; }
        public Guid ChaveRequisicao { get; set; }
        public string Cnpj { get; set; }
        public string CodigoMoeda { get; set; }
        public bool? EmitirCupomNFCE { get; set; }
        public int Estabelecimento { get; set; }
        public bool? HabilitarControleAntiFraude { get; set; }
        public bool? HabilitarMultiplosPagamentos { get; set; }
        public decimal IcmsBase { get; set; }
        public string Identificador { get; set; }
        public string OrigemPagamento { get; set; }
        public string SerialPos { get; set; }
        public decimal ValorTotalVenda { get; set; }
    }
}
