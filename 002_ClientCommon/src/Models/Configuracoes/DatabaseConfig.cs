/*
 * Database settings: a DataBaseType value plus a SQL Server data source, user ID and password.
 */
using Client.Tools.ApplicationSettings.Models;

namespace Client.Common.Models.Configuracoes
{
    public class DatabaseConfig
    {
        public DataBaseType DataBaseType { get; set; }

        public string Password { get; set; }

        public string SqlServerDataSource { get; set; }

        public string UserId { get; set; }
    }
}
