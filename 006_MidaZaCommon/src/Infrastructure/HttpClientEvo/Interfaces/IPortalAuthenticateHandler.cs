/*
 * Marker contract with no members of its own beyond IAuthenticateHandler, giving a separate type
 * to resolve.
 */
namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IPortalAuthenticateHandler : IAuthenticateHandler
    {
    }
}
