/*
 * SQL Server connection settings that ConfigureDataBase passes into a SqlConnectionStringBuilder.
 * The attributes supply display names and length limits for validation, and InitialCatalog and
 * LoadBalanceTimeout have working defaults.
 */
using Client.Tools.ApplicationSettings.Interfaces;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Client.Tools.ApplicationSettings.DataBase
{
    public class SqlServerConfigurationOptions : IDataBaseConfigurationOptions
    {
        /// <summary>
        /// DefaultValue only describes a default to tools; the property still starts as null.
        /// </summary>
        [DefaultValue(null)]
        [Display(Name = "Data Source")]
        [MaxLength(128, ErrorMessage = "Máximo de 128 dígitos!")]
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; } = "ClientDB";

        [DefaultValue(null)]
        [Display(Name = "Password")]
        [MaxLength(32, ErrorMessage = "Máximo de 32 dígitos!")]
        public string Password { get; set; }

        [DefaultValue(null)]
        [Display(Name = "User Id")]
        [MaxLength(128, ErrorMessage = "Máximo de 128 dígitos!")]
        public string UserId { get; set; }
        /// <summary>
        /// Seconds, passed unchanged to the builder's LoadBalanceTimeout.
        /// </summary>
        public int LoadBalanceTimeout { get; set; } = 20;
    }
}
