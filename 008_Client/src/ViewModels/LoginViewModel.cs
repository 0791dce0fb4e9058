/*
 * Binds the login form: credentials, the main issuer CNPJ, the connection environment and optional
 * proxy settings. These are validated through data annotations such as Required, MaxLength and the
 * Cnpj attribute.
 */
using Client.Common.Models;
using Client.Helpers.Validators;
using System.ComponentModel.DataAnnotations;

namespace Client.ViewModels;

public class LoginViewModel
{
    [Display(Name = "Domínio")]
    public string DominioProxy { get; set; }

    [Required]
    [Display(Name = "CNPJ")]
    [Cnpj(ErrorMessage = "CNPJ inválido!")]
    [MaxLength(14, ErrorMessage = "Máximo de 14 caracteres!")]
    public string EmissorPrincipalCNPJ { get; set; }

    [Display(Name = "Ativar Proxy")]
    public bool EnableProxy { get; set; }

    /// <summary>
    /// Returns true only when both user name and password are non-null and non-empty. It does not
    /// run the annotation validation, and a whitespace-only value counts as present.
    /// </summary>
    public bool HasLoginCredentials() => !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password);

    [Required]
    [Display(Name = "Senha")]
    public string Password { get; set; }

    [Display(Name = "Porta")]
    public int? PortaProxy { get; set; }

    [Display(Name = "Senha")]
    public string SenhaProxy { get; set; }

    [Display(Name = "Servidor")]
    public string ServidorProxy { get; set; }

    [Display(Name = "Ambiente")]
    [EnumDataType(typeof(UrlConnectionEnv))]
    public UrlConnectionEnv UrlConnection { get; set; }

    [Required]
    [Display(Name = "Usuário")]
    public string UserName { get; set; }

    [Display(Name = "Usuário")]
    public string UsuarioProxy { get; set; }
}
