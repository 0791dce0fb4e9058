/*
 * Inner sign-in object; Chave carries the configured portal key.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Models
{
    [ExcludeFromCodeCoverage]
    public class PortalInputRequest
    {
        public string Chave { get; set; }
    }
}
