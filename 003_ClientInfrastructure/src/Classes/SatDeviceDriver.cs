using Client.Common.Models;
using Client.Tools.Extensions;
using Client.Tools.IO;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Client.Infrastructure.Classes;

#region Delegates

/// <summary> Delegate for Method AssociarAssinatura Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Código do Ativação</param>
/// <param name="CNPJ">CNPJ</param>
/// <param name="assinaturaCNPJs">Assinatura do CNPJ</param>
/// <returns>Associa a assinatura do não primeiro CNPJ</returns>
public delegate IntPtr AssociarAssinaturaDelegate(int numeroSessao, string codigoAtivacao, string CNPJ, string assinaturaCNPJs);

/// <summary> Delegate for Method AtivarSAT Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="subComando">SubComando</param>
/// <param name="codigoDeAtivacao">Código de Ativação</param>
/// <param name="CNPJ">CNPJ</param>
/// <param name="cUF">UF</param>
/// <returns>Ativar SAT</returns>
public delegate IntPtr AtivarSATDelegate(int numeroSessao, int subComando, string codigoDeAtivacao, string CNPJ, int cUF);

/// <summary> Delegate for Method AtualizarSoftwareSAT Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Atualiza o software do SAT</returns>
public delegate IntPtr AtualizarSoftwareSATDelegate(int numeroSessao, string codigoAtivacao);

/// <summary> Delegate for Method BloquearSAT Online </summary>
/// <param name="numeroSessao">Número da Sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Bloqueia o SAT</returns>
public delegate IntPtr BloquearSATDelegate(int numeroSessao, string codigoAtivacao);

/// <summary> Delegate for Method CancelarUltimaVenda Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Cancela a última venda</returns>
public delegate IntPtr CancelarUltimaVendaDelegate(int numeroSessao, string codigoAtivacao, string chaveAcesso, string xmlCancelamento);

/// <summary> Delegate for Method ComunicarCertificadoICPBRASIL Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Código de Ativação</param>
/// <param name="certificado">Dados do Certficado</param>
/// <returns>Comunica o certificado da ICP-Brasil</returns>
public delegate IntPtr ComunicarCertificadoICPBRASILDelegate(int numeroSessao, string codigoAtivacao, string certificado);

/// <summary> Delegate for Method ConfigurarInterfaceDeRede Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <param name="dadosConfiguracao">Dados de Configuração</param>
/// <returns>Configura a interface de rede do SAT</returns>
public delegate IntPtr ConfigurarInterfaceDeRedeDelegate(int numeroSessao, string codigoAtivacao, string dadosConfiguracao);

/// <summary> Delegate for Method ConsultarNumeroSessao Off-line </summary>
/// <param name="nSessionRandom">Recebido </param>
/// <param name="codigoAtivacao">Código de Ativação</param>
/// <param name="numeroSessao">Número da Sessão</param>
/// <returns>Consultar Número de Sessão</returns>
public delegate IntPtr ConsultarNumeroSessaoDelegate(int nSessionRandom, string codigoAtivacao, int numeroSessao);

/// <summary> Delegate for Method ConsultarSAT Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <returns>Consultar o SAT</returns>
public delegate IntPtr ConsultarSATDelegate(int numeroSessao);

/// <summary> Delegate for Method ConsultarStatusOperacional Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Consulta o Status Operacional</returns>
public delegate IntPtr ConsultarStatusOperacionalDelegate(int numeroSessao, string codigoAtivacao);


/// <summary> Delegate for Method ConsultarUltimaSessaoFiscal </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Consulta a última sessão fiscal </returns>
public delegate IntPtr ConsultarUltimaSessaoFiscalDelegate(int numeroSessao, string codigoAtivacao);


/// <summary> Delegate for Method DesbloquearSAT Online </summary>
/// <param name="numeroSessao">Número da Sessão</param>
/// <param name="codigoAtivacao">Código de Ativação</param>
/// <returns> Desbloqueia o SAT</returns>
public delegate IntPtr DesbloquearSATDelegate(int numeroSessao, string codigoAtivacao);

