/*
 * Decodes a compacted parameter payload and uses it to fill one invoice item's expressions and its
 * IS and IBS/CBS formulas. The two abstract lookups are delegated to the client provider, which
 * reads from the decoded response. The item checks decide whether any enrichment is needed before
 * it is attempted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.Config.Aliquota;
using IItemNFCe = MidaZa.Domain.Interfaces.IItemNFCe;

namespace MidaZa.Common.Handlers.Authorization
{
    public class AliquotaHandlerClient : AliquotaHandlerBase, IAliquotaHandlerClient
    {
        private readonly IAliquotaHandlerProviderClient _aliquotaHandlerProviderClient;

        public AliquotaHandlerClient(IAliquotaHandlerProviderClient aliquotaHandlerProviderClient)
        {
            _aliquotaHandlerProviderClient = aliquotaHandlerProviderClient;
        }

        /// <summary>
        /// The payload is decoded again on every call. Expressions are filled before the formulas
        /// are enriched, both working on the same decoded response.
        /// </summary>
        public async Task EnrichAsync(string compactedData, IItemNFCe item, string uf, int codigoIbgeMunicipio)
        {
            var data = _aliquotaHandlerProviderClient.TransformData(compactedData);
            FillExpressionsOnItem(data, item);
            await EnrichInternalAsync(data, item.IS, item.IBSCBS, uf, codigoIbgeMunicipio);
        }

        protected override async Task<T> GetAsAsync<T>(AliquotaResponse data, string key)
            => await _aliquotaHandlerProviderClient.GetAsAsync<T>(data, key);

        protected override async Task<T> GetHashFieldAsync<T>(AliquotaResponse data, string hashKey, string field)
            => await _aliquotaHandlerProviderClient.GetHashFieldAsync<T>(data, hashKey, field);

        public bool HasAnyItemToCalculate(ICollection<IItemNFCe> items)
            => HasAnyItemToCalculateInternal(items);

        /// <summary>
        /// When the emitter flag Utiliza_NT_2025_002 is false, this returns false without
        /// inspecting the items.
        /// </summary>
        public bool HasAnyItemToCalculate(ICollection<IItemNFCe> items, DadosEmissor dadosEmissor)
        {
            if (!HasAnyItemToCalculateInternal(dadosEmissor))
            {
                return false;
            }
            return HasAnyItemToCalculateInternal(items);
        }
    }
}
