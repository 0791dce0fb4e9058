/*
 * Validates authentication settings with FluentValidation, checking environment, password and
 * user, then the custom authentication URL when that is required. Both cascade modes are set to
 * Stop, so validation ends at the first failing rule.
 */
using Client.Common.Models.Configuracoes;
using Client.Resources;
using FluentValidation;

namespace Client.Validators;
public class AuthConfigValidator : AbstractValidator<AuthConfig>
{
    public AuthConfigValidator()
    {
        // Stop at class level halts the whole validator after the first failed rule, so only one
        // error is ever reported.
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(authConfig => authConfig.Ambiente).NotNull().WithMessage(ConfigurationMessages.AmbienteRequired);
        RuleFor(authConfig => authConfig.Senha).NotNull().NotEmpty().WithMessage(ConfigurationMessages.SenhaRequired);
        RuleFor(authConfig => authConfig.Usuario).NotNull().NotEmpty().WithMessage(ConfigurationMessages.UsuarioRequired);

        // Only 0 skips the URL check; any other value requires a custom authentication URL.
        When(authConfig => authConfig.IsOnRenrilix is not 0,
            () =>
            {
                RuleFor(authConfig => authConfig.CustomAuthUrl).NotNull().NotEmpty().WithMessage(ConfigurationMessages.CustomAuthUrlRequired);
            });
    }
}
