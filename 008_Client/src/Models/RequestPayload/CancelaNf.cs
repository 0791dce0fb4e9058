/*
 * Adapts the coupon cancellation payload to ICustomDataClient; return control comes from
 * CancelaOnline and the series is read out of the access key, while the e-mail and contingency
 * operations do nothing.
 */
using Client.Interfaces;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Models.RequestPayload
{
    public class CancelaNf : DadosCfeCancelamento, ICustomDataClient
    {
        public bool GetControleRetornoPdv()
        {
            return CancelaOnline;
        }

        public string GetDestaqueConsumidor()
        {
            return null;
        }

        public int GetSerieInteger()
        {
            // Extracts the series from the ChNFe key treated as an approved note; a blank result
            // yields 0, and non-numeric text makes int.Parse throw a FormatException.
            var serie = ChaveDataExtractorHelper.GetSerieFromChave(ChNFe, StatusNota.Aprovada);
            if (string.IsNullOrWhiteSpace(serie))
                return 0;

            return int.Parse(serie);
        }

        public bool GetTipoEmissaoContingencia()
        {
            return false;
        }

        public void RemoveContingenciaPayload()
        {
        }

        public void SetEmail(string emailNovo)
        {
        }

        void ICustomDataClient.SetIdProduto(TipoProduto tipoProduto)
        {
            base.SetIdProduto(tipoProduto);
        }
    }
}
