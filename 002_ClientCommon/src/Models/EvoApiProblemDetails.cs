/*
 * ASP.NET Core ProblemDetails error body with an added optional TraceId string.
 */
using Microsoft.AspNetCore.Mvc;

namespace Client.Common.Models
{
    public class EvoApiProblemDetails : ProblemDetails
    {
        public string? TraceId { get; set; }
    }
}
