namespace Client.Infrastructure;

using Client.VALNENEX;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Tools.Extensions;
using Client.Tools.IO;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Holds the application and database versions as process-wide static state; every getter reports
/// whatever the last RefreshAsync stored, and before that call they all return 1.0.1.
/// </summary>
public static class VersionInfo
{
    private static readonly Version _clientFirstVersion = new("1.0.1");

    private static Version _clientApplicationVersion = _clientFirstVersion;
    private static Version _clientInDatabaseVersion = _clientFirstVersion;

    private static bool _isLegacyAppVersion = false;
    private static bool _isLegacyDbVersion = false;

    private static int _legacyVersionNumberApp = 0;
    private static int _legacyVersionNumberDb = 0;

    private static int FormatLegacyVersionNumberThreeDots(Version version)
    {
        // A version without a revision has Revision -1, which is below 10 and would turn into
        // "0-1". Callers only reach here when IsThreeDotPattern is true.
        string revisionValue = version.Revision < 10 ? "0" + version.Revision : version.Revision.ToString();

        // The concatenated digits must fit in an int, otherwise the parse fails and an exception
        // is thrown.
        return int.TryParse(String.Concat(version.Build, revisionValue), out int result)
            ? result
            : throw new Exception($"Número de versão inválido. {version}");
    }

    private static int FormatVersionNumber(Version version)
    {
        // If minor is above 99, the value gets a third digit and shifts the positions of the parts
        // that follow.
        string minorValue = version.Minor < 10 ? "0" + version.Minor : version.Minor.ToString();
        string revisionValue = version.Revision < 10 ? "0" + version.Revision : version.Revision.ToString();

        return int.TryParse(String.Concat(version.Major, version.Build, minorValue, revisionValue), out int result)
            ? result
            : throw new Exception($"Número de versão inválido. {version}");
    }

    /// <summary>
    /// Any major of 0 or 1 counts as the old scheme.
    /// </summary>
    private static bool IsLegacy(Version versionToCheck) => versionToCheck.Major <= 1;
    
    /// <summary>
    /// Despite the field name, non-legacy versions also store their number in
    /// _legacyVersionNumberApp. _isLegacyAppVersion is only ever set to true here, never reset, so
    /// it stays true once a legacy version has been seen.
    /// </summary>
    private static void RefreshAppVersionNumber()
    {
        if (!IsLegacy(_clientApplicationVersion))
        {
            _legacyVersionNumberApp = FormatVersionNumber(_clientApplicationVersion);

            return;
        }

        _isLegacyAppVersion = true;

        if (IsTwoDotPattern(_clientApplicationVersion))
        {
            // A legacy three-part version, for example 1.14.629, is represented by its build
            // number alone, here 629.
            _legacyVersionNumberApp = _clientApplicationVersion.Build;

            return;
        }

        if (IsThreeDotPattern(_clientApplicationVersion))
        {
            _legacyVersionNumberApp = FormatLegacyVersionNumberThreeDots(_clientApplicationVersion);
        }
    }

    private static void RefreshClientApplicationVersion()
    {
        // GetEntryAssembly can return null when no managed entry point exists, for example under
        // some test hosts.
        Version? versionFromAssembly = Assembly.GetEntryAssembly().GetName().Version;

        _clientApplicationVersion = versionFromAssembly is null
            ? _clientFirstVersion
            : versionFromAssembly;
    }

    /// <summary>
    /// Must run after RefreshClientApplicationVersion, because the fallback below copies the
    /// application version.
    /// </summary>
    private static async Task RefreshClientInDatabaseVersionAsync(IUnitOfWork unitOfWork)
    {
        DatabaseFactory databaseFactory = DatabaseFactory.Create(unitOfWork);
        bool exists = await databaseFactory.VerificaSeExisteBancoDeDadosAsync();

        // With no database yet, the database version is treated as equal to the application
        // version, so version checks report them as matching.
        if (!exists)
        {
            _clientInDatabaseVersion = _clientApplicationVersion;

            return;
        }

        Configuracoes? configuracoes = await unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();

        // A null or empty stored version leaves the previous value in place, which is 1.0.1 on a
        // first refresh.
        if (!string.IsNullOrEmpty(configuracoes?.versao))
        {
            _clientInDatabaseVersion = new Version(configuracoes.versao);
        }
    }

    /// <summary>
    /// Same rules as RefreshAppVersionNumber, applied to the database version, except that the
    /// legacy flag is reset when the database version is not legacy.
    /// </summary>
    private static void RefreshDbVersionNumber()
    {
        if (!IsLegacy(_clientInDatabaseVersion))
        {
            _legacyVersionNumberDb = FormatVersionNumber(_clientInDatabaseVersion);
            _isLegacyDbVersion = false;
            
            return;
        }

        _isLegacyDbVersion = true;

        if (IsTwoDotPattern(_clientInDatabaseVersion))
        {
            _legacyVersionNumberDb = _clientInDatabaseVersion.Build;
        
            return;
        }

        if (IsThreeDotPattern(_clientInDatabaseVersion))
        {
            _legacyVersionNumberDb = FormatLegacyVersionNumberThreeDots(_clientInDatabaseVersion);
        }
    }

