/*
 * Resolves the client database connection string and provider, preferring a SQL Server string and
 * otherwise building a SQLite one. GetProvider first moves any pending .ini connection string into
 * an executable's config file, deleting the .ini. It then reports SQL Server if a config entry or
 * cached string exists. GetConnectionString checks the cached string, then the config entry, then
 * a SQLite file path. Call GetProvider first so the cache can be filled.
 */
namespace Client.Infrastructure.SettingsDomain
{
    using System;
    using System.Configuration;
    using System.IO;
    using Client.Tools.Extensions;
    using Client.Tools.IO;

    public static class Connection
    {
        private const string _CLIENTDB_SQLSERVER = "ClientDBSqlServer";
        /// <summary>
        /// Reassigned by SetConfigInstall. DeleteFileConfig, GetInstallWebConfig and SetWebConfig
        /// all act on whichever file name it holds at the time.
        /// </summary>
        private static string fileConfig = "ConnectionStringConfig.ini";
        /// <summary>
        /// Set only by SetWebConfig from a non-empty .ini line. Once set, GetConnectionString
        /// returns it and UseSqlServer reports true.
        /// </summary>
        private static string oConnection = null;

        private static void DeleteFileConfig()
        {
            File.Delete(fileConfig);
        }

        private static ConnectionStringSettings GetConnection(string path)
        {
            path ??= AppDirectories.DataBase;

            var nDatabase = "";

            // The first line of this file, when it is non-empty, replaces the default SQLite file
            // name.
            var arquivoBackup = PathExtensions.CombineOSPlatform(path, "ARQUIVO_BACKUP.txt");
            if (File.Exists(arquivoBackup))
            {
                nDatabase = File.ReadAllLines(arquivoBackup)[0];
            }

            // With no backup file and path "data", this yields "Data Source=data/ClientDB.sqlite;"
            // (separator per CombineOSPlatform).
            var databaseName = (nDatabase == "") ? "ClientDB.sqlite" : nDatabase;

            ConnectionStringSettings cs = new()
            {
                Name = "ClientDBEntities",
                ProviderName = "Devart.Data.SQLite",
                ConnectionString = "Data Source=" + PathExtensions.CombineOSPlatform(path, databaseName) + ";"
            };

            return cs;
        }

        private static bool GetInstallWebConfig() => File.Exists(fileConfig);

        /// <summary>
        /// The service config .ini is applied before the application .ini. Each file is deleted
        /// after use, so later calls skip it.
        /// </summary>
        private static void SetConfigInstall()
        {
            fileConfig = "ConnectionStringConfig.ini";

            if (GetInstallWebConfig())
            {
                SetWebConfig("Beltaro.Mid-e.Client.ServicoConfig.exe");
                DeleteFileConfig();
            }

            fileConfig = "ConnectionStringApp.ini";
            if (GetInstallWebConfig())
            {
                SetWebConfig("Beltaro.Mid-e.Client.exe");
                DeleteFileConfig();
            }
        }

        /// <summary>
        /// An empty or missing first line removes the SQL Server entry. Otherwise it updates or
        /// adds the entry and caches it. The executable path is resolved against the current
        /// directory.
        /// </summary>
        private static void SetWebConfig(string exe)
        {
            StreamReader myFile = new(fileConfig);

            var connectionString = myFile.ReadLine();

            var configuration = ConfigurationManager.OpenExeConfiguration(Path.Combine(Environment.CurrentDirectory, exe));

            if (string.IsNullOrEmpty(connectionString))
            {
                if (configuration.ConnectionStrings.ConnectionStrings[_CLIENTDB_SQLSERVER] != null)
                {
                    configuration.ConnectionStrings.ConnectionStrings.Remove(_CLIENTDB_SQLSERVER);
                    configuration.Save();
                }
            }
            else
            {
                if (configuration.ConnectionStrings.ConnectionStrings[_CLIENTDB_SQLSERVER] != null)
                {
                    configuration.ConnectionStrings.ConnectionStrings[_CLIENTDB_SQLSERVER].ConnectionString = connectionString;
                }
                else
                {
                    configuration.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(_CLIENTDB_SQLSERVER, connectionString, "System.Data.SqlClient"));
                }

                oConnection = connectionString;
                configuration.Save();
            }

            myFile.Close();
        }

        public static string GetConnectionString(string path = null)
        {
            if (oConnection != null)
            {
                return oConnection;
            }

            var connection = ConfigurationManager.ConnectionStrings[_CLIENTDB_SQLSERVER];
            // An entry holding an empty string counts as absent, so resolution falls through to
            // SQLite.
            if ((connection is not null) && (connection.ConnectionString != ""))
            {
                return connection.ConnectionString;
            }

            connection = GetConnection(path);
            return connection.ConnectionString;
        }

        public static string GetProvider()
        {
            // Run first so that strings from pending .ini files are in place before the check.
            SetConfigInstall();

            return UseSqlServer() ? "System.Data.SqlClient" : "Devart.Data.SQLite";
        }

        public static bool UseSqlServer()
        {
            var connection = ConfigurationManager.ConnectionStrings[_CLIENTDB_SQLSERVER];
            return (connection != null && connection.ConnectionString != "") || (oConnection != null);
        }
    }
}
