/*
 * Shared names for the settings files and their folder, plus the Entity Framework Core provider
 * strings that ConfigureDataBase saves and DataBaseOptions checks against.
 */
namespace Client.Tools.ApplicationSettings.Models
{
    public static class Constants
    {
        public const string AppSettingsDataBaseFileName = "appsettings.db.json";
        public const string AppSettingsFileName = "appsettings.json";
        public const string AppSettingsPath = "Settings";
        public const string EntityFrameworkCoreSqliteProvider = "Microsoft.EntityFrameworkCore.Sqlite";
        public const string EntityFrameworkSQLServerProvider = "Microsoft.EntityFrameworkCore.SqlServer";
    }
}
