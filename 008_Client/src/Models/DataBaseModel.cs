/*
 * Groups SQL Server connection values, a database type and a login model; nothing here checks or
 * defaults them, so properties start null.
 */
using Client.Tools.ApplicationSettings.Models;

namespace Client.Models
{
    public class DataBaseModel
    {
        public string DataSourceSQLServer { get; set; }
        public DataBaseType DBType { get; set; }
        public string InitialCatalogSQLServer { get; set; }
        public LoginModel LoginModelDB { get; set; }
        public string PasswordSQLServer { get; set; }
        public string UserIdSQLServer { get; set; }
    }
}
