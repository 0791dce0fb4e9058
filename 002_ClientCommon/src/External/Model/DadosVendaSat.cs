/*
 * Pairs a DadosNFCe as DadosVenda with a Json; the parameterless constructor passes true, and with
 * either flag both start null.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace Client.Common.External.Model
{
    public class DadosVendaSat
    {
        public DadosVendaSat() : this(true) { }
        public DadosVendaSat(bool setDefaults)
        {
            if (setDefaults)
            {
                DadosVenda = null;
                Json = null;
            }
        }

        public DadosNFCe DadosVenda { get; set; }
        public Json Json { get; set; }
    }
}
