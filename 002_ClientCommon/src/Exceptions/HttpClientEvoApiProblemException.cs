/*
 * Exception that wraps a parsed problem-details object, builds its message from the status, title,
 * detail and trace id, and exposes the object through Problem.
 */
using Client.Common.Models;
using System;

namespace Client.Common.Exceptions
{
    /// <summary>
    /// API problem error; Problem holds the parsed problem details.
    /// </summary>
    public class HttpClientEvoApiProblemException : Exception
    {
        /// <summary>
        /// BuildMessage runs before the base constructor, so problem must not be null.
        /// </summary>
        public HttpClientEvoApiProblemException(EvoApiProblemDetails problem) : base(BuildMessage(problem))
        {
            Problem = problem;
        }

        private static string BuildMessage(EvoApiProblemDetails problem)
        {
            // For example, Status 404 and Title "Not Found" give "Erro HTTP 404: Not Found.
            // Detalhes: ..." followed by the trace id.
            return $"Erro HTTP {problem.Status}: {problem.Title}. " +
                   $"Detalhes: {problem.Detail} (TraceId: {problem.TraceId})";
        }

        public ProblemDetails Problem { get; }
    }
}
