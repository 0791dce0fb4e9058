/*
 * Read with default System.Text.Json options, so JSON names must match the property names in case.
 * Only Token is used.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Models
{
    [ExcludeFromCodeCoverage]
    public class PortalAuthResponse
    {
        public DateTime ExpiraEm { get; set; }
        public string Token { get; set; }
    }

}
