using System;

namespace Client.Common.Util
{
    /// <summary>
    /// InfrastructureUtil.TempoRetornoProcessamento called on the start time.
    /// </summary>
    public static class InfrastructureUtilExtensions
    {
        public static string TempoRetornoProcessamento(this DateTime inicio) => InfrastructureUtil.TempoRetornoProcessamento(inicio);
    }
}
