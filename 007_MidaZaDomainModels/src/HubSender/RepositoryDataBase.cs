/*
 * Stores raw JSON request and response text together with a StatusNota enum value.
 */
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Enums;

namespace MidaZa.Domain.Models.HubSender
{
    [ExcludeFromCodeCoverage]
    public class RepositoryDataBase
    {
        public string JsonRequest { get; set; }
        public string JsonResponse { get; set; }
        public StatusNota StatusNota { get; set; }
    }
}
