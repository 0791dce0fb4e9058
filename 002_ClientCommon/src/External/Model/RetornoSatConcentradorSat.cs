/*
 * Wraps a return code and an optional RetornoSat.
 */
namespace Client.Common.External.Model
{
    public class RetornoSatConcentradorSat
    {
        public int CodRetorno { get; set; }
        public RetornoSat Ret_Sat { get; set; }

        public RetornoSatConcentradorSat() : this(true) { }
        /// <summary>
        /// These assignments restate the field defaults, so false and true both leave Ret_Sat null
        /// and CodRetorno zero.
        /// </summary>
        public RetornoSatConcentradorSat(bool setDefaults)
        {
            if (!setDefaults) return;
            Ret_Sat = null;
            CodRetorno = 0;
        }
    }
}
