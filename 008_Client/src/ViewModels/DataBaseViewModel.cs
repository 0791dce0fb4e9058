/*
 * Holds the fields of the database connection form, with display names for the labels and length
 * limits enforced through data annotation attributes.
 */
using Client.Models;
using Client.Tools.ApplicationSettings.Models;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Client.ViewModels;

public class DataBaseViewModel
{
    /// <summary>
    /// The catalog is fixed: InitialCatalogSQLServer only returns this value and has no setter, so
    /// the form cannot change it.
    /// </summary>
    private readonly string _initialCatalog = "ClientDB";

    public DataBaseViewModel()
    {
        LoginModelDB = new();
    }

    /// <summary>
    /// DefaultValue is metadata only and does not assign null to the property.
    /// </summary>
    [DefaultValue(null)]
    [Display(Name = "Data Source")]
    [MaxLength(128, ErrorMessage = "Máximo de 128 dígitos!")]
    public string DataSourceSQLServer { get; set; }

    [Display(Name = "Banco de Dados")]
    [EnumDataType(typeof(DataBaseType))]
    public DataBaseType DBType { get; set; }

    [Display(Name = "Initial Catalog")]
    public string InitialCatalogSQLServer => _initialCatalog;

    public LoginModel LoginModelDB { get; set; }

    [DefaultValue(null)]
    [Display(Name = "Password")]
    [MaxLength(32, ErrorMessage = "Máximo de 32 dígitos!")]
    public string PasswordSQLServer { get; set; }

    [Display(Name = "User Id")]
    [MaxLength(128, ErrorMessage = "Máximo de 128 dígitos!")]
    public string UserIdSQLServer { get; set; }
}
