/*
 * Wraps a payload with an HTTP status and an error flag that only the static factories can set,
 * because the setters are private. AsBadRequest and AsInternalServerError route through AsError
 * with 400 or 500. AsOk sets 200 without the error flag.
 */
using Microsoft.AspNetCore.Mvc;

namespace MidaZa.Domain.Models.Response;

public sealed class WorkerResponse<T>
    where T : class
{
    public T Data { get; private set; }

    public bool HasError { get; private set; }

    public int HttpStatusCode { get; private set; }

    private static WorkerResponse<T> AsError(int httpStatusCode, T responseData)
    {
        return new WorkerResponse<T>
        {
            HttpStatusCode = httpStatusCode,
            HasError = true,
            Data = responseData
        };
    }

    public static WorkerResponse<T> AsBadRequest(T responseData)
    {
        return AsError(400, responseData);
    }

    public static WorkerResponse<T> AsInternalServerError(T responseData)
    {
        return AsError(500, responseData);
    }

    public static WorkerResponse<T> AsOk(T responseData)
    {
        return new WorkerResponse<T>
        {
            HttpStatusCode = 200,
            HasError = false,
            Data = responseData
        };
    }

    /// <summary>
    /// OkObjectResult carries status 200 regardless of HttpStatusCode or HasError, so only Data
    /// reaches the caller through this method.
    /// </summary>
    public IActionResult AsActionResult()
    {
        return new OkObjectResult(Data);
    }
}
