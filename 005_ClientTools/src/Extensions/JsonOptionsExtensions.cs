/*
 * Builds one shared set of System.Text.Json settings and copies it into options supplied by the
 * caller. A private static instance is configured once, when the type initializes, with exact
 * property names, case-insensitive matching, skipping of nulls on write and a fixed list of
 * lenient converters. Default then copies those settings onto any options object it is given.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MidaZa.Common.Serialization.Json;

namespace Client.Tools.Extensions;

public static class JsonOptionsExtensions
{
    private static readonly JsonSerializerOptions _options = InitJsonOptions();

    /// <summary>
    /// Registers one converter per numeric, boolean and string type, then the nullable variants of
    /// the numeric and boolean ones.
    /// </summary>
    private static JsonSerializerOptions AddConverters(this JsonSerializerOptions options)
    {
        options.Converters.Add(new Int16JsonConverter());
        options.Converters.Add(new Int32JsonConverter());
        options.Converters.Add(new Int64JsonConverter());
        options.Converters.Add(new ByteJsonConverter());
        options.Converters.Add(new StringJsonConverter());
        options.Converters.Add(new DoubleJsonConverter());
        options.Converters.Add(new BooleanJsonConverter());

        options.Converters.Add(new Int16NullableJsonConverter());
        options.Converters.Add(new Int32NullableJsonConverter());
        options.Converters.Add(new Int64NullableJsonConverter());
        options.Converters.Add(new ByteNullableJsonConverter());
        options.Converters.Add(new DoubleNullableJsonConverter());
        options.Converters.Add(new BooleanNullableJsonConverter());

        return options;
    }

    private static JsonSerializerOptions AddOptions(this JsonSerializerOptions options)
    {
        // A null policy keeps C# property names as written, while reading still matches any
        // casing.
        options.PropertyNamingPolicy = null;
        options.PropertyNameCaseInsensitive = true;
        options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;

        return options;
    }

    private static JsonSerializerOptions InitJsonOptions()
    {
        var options = new JsonSerializerOptions();

        options.AddOptions();
        options.AddConverters();

        return options;
    }

    /// <summary>
    /// Mutates and returns the given options so calls can be chained. The same converter instances
    /// held by the shared options are added, and converters already in the list stay there.
    /// </summary>
    public static JsonSerializerOptions Default(this JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = _options.PropertyNamingPolicy;
        options.PropertyNameCaseInsensitive = _options.PropertyNameCaseInsensitive;
        options.DefaultIgnoreCondition = _options.DefaultIgnoreCondition;

        foreach (var converter in _options.Converters)
            options.Converters.Add(converter);
        
        return options;
    }
}
