/*
 * Contract for a layout that renders DadosDanfe into report bytes.
 */
using DanfeGenerator.Models;

namespace DanfeGenerator.Interfaces
{
    public interface IDanfe
    {
        byte[] GetReportBytes(DadosDanfe dadosDanfe);
    }
}
