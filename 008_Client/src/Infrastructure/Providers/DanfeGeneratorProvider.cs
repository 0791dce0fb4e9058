/*
 * Always hands out the single injected DANFE generator strategy, whatever the two boolean
 * arguments are.
 */
using Client.Interfaces.DanfeGenerator;

namespace Client.Infrastructure.Providers;

public class DanfeGeneratorProvider : IDanfeGeneratorProvider
{
    private readonly IDanfeGeneratorStrategy _local;

    public DanfeGeneratorProvider(IDanfeGeneratorStrategy local)
    {
        _local = local;
    }

    public IDanfeGeneratorStrategy GetDanfeGeneratorStrategy(bool hasContingency, bool isOnRenrilix)
    {
        return _local;
    }
}
