/*
 * Holds a database provider name and connection string, and turns a relative SQLite data source
 * into an absolute path at the moment the connection string is assigned.
 */
using Client.Tools.Extensions;
using Client.Tools.IO;

namespace Client.Tools.ApplicationSettings.DataBase
{
    public class DataBaseOptions
    {
        private string _connectionString;

        /// <summary>
        /// Only a SQLite provider (ignoring case) with a string that starts exactly with
        /// DataSource=. or DataSource =. is rewritten. For example, DataSource
        /// =.\DataBase\ClientDB.sqlite loses its prefix, and \DataBase\ClientDB.sqlite is combined
        /// with the working directory. Anything else, including null, is returned unchanged.
        /// </summary>
        private string NormalizeConnectionStringPath(string connectionString)
        {
            if (string.Equals(ProviderName, "Microsoft.EntityFrameworkCore.Sqlite", 
                StringComparison.InvariantCultureIgnoreCase)
                && connectionString != null
                && (connectionString.StartsWith("DataSource=.", StringComparison.Ordinal)
                    || connectionString.StartsWith("DataSource =.", StringComparison.Ordinal)))
            {
                var removedDataSource = connectionString.Replace("DataSource=.", string.Empty)
                                                         .Replace("DataSource =.", string.Empty);
                var fullFilePath = PathExtensions.CombineOSPlatform(
                    AppDirectories.WorkingDirectory,
                    removedDataSource
                );
                connectionString = "DataSource=" + fullFilePath; 
            }
            return connectionString;
        }
        public string ConnectionString
        {
            get => _connectionString;
            // Uses ProviderName as it stands at assignment time, so ProviderName must be set
            // first.
            set => _connectionString = NormalizeConnectionStringPath(value);   
        }

        public string ProviderName { get; set; }
    }
}
