/*
 * Reads and writes the client's JSON settings files in a Settings folder under the application
 * base directory, and keeps the parsed values in static properties shared by the whole process.
 * Load must run first, because both write paths take their file names from the fields it sets,
 * while the read paths use fixed file names. ConfigureDataBase builds a provider name and
 * connection string and saves them to the database settings file. ConfigureEnvironment saves a
 * checked environment name. GetCurrentAppSettings and GetCurrentDataBaseAppSettings parse the
 * files back into the properties.
 */
using Client.Tools.ApplicationSettings.DataBase;
using Client.Tools.ApplicationSettings.Interfaces;
using Client.Tools.ApplicationSettings.Models;
using Client.Tools.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using System.Text.Json;

namespace Client.Tools.ApplicationSettings
{
    public static class ConfigurationAppSettings
    {
        /// <summary>
        /// Main settings file name, set by Load and used only by WriteEnvironmentAppSettingsFile.
        /// </summary>
        private static string _appSettingsName;
        /// <summary>
        /// Database settings file name, set by Load and used only by
        /// WriteDbProviderAppSettingsFile.
        /// </summary>
        private static string _apSettingsDataBaseName;
        public static CommunicationOptions CommunicationOptions { get; set; }

        public static DataBaseOptions DataBaseOptions { get; set; }

        public static string Environment { get; set; }
        public static LoginOptions LoginOptions { get; set; }

        /// <summary>
        /// When the file is missing it is created with just the two keys. Otherwise the parsed
        /// object is edited in place, so other keys in an existing file are kept and only these two
        /// are replaced or added.
        /// </summary>
        private static void WriteDbProviderAppSettingsFile(string provider, string connectionString)
        {
            var filePath = PathExtensions.PathCombineOSPlatform(
                AppContext.BaseDirectory,
                "Settings",
                _apSettingsDataBaseName
            );
            string content;
            if (File.Exists(filePath) is false)
            {
                var appSettingsModified = new JObject();
                appSettingsModified.Add("ProviderName", provider);
                appSettingsModified.Add("ConnectionString", connectionString);
                content = JsonConvert.SerializeObject(appSettingsModified, Formatting.Indented);
            }
            else
            {
                dynamic appSettings = JsonConvert.DeserializeObject(File.ReadAllText(filePath));
                appSettings["ProviderName"] = provider;
                appSettings["ConnectionString"] = connectionString;
                content = JsonConvert.SerializeObject(appSettings, Formatting.Indented);
            }
            // Overwrites the whole file, and the Settings folder must already exist or the write
            // throws.
            File.WriteAllText(filePath, content);
        }

        private static void WriteEnvironmentAppSettingsFile(string environment)
        {
            var filePath = PathExtensions.PathCombineOSPlatform(
                AppContext.BaseDirectory,
                "Settings",
                _appSettingsName
            );
            // Unlike the database file, this file must already exist or reading it throws. Only
            // the Environment key is changed, and every other key is written back as parsed.
            dynamic appSettings = JsonConvert.DeserializeObject(File.ReadAllText(filePath));
            appSettings["Environment"] = environment;
            var content = JsonConvert.SerializeObject(appSettings, Formatting.Indented);
            File.WriteAllText(filePath, content);
        }

        /// <summary>
        /// Any type other than SqLite takes the SQL Server branch. The options object must be the
        /// class that matches that branch, or the cast throws InvalidCastException.
        /// </summary>
        public static void ConfigureDataBase(DataBaseType dataBaseType, IDataBaseConfigurationOptions dataBaseConfigurationOptions)
        {
            string provider;
            string connectionString;
            if (dataBaseType == DataBaseType.SqLite)
            {
                provider = Constants.EntityFrameworkCoreSqliteProvider;
                connectionString = ((SqLiteConfigurationOptions)dataBaseConfigurationOptions).ConnectionString;
            }
            else
            {
                provider = Constants.EntityFrameworkSQLServerProvider;
                var sqlServerDataBaseConfigurationOptions = (SqlServerConfigurationOptions)dataBaseConfigurationOptions;
                // The builder turns each option into its connection-string keyword and quotes
                // values where needed, so a password containing a semicolon stays a single value.
                connectionString = new SqlConnectionStringBuilder
                {
                    DataSource = sqlServerDataBaseConfigurationOptions.DataSource,
                    InitialCatalog = sqlServerDataBaseConfigurationOptions.InitialCatalog,
                    UserID = sqlServerDataBaseConfigurationOptions.UserId,
                    Password = sqlServerDataBaseConfigurationOptions.Password,
                    IntegratedSecurity = false,
                    LoadBalanceTimeout = sqlServerDataBaseConfigurationOptions.LoadBalanceTimeout,
                    PersistSecurityInfo = true,
                }.ConnectionString;
            }
            WriteDbProviderAppSettingsFile(provider, connectionString);
        }

