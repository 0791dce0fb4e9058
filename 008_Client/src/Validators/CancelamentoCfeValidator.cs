/*
 * Validates a CFe cancellation payload as a chain: the 44-digit key, then the register number,
 * then the protocol, then the layout version. Each step is registered as a dependent rule of the
 * previous one, so a later step runs only when the one before it passed. The Stop cascade modes
 * end each rule at its first failing check.
 */
using System.Linq;
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;

namespace Client.Validators;

public class CancelamentoCfeValidator : AbstractValidator<ContextValidation<DadosCfeCancelamento>>
{
    private const string mensagem = "Versão de layout do SAT não informada";

    public CancelamentoCfeValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        
        BuildChaveNfceValidator();
    }

    private void BuildChaveNfceValidator()
    {
        // Null and empty keys share one rejection code, and the length and digit checks share the
        // property error. A 44-character key containing any non-digit fails the final test.
        RuleFor(data => data.Payload.ChNFe)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.Rejection7)
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.Rejection7)
            .Length(44)
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Chave")
            .Must((data, key) => key.All(char.IsDigit))
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Chave")
            .DependentRules(BuildNumeroCaixaValidator);
    }

    private void BuildNumeroCaixaValidator()
    {
        RuleFor(data => data.Payload.NumeroCaixa)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.CFesDevemUtilizarNCXCancelamento);
        
        // Zero is accepted as a register number; only negative values fail. The protocol check
        // hangs off this value rule, not off the NotNull rule above it.
        RuleFor(data => data.Payload.NumeroCaixa.Value)
            .GreaterThanOrEqualTo((short)0)
            .WithErrorByResponseMessage(CodigosErro.CFesDevemUtilizarNCXCancelamento)
            .DependentRules(BuildProtocoloValidator);
    }

    private void BuildProtocoloValidator()
    {
        RuleFor(data => data.Payload.Protocolo)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.CFeNaoIdentificadoOuEstaCancelada)
            .DependentRules(BuildVersaoLayoutValidator);
    }

    private void BuildVersaoLayoutValidator()
    {
        // A missing layout version and an empty one report the same code and message, taken from
        // the shared constant.
        RuleFor(data => data.Payload.VersaoLayout)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.NotNFe42, mensagem)
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.NotNFe42, mensagem);
    }
}
