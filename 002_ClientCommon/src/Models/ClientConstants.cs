/*
 * Shared constants: settings file names and folder, a default host URL on port 8089 for any host
 * name, and minimal schema version 4.00.
 */
namespace Client.Common.Models
{
    public static class ClientConstants
    {
        public const string AppSettingsDataBaseFileName = "appsettings.db.json";

        public const string AppSettingsFileName = "appsettings.json";

        public const string DefaultHostUrl = "http://*:8089";

        public const string MinimalSchemaVersionToUse = "4.00";

        public const string SettingsPath = "Settings";
    }
}
