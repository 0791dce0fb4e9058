/*
 * Exposes tax-rate formula operations by running the inherited AliquotaHandlerBase routines, while
 * answering that base class's key and hash-field lookups straight from IAliquotaHandlerProvider.
 * Enrichment starts with no preloaded response. Expression filling first builds a one-entry
 * response from the provider's "formulas:default" hash. The item check can be gated on the
 * issuer's data before any item is examined.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config.Aliquota;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers.Authorization
{
    public class AliquotaHandler : AliquotaHandlerBase, IAliquotaHandler
    {
        private readonly IAliquotaHandlerProvider _aliquotaHandlerProvider;

        /// <summary>
        /// The data argument is ignored, so every lookup goes to the provider by key, whatever
        /// response the base class passes in.
        /// </summary>
        protected override async Task<T?> GetAsAsync<T>(AliquotaResponse? data, string key) where T : default // fallback
        {
            return await _aliquotaHandlerProvider.GetAsAsync<T>(key);
        }

        protected override async Task<T?> GetHashFieldAsync<T>(AliquotaResponse? data, string hashKey, string field) where T : default // fallback
        {
            return await _aliquotaHandlerProvider.GetHashFieldAsync<T>(hashKey, field);
        }

        public AliquotaHandler(IAliquotaHandlerProvider aliquotaHandlerProvider)
        {
            _aliquotaHandlerProvider = aliquotaHandlerProvider;
        }

        public async Task EnrichAsync(ImpostoSeletivoFormula seletivoFormula, ImpostoIbsCbsFormula ibsCbsFormula, string uf, int codigoIbgeMunicipio)
        {
            // A null response is passed, so any lookup that reaches the overrides above reads from
            // the provider.
            await EnrichInternalAsync(null, seletivoFormula, ibsCbsFormula, uf, codigoIbgeMunicipio);
        }

        public async Task FillExpressionsOnClientItemAsync(IItemNFCe itemNFCe)
        {
            var values = await _aliquotaHandlerProvider.GetHashEntriesValuesAsync("formulas:default");

            var data = new AliquotaResponse
            {
                ParametrosCalculoTributario = new List<AliquotaModelResponse>
                {
                    new AliquotaModelResponse
                    {
                        // HasMany with KeyValues carries every value read from the hash, under the
                        // same key name it was read from.
                        HasMany = true, Key = "formulas:default", KeyValues = values
                    }
                }
            };

            FillExpressionsOnItem(data, itemNFCe);
        }

        public bool HasAnyItemToCalculate(ICollection<IItemNFCe> items)
        {
            return HasAnyItemToCalculateInternal(items);
        }

        public bool HasAnyItemToCalculate(ICollection<IItemNFCe> items, Domain.Models.Config.DadosEmissor dadosEmissor)
        {
            var requestCalculateHelper = HasAnyItemToCalculateInternal(dadosEmissor);

            // When the issuer check fails, the items are never examined and the answer is false.
            if (!requestCalculateHelper)
                return false;

            return HasAnyItemToCalculateInternal(items);
        }
    }
}
