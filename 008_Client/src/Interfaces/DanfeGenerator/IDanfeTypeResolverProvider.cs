/*
 * Hands out a resolver for a DanfeWorkerType, typed to an ICustomDataClient payload.
 */
using Client.Models;

namespace Client.Interfaces.DanfeGenerator
{
    public interface IDanfeTypeResolverProvider
    {
        IDanfeTypeResolver<TPayload> GetResolver<TPayload>(DanfeWorkerType workerType)
            where TPayload : ICustomDataClient;
    }
}
