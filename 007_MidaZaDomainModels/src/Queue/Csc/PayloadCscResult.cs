/*
 * Queue result that pairs a CSC string with an Id string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.Csc
{
    [ExcludeFromCodeCoverage]
    public class PayloadCscResult
    {
        public string Csc { get; set; }
        public string Id { get; set; }
    }
}
