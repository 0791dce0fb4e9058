/*
 * Extends NotaBase with one extra field, the QrCode string.
 */
using MidaZa.Domain.Models.Queue.DataConsolidationPayload;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class Nfc : NotaBase
    {
        public string QrCode { get; set; }
    }
}
