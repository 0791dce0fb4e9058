/*
 * Builds Serilog source-context predicates once, in the constructor, so log events can be routed
 * by the namespace that produced them. Each predicate comes from Matching.FromSource, which
 * matches the exact source name or any name beneath it after a dot.
 */
using Serilog.Events;

namespace Client.Models;

public sealed class LogFilters
{
    public LogFilters()
    {
        // The SAT worker's source sits under Client.HostedServices, so its events satisfy both
        // this predicate and IsHostedService.
        IsSATHostedService = Serilog.Filters.Matching.FromSource("Client.HostedServices.ProcessarSatWorker");
        IsHostedService = Serilog.Filters.Matching.FromSource("Client.HostedServices");
        IsController = Serilog.Filters.Matching.FromSource("Client.Controllers");
        IsWorker = Serilog.Filters.Matching.FromSource("Client.Workers");
        IsHandler = Serilog.Filters.Matching.FromSource("Client.Handler");
        IsMicrosoft = Serilog.Filters.Matching.FromSource("Microsoft");
        IsSystem = Serilog.Filters.Matching.FromSource("System");
    }

    public Func<LogEvent, bool> IsController { get; }
    public Func<LogEvent, bool> IsHandler { get; }
    public Func<LogEvent, bool> IsHostedService { get; }

    public Func<LogEvent, bool> IsMicrosoft { get; }

    /// <summary>
    /// True only when none of the six category predicates match, which includes events with no
    /// source context. IsSATHostedService is not tested, but its events already fail through
    /// IsHostedService.
    /// </summary>
    public bool IsOtherLog(LogEvent logEvent)
    {
        return !IsMicrosoft(logEvent)
               && !IsSystem(logEvent)
               && !IsController(logEvent)
               && !IsHostedService(logEvent)
               && !IsWorker(logEvent)
               && !IsHandler(logEvent);
    }

    public Func<LogEvent, bool> IsSATHostedService { get; }

    public Func<LogEvent, bool> IsSystem { get; }
    public Func<LogEvent, bool> IsWorker { get; }
}
