/*
 * Validates an NFCe cancellation or substitution event through one chain of dependent rules: key,
 * environment, justification, event date, event type and finally the substitute key. A dependent
 * rule runs only when its parent passed, and the Stop cascade modes end each rule at its first
 * failure. The nesting in the DependentRules links, rather than the order of the methods in the
 * class, therefore decides which error is reported first.
 */
using System;
using System.Globalization;
using System.Linq;
using Client.Common.Models;
using Client.Extensions;
using Client.Models.RequestPayload;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Models;

namespace Client.Validators;

public class CancelamentoNfceValidator : AbstractValidator<CancelamentoNfValidationContext>
{
    private const string MensagemErroDataEvento = "Data evento";
    
    public CancelamentoNfceValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        
        BuildChaveNfceValidator();
    }

    private void BuildChaveNfceValidator()
    {
        // The key must be exactly 44 characters, all digits. A wrong length and non-digit content
        // both report the Chave property error, while null and empty report the rejection code.
        RuleFor(data => data.Payload.ChNFe)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.Rejection7)
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.Rejection7)
            .Length(44)
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Chave")
            .Must((data, key) =>
            {
                var isNumeric = key.All(char.IsDigit);
                if (!isNumeric)
                {
                    return false;
                }

                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Chave")
            .DependentRules(BuildEnvironmentValidator);
    }

    private void BuildChaveSubstituicaoValidator()
    {
        RuleFor(dadosCancelamento => dadosCancelamento.Payload)
            .Must(data =>
            {
                // Only substitution events need a reference key, so any other event type passes
                // here. For a substitution, a ChNFeRef that is null, empty, not 44 long or not all
                // digits fails.
                var isSubstituicao = data.TpEvento == (int)TipoEvento.Substituicao;
                if (!isSubstituicao) return true;
                if (string.IsNullOrEmpty(data.ChNFeRef)) return false;
                if (data.ChNFeRef.Length != 44) return false;
                return data.ChNFeRef.All(char.IsDigit);
            })
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Chave substituta");
    }

    private void BuildDataEventoValidator()
    {
        RuleFor(dadosCancelamento => dadosCancelamento.Payload.DhEvento)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, MensagemErroDataEvento)
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, MensagemErroDataEvento)
            .Must(date =>
            {
                // Parsing follows en-US rules, so a slash-separated date is read month first; text
                // that does not parse fails with the event-date message.
                var validate = DateTime.TryParse(date, new CultureInfo("en-US"), DateTimeStyles.None, out var dataEvento);
                if (!validate)
                {
                    return false;
                }

                // Only the date part is compared, and it must be above DateTime.MinValue, so text
                // that parses to the minimum date still fails.
                return Convert.ToDateTime(dataEvento.Date) > DateTime.MinValue;
            })
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, MensagemErroDataEvento)
            .DependentRules(BuildTpEventoValidator);
    }

    private void BuildEnvironmentValidator()
    {
        RuleFor(data => data.Payload.TpAmb)
            .Must((data, tpAmb) =>
            {
                // The payload environment must match the one set on the validation context; any
                // difference rejects the request with the environment code.
                if (data.TipoAmbiente == tpAmb)
                {
                    return true;
                }

                return false;
            }).WithErrorByResponseMessage(CodigosErro.TpAmbDiferenteEmissorWS)
            .DependentRules(BuildJustificativaValidator);
    }

    private void BuildJustificativaValidator()
    {
        // Only presence is checked here; no length limit applies. Both null and empty report the
        // same justification message.
        RuleFor(data => data.Payload.XJust)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Justificativa")
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Justificativa")
            .DependentRules(BuildDataEventoValidator);
    }

    private void BuildTpEventoValidator()
    {
        // Only the Cancelamento and Substituicao codes pass. The substitute-key rule runs only
        // after this succeeds, so it never sees an unknown event type.
        RuleFor(data => data.Payload.TpEvento)
            .Must(tpEvento =>
            {
                if (tpEvento == (int)TipoEvento.Cancelamento)
                {
                    return true;
                }

                if (tpEvento == (int)TipoEvento.Substituicao)
                {
                    return true;
                }

                return false;
            }).WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Tipo de evento")
            .DependentRules(BuildChaveSubstituicaoValidator);
    }
}
