/*
 * A Newtonsoft converter that lets a property typed ICollection<IItemNFCe> be read and written by
 * treating every element as the concrete ItemNFCe.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MidaZa.Domain.Helpers
{
    [ExcludeFromCodeCoverage]
    public class ItemNFCeConverterHelper : JsonConverter<ICollection<IItemNFCe>>
    {
        public override ICollection<IItemNFCe> ReadJson(JsonReader reader, Type objectType, ICollection<IItemNFCe> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The JSON array is always read as ItemNFCe objects, because an interface cannot be
            // instantiated; the result is then exposed as a new List<IItemNFCe>.
            var list = serializer.Deserialize<List<ItemNFCe>>(reader);

            return list.Cast<IItemNFCe>().ToList();
        }

        public override void WriteJson(JsonWriter writer, ICollection<IItemNFCe> value, JsonSerializer serializer)
        {
            // The collection is copied to a list and written with List<ItemNFCe> as the declared
            // type.
            serializer.Serialize(writer, value.ToList(), typeof(List<ItemNFCe>));
        }
    }
}
