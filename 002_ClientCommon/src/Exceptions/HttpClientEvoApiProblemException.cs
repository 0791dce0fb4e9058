using Client.Common.Models;
using Microsoft.AspNetCore.Mvc;
using System;

namespace Client.Common.Exceptions
{
    /// <summary>
    /// API problem error. Problem is only readable, and no constructor shown assigns it.
    /// </summary>
    public class HttpClientEvoApiProblemException : Exception
    {
        /// <summary>
        /// Builds the message text, for example "Erro HTTP 404: Not Found. Detalhes: ... (TraceId:
        /// x)".
        /// </summary>
        private static string BuildMessage(EvoApiProblemDetails problem)
        {
            return $"Erro HTTP {problem.Status}: {problem.Title}. " +
                   $"Detalhes: {problem.Detail} (TraceId: {problem.TraceId})";
        }

        public ProblemDetails Problem { get; }
    }
}
