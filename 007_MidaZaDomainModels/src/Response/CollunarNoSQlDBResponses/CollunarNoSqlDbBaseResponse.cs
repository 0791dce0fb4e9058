/*
 * Shared success flag and untyped error list for database operation results.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Response.CollunarNoSQlDBResponses;

[ExcludeFromCodeCoverage]
public abstract class CollunarNoSqlDbBaseResponse
{
    public object[] ErrorsList { get; set; }
    public bool Success { get; set; }
}
