/*
 * Validates interval settings. The backup interval and the thread cycle must be above zero, and
 * the indicaZalvirel flag picks which rule set applies to the contingency and
 * central-communication cycles.
 */
using Client.Common.Models.Configuracoes;
using Client.Resources;
using FluentValidation;

namespace Client.Validators;

/// <summary>
/// Regras de validação para o IntervalosConfig
/// </summary>
public class IntervalosConfigValidator : AbstractValidator<IntervalsConfig>
{
    /// <summary>
    /// Construtor da classe IntervalosConfigValidator
    /// </summary>
    public IntervalosConfigValidator(byte indicaZalvirel)
    {
        // Class-level Stop ends validation at the first failing rule, so only one configuration
        // message is reported.
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(x => x.IntervaloBackup)
            .GreaterThan(0)
            .WithMessage(ConfigurationMessages.IntervaloBackupGreaterThanZero);
        RuleFor(x => x.CicloThread)
            .GreaterThan(0)
            .WithMessage(ConfigurationMessages.CicloThreadGreaterThanZero);

        // With 1, both cycles must be above zero; with 0, both must be null. Any other byte value
        // adds neither set, so those two fields go unchecked.
        When(x => indicaZalvirel == 1, ValidarMarcaZalvirel);
        When(x => indicaZalvirel == 0, ValidarOutrasMarcas);
    }

    private void ValidarMarcaZalvirel()
    {
        RuleFor(x => x.CicloThreadContingencia)
            .GreaterThan(0)
            .WithMessage(ConfigurationMessages.CicloThreadContingenciaGreaterThanZero);
        RuleFor(x => x.CicloThreadComunicaCentral)
            .GreaterThan(0)
            .WithMessage(ConfigurationMessages.CicloThreadComunicaCentralGreaterThanZero);
    }

    private void ValidarOutrasMarcas()
    {
        RuleFor(x => x.CicloThreadContingencia)
            .Null()
            .WithMessage(ConfigurationMessages.CicloThreadContingenciaNotAllowed);
        RuleFor(x => x.CicloThreadComunicaCentral)
            .Null()
            .WithMessage(ConfigurationMessages.CicloThreadComunicaCentralNotAllowed);
    }
}
