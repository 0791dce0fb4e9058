/*
 * Generates Danfe bytes locally through the factory and ignores baseAdress. The work runs
 * synchronously and is wrapped in a completed task, so a generator exception is thrown by the call
 * itself rather than through the task.
 */
using Client.Interfaces.DanfeGenerator;
using DanfeGenerator.Interfaces;
using DanfeGenerator.Models;

namespace Client.Strategies;
public class LocalDanfeStrategy : IDanfeGeneratorStrategy
{
    private readonly IDanfeFactory _danfeFactory;

    public LocalDanfeStrategy(IDanfeFactory danfeFactory)
    {
        _danfeFactory = danfeFactory;
    }

    public Task<byte[]> GenerateDanfeAsync(DanfeType type, DadosDanfe dados, string baseAdress)
    {
        return Task.FromResult(_danfeFactory.Create(type).GetReportBytes(dados));
    }
}
