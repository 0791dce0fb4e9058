/*
 * Contract mapping a client name to its authentication strategy and to its cache key.
 */
namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    public interface IAuthenticationStrategyFactory
    {
        string GetCacheKey(string clientName);

        IAuthenticationStrategy GetStrategy(string clientName);
    }
}
