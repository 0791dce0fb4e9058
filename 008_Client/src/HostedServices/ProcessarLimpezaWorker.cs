/*
 * Runs as a recurring background worker. On Linux, with cleanup enabled, each run forces a full
 * compacting collection that includes the large object heap. It logs the heap size before and
 * after at debug level.
 */
using Client.Common.Interfaces;
using Client.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    /// <summary>
    /// On Linux, hands the memory the program no longer uses back to the system every
    /// LinuxMemoryCleanup.IntervalMinutes, while LinuxMemoryCleanup.Enabled.
    /// </summary>
    public class ProcessarLimpezaWorker : BackgroundRecurrentWorker
    {
        public ProcessarLimpezaWorker(ILogger<ProcessarLimpezaWorker> logger,
                                      IServiceScopeFactory serviceScopeFactory,
                                      IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
        }

        protected override Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            // This is checked on every run; on other systems, or with cleanup off, the run returns
            // without touching the collector.
            if (!OperatingSystem.IsLinux() || !ClientParameters.LinuxMemoryCleanup.Enabled)
                return Task.CompletedTask;

            // Passing false reads the size without forcing a collection first.
            var antes = GC.GetTotalMemory(false);
            // This setting covers only the next blocking full collection and then resets, so it is
            // set again on each run.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            // Aggressive mode requires blocking and compacting both to be true, which these last
            // two arguments give.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Aggressive, true, true);
            GC.WaitForPendingFinalizers();
            _logger.LogAsDebug($"Limpeza de memória: {antes} -> {GC.GetTotalMemory(false)} bytes", nameof(ExecuteRecurrenceAsync));

            return Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            // Converts the configured minutes to a TimeSpan, so 15 gives fifteen minutes.
            return TimeSpan.FromMinutes(ClientParameters.LinuxMemoryCleanup.IntervalMinutes);
        }
    }
}
