/*
 * Holds one log file path per log category; each path is empty unless set at initialization.
 */
namespace Client.Models;

public sealed class LogPaths
{
    public string Controllers { get; init; } = string.Empty;
    public string Other { get; init; } = string.Empty;
    public string Services { get; init; } = string.Empty;
    public string ServicesSat { get; init; } = string.Empty;
    public string Workers { get; init; } = string.Empty;
}
