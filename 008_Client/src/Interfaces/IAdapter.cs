using Client.VALNENEX;
using Client.Common.External.Model;
using Client.Models;

namespace Client.Interfaces
{
    /// <summary>
    /// Groups the authentication, issuer, SAT subscription and registration checks run against the
    /// service.
    /// </summary>
    public interface IAdapter
    {
        /// <summary>
        /// Método que ira buscar o status da sefaz.
        /// </summary>
        /// <returns></returns>
        Task<bool> Atualiza_Status_SefazAsync();

        /// <summary>
        /// isBackgroundWorker defaults to false, so interactive callers can omit it.
        /// </summary>
        Task<string> AtualizaEmissoresMidAsync(bool isBackgroundWorker = false);

        /// <summary>
        /// Obter a assinatura do SAT
        /// </summary>
        /// <returns></returns>
        Task<bool> BuscaAssinaturaSatAsync();

        /// <summary>
        /// Função para validar a autenticação do emissor para o menu de login quando acessa-lo sem o sistema já esta autenticado.  
        /// </summary>
        /// <returns></returns>
        Task<bool> Conseguiu_AutenticacaoAsync();

        /// <summary>
        /// Carrega as permissões e a lista de emissores para um determinado CNPJ.
        /// </summary>
        /// <param name="sCNPJ">CNPJ do filial do emissor solicitante.</param>
        /// <returns>retorna uma resposta da busca do emissor.</returns>
        Task<string> Carrega_EmissorAsync(string sCNPJ);

        Task ExcluirEmissorInativoAsync();

        /// <summary>
        /// The caller passes the inativo flag through as given. The lookup is keyed by both the
        /// CNPJ and the SAT serial.
        /// </summary>
        Task<bool> SatSubscriptionSearchAsync(string cnpj, string serieSat, bool inativo);

        Task<DadosCheck> GetDadosCheckAsync(Autenticacao autenticacao);

        /// <summary>
        /// Verifica os cadastros do cliente
        /// </summary>
        /// <returns>Retorna Erros encontrados</returns>
        Task<IList<DadosRetorno>> VerificaCadastroClientAsync();
    }
}
