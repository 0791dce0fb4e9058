using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace MidaZa.Domain.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reverses EncodeToZIP: base64 text to gzip bytes to the UTF-8 string.
        /// </summary>
        public static string DecodeToZIP(this string binario)
        {
            using var memoryStream = new MemoryStream(Convert.FromBase64String(binario));
            using var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress);
            using var outBuffer = new StreamReader(gzipStream);
            return outBuffer.ReadToEnd();
        }

        /// <summary>
        /// Compresses the UTF-8 bytes with gzip and returns them as base64 text.
        /// </summary>
        public static string EncodeToZIP(this string toEncode)
        {
            var data = Encoding.UTF8.GetBytes(toEncode);

            using var memoryStream = new MemoryStream();
            using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gzipStream.Write(data, 0, data.Length);
            }

            return Convert.ToBase64String(memoryStream.ToArray());
        }

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// Drops every character outside the printable ASCII range 32 to 127.
        /// </summary>
        public static string KeepOnlyASCII32to127Chars(this string value) =>
            new string(value.Where(c => c >= 32 && c <= 127).ToArray());

        public static string RemoveAccents(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var withoutMarks = value.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);

            return new string(withoutMarks.ToArray()).Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Cuts the text to at most maxLength characters.
        /// </summary>
        public static string Resize(this string value, int maxLength) =>
            value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);

        public static string ToBase64Decode(this string value) =>
            Encoding.UTF8.GetString(Convert.FromBase64String(value));

        public static string ToBase64Encode(this string value) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

        /// <summary>
        /// Parses a member name or numeric value of T, ignoring case.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct, Enum =>
            Enum.Parse<T>(value, true);

        /// <summary>
        /// Substring that stops at the end of the text instead of throwing, with the blanks around
        /// the result removed.
        /// </summary>
        public static string TrimmedSubstring(this string value, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(value) || startIndex >= value.Length)
                return string.Empty;

            return value.Substring(startIndex, Math.Min(length, value.Length - startIndex)).Trim();
        }

        /// <summary>
        /// Null for blank text, so an optional XML element is left out; otherwise the text itself.
        /// </summary>
        public static string TryGetValue(this string value) =>
            string.IsNullOrWhiteSpace(value) ? null : value;
    }
}
