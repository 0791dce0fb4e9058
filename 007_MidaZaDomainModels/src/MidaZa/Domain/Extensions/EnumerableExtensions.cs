using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaZa.Domain.Extensions
{
    public static class EnumerableExtensions
    {
        public static void AddNotNull<T>(this ICollection<T> collection, T item) where T : class
        {
            if (item != null)
                collection.Add(item);
        }

        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source) =>
            source ?? Enumerable.Empty<T>();

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) =>
            source == null || !source.Any();

        public static int ToIntValue(this Enum value) => Convert.ToInt32(value);
    }
}
