/*
 * Declares downloading a list of SEFAZ status codes, purging stored codes and listing them.
 */
using Client.Common.External.Model;

namespace Client.Infrastructure.Interfaces
{
    public interface IStatusSefazMidHandler
    {
        Task DownloadStatusSefazAsync(IList<StatusSefaz> statusSefazList);
        Task ExpurgaCodigosSefazAsync();
        Task<IList<StatusSefaz>> ListaCodigosAsync();
    }
}
