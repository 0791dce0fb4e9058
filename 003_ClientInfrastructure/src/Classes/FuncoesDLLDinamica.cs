/*
 * Declares internal delegate types for SAT device operations such as activation, sales,
 * cancellation, locking, queries and network setup. Most take a session number and an activation
 * code, some add extra string or int arguments, and every one returns an nint. An nint is a
 * native-sized integer rather than a managed string, so whatever invokes these delegates must turn
 * that value into a usable result itself.
 */
namespace Client.Infrastructure.Classes
{
    internal delegate nint AssociarAssinaturaDelegate(int numeroSessao, string codigoAtivacao, string CNPJ, string assinaturaCNPJs);
    /// <summary>
    /// Besides the activation code, the sub-command, CNPJ and state code are passed as separate int
    /// and string arguments.
    /// </summary>
    internal delegate nint AtivarSATDelegate(int numeroSessao, int subComando, string codigoAtivacao, string CNPJ, int cUF);
    internal delegate nint AtualizarSoftwareSATDelegate(int numeroSessao, string codigoAtivacao);
    internal delegate nint BloquearSATDelegate(int numeroSessao, string codigoAtivacao);
    internal delegate nint CancelarUltimaVendaDelegate(int numeroSessao, string codigoAtivacao, string chaveAcesso, string dadosCancelamento);
    internal delegate nint ComunicarCertificadoICPBRASILDelegate(int numeroSessao, string codigoAtivacao, string certificado);
    internal delegate nint ConfigurarInterfaceDeRedeDelegate(int numeroSessao, string codigoAtivacao, string dadosConfiguracao);
    /// <summary>
    /// Takes two session numbers: nSessionRandom for this call and numeroSessao as a separate
    /// argument.
    /// </summary>
    internal delegate nint ConsultarNumeroSessaoDelegate(int nSessionRandom, string codigoAtivacao, int numeroSessao);
    /// <summary>
    /// Takes only a session number, with no activation code, unlike most of the other delegates
    /// here.
    /// </summary>
    internal delegate nint ConsultarSATDelegate(int nSessionRandom);
    internal delegate nint ConsultarStatusOperacionalDelegate(int numeroSessao, string codigoDeAtivacao);
    internal delegate nint ConsultarUltimaSessaoFiscalDelegate(int numeroSessao, string codigoAtivacao);
    internal delegate nint DesbloquearSATDelegate(int numeroSessao, string codigoAtivacao);
    internal delegate nint EnviarDadosVendaDelegate(int numeroSessao, string codigoAtivacao, string dadosVenda);
    internal delegate nint ExtrairLogsDelegate(int numeroSessao, string codigoDeAtivacao);
    internal delegate nint TesteFimAFimDelegate(int numeroSessao, string codigoAtivacao, string dadosVenda);
    /// <summary>
    /// The new code and its confirmation are passed as two separate strings, together with an int
    /// option.
    /// </summary>
    internal delegate nint TrocarCodigoDeAtivacaoDelegate(int numeroSessao, string codigoAtivacao, int opcao, string novoCodigo, string confNovoCodigo);
}
