namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// Marks a response that may be kept in the output cache.
    /// </summary>
    public interface IOutputCacheContent
    {
    }
}
