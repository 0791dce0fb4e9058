/*
 * Extends the NFe authorization payload with the ICustomDataClient operations: contingency
 * detection and reset, plus setters for environment, XML return flag, e-mail, emission type and
 * product id. The constructor passes false to the base constructor. CheckSchema defaults to true
 * and is excluded from JSON serialization.
 */
using Client.Interfaces;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Text.Json.Serialization;

namespace Client.Models.RequestPayload
{
    public class AutorizaNfe : DadosNFe, ICustomDataClient
    {
        [JsonIgnore]
        public bool CheckSchema { get; set; } = true;
        public AutorizaNfe() : base(false)
        {

        }

        public bool GetControleRetornoPdv()
        {
            // A null return-control flag counts as false.
            return Controle_Retorno_PDV.GetValueOrDefault();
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
            // True when the emission type is contingency or when any of the justification,
            // contingency timestamp or key fields holds non-whitespace text.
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
            // Resets tpEmis to normal and nulls the three text fields checked in
            // GetTipoEmissaoContingencia, so those fields no longer signal contingency.
            tpEmis = (byte)TipoEmissao.NORMAL.ToIntValue();
            dhCont = null;
            xJust = null;
            chNFe = null;
        }

        public void SetAmbiente(byte ambiente)
        {
            TpAmb = ambiente;
        }

        public void SetDevolveXmlPdv(bool devolveXml)
        {
            DevolveXml = devolveXml;
        }

        public void SetEmail(string emailNovo)
        {
            email = emailNovo;
        }

        public void SetIdProduto(TipoProduto tipoProduto)
        {
            // Stores the product enum after converting it through ToIntValue.
            IdProduto = tipoProduto.ToIntValue();
        }

        public void SetTipoEmissao(byte tipoEmissaoVenda)
        {
            tipoemissao = tipoEmissaoVenda;
        }
    }
}
