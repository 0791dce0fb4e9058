using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace Client.Interfaces
{
    /// <summary>
    /// Wraps disk access so tests can substitute it.
    /// </summary>
    public interface IFileIOWrapper
    {
        /// <summary>
        /// Método para adicionar o payload em um arquivo texto para uma emissão que dá erro no processo de gerar o XML.
        /// </summary>
        /// <param name="payload">Objeto da nota recebido no endpoint.</param>
        /// <param name="retornoPadrao">Objeto do retorno do client padrão.</param>
        Task AddPayloadInTextFileAsync(DadosNFCe payload, RetornoPadrao retornoPadrao);

        /// <summary>
        /// Já existe no .Net, mas para efeito de mocking em testes, criar um wrapper.
        /// </summary>
        /// <param name="directory"></param>
        void CreateDirectory(string directory);

        /// <summary>
        /// Método para buscar e verificar se existe a crash file.
        /// </summary>
        /// <returns></returns>
        Task<string?> VerifyCrashFileAsync(string cnpj, long numeroNota, int serie);

        /// <summary>
        /// Método para deletar o arquivo txt em que ocorreu o crash na geração do XML.
        /// </summary>
        void DeleteCrashFile(string cnpj, long numeroNota, int serie);

        /// <summary>
        /// Método para verificar se existe o erro log.
        /// </summary>
        /// <returns></returns>
        bool FileExceptionAuthorizationExists();

        /// <summary>
        /// Reads the named simulation file and returns its content as text.
        /// </summary>
        Task<string> GetFileSimulationsAsync(string fileName);

        /// <summary>
        /// Método para fazer a gravação do DANFE no disco.
        /// </summary>
        /// <param name="path">Caminho a ser salvo o arquivo.</param>
        /// <param name="fileName">Nome do arquivo.</param>
        /// <param name="danfe">Array de bytes com o conteúdo do arquivo.</param>
        /// <returns></returns>
        Task<bool> SaveDanfeInDirectoryAsync(string path, string fileName, byte[] danfe);

        /// <summary>
        /// Método para fazer a gravação do XML no disco.
        /// </summary>
        /// <param name="path">Caminho a ser salvo o arquivo.</param>
        /// <param name="fileName">Nome do arquivo.</param>
        /// <param name="xml">XML em string.</param>
        /// <returns></returns>
        Task<bool> SaveXmlInDirectoryAsync(string path, string fileName, string xml);
    }
}
