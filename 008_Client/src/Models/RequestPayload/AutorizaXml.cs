/*
 * Adapts the XML authorization payload to ICustomDataClient with fixed answers: no return control,
 * no consumer highlight, never contingency and an empty contingency reset. The e-mail goes into
 * EmailNfce, and the product id is kept in a property hidden from JSON.
 */
using Client.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Text.Json.Serialization;

namespace Client.Models.RequestPayload
{
    public class AutorizaXml : DadosXml, ICustomDataClient
    {
        [JsonIgnore]
        public int IdProduto { get; private set; }

        public bool GetControleRetornoPdv()
        {
            return false;
        }

        public string GetDestaqueConsumidor()
        {
            return null;
        }

        public int GetSerieInteger()
        {
            // A series that is missing or not numeric yields 0, because TryParse leaves the out
            // value at zero when it fails.
            int.TryParse(GetSerie(), out int serieTryPasse);

            return serieTryPasse;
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
            EmailNfce = emailNovo;
        }

        public void SetIdProduto(TipoProduto tipoProduto)
        {
            // Keeps the enum's hash code as the id.
            IdProduto = tipoProduto.GetHashCode();
        }
    }
}
