/*
 * Validates a ConsultaNf payload held in a ContextValidation, checking the series first and the
 * note number only after the series passes.
 */
using Client.Common.Models;
using Client.Extensions;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using FluentValidation;

namespace Client.Validators;

public class ConsultaNfceValidator : AbstractValidator<ContextValidation<ConsultaNf>> {
    public ConsultaNfceValidator() {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        // Only the series rule is registered directly; the number rule is attached as its
        // dependent.
        BuildSerieValidator();
    }

    private void BuildNumeroNotaValidator() {
        // Accepts numbers from 1 up to 999999999, the largest value with nine digits.
        RuleFor(data => data.Payload.NNF)
            .GreaterThanOrEqualTo(1L)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Número da Nota")
            .LessThanOrEqualTo(999999999L)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Número da Nota");
    }

    private void BuildSerieValidator() {
        // A series from 0 to 999 is accepted; otherwise the number rule never runs.
        RuleFor(data => data.Payload.Serie)
            .GreaterThanOrEqualTo(0)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Série da Nota")
            .LessThanOrEqualTo(999)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Série da Nota")
            .DependentRules(BuildNumeroNotaValidator);
    }
}
