/*
 * Reports whether the configured database provider is SQLite, reloading the database settings from
 * configuration on every read before it compares the provider name.
 */
using Client.Infrastructure.Interfaces.Services;
using Client.Tools.ApplicationSettings;

namespace Client.Services
{
    public class DatabaseInfo : IDatabaseInfo
    {
        public bool IsSqlite
        {
            get 
            {
                ConfigurationAppSettings.GetCurrentDataBaseAppSettings();
                return ConfigurationAppSettings.DataBaseOptions.ProviderName == "Microsoft.EntityFrameworkCore.Sqlite";
            }
        }
    }
}
