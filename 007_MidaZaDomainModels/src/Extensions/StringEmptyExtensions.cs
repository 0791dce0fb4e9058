namespace MidaZa.Domain.Extensions;

public static class StringEmptyExtensions
{
    /// <summary>string.IsNullOrEmpty as an extension: true for null and for "".</summary>
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
}
