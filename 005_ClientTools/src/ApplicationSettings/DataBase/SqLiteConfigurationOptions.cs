/*
 * Fixed relative SQLite connection string that ConfigureDataBase saves and DataBaseOptions later
 * expands into a full path.
 */
using Client.Tools.ApplicationSettings.Interfaces;

namespace Client.Tools.ApplicationSettings.DataBase
{
    public class SqLiteConfigurationOptions : IDataBaseConfigurationOptions
    {
        public readonly string ConnectionString = "DataSource =.\\DataBase\\ClientDB.sqlite";
    }
}
