/*
 * Adapts the DadosInutilizacao payload to ICustomDataClient; return control follows the base flag,
 * with null counted as false, and the series comes straight from the base property. Consumer
 * highlight is always null, contingency always false, and the e-mail and contingency reset calls
 * do nothing.
 */
using Client.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;

namespace Client.Models.RequestPayload
{
    public class InutilizaNf : DadosInutilizacao, ICustomDataClient
    {
        public bool GetControleRetornoPdv()
        {
            if (Controle_Retorno_PDV.GetValueOrDefault())
                return true;

            return false;
        }

        public string GetDestaqueConsumidor()
        {
            return null;
        }

        public int GetSerieInteger()
        {
            return Serie;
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