    /// <summary>
    /// Verifica se a versão da aplicação é igual à versão do banco de dados.
    /// </summary>
    /// <returns>
    /// Verdadeiro se as versões forem idênticas e falso caso contrário.
    /// </returns>
    public static bool AppAndDbVersionAreSame() => _clientApplicationVersion.CompareTo(_clientInDatabaseVersion) == 0;

    /// <summary>
    /// Verifica se a versão da aplicação é igual a uma versão passada por parâmetro.
    /// </summary>
    /// <remarks>
    /// O formato apropriado é "major.minor.build", por exemplo: 1.14.629.
    /// </remarks>
    /// <param name="version">
    /// A versão desejada.
    /// </param>
    /// <returns>
    /// Verdadeiro se as versões forem idênticas e falso caso contrário.
    /// </returns>
    public static bool AppVersionIsEquals(string version) => _clientApplicationVersion.CompareTo(new Version(version)) == 0;

    /// <summary>
    /// Compara a versão da aplicação com a versão passada por parâmetro.
    /// </summary>
    /// <remarks>
    /// O formato apropriado é "major.minor.build", por exemplo: 1.14.629.
    /// </remarks>
    /// <param name="version">
    /// A versão para comparar.
    /// </param>
    /// <returns>
    /// Verdadeiro se a versão passada por parâmetro for maior do que a versão da aplicação e falso caso contrário.
    /// </returns>
    public static bool AppVersionIsGreaterThan(string version) => _clientApplicationVersion.CompareTo(new Version(version)) < 0;

    /// <summary>
    /// Retorna a versão da aplicação.
    /// </summary>
    public static Version ClientApplicationVersion => _clientApplicationVersion;

    /// <summary>
    /// Retorna a versão do cliente no banco de dados.
    /// </summary>
    public static Version ClientInDatabaseVersion => _clientInDatabaseVersion;

    /// <summary>
    /// Verifica se a versão do banco é maior ou igual à versão da aplicação.
    /// </summary>
    /// <returns>
    /// Verdadeiro se a versão do banco for maior ou igual à versão da aplicação e falso caso contrário.
    /// </returns>
    public static bool DatabaseIsGreaterThanApp() => _clientInDatabaseVersion.CompareTo(_clientApplicationVersion) >= 0;

    /// <summary>
    /// Verifica se a versão do banco é maior do que a versão passada por parâmetro.
    /// </summary>
    /// <remarks>
    /// O formato apropriado é "major.minor.build", por exemplo: 1.14.629.
    /// </remarks>
    /// <param name="version">
    /// A versão para comparar.
    /// </param>
    /// <returns>
    /// Verdadeiro se a versão do banco for maior do que a versão passada por parâmetro e falso caso contrário.
    /// </returns>
    public static bool DatabaseVersionIsGreaterThan(string version) => _clientInDatabaseVersion.CompareTo(new Version(version)) > 0;

    /// <summary>
    /// Verifica se a versão do banco é menor do que a versão passada por parâmetro.
    /// </summary>
    /// <remarks>
    /// O formato apropriado é "major.minor.build", por exemplo: 1.14.629.
    /// </remarks>
    /// <param name="version">
    /// A versão para comparar.
    /// </param>
    /// <returns>
    /// Verdadeiro se a versão do banco for menor do que a versão passada por parâmetro e falso caso contrário.
    /// </returns>
    public static bool DatabaseVersionIsLessThan(string version) => _clientInDatabaseVersion.CompareTo(new Version(version)) < 0;

    /// <summary>
    /// Retorna uma string contendo o valor da versão passada por parâmetro com zero a esquerda nos valores menores do que dez antes do ponto.
    /// </summary>
    /// <param name="version">
    /// A versão desejada.
    /// </param>
    /// <returns>
    /// A versão com zero a esquerda.
    /// </returns>
    public static string GetVersionWithAdditionalZeros(Version version)
    {
        string minorValue = version.Minor < 10 ? "0" + version.Minor : version.Minor.ToString();
        string buildValue = version.Build < 10 ? "0" + version.Build : version.Build.ToString();
        string revisionValue = version.Revision < 10 ? "0" + version.Revision : version.Revision.ToString();

        return String.Concat(version.Major, ".", minorValue, ".", buildValue, ".", revisionValue);
    }

