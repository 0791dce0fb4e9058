/*
 * Minimum log level, Information unless set, plus per-source level overrides keyed by name.
 */
using Serilog.Events;

namespace Client.Models;

public sealed class LogLevelConfiguration
{
    public LogEventLevel DefaultLevel { get; init; } = LogEventLevel.Information;
    public Dictionary<string, LogEventLevel> Overrides { get; init; } = [];
}
