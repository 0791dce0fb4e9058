using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Per-action rate limit: at most MaxNumberOfRequest requests per key within
    /// MaxTimeWindowRequest.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Method)]
    public class LimitRequestAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Número máximo de requisições permitidas para chave.
        /// </summary>
        public int MaxNumberOfRequest { get; set; }
        /// <summary>
        /// Janela de tempo na qual serão cotadas as requisições.
        /// </summary>
        public int MaxTimeWindowRequest { get; set; }
        /// <summary>
        /// Tipo que abriga o método estático que recupera o valor do header que será utilizado como chave para cotagem.
        /// </summary>
        [JsonIgnoreAttribute]
        public Type RouteKeyRecoverHelperType { get; set; }
    }
}
