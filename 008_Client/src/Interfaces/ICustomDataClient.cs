using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Models;

namespace Client.Interfaces
{
    /// <summary>
    /// Adds client-side getters and setters on top of ICustomData. The DANFE resolvers constrain
    /// their payload type to this interface.
    /// </summary>
    public interface ICustomDataClient : ICustomData
    {
        /// <summary>
        /// Retornará se deseja o XML no retorno do endpoint.
        /// </summary>
        /// <returns></returns>
        bool GetControleRetornoPdv();

        /// <summary>
        /// Retornará o valor do destaque do consumidor.
        /// </summary>
        /// <returns></returns>
        string GetDestaqueConsumidor();

        /// <summary>
        /// Retornará a serie como inteiro ou o valor padrão caso seja nulo.
        /// </summary>
        /// <returns>Serie como inteiro</returns>
        int GetSerieInteger();

        /// <summary>
        /// Retornará se a emissão é de uma contingência.
        /// </summary>
        /// <returns></returns>
        bool GetTipoEmissaoContingencia();

        /// <summary>
        /// Método para remover a tag de contingência antes de fazer a validação do schema.
        /// </summary>
        void RemoveContingenciaPayload();

        /// <summary>
        /// Método para setar a variável de ambiente no payload.
        /// </summary>
        /// <param name="ambiente"></param>
        void SetAmbiente(byte ambiente);
       

        /// <summary>
        /// Método para retornar se deseja o XML do CFe no retorno do endpoint.
        /// </summary>
        /// <param name="devolveXml"></param>
        void SetDevolveXmlPdv(bool devolveXml);

        /// <summary>
        /// Método que fará a substituição do e-mail no payload onde o mesmo precisa ser string.
        /// </summary>
        /// <param name="emailNovo"></param>
        void SetEmail(string emailNovo);

        /// <summary>
        /// Método para setar a variável de tipoProduto no payload.
        /// </summary>
        /// <param name="tipoProduto"></param>
        void SetIdProduto(TipoProduto tipoProduto);
    }
}