    /// <summary>
    /// Retorna se versão da aplicação é no padrão antigo.
    /// </summary>
    public static bool IsLegacyAppVersion => _isLegacyAppVersion;

    /// <summary>
    /// Retorna se versão da base de dados é no padrão antigo.
    /// </summary>
    public static bool IsLegacyDbVersion => _isLegacyDbVersion;

    /// <summary>
    /// Informa se uma versão está no padrão de quatro partes no formato "major.minor.build.revision".
    /// </summary>
    /// <param name="version">
    /// A versão para verificar, neste caso será a versão da aplicação ou do banco.
    /// </param>
    /// <returns>
    /// Verdadeiro caso a versão possua a parte "revision" e falso caso contrário.
    /// </returns>
    public static bool IsThreeDotPattern(Version version) => (version.Revision >= 0);

    /// <summary>
    /// Informa se uma versão está no padrão antigo sem a parte "revision", no formato "major.minor.build".
    /// </summary>
    /// <param name="version">
    /// A versão para verificar, neste caso será a versão da aplicação ou do banco.
    /// </param>
    /// <returns>
    /// Verdadeiro caso a versão não possua a parte "revision" e falso caso contrário.
    /// </returns>
    public static bool IsTwoDotPattern(Version version) => (version.Revision < 0);

    /// <summary>
    /// Retorna a versão da aplicação no padrão antigo.
    /// </summary>
    public static int LegacyVersionNumberApp => _legacyVersionNumberApp;

    /// <summary>
    /// Retorna a versão do banco de dados no padrão antigo.
    /// </summary>
    public static int LegacyVersionNumberDb => _legacyVersionNumberDb;

    /// <summary>
    /// Cria um arquivo texto de log informando a versão do banco e da aplicação.
    /// </summary>
    /// <param name="message">
    /// A mensagem a ser gravada no arquivo de log.
    /// </param>
    /// <param name="unitOfWork">
    /// Ponteiro para a variável que acessa as modificações do banco e se possuir valor atualiza as versões para poder gravar no log.
    /// </param>
    public static async Task LogVersionAsync(string message, IUnitOfWork? unitOfWork = null)
    {
        // Without a unit of work, the log records the versions from the last refresh, or 1.0.1 if
        // none has run.
        if (unitOfWork is not null)
        {
            await RefreshAsync(unitOfWork);
        }

        // Logs are kept in a folder per machine name, so machines that share the log directory do
        // not write to the same file.
        string path = PathExtensions.PathCombineOSPlatform([AppDirectories.Log, Environment.MachineName]);

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        string fileName = PathExtensions.PathCombineOSPlatform([path, "LogVersion.log"]);

        // The message has the form "timestamp [INF] message Versão do banco de dados = ... |
        // Versão da aplicação = ...". The file is opened in append mode.
        message = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff zzz} [INF] {message} Versão do banco de dados = {ClientInDatabaseVersion} | Versão da aplicação = {ClientApplicationVersion}{Environment.NewLine}";

        using StreamWriter streamWriter = new(fileName, true, Encoding.UTF8) { AutoFlush = true };

        await streamWriter.WriteAsync(message);
    }

    /// <summary>
    /// Obtém as versões do Banco de Dados e da aplicação, e atualiza os números de versão no padrão antigo.
    /// </summary>
    /// <param name="unitOfWork">
    /// A unidade de trabalho.
    /// </param>
    public static async Task RefreshAsync(IUnitOfWork unitOfWork)
    {
        // The order matters: the database fallback needs the application version, and both number
        // refreshes need the versions already loaded.
        RefreshClientApplicationVersion();
        await RefreshClientInDatabaseVersionAsync(unitOfWork);
        RefreshAppVersionNumber();
        RefreshDbVersionNumber();
    }

    /// <summary>
    /// Obtém as configurações do Banco de Dados e atualiza a versão; e caso o arquivo de configurações exista no Banco de Dados o atualiza.
    /// </summary>
    /// <param name="unitOfWork">
    /// A unidade de trabalho.
    /// </param>
    /// <param name="version">
    /// A versão.
    /// </param>
    /// <param name="isUpdate">
    /// Indica se está atualizando.
    /// </param>
    public static async Task UpdateConfiguracoesDatabaseVersionAsync(IUnitOfWork unitOfWork, string version, bool isUpdate)
    {
        // The returned settings object is dereferenced without a check, so a missing record causes
        // a NullReferenceException.
        Configuracoes? configuracoes = await unitOfWork.ConfiguracaoRepository.GetConfiguracoesAsync();

        configuracoes.versao = version;

        // When updating, the stored settings are fetched using the object that already carries the
        // new version, and the result is what gets saved.
        if (isUpdate)
        {
            configuracoes = await unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBase(configuracoes);
        }

        await unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(configuracoes);
    }
}
