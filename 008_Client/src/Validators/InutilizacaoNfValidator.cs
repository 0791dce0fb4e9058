/*
 * Validates a payload holding an environment, a series, first and last note numbers, a
 * justification and a year, as one chain. Each step is built as the dependent rule of the one
 * before, so a field is checked only after every earlier field passes. The order is environment,
 * series, first number, last number, justification, year. Both cascade modes stop at the first
 * failure, so one error is returned. After the environment check, that error is the field-invalid
 * code with a label naming the field.
 */
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;
using System;

namespace Client.Validators;

public class InutilizacaoNfValidator : AbstractValidator<InutilizacaoNfValidationContext>
{
    private const string MensagemErroAno = "Ano";
    private readonly string MensagemErroNumeroFinal = "Número da Nota Final";
    private readonly string MensagemErroNumeroInicial = "Número da Nota Inicial";

    private void BuildAnoValidator()
    {
        const int minimunYearAllowed = 6;
        RuleFor(data => data.Payload.Ano)
            .GreaterThanOrEqualTo(0)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroAno)
            .Must(ano =>
            {
                // Only the last two digits of Ano count, compared with the current two-digit year
                // from ToOfficialBrasilStandardTime. For example, 115 gives 15, which passes only
                // if that year is 15 or more. 6 or 106 gives 6 and fails, since values up to 6 are
                // rejected.
                var anoTextConvert = ano % 100;
                var currentDateInRioTimeZone = DateTimeOffset.Now.ToOfficialBrasilStandardTime();
                var correctYearValue = Convert.ToInt32(currentDateInRioTimeZone.ToString("yy"));

                if (anoTextConvert <= minimunYearAllowed || anoTextConvert > correctYearValue) return false;
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroAno);
    }

    private void BuildEnvironmentValidator()
    {
        RuleFor(data => data.Payload.TpAmb)
            .Must((data, tpAmb) => data.TipoAmbiente == tpAmb)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_AmbienteInvalido)
            .DependentRules(BuildSerieValidator);
    }

    private void BuildJustificativaValidator()
    {
        // NotEmpty after NotNull also rejects an empty or whitespace-only justification, with the
        // same label.
        RuleFor(data => data.Payload.XJust)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, "Justificativa")
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, "Justificativa")
            .DependentRules(BuildAnoValidator);
    }

    private void BuildNumeroNotaFinalValidator()
    {
        // The last number must lie in 1..999999999 and not be below NNfIni. For example, first 100
        // and last 99 fails the third check with the last-number label.
        RuleFor(data => data.Payload.NNfFin)
            .GreaterThanOrEqualTo(1)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroNumeroFinal)
            .LessThanOrEqualTo(999999999)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroNumeroFinal)
            .GreaterThanOrEqualTo(data => data.Payload.NNfIni)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroNumeroFinal)
            .DependentRules(BuildJustificativaValidator);
    }

    private void BuildNumeroNotaInicialValidator()
    {
        RuleFor(data => data.Payload.NNfIni)
            .GreaterThanOrEqualTo(1)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroNumeroInicial)
            .LessThanOrEqualTo(999999999)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, MensagemErroNumeroInicial)
            .DependentRules(BuildNumeroNotaFinalValidator);
    }

    private void BuildSerieValidator()
    {
        RuleFor(data => data.Payload.Serie)
            .GreaterThanOrEqualTo(0)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, "Série da Nota")
            .LessThanOrEqualTo(999)
            .WithErrorByResponseMessage(CodigosErro.InutilizacaoNf_Erro_CampoInvalido, "Série da Nota")
            .DependentRules(BuildNumeroNotaInicialValidator);
    }

    public InutilizacaoNfValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        BuildEnvironmentValidator();
    }
}
