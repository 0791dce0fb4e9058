/*
 * Base request type carrying a single chNFe string for event requests.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class EventRequestBase
    {
        public string chNFe { get; set; }
    }
}
