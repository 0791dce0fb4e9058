/*
 * Settings for one HTTP call. Unset properties keep their defaults: an empty Header,
 * "application/json", a 10-second timeout, authentication on and Compact off. Api and FullUrl
 * start as null.
 */
using System.Text.Json;

namespace Client.Common.Models
{
    public class HttpClientData
    {
        public string Api
        {
            get; set;
        }

        public string Header
        {
            get; set;
        } = string.Empty;

        public string JsonMediaType
        {
            get; set;
        } = "application/json";

        public int TimeOutSeconds
        {
            get; set;
        } = 10;

        public string FullUrl
        {
            get; set;
        }

        public bool Compact
        {
            get; set;
        }

        public bool UseAuthentication
        {
            get; set;
        } = true;
    }
}
