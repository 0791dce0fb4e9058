/*
 * Select result that adds typed Data to the shared flag and errors. AsOK fills Data and leaves
 * ErrorsList null. AsError fills ErrorsList and leaves Data null, so callers must check Success
 * before reading Data.
 */
using System.Collections.Generic;

namespace MidaZa.Domain.Models.Response.CollunarNoSQlDBResponses;

public class CollunarNoSqlDbSelectResponse<T> : CollunarNoSqlDbBaseResponse
{
    public IEnumerable<T> Data { get; set; }

    public static CollunarNoSqlDbSelectResponse<T> AsError(params object[] errorsList)
        => new CollunarNoSqlDbSelectResponse<T>(false, errorsList);

    public static CollunarNoSqlDbSelectResponse<T> AsOK(IEnumerable<T> resultContent)
        => new CollunarNoSqlDbSelectResponse<T>(true) { Data = resultContent };

    public CollunarNoSqlDbSelectResponse(bool success)
    {
        Success = success;
    }

    public CollunarNoSqlDbSelectResponse(bool success, params object[] errorsList)
    {
        Success = success;
        ErrorsList = errorsList;
    }
}
