/*
 * The System.Text.Json counterpart of ItemNFCeConverterHelper: it reads the array as
 * List<ItemNFCe> and exposes it as ICollection<IItemNFCe>.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Domain.Helpers
{
    [ExcludeFromCodeCoverage]
    public class ItemNFCeSystemTextConverterHelper : JsonConverter<ICollection<IItemNFCe>>
    {
        public override ICollection<IItemNFCe> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var list = JsonSerializer.Deserialize<List<ItemNFCe>>(ref reader, options);
            // A JSON null gives an empty list rather than null, so consumers can enumerate the
            // result without a null check.
            return list?.Cast<IItemNFCe>().ToList() ?? new List<IItemNFCe>();
        }

        public override void Write(Utf8JsonWriter writer, ICollection<IItemNFCe> value, JsonSerializerOptions options)
        {
            // The copy is typed List<IItemNFCe>, so System.Text.Json writes only the members
            // declared on IItemNFCe unless the options add polymorphic handling.
            JsonSerializer.Serialize(writer, value.ToList(), options);
        }
    }
}
