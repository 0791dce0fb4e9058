/*
 * Bundles an integer return code, the Json record and a standard RetornoPadrao result.
 */
using MidaZa.Domain.Models;

namespace Client.Common.External.Model
{
    public class RetornoPadraoConcentradorSat
    {
        public int codRetorno { get; set; }
        public Json oJSON { get; set; }
        public RetornoPadrao ret_padrao { get; set; }
    }
}
