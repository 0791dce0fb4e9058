/*
 * Fixed Portuguese texts for log and error output. NaoConectouVerifiqueUrl ends in "Erro:" with no
 * space, so an appended error detail follows the colon directly unless the caller adds a space.
 * The last five are field labels rather than sentences.
 */
namespace Client.Common.Models
{
    public static class ConstsMessages
    {
        public const string NaoConectouVerifiqueUrl = "O Client não conseguiu se conectar a Nuvem.Verifique a 'URL Comunicação'. Erro:";
        public const string EmissorNaoCadastrado = "Emissor principal não está cadastrado";
        public const string VerificaComunicacao = "Verificando a comunicação com a Nuvem";
        public const string FalhaIntegracao = "Falha na integração";
        public const string ConexaoFechada = "A conexão subjacente estava fechada";
        public const string InformarCNPJ = "É necessário informar o CNPJ.";
        public const string NaoCarregouDll = "Não foi possível carregar a DLL do Fabricante.";
        public const string SatConfigForbidden = "Não é possível emitir CF-e. Data de início 01/01/2026.";

        /// <summary>
        /// These labels name a single field and are short enough to sit inside a longer message.
        /// </summary>
        public const string MensagemErroChave = "Chave";
        public const string MensagemErroNumero = "Número da Nota";
        public const string MensagemErroSerie = "Série da Nota";
        public const string MensagemErroDataEmissao = "Data de Emissão";
        public const string MensagemErroJustificativa = "Justificativa";
    }
}
