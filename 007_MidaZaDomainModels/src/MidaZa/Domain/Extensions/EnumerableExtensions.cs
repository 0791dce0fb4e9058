using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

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

        /// <summary>
        /// The [Description] text of the value; where several names share the value, the first one
        /// that has a description. Without one, the value's name.
        /// </summary>
        public static string GetDescription(this Enum value) =>
            value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>()?.Description)
                .FirstOrDefault(description => description != null) ?? value.ToString();
    }
}
