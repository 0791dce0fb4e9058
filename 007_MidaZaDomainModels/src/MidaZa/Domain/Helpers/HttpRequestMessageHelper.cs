/*
 * Builds an HttpRequestMessage whose body is the payload serialized to JSON through
 * JsonConvertHelper (Newtonsoft), sent as UTF-8 application/json.
 */
using System;
using System.Net.Http;
using System.Text;

namespace MidaZa.Domain.Helpers
{
    public static class HttpRequestMessageHelper
    {
        private const string MediaType = "application/json";

        public static HttpRequestMessage Create(object payload, HttpMethod httpMethod, Uri uri)
        {
            // A null payload serializes to the text "null", so a body is still attached.
            var json = JsonConvertHelper.Serialize(payload);
            var httpContent = new StringContent(json, Encoding.UTF8, MediaType);

            return new HttpRequestMessage(httpMethod, uri)
            {
                Content = httpContent
            };
        }
    }
}
