/*
 * Serilog enricher that rewrites each event's SourceContext property. The quotes from the rendered
 * value are trimmed, and everything before the first "Client.Core" is cut off. Events with no
 * SourceContext pass through unchanged.
 */
using Serilog.Core;
using Serilog.Events;

namespace Client.Helpers.Login
{
    public class CustomSourceContextEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.Properties.TryGetValue(Constants.SourceContextPropertyName, out var sourceContextValue))
            {
                var sourceContext = sourceContextValue.ToString().Trim('"');
                // For example, "Foo.Client.Core.Service" becomes "Client.Core.Service". The match
                // is case-sensitive, and text without "Client.Core" is kept whole.
                var relativePath = sourceContext.Contains("Client.Core") ? sourceContext[sourceContext.IndexOf("Client.Core")..] : sourceContext;
                var customSourceContext = new LogEventProperty(Constants.SourceContextPropertyName, new ScalarValue(relativePath));
                logEvent.AddOrUpdateProperty(customSourceContext);
            }
        }
    }
}
