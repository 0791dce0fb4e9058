/*
 * Log entry that holds a context label, a message and a payload of any object type.
 */
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace MidaZa.Domain.Models.Logger
{

    [ExcludeFromCodeCoverage]
    public class EventLoggerData
    {
        public string Context { get; set; }
        public string Message { get; set; }
        public object Payload { get; set; }
    }
}
