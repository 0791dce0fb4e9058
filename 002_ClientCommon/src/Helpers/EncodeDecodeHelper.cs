/*
 * Converts text to and from Base64-wrapped GZip data. EncodeToZIP compresses the UTF-8 bytes and
 * then Base64-encodes them, and DecodeToZIP reverses both steps, so each method's output is valid
 * input for the other.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Client.Common.Helpers
{
    public static class EncodeDecodeHelper
    {
        public static string DecodeToZIP(string binario)
        {
            // Input that is not valid Base64 throws FormatException here, before any decompression
            // starts.
            using (MemoryStream memoryStream = new(Convert.FromBase64String(binario)))
            {
                using var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress);
                // StreamReader reads as UTF-8 unless a byte-order mark says otherwise, which
                // matches what EncodeToZIP writes.
                using var outBuffer = new StreamReader(gzipStream);
                return outBuffer.ReadToEnd();
            }
        }

        public static string EncodeToZIP(string toEncode)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(toEncode);

            byte[] result;
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen is true because disposing the GZip stream writes its final block.
                // ToArray must therefore run after this block ends, while memoryStream is still
                // open.
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(data, 0, data.Length);
                }
                result = memoryStream.ToArray();
            }

            return Convert.ToBase64String(result);
        }
    }
}
