/*
 * Checks a raw response body and throws HttpClientEvoApiProblemException when it parses as problem
 * details with a status above 200. Any other body returns silently.
 */
using Client.Common.Exceptions;
using Client.Common.Models;
using System.Net;

namespace Client.Common.Helpers
{
    public static class HttpResponseHelper
    {
        public static void EnsureSuccess(string response)
        {
            if (TryParseProblem(response, out var problem)) HandleError(problem);
        }

        private static void HandleError(EvoApiProblemDetails problem)
        {
            throw new HttpClientEvoApiProblemException(problem);
        }

        /// <summary>
        /// A deserialization failure returns false, so non-JSON bodies pass. A null result or null
        /// Status compares as false. For example, Status 400 exceeds 200 and causes a throw.
        /// </summary>
        private static bool TryParseProblem(string json, out EvoApiProblemDetails problem)
        {
            problem = null;

            try
            {
                problem = JsonSerializerHelper.Deserialize<EvoApiProblemDetails>(json);
            }
            catch
            {
                return false;
            }

            return problem?.Status > HttpStatusCode.OK.GetHashCode();
        }
    }
}
