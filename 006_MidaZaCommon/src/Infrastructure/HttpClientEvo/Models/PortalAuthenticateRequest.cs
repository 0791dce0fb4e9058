/*
 * Outer body of the portal sign-in POST; it serializes as an Input object wrapping Chave.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Models
{
    [ExcludeFromCodeCoverage]
    public class PortalAuthenticateRequest
    {
        public PortalInputRequest Input { get; set; }
    }
}
