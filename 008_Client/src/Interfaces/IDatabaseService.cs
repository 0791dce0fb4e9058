using Client.Common.Models;
using Client.Helpers.DataBase;
using Client.ViewModels;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace Client.Interfaces
{
    /// <summary>
    /// Covers database creation and connection setup, client configuration, and messages pushed to
    /// the client.
    /// </summary>
    public interface IDataBaseService
    {
        /// <summary>
        /// Função para verificar se o banco de dados já existe.
        /// </summary>
        /// <returns></returns>
        Task<bool> CheckIfDataBaseExistsAsync();

        Task ConfigureActivationPDVAsync();

        /// <summary>
        /// Função para criar o banco de dados.
        /// </summary>
        /// <param name="dataBaseViewModel">Objeto com os dados para conrifurar o banco de dados. </param>
        /// <returns></returns>
        Task<DataBaseInfo> ConfigureDataBaseConnectionSettingsAsync(DataBaseViewModel dataBaseViewModel);

        /// <summary>
        /// Função para buscar a página inicial de login no cliente e renderiza-lá.
        /// </summary>
        /// <returns></returns>
        Task<DataBaseInfo> DataBaseManagementAsync();

        /// <summary>
        /// GetLoginInfo is synchronous, unlike the setup methods around it.
        /// </summary>
        LoginViewModel GetLoginInfo(DataBaseViewModel dataBaseViewModel);

        /// <summary>
        /// Função para verificar se houve erros.
        /// </summary>
        /// <returns></returns>
        bool HasErrors();

        void RenameSqliteDbNoAuth();

        /// <summary>
        /// isOnRenrilix is a nullable byte defaulting to null, so omitting it is distinct from
        /// passing 0.
        /// </summary>
        Task<DataBaseInfo> SaveClientConfigurationAsync(DataBaseViewModel dataBaseViewModel, byte? isOnRenrilix = null);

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

        /// <summary>
        /// Copies login data between the view model and TempData, then returns the view model.
        /// </summary>
        DataBaseViewModel SetLoginModelDBTempData(DataBaseViewModel dataBaseViewModel, ITempDataDictionary tempData);
    }
}