/// <summary> Delegate for Method EnviarDadosVenda Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <param name="xmlVenda">XML da Venda</param>
/// <returns>Envia o dados da venda</returns>
public delegate IntPtr EnviarDadosVendaDelegate(int numeroSessao, string codigoAtivacao, string xmlVenda);

/// <summary> Delegate for Method ExtrairLogs Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <returns>Extrai os logs</returns>
public delegate IntPtr ExtrairLogsDelegate(int numeroSessao, string codigoAtivacao);

/// <summary> Delegate for Method TesteFimAFim Off-line </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <param name="dadosVenda">Dados da venda</param>
/// <returns>Teste fim a fim</returns>
public delegate IntPtr TesteFimAFimDelegate(int numeroSessao, string codigoAtivacao, string dadosVenda);

/// <summary> Delegate for Method TrocarCodigoDeAtivacao Online </summary>
/// <param name="numeroSessao">Número da sessão</param>
/// <param name="codigoAtivacao">Codigo de Ativação</param>
/// <param name="opcao">Opção</param>
/// <param name="novoCodigo">Novo Código</param>
/// <param name="confNovoCodigo">Confirmar Novo Código</param>
/// <returns>Troca o código de ativação</returns>
public delegate IntPtr TrocarCodigoDeAtivacaoDelegate(int numeroSessao, string codigoAtivacao, int opcao, string novoCodigo, string confNovoCodigo);

#endregion Delegates

/// <summary> Classe responsavel por carregar o driver do SAT para uso na aplicacao </summary>
public static class SatDeviceDriver
{
    /// <summary>
    /// One process-wide handle, so only one driver library can be loaded at a time. Calling Load
    /// again while loaded is a no-op, even when the fabricante or modelo differs.
    /// </summary>
    private static IntPtr _libHandle = IntPtr.Zero;

    /// <summary>
    /// Stays set after Unload, so LibraryPath keeps reporting the last loaded path.
    /// </summary>
    private static string _completeLibraryPath;

    #region Delegates Functions

    /// <summary>
    /// Each delegate is resolved lazily on first use and cached. Unload must null all of them
    /// because they point into the freed library.
    /// </summary>
    private static AssociarAssinaturaDelegate _associarAssinatura;
    private static AtivarSATDelegate _ativarSAT;
    private static AtualizarSoftwareSATDelegate _atualizarSoftwareSAT;
    private static BloquearSATDelegate _bloquearSAT;
    private static CancelarUltimaVendaDelegate _cancelarUltimaVenda;
    private static ComunicarCertificadoICPBRASILDelegate _comunicarCertificadoICPBRASIL;
    private static ConfigurarInterfaceDeRedeDelegate _configurarInterfaceDeRede;
    private static ConsultarNumeroSessaoDelegate _consultarNumeroSessao;
    private static ConsultarSATDelegate _consultarSAT;
    private static ConsultarStatusOperacionalDelegate _consultarStatusOperacional;
    private static ConsultarUltimaSessaoFiscalDelegate _consultarUltimaSessaoFiscal;
    private static DesbloquearSATDelegate _desbloquearSAT;
    private static EnviarDadosVendaDelegate _enviarDadosVenda;
    private static ExtrairLogsDelegate _extrairLogs;
    private static TesteFimAFimDelegate _testeFimAFim;
    private static TrocarCodigoDeAtivacaoDelegate _trocarCodigoDeAtivacao;

    #endregion Delegates Functions

    #region Public Methods

    /// <summary>Flag indicating whether the Dll is loaded</summary>
    public static bool Initialized => _libHandle != IntPtr.Zero;

    /// <summary>
    /// Complete path where the Dll has been loaded from.
    /// </summary>
    public static string LibraryPath => _completeLibraryPath;

