/*
 * Database choice for ConfigureDataBase, where any value other than SqLite means SQL Server.
 */
using System.ComponentModel.DataAnnotations;

namespace Client.Tools.ApplicationSettings.Models
{
    public enum DataBaseType
    {
        [Display(Name = "SQLite")]
        SqLite,
        [Display(Name = "SQL Server")]
        SqlServer
    }
}
