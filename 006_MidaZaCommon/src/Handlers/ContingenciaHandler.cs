/*
 * Decides whether an issuer emits NFC-e in contingency, and switches that mode on or off in the
 * cache. A manual flag, StatusServico 2 on the NFC-e product entry, takes priority. Failing that,
 * the SEFAZ circuit breaker for the issuer's UF decides. SetEmissorToContingenciaAsync writes the
 * flag that both check methods read first.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Response;

using System.Linq;
using System.Threading.Tasks;
using Config = MidaZa.Domain.Models.Config;

namespace MidaZa.Common.Handlers
{
    public class ContingenciaHandler : IContingenciaHandler
    {
        private readonly ICache _cache;
        private readonly ISefazCommunicationCircuitBreaker _circuitBreaker;

        public async Task<bool> CheckClientIsUnderContingenciaAsync(Config.DataEmissor dataEmissor)
        {
            if (dataEmissor == null)
                return false;

            // If the issuer has no NFC-e product, the null-conditional makes the flag false and
            // the circuit breaker still decides.
            var produtoConfiguracaoNfce = dataEmissor.Produtos.FirstOrDefault(e => e.Id == (int)TipoProduto.NFCe);
            // EmContingenciaFS
            var isContingenciaOn = produtoConfiguracaoNfce?.StatusServico == 2;
            if (isContingenciaOn)
                return true;

            var uf = dataEmissor.Pessoa.Endereco.UF;

            return await _circuitBreaker.IsCircuitOpenAsync(uf);
        }

        public async Task<TipoContingencia> CheckContingenciaAsync(Config.DataEmissor dataEmissor)
        {
            // Unlike the boolean check, First throws InvalidOperationException when the issuer has
            // no NFC-e product entry.
            var produtoConfiguracaoNfce = dataEmissor.Produtos.First(e => e.Id == (int)TipoProduto.NFCe);

            // EmContingenciaFS
            var isContingenciaOn = produtoConfiguracaoNfce.StatusServico == 2;
            if (isContingenciaOn)
                return TipoContingencia.ContingenciaFS;

            var uf = dataEmissor.Pessoa.Endereco.UF;

            var isCircuitOpen = await _circuitBreaker.IsCircuitOpenAsync(uf);

            // An open circuit for the issuer's UF maps to Nortmal. Only a closed circuit with no
            // manual flag gives Off.
            if (isCircuitOpen)
                return TipoContingencia.Nortmal;

            return TipoContingencia.Off;
        }

        public async Task<ContingenciaResponse> SetEmissorToContingenciaAsync(string cnpj, bool contingenciaOn)
        {
            var dataEmissor = await _cache.GetDataEmissorAsync(cnpj);

            if (dataEmissor is null)
                return ContingenciaResponse.AsDataEmissorNotFoundFailure(cnpj);

            var produtoConfiguracaoNfce = dataEmissor.Produtos?.FirstOrDefault(p => p.Id == (int)TipoProduto.NFCe);

            if (produtoConfiguracaoNfce is null)
                return ContingenciaResponse.AsProductNFCeNotExistsFailure(cnpj);

            // Turning the mode off writes 1, so the check methods then fall through to the circuit
            // breaker.
            if (contingenciaOn)
                produtoConfiguracaoNfce.StatusServico = 2; // 2: contingência
            else
                produtoConfiguracaoNfce.StatusServico = 1;

            // The whole issuer record is written back, so later cache reads by CNPJ see the new
            // status.
            await _cache.SetDataEmissorAsync(dataEmissor);
            return ContingenciaResponse.AsSuccess(cnpj);
        }

        public ContingenciaHandler(ICache cache, ISefazCommunicationCircuitBreaker circuitBreaker)
        {
            _cache = cache;
            _circuitBreaker = circuitBreaker;
        }
    }
}
