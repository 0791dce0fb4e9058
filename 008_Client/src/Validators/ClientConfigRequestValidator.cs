/*
 * Validates a ClientConfigRequest, stopping at the first failing rule across the whole object.
 * Required sections are delegated to their own validators, and the issuer CNPJ must be exactly 14
 * digits.
 */
using Client.Common.Models.Configuracoes;
using Client.Resources;
using FluentValidation;

namespace Client.Validators;

public class ClientConfigRequestValidator : AbstractValidator<ClientConfigRequest> {
    public ClientConfigRequestValidator() {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        // Only after this section is present does AuthConfigValidator run on it.
        RuleFor(x => x.AuthConfig)
            .NotEmpty().WithMessage(ConfigurationMessages.AuthConfigRequired)
            .NotNull().WithMessage(ConfigurationMessages.AuthConfigRequired)
            .SetValidator(new AuthConfigValidator());

        RuleFor(x => x.DatabaseConfig)
            .NotEmpty().WithMessage(ConfigurationMessages.DatabaseConfigRequired)
            .NotNull().WithMessage(ConfigurationMessages.DatabaseConfigRequired)
            .SetValidator(new DatabaseConfigValidator());

        RuleFor(x => x.CnpjEmissorPrincipal)
            .NotNull().WithMessage(ConfigurationMessages.CnpjEmissorPrincipalRequired)
            .NotEmpty().WithMessage(ConfigurationMessages.CnpjEmissorPrincipalRequired)
            .Matches(@"^\d{14}$").WithMessage(ConfigurationMessages.CnpjEmissorPrincipalInvalid);

        RuleFor(x => x.TipoEmissao)
            .NotNull().WithMessage(ConfigurationMessages.TipoEmissaoRequired)
            .Must(value => value is 0 or 1).WithMessage(ConfigurationMessages.TipoEmissaoInvalid);

        RuleFor(x => x.IntervalsConfig)
            .SetValidator(x =>
                new IntervalosConfigValidator(x.AuthConfig?.IsOnRenrilix ?? 0));

        RuleFor(x => x.SatConfig)
            .SetValidator(new SatConfigValidator());
    }
}