    private static string CreateLibraryPathLinux(Fabricante fabricante, string modelo, bool isMFE)
    {
        if (isMFE)
        {
            // The MFE path ignores fabricante and modelo.
            return PathExtensions.PathCombineOSPlatform(ConstsCommon.LibraryMFEPath, ConstsCommon.LIbraryMFEFile);
        }

        if (!string.IsNullOrWhiteSpace(modelo))
        {
            // The folder name is "<Fabricante>_<modelo>", built from the enum member name.
            return PathExtensions.PathCombineOSPlatform(ConstsCommon.LibrarySATPath, $"{fabricante.ToString()}_{modelo}");
        }

        // A blank or null modelo without MFE throws here, before any library load is attempted.
        throw new NotImplementedException($"A lib do Fabricante {fabricante} e modelo {modelo} não está disponível.");
    }

    private static string CreateLibraryPathWindows(Fabricante fabricante, string modelo, bool isMFE)
    {
        if (isMFE)
        {
            return PathExtensions.PathCombineOSPlatform(ConstsCommon.DriverMFEPath, ConstsCommon.DriverMFEFile);
        }

        if (!string.IsNullOrWhiteSpace(modelo))
        {
            return PathExtensions.PathCombineOSPlatform(ConstsCommon.DriverSATPath, $"{fabricante.ToString()}_{modelo}");
        }

        throw new NotImplementedException($"A dll do Fabricante {fabricante} e modelo {modelo} não está disponível.");
    }

    /// <summary> Finds the delegate for the defined method in the Dll and returns it, throws NotSupportedException if not found </summary>
    /// <typeparam name="TDelegate"></typeparam>
    /// <param name="methodName">Name of the method.</param>
    /// <returns>delegate for the method if found</returns>
    /// <exception cref="NotSupportedException">Throws if the method is not found in the Dll</exception>
    private static TDelegate FindMethod<TDelegate>(string methodName)
    {
        // Lookup goes by exact export name. If no library is loaded, the handle is zero and the
        // lookup fails.
        if (NativeLibrary.TryGetExport(_libHandle, methodName, out var libraryProc))
        {
            // Each call is marshaled through the delegate's signature. Parameter types and order
            // must match the native export exactly, or the native stack is corrupted.
            return Marshal.GetDelegateForFunctionPointer<TDelegate>(libraryProc);
        }

        // Thrown before the try block in each public wrapper, so a missing export reaches the
        // caller instead of coming back as null.
        throw new NotSupportedException(methodName);
    }

    private static string GetFabricanteLibraryName(Fabricante fabricante, bool dllMFe)
    {
        string fabName = string.Empty;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            fabName = LibraryNames
                .LinuxLibraryNames
                .Where(x => x.Key == fabricante)
                .Select(x => x.Value)
                .FirstOrDefault();
        }
        else
        {
            fabName = LibraryNames
                .WindowsLibraryNames
                .Where(x => x.Key == fabricante)
                .Select(x => x.Value)
                .FirstOrDefault();
        }

