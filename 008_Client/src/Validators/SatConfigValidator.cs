/*
 * Checks the device settings section with stop cascades at class and rule level, so validation
 * ends at the first failing check and yields at most one message. The activation code must be
 * neither null nor empty, while the model, usage flag, timeout and manufacturer only need to be
 * non-null.
 */
using Client.Common.Models.Configuracoes;
using Client.Resources;
using FluentValidation;

namespace Client.Validators;

public class SatConfigValidator : AbstractValidator<SatConfig>
{
    public SatConfigValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(x => x.CodigoAtivacaoSat)
            .NotNull().WithMessage(ConfigurationMessages.CodigoAtivacaoSatRequired)
            .NotEmpty().WithMessage(ConfigurationMessages.CodigoAtivacaoSatRequired);

        RuleFor(x => x.ModeloSat)
            .NotNull().WithMessage(ConfigurationMessages.ModeloSatRequired);

        RuleFor(x => x.UtilizaSat)
            .NotNull().WithMessage(ConfigurationMessages.UtilizaSatRequired);

        RuleFor(x => x.TempoTimeoutSat)
            .NotNull().WithMessage(ConfigurationMessages.TempoTimeoutSatRequired);

        RuleFor(x => x.Fabricante)
            .NotNull().WithMessage(ConfigurationMessages.FabricanteRequired);
    }
}
