/*
 * Pairs an integer return code with the returned Json record.
 */
namespace Client.Common.External.Model
{
    public class RetornoJsonConcentradorSat
    {
        public int codRetorno { get; set; }
        public Json retJSON { get; set; }
    }
}
