/*
 * Gathers the DANFE factory, generator provider and type resolver into one object that workers
 * receive as a single dependency. Each reference is assigned once in the constructor and exposed
 * without a setter.
 */
using Client.Interfaces.DanfeGenerator;
using Client.Interfaces.Workers.Services;
using DanfeGenerator.Interfaces;

namespace Client.Workers.Services;

public class WorkerDanfeServices : IWorkerDanfeServices
{
    private IDanfeFactory _danfeFactory;
    private IDanfeGeneratorProvider _danfeProvider;
    private IDanfeTypeResolverProvider _danfeTypeResolver;

    public WorkerDanfeServices(IDanfeFactory factory, IDanfeGeneratorProvider provider, IDanfeTypeResolverProvider typeResolver)
    {
        _danfeFactory = factory;
        _danfeProvider = provider;
        _danfeTypeResolver = typeResolver;
    }

    public IDanfeFactory DanfeFactory => _danfeFactory;

    public IDanfeGeneratorProvider DanfeProvider => _danfeProvider;

    public IDanfeTypeResolverProvider DanfeTypeResolver
        => _danfeTypeResolver;
}
