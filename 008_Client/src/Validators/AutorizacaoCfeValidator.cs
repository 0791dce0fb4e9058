/*
 * Validates a DadosCfe payload wrapped in ContextValidation as one chain: cash register number,
 * then protocol, then layout version. Each link is attached through DependentRules, so a later
 * field is checked only after the earlier ones pass, and the first failure is the only error
 * returned.
 */
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace Client.Validators;
public class AutorizacaoCfeValidator : AbstractValidator<ContextValidation<DadosCfe>>
{
    private const string mensagem = "Versão de layout do SAT não informada";

    private void BuildNumeroCaixaValidator()
    {
        RuleFor(data => data.Payload.NumeroCaixa)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.MensagemSAT);

        // Value is read only when NumeroCaixa is not null, because class-level Stop ends
        // validation once the previous rule fails. Zero is accepted and negatives fail.
        RuleFor(data => data.Payload.NumeroCaixa.Value)
            .GreaterThanOrEqualTo((short)0)
            .WithErrorByResponseMessage(CodigosErro.MensagemSAT)
            .DependentRules(BuildProtocoloValidator);
    }

    private void BuildProtocoloValidator()
    {
        RuleFor(data => data.Payload.Protocolo)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.Defined)
            .DependentRules(BuildVersaoLayoutValidator);
    }

    private void BuildVersaoLayoutValidator()
    {
        RuleFor(data => data.Payload.VersaoLayout)
            .NotNull()
            .WithErrorByResponseMessage(CodigosErro.CodigoDeEnviosConsultaNaoListado, mensagem)
            .NotEmpty()
            .WithErrorByResponseMessage(CodigosErro.CodigoDeEnviosConsultaNaoListado, mensagem);
    }

    public AutorizacaoCfeValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        BuildNumeroCaixaValidator();
    }
}
