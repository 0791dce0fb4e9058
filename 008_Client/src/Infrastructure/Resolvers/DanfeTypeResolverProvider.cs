/*
 * Maps a DanfeWorkerType to a resolver taken from the DI container for the requested payload type.
 * CFe and NFe get their own resolvers, and every other value gets the NFC-e resolver.
 */
using Client.Interfaces;
using Client.Interfaces.DanfeGenerator;
using Client.Models;

using Microsoft.Extensions.DependencyInjection;

namespace Client.Infrastructure.Resolvers;

public class DanfeTypeResolverProvider(IServiceProvider provider) : IDanfeTypeResolverProvider
{
    public IDanfeTypeResolver<TPayload> GetResolver<TPayload>(DanfeWorkerType type)
        where TPayload : ICustomDataClient
    {
        // GetRequiredService throws if the closed generic resolver isn't registered.
        return type == DanfeWorkerType.CFe
            ? provider.GetRequiredService<CFeDanfeTypeResolver<TPayload>>()
            : type == DanfeWorkerType.NFe
                ? provider.GetRequiredService<NfeDanfeTypeResolver<TPayload>>()
                : provider.GetRequiredService<NfceDanfeTypeResolver<TPayload>>();
    }
}
