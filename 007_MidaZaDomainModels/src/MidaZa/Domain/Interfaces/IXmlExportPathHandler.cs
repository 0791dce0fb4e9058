/*
 * Contract that asynchronously yields the distribution XML for an export path.
 */
using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    public interface IXmlExportPathHandler
    {
        Task<string> GetXmlDistribuicaoAsync(string xmlExportPath);
    }
}
