/*
 * Pairs a DadosCancelamento with a Json; the parameterless constructor passes true to the bool
 * constructor.
 */
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Common.External.Model
{
    public class DadosCancelamentoSat
    {
        public DadosCancelamentoSat() : this(true) { }
        public DadosCancelamentoSat(bool setDefaults)
        {
            // Either way both properties end up null.
            if (setDefaults)
            {
                DadosCancelamento = null;
                Json = null;
            }
        }

        public DadosCancelamento DadosCancelamento { get; set; }
        public Json Json { get; set; }
    }
}
