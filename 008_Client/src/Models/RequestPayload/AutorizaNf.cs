/*
 * Extends the coupon authorization payload with the ICustomDataClient operations the client calls
 * on every request type. Contingency is detected from the emission type or from any filled
 * contingency field, and RemoveContingenciaPayload resets those fields so the payload can be sent
 * as a normal emission. CheckSchema defaults to true and is left out of JSON serialization.
 */
using Client.Interfaces;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Text.Json.Serialization;

namespace Client.Models.RequestPayload
{
    public class AutorizaNf : DadosCfe, ICustomDataClient
    {
        [JsonIgnore]
        public bool CheckSchema { get; set; } = true;

        public bool GetControleRetornoPdv()
        {
            if (Controle_Retorno_PDV.GetValueOrDefault())
                return true;

            return false;
        }

        public string GetDestaqueConsumidor()
        {
            return ImpDestConsumidor;
        }

        public int GetSerieInteger()
        {
            return serie;
        }

        public bool GetTipoEmissaoContingencia()
        {
            // Any one signal is enough: a contingency emission type, or a justification,
            // contingency timestamp or key holding text other than null, empty or whitespace.
            if (GetTipoEmissao() == TipoEmissao.CONTINGENCIA)
                return true;

            if (!string.IsNullOrWhiteSpace(xJust))
                return true;

            if (!string.IsNullOrWhiteSpace(dhCont))
                return true;

            if (!string.IsNullOrWhiteSpace(chNFe))
                return true;

            return false;
        }

        public void RemoveContingenciaPayload()
        {
            // Sets tpEmis to the normal value and nulls the three text fields that
            // GetTipoEmissaoContingencia inspects.
            tpEmis = (byte)TipoEmissao.NORMAL.ToIntValue();
            dhCont = null;
            xJust = null;
            chNFe = null;
        }

        public void SetEmail(string emailNovo)
        {
            email = emailNovo;
        }

        /// <summary>
        /// Explicit implementation, so callers holding the interface reach the base class
        /// SetIdProduto.
        /// </summary>
        void ICustomDataClient.SetIdProduto(TipoProduto tipoProduto)
        {
            base.SetIdProduto(tipoProduto);
        }

        public void SetTipoEmissao(byte tipoEmissaoVenda)
        {
            tipoemissao = tipoEmissaoVenda;
        }
    }
}