        // MFE loads take their file from the path itself, so no library name is appended.
        fabName = dllMFe ? "" : fabName;
        return fabName;
    }

    private static string GetLibraryPath(Fabricante fabricante, string modelo, bool isMFE)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return CreateLibraryPathLinux(fabricante, modelo, isMFE);
        }

        return CreateLibraryPathWindows(fabricante, modelo, isMFE);
    }

    private static void RemoveConfigFile()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // On Linux, a leftover bemasat.xml in the working directory is deleted before every
            // load.
            var filePath = PathExtensions.CombineOSPlatform(AppDirectories.WorkingDirectoryFullPath, @"bemasat.xml");

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }

    /// <summary>Verifica se na dll o metodo ConsultarUltimaSessaoFiscal existe</summary>
    /// <returns>Retorna verdadeiro caso exista</returns>
    public static bool FindMethodConsultarUltimaSessaoFiscal()
    {
        // Probes without throwing, unlike FindMethod. It lets a caller check whether this optional
        // export exists before calling ConsultarUltimaSessaoFiscal.
        if (NativeLibrary.TryGetExport(_libHandle, "ConsultarUltimaSessaoFiscal", out _))
        {
            return true;
        }

        return false;
    }

    /// <summary>Loads the Dll from the searched path and stores the library handle.</summary>
    public static void Load(Fabricante fabricante, string modelo, bool dllMFe = false)
    {
        // Returns before any path is computed, so a second Load with other arguments is silently
        // ignored.
        if (Initialized) return;

        // This runs before the path is resolved, so the file is gone even if the load then fails.
        RemoveConfigFile();

        var pathLib = GetLibraryPath(fabricante, modelo, dllMFe);
        var libName = GetFabricanteLibraryName(fabricante, dllMFe);

        // The path is recorded even if NativeLibrary.Load throws. On failure the handle stays zero
        // and Initialized stays false.
        _libHandle = NativeLibrary.Load(_completeLibraryPath = PathExtensions.PathCombineOSPlatform(AppDirectories.WorkingDirectory, pathLib, libName));
    }

    /// <summary> unloads the Library if loaded </summary>
    public static void Unload()
    {
        if (!Initialized) return;

        // Nothing here stops a call from running on another thread during the free. Callers must
        // not call into the driver while unloading.
        NativeLibrary.Free(_libHandle);
        // Reset right after the free so that Initialized goes false and a later Load can run
        // again.
        _libHandle = IntPtr.Zero;

        // Clearing every cached delegate makes the next call re-resolve against whatever library
        // is loaded then.
        _extrairLogs = null;
        _consultarSAT = null;
        _ativarSAT = null;
        _comunicarCertificadoICPBRASIL = null;
        _enviarDadosVenda = null;
        _cancelarUltimaVenda = null;
        _testeFimAFim = null;
        _consultarStatusOperacional = null;
        _consultarNumeroSessao = null;
        _configurarInterfaceDeRede = null;
        _associarAssinatura = null;
        _atualizarSoftwareSAT = null;
        _bloquearSAT = null;
        _desbloquearSAT = null;
        _trocarCodigoDeAtivacao = null;
        _consultarUltimaSessaoFiscal = null;
    }

    /// <summary> AssociarAssinatura Off-line </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Código do Ativação</param>
    /// <param name="CNPJ">CNPJ</param>
    /// <param name="assinaturaCNPJs">Assinatura do CNPJ</param>
    /// <returns>Associa a assinatura do não primeiro CNPJ</returns>
    public static string AssociarAssinatura(int numeroSessao, string codigoAtivacao, string CNPJ, string assinaturaCNPJs)
    {
        // The check and the assignment are not synchronized. Two threads may both resolve the
        // export, which gives the same pointer.
        if (_associarAssinatura is null)
            _associarAssinatura = FindMethod<AssociarAssinaturaDelegate>("AssociarAssinatura");

        try
        {
            // The native result is read as a UTF-8, null-terminated string. The returned pointer
            // is never freed here.
            return Marshal.PtrToStringUTF8(_associarAssinatura.Invoke(numeroSessao, codigoAtivacao, CNPJ, assinaturaCNPJs));
        }
        catch
        {
            // Any managed exception during the call or the marshaling becomes null, so callers
            // must treat null as failure.
            return null;
        }
    }

    /// <summary> AtivarSAT Off-line </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="subComando">SubComando</param>
    /// <param name="codigoDeAtivacao">Código de Ativação</param>
    /// <param name="CNPJ">CNPJ</param>
    /// <param name="cUF">UF</param>
    /// <returns>Ativar SAT</returns>
    public static string AtivarSAT(int numeroSessao, int subComando, string codigoDeAtivacao, string CNPJ, int cUF)
    {
        if (_ativarSAT is null)
            _ativarSAT = FindMethod<AtivarSATDelegate>("AtivarSAT");

        try
        {
            return Marshal.PtrToStringUTF8(_ativarSAT.Invoke(numeroSessao, subComando, codigoDeAtivacao, CNPJ, cUF));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> AtualizarSoftwareSAT Online </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Atualiza o software do SAT</returns>
    public static string AtualizarSoftwareSAT(int numeroSessao, string codigoAtivacao)
    {
        if (_atualizarSoftwareSAT is null)
            _atualizarSoftwareSAT = FindMethod<AtualizarSoftwareSATDelegate>("AtualizarSoftwareSAT");

        try
        {
            return Marshal.PtrToStringUTF8(_atualizarSoftwareSAT.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> BloquearSAT Online </summary>
    /// <param name="numeroSessao">Número da Sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Bloqueia o SAT</returns>
    public static string BloquearSAT(int numeroSessao, string codigoAtivacao)
    {
        if (_bloquearSAT is null)
            _bloquearSAT = FindMethod<BloquearSATDelegate>("BloquearSAT");

        try
        {
            return Marshal.PtrToStringUTF8(_bloquearSAT.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> CancelarUltimaVenda Online  </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Cancela a última venda</returns>
    public static string CancelarUltimaVenda(int numeroSessao, string codigoAtivacao, string chaveAcesso, string xmlCancelamento)
    {
        if (_cancelarUltimaVenda is null)
            _cancelarUltimaVenda = FindMethod<CancelarUltimaVendaDelegate>("CancelarUltimaVenda");

        try
        {
            return Marshal.PtrToStringUTF8(_cancelarUltimaVenda.Invoke(numeroSessao, codigoAtivacao, chaveAcesso, xmlCancelamento));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> ComunicarCertificadoICPBRASIL Online </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Código de Ativação</param>
    /// <param name="certificado">Dados do Certficado</param>
    /// <returns>Comunica o certificado da ICP-Brasil</returns>
    public static string ComunicarCertificadoICPBRASIL(int numeroSessao, string codigoAtivacao, string certificado)
    {
        if (_comunicarCertificadoICPBRASIL is null)
            _comunicarCertificadoICPBRASIL = FindMethod<ComunicarCertificadoICPBRASILDelegate>("ComunicarCertificadoICPBRASIL");

        try
        {
            return Marshal.PtrToStringUTF8(_comunicarCertificadoICPBRASIL.Invoke(numeroSessao, codigoAtivacao, certificado));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>ConfigurarInterfaceDeRede Off-line</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <param name="dadosConfiguracao">Dados de Configuração</param>
    /// <returns>Configura a interface de rede do SAT</returns>
    public static string ConfigurarInterfaceDeRede(int numeroSessao, string codigoAtivacao, string dadosConfiguracao)
    {
        if (_configurarInterfaceDeRede is null)
            _configurarInterfaceDeRede = FindMethod<ConfigurarInterfaceDeRedeDelegate>("ConfigurarInterfaceDeRede");

        try
        {
            return Marshal.PtrToStringUTF8(_configurarInterfaceDeRede.Invoke(numeroSessao, codigoAtivacao, dadosConfiguracao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> ConsultarNumeroSessao Off-line </summary>
    /// <param name="nSessionRandom">Recebido </param>
    /// <param name="codigoAtivacao">Código de Ativação</param>
    /// <param name="numeroSessao">Número da Sessão</param>
    /// <returns>Consultar Número de Sessão</returns>
    public static string ConsultarNumeroSessao(int nSessionRandom, string codigoAtivacao, int numeroSessao)
    {
        if (_consultarNumeroSessao is null)
            _consultarNumeroSessao = FindMethod<ConsultarNumeroSessaoDelegate>("ConsultarNumeroSessao");

        try
        {
            // Argument order follows the delegate: nSessionRandom comes first and numeroSessao
            // last.
            return Marshal.PtrToStringUTF8(_consultarNumeroSessao.Invoke(nSessionRandom, codigoAtivacao, numeroSessao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary> ConsultarSAT Off-line </summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <returns>Consultar o SAT</returns>
    public static string ConsultarSAT(int numeroSessao)
    {
        if (_consultarSAT is null)
            _consultarSAT = FindMethod<ConsultarSATDelegate>("ConsultarSAT");

        try
        {
            return Marshal.PtrToStringUTF8(_consultarSAT.Invoke(numeroSessao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>ConsultarStatusOperacional Online</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Consulta o Status Operacional</returns>
    public static string ConsultarStatusOperacional(int numeroSessao, string codigoAtivacao)
    {
        if (_consultarStatusOperacional is null)
            _consultarStatusOperacional = FindMethod<ConsultarStatusOperacionalDelegate>("ConsultarStatusOperacional");

        try
        {
            return Marshal.PtrToStringUTF8(_consultarStatusOperacional.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>ConsultarUltimaSessaoFiscal</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Consulta a última sessão fiscal </returns>
    public static string ConsultarUltimaSessaoFiscal(int numeroSessao, string codigoAtivacao)
    {
        if (_consultarUltimaSessaoFiscal is null)
            _consultarUltimaSessaoFiscal = FindMethod<ConsultarUltimaSessaoFiscalDelegate>("ConsultarUltimaSessaoFiscal");

        try
        {
            return Marshal.PtrToStringUTF8(_consultarUltimaSessaoFiscal.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>DesbloquearSAT Online</summary>
    /// <param name="numeroSessao">Número da Sessão</param>
    /// <param name="codigoAtivacao">Código de Ativação</param>
    /// <returns> Desbloqueia o SAT</returns>
    public static string DesbloquearSAT(int numeroSessao, string codigoAtivacao)
    {
        if (_desbloquearSAT is null)
            _desbloquearSAT = FindMethod<DesbloquearSATDelegate>("DesbloquearSAT");

        try
        {
            return Marshal.PtrToStringUTF8(_desbloquearSAT.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>EnviarDadosVenda Online</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <param name="xmlVenda">XML da Venda</param>
    /// <returns>Envia o dados da venda</returns>
    public static string EnviarDadosVenda(int numeroSessao, string codigoAtivacao, string xmlVenda)
    {
        if (_enviarDadosVenda is null)
            _enviarDadosVenda = FindMethod<EnviarDadosVendaDelegate>("EnviarDadosVenda");

        try
        {
            return Marshal.PtrToStringUTF8(_enviarDadosVenda.Invoke(numeroSessao, codigoAtivacao, xmlVenda));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>ExtrairLogs Off-line</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <returns>Extrai os logs</returns>
    public static string ExtrairLogs(int numeroSessao, string codigoAtivacao)
    {
        if (_extrairLogs is null)
            _extrairLogs = FindMethod<ExtrairLogsDelegate>("ExtrairLogs");

        try
        {
            return Marshal.PtrToStringUTF8(_extrairLogs.Invoke(numeroSessao, codigoAtivacao));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>TesteFimAFim Off-line</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <param name="dadosVenda">Dados da venda</param>
    /// <returns>Teste fim a fim</returns>
    public static string TesteFimAFim(int numeroSessao, string codigoAtivacao, string dadosVenda)
    {
        if (_testeFimAFim is null)
            _testeFimAFim = FindMethod<TesteFimAFimDelegate>("TesteFimAFim");

        try
        {
            return Marshal.PtrToStringUTF8(_testeFimAFim.Invoke(numeroSessao, codigoAtivacao, dadosVenda));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>TrocarCodigoDeAtivacao Online</summary>
    /// <param name="numeroSessao">Número da sessão</param>
    /// <param name="codigoAtivacao">Codigo de Ativação</param>
    /// <param name="opcao">Opção</param>
    /// <param name="novoCodigo">Novo Código</param>
    /// <param name="confNovoCodigo">Confirmar Novo Código</param>
    /// <returns>Troca o código de ativação</returns>
    public static string TrocarCodigoDeAtivacao(int numeroSessao, string codigoAtivacao, int opcao, string novoCodigo, string confNovoCodigo)
    {
        if (_trocarCodigoDeAtivacao is null)
            _trocarCodigoDeAtivacao = FindMethod<TrocarCodigoDeAtivacaoDelegate>("TrocarCodigoDeAtivacao");

        try
        {
            return Marshal.PtrToStringUTF8(_trocarCodigoDeAtivacao.Invoke(numeroSessao, codigoAtivacao, opcao, novoCodigo, confNovoCodigo));
        }
        catch
        {
            return null;
        }
    }

    #endregion Public Methods
}
