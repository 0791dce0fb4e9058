/*
 * Models a response holding a list of AliquotaModelResponse entries and an optional change date.
 * Each entry pairs a key with a JToken value and a string dictionary.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config.Aliquota
{
    [ExcludeFromCodeCoverage]
    public class AliquotaModelResponse
    {
        public bool HasMany { get; set; }

        public string Key { get; set; }

        public IDictionary<string, string> KeyValues { get; set; }

        public JToken Value { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class AliquotaResponse
    {
        public AliquotaResponse()
        {
            // The list starts empty, so a new response can be iterated or appended to without a
            // null check.
            ParametrosCalculoTributario = new List<AliquotaModelResponse>();
        }

        public DateTime? DataAlteracaoParametrosCalculoTributario { get; set; }

        public List<AliquotaModelResponse> ParametrosCalculoTributario { get; set; }
    }
}
