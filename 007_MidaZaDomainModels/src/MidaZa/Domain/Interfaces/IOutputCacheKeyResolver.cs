namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// A request that names its own output-cache key.
    /// </summary>
    public interface IOutputCacheKeyResolver
    {
        string Resolve();
    }
}
