using Client.Helpers.Initialization;

namespace Client.Interfaces
{
    /// <summary>
    /// Startup checks: whether the database exists and the update status, plus messages pushed to
    /// the client.
    /// </summary>
    public interface IInitializationService
    {
        /// <summary>
        /// Função para verificar se o banco de dados já existe.
        /// </summary>
        /// <returns></returns>
        Task<bool> CheckIfDataBaseExistsAsync();

        /// <summary>
        /// Função para chamar e consultar a procedure responsável por verificar e enviar a mensagem no caso da automática estar ativa.
        /// </summary>
        /// <returns></returns>
        Task<InitializationInfo> CheckUpdatingStatusAsync();

        /// <summary>
        /// Envia uma mensagem de erro diretamente ao cliente.
        /// </summary>
        /// <param name="message">Mensagem informando qual o erro.</param>
        Task SendErrorMessageToClientAsync(string message);

        /// <summary>
        /// Envia uma mensagem ao cliente.
        /// </summary>
        /// <param name="message">Mensagem a ser enviada ao cliente.</param>
        Task SendMessageToClientAsync(string message = "");
    }
}
