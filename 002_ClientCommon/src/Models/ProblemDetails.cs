/*
 * Holds error response fields, including a numeric status code and a trace identifier.
 */
namespace Client.Common.Models;

public class ProblemDetails
{
    public string? Type { get; set; }
    public string? Title { get; set; }
    public int Status { get; set; }
    public string? Detail { get; set; }
    public string? Instance { get; set; }
    public string? TraceId { get; set; }
}
