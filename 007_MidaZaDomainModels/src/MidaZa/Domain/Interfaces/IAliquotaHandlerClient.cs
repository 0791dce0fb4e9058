/*
 * Per-item variant driven by compacted data text. It enriches one item for a UF and municipality
 * code, and tells whether any item in a collection needs calculating.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Interfaces
{
    public interface IAliquotaHandlerClient
    {
        Task EnrichAsync(string compactedData, IItemNFCe item, string uf, int codigoIbgeMunicipio);

        bool HasAnyItemToCalculate(ICollection<IItemNFCe> items);

        bool HasAnyItemToCalculate(ICollection<IItemNFCe> items, DadosEmissor dadosEmissor);
    }
}
