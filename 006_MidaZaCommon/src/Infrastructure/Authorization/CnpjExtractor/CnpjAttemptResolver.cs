/*
 * Tries each payload extractor in list order and returns the first non-null CNPJ, so a top-level
 * Cnpj field wins over one cut from an event's access key.
 */
using MidaZa.Domain.Interfaces;
using System.Collections.Generic;

namespace MidaZa.Common.Infrastructure.Authorization.CnpjExtractor
{
    public class CnpjAttemptResolver
    {
        private readonly IEnumerable<IPayloadCnpjExtractor> _midePayloadExtractor;
        private static List<IPayloadCnpjExtractor> InitializeMidePayloadExtractor()
        {
            return new List<IPayloadCnpjExtractor>
            {
                new AttemptExtractRequest(),
                new AttemptExtractEventRequest()
            };
        }

        public CnpjAttemptResolver()
        {
            _midePayloadExtractor = InitializeMidePayloadExtractor();
        }

        public string? GetCnpj(object? payload)
        {
            foreach (var ext in _midePayloadExtractor)
            {
                var cnpj = ext.GetCnpj(payload);
                // An empty string is not null, so it is returned and ends the search.
                if (cnpj is not null)
                {
                    return cnpj;
                }
            }
            return null;
        }
    }
}
