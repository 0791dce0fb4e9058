/*
 * Validates an NF-e authorization request context with FluentValidation, checking its fields one
 * after another. The constructor registers the environment rule first. That rule, through nested
 * DependentRules, adds the series rule, then the note-number rule, then the issue-date rule, so
 * each runs only if the one before it passed. The access-key check is registered last. The two
 * date checks share the checkDataEmissao field: the parse check stores its result there, and the
 * retroaction check reads it.
 */
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;

namespace Client.Validators
{
    public class AutorizacaoNfeValidator : AbstractValidator<AutorizacaoNfeValidationContext>
    {
        /// <summary>
        /// Holds the dhEmi value parsed by the parse check so the retroaction check can compare it
        /// without parsing it again.
        /// </summary>
        private DateTimeOffset checkDataEmissao = DateTimeOffset.UtcNow;
        public AutorizacaoNfeValidator()
        {
            // With class-level Stop, validation stops at the first failing rule. With rule-level
            // Stop, each rule stops at its first failing check.
            ClassLevelCascadeMode = CascadeMode.Stop;
            RuleLevelCascadeMode = CascadeMode.Stop;

            BuildEnvironmentValidator();
            BuildChaveNfeValidator();
        }

        private void BuildChaveNfeValidator()
        {
            // Applies only when chNFe is non-blank, and passes the context's key generator and
            // issuer UF code to the nested validator.
            RuleFor(data => data.Payload)
                .SetValidator(data => new ChaveNfeValidator(data.KeyGenerator, data.UfCodeEmissor))
                .When(data => !string.IsNullOrWhiteSpace(data.Payload.chNFe));
        }


        private void BuildDataEmissaoValidator()
        {
            RuleFor(data => data.Payload.dhEmi)
                .NotNull()
                   .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Data de Emissão(dhEmi)")
                .Must(dataEmissao =>
                {
                    // Writes the parsed value into the shared field as a side effect.
                    return DateTimeOffset.TryParse(dataEmissao, out checkDataEmissao);
                })
                   .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Data de Emissão({data.Payload.dhEmi})")
                .Must((data, dataEmissao) =>
                {
                    // Unparseable input is left to the previous check's error, so it is not
                    // reported twice.
                    if (!DateTimeOffset.TryParse(dataEmissao, out _))
                        return true;

                    var diasRetroacao = data.DadosEmissor.Dias_Retroacao_Emissao_NFe;
                    // A zero or negative setting falls back to 365. For example, a setting of 0
                    // allows dates back to one year before now.
                    if (diasRetroacao <= 0) diasRetroacao = 365;

                    var minDataEmissao = DateTimeOffset.UtcNow.AddDays(-diasRetroacao).ToBrasilStateStandardTime(data.UfCodeEmissor);

                    return checkDataEmissao >= minDataEmissao;
                })
                   .WithErrorByResponseMessage(CodigosErro.ERRO_DATA_RETROATIVA_INVALIDA, data =>
                   {
                       // Shows the date as dd/MM/yyyy when it parses, and otherwise shows the raw
                       // text or an empty string.
                       if (!DateTimeOffset.TryParse(data.Payload.dhEmi, out var dataEmissao))
                           return data.Payload.dhEmi ?? string.Empty;

                       return dataEmissao.ToString("dd/MM/yyyy");
                   });
        }

        private void BuildEnvironmentValidator()
        {
            RuleFor(data => data.Payload.TpAmb)
                .Must((data, tpAmb) =>
                {
                    // An unset TpAmb skips the check against the issuer's configured environment.
                    if (tpAmb == default)
                        return true;

                    return data.DadosEmissor.Ambiente == tpAmb;
                })
                    .WithErrorByResponseMessage(CodigosErro.ERRO_SISTEMA_CONFIGURADO_AMBIENTE)
                .DependentRules(() =>
                {
                    BuildSerieValidator();
                });
        }

        private void BuildNumeroNotaValidator()
        {
            RuleFor(data => data.Payload.nNF)
                .GreaterThan(0L)
                .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Número da Nota({data.Payload.nNF})")
                .LessThanOrEqualTo(999999999L)
                    .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Número da Nota({data.Payload.nNF})")
                .DependentRules(() =>
                {
                    BuildDataEmissaoValidator();
                });
        }

        private void BuildSerieValidator()
        {
            RuleFor(data => data.Payload.serie)
                .GreaterThanOrEqualTo(0)
                    .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Série da Nota({data.Payload.serie})")
                .LessThanOrEqualTo(999)
                    .WithErrorByResponseMessage(CodigosErro.ERRO_GERACAO_XML, data => $"Série da Nota({data.Payload.serie})")
                .DependentRules(() =>
                {
                    BuildNumeroNotaValidator();
                });
        }
    }
}
