/*
 * Registration-query result: an enabled flag, NF-e and CT-e issuing permissions, and the standard
 * RetornoPadrao return object.
 */
using MidaZa.Domain.Models;

namespace Client.Common.External.Model
{
    public class RetornoConsultaCadastral
    {
        public bool Habilitado { get; set; }
        public bool PodeEmitirCTe { get; set; }
        public bool PodeEmitirNFe { get; set; }

        public RetornoPadrao RetornoPadrao { get; set; }
    }
}
