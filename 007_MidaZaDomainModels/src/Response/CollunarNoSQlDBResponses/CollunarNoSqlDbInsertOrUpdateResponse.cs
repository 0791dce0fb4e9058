/*
 * Insert or update result built through two factories. AsOK leaves ErrorsList null, because the
 * non-params constructor wins overload resolution. AsError stores the arguments as given, so a
 * call with no arguments yields an empty array.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Response.CollunarNoSQlDBResponses;

[ExcludeFromCodeCoverage]
public class CollunarNoSqlDbInsertOrUpdateResponse : CollunarNoSqlDbBaseResponse
{
    public static CollunarNoSqlDbInsertOrUpdateResponse AsError(params object[] errorsList)
        => new CollunarNoSqlDbInsertOrUpdateResponse(false, errorsList);

    public static CollunarNoSqlDbInsertOrUpdateResponse AsOK()
        => new CollunarNoSqlDbInsertOrUpdateResponse(true);

    public CollunarNoSqlDbInsertOrUpdateResponse(bool success)
    {
        Success = success;
    }

    public CollunarNoSqlDbInsertOrUpdateResponse(bool success, params object[] errorsList)
    {
        Success = success;
        ErrorsList = errorsList;
    }
}
