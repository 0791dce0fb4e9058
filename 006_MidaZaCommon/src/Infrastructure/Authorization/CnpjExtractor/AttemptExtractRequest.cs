/*
 * Parses the payload's text as RequestBase and returns its Cnpj. The result is null for a null
 * payload, a null parse result or a missing field.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;

namespace MidaZa.Common.Infrastructure.Authorization.CnpjExtractor
{
    public class AttemptExtractRequest : IPayloadCnpjExtractor
    {
        public string? GetCnpj(object? payload)
        {
            if (payload is null) return null;
            var jobject = JsonConvertHelper.Deserialize<RequestBase>(payload.ToString());
            return jobject?.Cnpj;
        }
    }
}
