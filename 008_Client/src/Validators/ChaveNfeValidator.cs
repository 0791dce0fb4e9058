/*
 * Checks the 44-character access key (chNFe) of an AutorizaNfe request against the request's own
 * fields and the issuer's state code. The constructor that takes a key generator and UfCode stores
 * them and registers one chain of rules on chNFe. With both cascade modes set to Stop, each Must
 * runs only after every earlier check passed, so later lambdas can slice fixed positions without
 * re-checking length or format. Every failure reports ERRO_TAMANHO_INVALIDO for "Chave".
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Client.Common.Models;
using Client.Extensions;
using Client.Models.RequestPayload;
using FluentValidation;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;

namespace Client.Validators;

public class ChaveNfeValidator : AbstractValidator<AutorizaNfe> {
    private static readonly Regex _regexChaveAcesso = new("^[0-9]{6}[A-Z0-9]{12}[0-9]{26}$", RegexOptions.Compiled);
    private readonly IKeyGenerator<AutorizaNfe> _keyGenerator;
    private readonly int _ufCodeEmissor;

    /// <summary>
    /// Registers no rules, so an instance built this way has nothing to check.
    /// </summary>
    public ChaveNfeValidator() { }

    public ChaveNfeValidator(IKeyGenerator<AutorizaNfe> keyGenerator, UfCode ufCodeEmissor) {
        // Stop makes the chain end at its first failure, which is what keeps the Substring calls
        // below within a 44-character string.
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        _keyGenerator = keyGenerator;
        // Kept as an int, so the state prefix check below compares the key's first two characters
        // with this number's decimal text.
        _ufCodeEmissor = ufCodeEmissor.ToIntValue();
        BuildChaveNFeValidator();
    }

    /// <summary>
    /// Returns false only when the eight-character code is the given digit repeated eight times;
    /// the first character is tested first to skip building the string in most cases. Example:
    /// "11111111" with digito 1 returns false, while "12345678" with digito 1 returns true because
    /// it differs from "11111111".
    /// </summary>
    private static bool CheckNfeKeyNumericCode(string codigoNumerico, int digito) {
        var cDigito = int.Parse(codigoNumerico[0].ToString());
        if (cDigito != digito) { return true; }
        var sb = new StringBuilder();
        for (var k = 0; k < 8; k++) { sb.Append(digito.ToString()); }
        return codigoNumerico != sb.ToString();
    }

    private void BuildChaveNFeValidator() {
        RuleFor(data => data.chNFe)
            .Length(44)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                // A null key becomes an empty string here so the regex simply fails instead of
                // throwing. The pattern fixes 44 characters: 6 digits, then 12 uppercase letters
                // or digits, then 26 digits.
                var formatoValido = _regexChaveAcesso.IsMatch(key ?? string.Empty);
                if (!formatoValido) { return false; }
                var cUF = key.Substring(0, 2);
                // Example: a UfCode whose value is 35 requires the key to begin with "35".
                if (cUF != _ufCodeEmissor.ToString()) { return false; }
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var aaMm = key.Substring(2, 2);
                // Characters 2–3 of dhEmi are the two-digit year when dhEmi starts with a
                // four-digit year.
                return aaMm.Equals(data.dhEmi.Substring(2, 2));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var mm = key.Substring(4, 2);
                // Characters 5–6 of dhEmi are the month when dhEmi has the form yyyy-MM-...; they
                // must equal key positions 4–5.
                return mm.Equals(data.dhEmi.Substring(5, 2));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var cnpjFromKey = key.Substring(6, 14);
                // Key positions 6–19 hold 14 characters; the comparison ignores case because the
                // regex allows letters in this part.
                return cnpjFromKey.Equals(data.CNPJ, StringComparison.OrdinalIgnoreCase);
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var mod = key.Substring(20, 2);
                // Positions 20–21 hold the model, which this validator accepts only as "55".
                return mod.Equals("55");
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var serie = key.Substring(22, 3);
                // A serie of 1 must appear in the key as "001".
                return serie.Equals(data.serie.ToString().PadLeft(3, '0'));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var nNf = key.Substring(25, 9);
                // A nNF of 123 must appear in the key as "000000123".
                return nNf.Equals(data.nNF.ToString().PadLeft(9, '0'));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var tpEmis = key.Substring(34, 1);
                // An enum's GetHashCode returns its underlying integer, so position 34 must be
                // that integer written as text.
                return tpEmis.Equals(TipoEmissao.tpEmis_Normal.GetHashCode().ToString());
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var codigoNumericoStr = key.Substring(35, 8);
                // Tries every digit 0–9, so the rule fails for any eight-character code made of a
                // single repeated digit.
                for (var i = 0; i <= 9; i++) {
                    var returnValue = CheckNfeKeyNumericCode(codigoNumericoStr, i);
                    if (!returnValue) { return false; }
                }
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                // The first 43 characters go to the key generator, and its result must equal the
                // last character read as a number.
                var chaveSemDigito = key[..43];
                var verificationCode = _keyGenerator.GetVerificationCode(chaveSemDigito);
                var digitoChave = int.Parse(key[43..44]);
                return digitoChave == verificationCode;
            }).WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave");
    }
}
