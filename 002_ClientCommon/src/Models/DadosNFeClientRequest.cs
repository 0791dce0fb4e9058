/*
 * DadosNFe subtype with a parameterless constructor that always passes false to its base.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace Client.Common.Models
{
    public class DadosNFeClientRequest : DadosNFe
    {
        public DadosNFeClientRequest() : base(false)
        {

        }
    }
}
