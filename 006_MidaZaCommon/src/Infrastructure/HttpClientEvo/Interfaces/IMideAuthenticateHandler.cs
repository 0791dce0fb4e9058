/*
 * Marker contract that adds no members to IAuthenticateHandler, only a distinct type to resolve.
 */
namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IMideAuthenticateHandler : IAuthenticateHandler
    {
    }
}
