/*
 * Validates an authorization request by parsing its XML payload and checking the environment, then
 * the emission type, the emission date and the contingency date, in that order. Each check is a
 * dependent rule of the one before it. With the Stop cascade modes, the first failure ends the
 * chain. The rules pass data through instance fields: the environment rule stores the parsed
 * document, and the date rules store their parsed values for the final comparison. That chain
 * order is what makes each field hold this run's value when a later rule reads it.
 */
using System;
using System.Xml.Linq;
using Client.Common.Models;
using Client.Extensions;
using Client.Models.Validation;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;


namespace Client.Validators;

public class AutorizacaoXmlValidator : AbstractValidator<AutorizacaoXmlValidationContext>
{
    private const string MensagemErroDataEmissao = "Data de Emissão";

    /// <summary>
    /// Filled by the dhCont parse and read only by the comparison rule that depends on that parse.
    /// </summary>
    private DateTimeOffset checkDataContingencia;
    /// <summary>
    /// Overwritten by the dhEmi parse before any rule reads it, so the UtcNow start value is never
    /// what the later checks compare against.
    /// </summary>
    private DateTimeOffset checkDataEmissao = DateTimeOffset.UtcNow;
    /// <summary>
    /// Set by the environment rule on each run and read by every rule further down the chain
    /// instead of parsing again.
    /// </summary>
    private XDocument xml;

    public AutorizacaoXmlValidator()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;

        BuildEnvironmentValidator();
    }

    private void BuildDataContingenciaMenorEmissaoValidator()
    {
        RuleFor(data => data.DadosEmissor).Must(dadosEmissor =>
        {
            // Fails only when contingency is strictly earlier than emission; equal instants pass.
            // Example: emission at 10:00 and contingency at 09:00 on the same day fail with the
            // contingency message.
            if (checkDataContingencia < checkDataEmissao)
            {
                return false;
            }

            return true;
        }).WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Data de Contingência menor que Data de Emissão");
    }

    private void BuildDataContingenciaValidator()
    {
        RuleFor(data => data.DadosEmissor)
            .Must(dadosEmissor =>
            {
                var dhContNode = xml.GetFirstElementByName("dhCont");
                var dataContingencia = dhContNode?.Value;

                // A missing dhCont node gives a null string, which TryParse rejects, so the
                // comparison rule never runs.
                var validDate = DateTimeOffset.TryParse(dataContingencia, out checkDataContingencia);

                return validDate;
            })
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Data de Contingência")
            .DependentRules(BuildDataContingenciaMenorEmissaoValidator);
    }

    private void BuildDataEmissaoValidator()
    {
        RuleFor(data => data.DadosEmissor)
            .Must(dadosEmissor =>
            {
                var dhEmiNode = xml.GetFirstElementByName("dhEmi");
                var dataEmissao = dhEmiNode?.Value;

                var validDate = DateTimeOffset.TryParse(dataEmissao, out checkDataEmissao);

                return validDate;
            })
            .WithErrorByResponseMessage(CodigosErro.XPropInvalid, MensagemErroDataEmissao)
            .Must((data, dataEmissao) =>
            {
                var diasRetroacao = data.DadosEmissor.Dias_Retroacao_Emissao_NFCe;

                // A zero or negative setting falls back to 365 days. For example, a setting of 0
                // makes any emission older than 365 days before now fail with the outdated code.
                if (diasRetroacao <= 0)
                {
                    diasRetroacao = 365;
                }

                return checkDataEmissao >= DateTimeOffset.UtcNow.AddDays(-diasRetroacao)
                    .ToBrasilStateStandardTime(data.UfCodeEmissor);
            })
            .WithErrorByResponseMessage(CodigosErro.XmlNFZOutDated)
            .DependentRules(BuildDataContingenciaValidator);
    }

    private void BuildEnvironmentValidator()
    {
        RuleFor(data => data).Must(data =>
            {
                // The document is kept in the field because the type, emission and contingency
                // rules all read it from there.
                xml = XDocumentHelper.Parse(data.Payload.Xml);
                var tpAmb = xml.GetFirstElementByName("tpAmb");

                // The string form of Ambiente must equal the tpAmb text exactly; a missing tpAmb
                // node yields null and fails.
                if (data.DadosEmissor.Ambiente.ToString() == tpAmb?.Value)
                {
                    return true;
                }

                return false;
            }).WithErrorByResponseMessage(CodigosErro.TpAmbDiferenteEmissorWS)
            .DependentRules(BuildTipoEmissaoValidator);
    }

    private void BuildTipoEmissaoValidator()
    {
        RuleFor(data => data.DadosEmissor).Must(dadosEmissor =>
            {
                var tpEmisNode = xml.GetFirstElementByName("tpEmis");
                var tpEmis = tpEmisNode?.Value;

                // Only the ContingenciaSVCAN emission type passes, compared as its integer value
                // written as text.
                if (tpEmis == TipoEmissao.ContingenciaSVCAN.ToIntValue().ToString())
                {
                    return true;
                }

                return false;
            }).WithErrorByResponseMessage(CodigosErro.XPropInvalid, "Tipo emissão deve ser Contingência")
            .DependentRules(BuildDataEmissaoValidator);
    }
}
