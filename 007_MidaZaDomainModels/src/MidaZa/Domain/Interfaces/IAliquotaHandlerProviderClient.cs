/*
 * The same reads as the provider, but made against an AliquotaResponse, which TransformData can
 * build from compacted text.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Models.Config.Aliquota;

namespace MidaZa.Domain.Interfaces
{
    public interface IAliquotaHandlerProviderClient
    {
        Task<T> GetAsAsync<T>(AliquotaResponse data, string key);

        Task<T> GetHashFieldAsync<T>(AliquotaResponse data, string hashKey, string field);

        AliquotaResponse TransformData(string compactedData);
    }
}
