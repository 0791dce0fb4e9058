using Client.Common.Models;
using Client.Models;
using System.Xml.Linq;

namespace Client.Interfaces
{
    /// <summary>
    /// Builds the XML and validates it in one call, returning the status, the XML and how long
    /// validation took.
    /// </summary>
    public interface IGenerateXmlHandler<TPayload>
    {
        /// <summary>
        /// Função que irá gerar o XML com base no payload fornecido e após gerar o XML irá logo em seguida fazer a validação contra o Schema (XSD).
        /// </summary>
        /// <param name="payload">Objeto do payload objeto nf-e ou nfc-e.</param>
        /// <param name="validateSchemaParameters">Objeto com os parâmetros de configuração da solicitação para o método de validar.</param>
        /// <returns></returns>
        Task<(RetornoPadraoClient retornoPadraoClient, XDocument envXml, TimeSpan tempoValidacaoSchema)> GenerateAndValidateXmlSchemaAsync(TPayload payload, ValidateSchemaParameters validateSchemaParameters);        
    }
}