        public static void ConfigureEnvironment(string environment)
        {
            // The match is exact and case-sensitive, so only these two spellings are saved.
            // Anything else, null included, throws before the file is touched.
            var possiblesEnvironment = new List<string> { "Homologacao", "Producao" };
            if (possiblesEnvironment.Contains(environment))
            {
                WriteEnvironmentAppSettingsFile(environment);
                return;
            }
            throw new InvalidOperationException("O ambiente escolhido não é válido");
        }

        public static void GetCurrentAppSettings()
        {
            var jsonDocument = JsonDocument.Parse(
                File.ReadAllText(PathExtensions.PathCombineOSPlatform(
                    AppContext.BaseDirectory,
                    "Settings",
                    "appsettings.json"
                )
            ));
            var jsonRoot = jsonDocument.RootElement;
            var environment = jsonRoot.GetProperty("Environment").GetString();
            var applicationId = jsonRoot.GetProperty("CommunicationOptions").GetProperty("ApplicationId").GetString();
            var urlHomologation = jsonRoot.GetProperty("CommunicationOptions").GetProperty("UrlHomologation").GetString();
            var urlProduction = jsonRoot.GetProperty("CommunicationOptions").GetProperty("UrlProduction").GetString();
            var urlProductionAux = jsonRoot.GetProperty("CommunicationOptions").GetProperty("UrlProductionAux").GetString();
            var identityScheme = jsonRoot.GetProperty("LoginOptions").GetProperty("IdentitySchemeName").GetString();
            var timeoutLoginInMinutes = jsonRoot.GetProperty("LoginOptions").GetProperty("TimeoutLoginInMinutes").GetInt32();
            // Every value is read before any property is assigned. A missing key, a non-string
            // value or a non-integer timeout therefore stops the method with all three properties
            // unchanged.
            Environment = environment;
            CommunicationOptions = new CommunicationOptions
            {
                ApplicationId = applicationId,
                UrlHomologation = urlHomologation,
                UrlProduction = urlProduction,
                UrlProductionAux = urlProductionAux,
            };
            LoginOptions = new LoginOptions
            {
                IdentitySchemeName = identityScheme,
                TimeoutLoginInMinutes = timeoutLoginInMinutes
            };
        }

        /// <summary>
        /// A missing file is not an error: the method returns and DataBaseOptions keeps whatever it
        /// held, which is null if nothing set it.
        /// </summary>
        public static void GetCurrentDataBaseAppSettings()
        {
            var filePath = PathExtensions.PathCombineOSPlatform(
                AppContext.BaseDirectory,
                "Settings",
                "appsettings.db.json"
            );
            if (File.Exists(filePath) is false)
            {
                return;
            }
            var jsonDocument = JsonDocument.Parse(File.ReadAllText(filePath));
            var jsonRoot = jsonDocument.RootElement;
            var providerName = jsonRoot.GetProperty("ProviderName").GetString();
            var connectionString = jsonRoot.GetProperty("ConnectionString").GetString();
            // ProviderName is assigned before ConnectionString because the ConnectionString setter
            // normalizes the path according to ProviderName. Swapping the two would leave a
            // relative SQLite path unexpanded.
            DataBaseOptions = new DataBaseOptions
            {
                ProviderName = providerName,
                ConnectionString = connectionString
            };
        }

        /// <summary>
        /// Only stores the two names and reads nothing, so the Get methods must still be called to
        /// fill the properties.
        /// </summary>
        public static void Load(string appSettingsFileName, string appSettingsDataBaseFileName)
        {
            _appSettingsName = appSettingsFileName;
            _apSettingsDataBaseName = appSettingsDataBaseFileName;
        }
    }
}
