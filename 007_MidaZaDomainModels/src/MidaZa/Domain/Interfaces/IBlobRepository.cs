/*
 * Blob storage contract: download by container and name, or upload text with an overwrite flag.
 */
using System.Threading.Tasks;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Interfaces
{
    public interface IBlobRepository
    {
        Task<BlobInfo> DownloadAsync(string container, string name);

        Task UploadAsync(string container, string name, string content, bool overwrite);
    }
}
