/*
 * Adapts the query payload to ICustomDataClient: series and consumer highlight come from the base
 * class, return control and contingency are always false, and the e-mail and contingency reset
 * calls do nothing.
 */
using Client.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Consulta;

namespace Client.Models.RequestPayload
{
    public class ConsultaNf : DadosConsulta, ICustomDataClient
    {
        public bool GetControleRetornoPdv()
        {
            return false;
        }

        /// <summary>
        /// Explicit implementations route interface calls to the base class members of the same
        /// name.
        /// </summary>
        string ICustomDataClient.GetDestaqueConsumidor()
        {
            return base.GetDestaqueConsumidor();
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
