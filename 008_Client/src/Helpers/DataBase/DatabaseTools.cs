/*
 * Reports whether appsettings.db.json exists in a Settings folder under the working directory. If
 * that folder is missing it is created first, so even a false result leaves the folder in place.
 */
using Client.Tools.Extensions;
using Client.Tools.IO;
using System.IO;

namespace Client.Helpers.DataBase
{
    public static class DatabaseTools
    {

        public static bool CheckIfAppSettingsDbExists()
        {
            var settingsFolder = PathExtensions.PathCombineOSPlatform(new[] { AppDirectories.WorkingDirectoryFullPath, "Settings" });
            if (!Directory.Exists(settingsFolder)) Directory.CreateDirectory(settingsFolder);
            var appsettingsFilePath = PathExtensions.PathCombineOSPlatform(new[] { settingsFolder, "appsettings.db.json" });
            var dbExists = File.Exists(appsettingsFilePath);
            return dbExists;
        }

    }
}
