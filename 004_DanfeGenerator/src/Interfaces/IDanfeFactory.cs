/*
 * Contract for obtaining an IDanfe renderer for a given DanfeType.
 */
using DanfeGenerator.Models;

namespace DanfeGenerator.Interfaces
{
    public interface IDanfeFactory
    {
        IDanfe Create(DanfeType danfeType);
    }
}
