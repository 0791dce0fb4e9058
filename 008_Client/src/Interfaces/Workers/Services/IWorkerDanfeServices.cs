/*
 * Gathers the DANFE factory, generator provider and type resolver behind one worker dependency.
 */
using DanfeGenerator.Interfaces;

namespace Client.Interfaces.Workers.Services;

public interface IWorkerDanfeServices
{
    IDanfeFactory DanfeFactory { get; }
    DanfeGenerator.IDanfeGeneratorProvider DanfeProvider { get; }
    DanfeGenerator.IDanfeTypeResolverProvider DanfeTypeResolver { get; }
}
