/*
 * Applies the same ordered access-key checks as the NF-e variant to an AutorizaNf request, with
 * two differences in accepted values: the model at positions 20–21 must be "65" and the emission
 * type must be tpEmis_NFCe_OffLine. The constructor with a key generator and UfCode stores them,
 * sets both cascade modes to Stop and builds the chain. Because checks stop at the first failure,
 * each later lambda works on a key already known to be 44 characters and to match the format. Any
 * failure reports ERRO_TAMANHO_INVALIDO for "Chave".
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

public class ChaveValidator : AbstractValidator<AutorizaNf> {
    private static readonly Regex _regexChaveAcesso = new("^[0-9]{6}[A-Z0-9]{12}[0-9]{26}$", RegexOptions.Compiled);
    private readonly IKeyGenerator<AutorizaNf> _keyGenerator;
    private readonly int _ufCodeEmissor;

    /// <summary>
    /// Leaves the validator without rules, so nothing is checked.
    /// </summary>
    public ChaveValidator() { }

    public ChaveValidator(IKeyGenerator<AutorizaNf> keyGenerator, UfCode ufCodeEmissor)
    {
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleLevelCascadeMode = CascadeMode.Stop;
        _keyGenerator = keyGenerator;
        _ufCodeEmissor = ufCodeEmissor.ToIntValue();
        BuildChaveNFValidator();
    }

    /// <summary>
    /// Appending the int directly writes its decimal digits, giving the same eight-character string
    /// as the NF-e variant. The method returns false only for the digit repeated eight times, for
    /// example "00000000" with digito 0.
    /// </summary>
    private static bool CheckNfceKeyNumericCode(string codigoNumerico, int digito) {
        var cDigito = int.Parse(codigoNumerico[0].ToString());
        if (cDigito != digito) { return true; }
        var sb = new StringBuilder();
        for (var k = 0; k < 8; k++) { sb.Append(digito); }
        return sb.ToString() != codigoNumerico;
    }
    private void BuildChaveNFValidator() {
        RuleFor(data => data.chNFe)
            .Length(44)
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                // The null check must come before the regex, because IsMatch throws on a null
                // input.
                var formatoValido = key != null && _regexChaveAcesso.IsMatch(key);
                if (!formatoValido) { return false; }
                var cUF = key.Substring(0, 2);
                // The key must start with the issuer's state code as decimal text, for example
                // "35" for a code of 35.
                if (cUF != _ufCodeEmissor.ToString()) { return false; }
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var aaMm = key.Substring(2, 2);
                // Compares key positions 2–3 with dhEmi characters 2–3, which are the year's last
                // two digits when dhEmi begins with a four-digit year.
                return aaMm.Equals(data.dhEmi.Substring(2, 2));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var mm = key.Substring(4, 2);
                // Compares key positions 4–5 with dhEmi characters 5–6, the month in a yyyy-MM-...
                // value.
                return mm.Equals(data.dhEmi.Substring(5, 2));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var cnpjFromKey = key.Substring(6, 14);
                // The 14-character issuer segment is compared with CNPJ ignoring case, since
                // letters are allowed there.
                return cnpjFromKey.Equals(data.CNPJ, StringComparison.OrdinalIgnoreCase);
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((key) => {
                var mod = key.Substring(20, 2);
                // This overload receives only the key, because the model check does not need the
                // request.
                return mod.Equals("65");
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var serie = key.Substring(22, 3);
                // Example: serie 12 must appear in the key as "012".
                return serie.Equals(data.serie.ToString().PadLeft(3, '0'));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var nNf = key.Substring(25, 9);
                // Example: nNF 4567 must appear in the key as "000004567".
                return nNf.Equals(data.nNF.ToString().PadLeft(9, '0'));
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var tpEmis = key.Substring(34, 1);
                // Here position 34 must equal the underlying integer of tpEmis_NFCe_OffLine, which
                // GetHashCode returns for an enum.
                return tpEmis.Equals(TipoEmissao.tpEmis_NFCe_OffLine.GetHashCode().ToString());
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                var codigoNumericoStr = key.Substring(35, 8);
                // Fails when positions 35–42 are one digit repeated eight times.
                for (var i = 0; i <= 9; i++) {
                    var returnValue = CheckNfceKeyNumericCode(codigoNumericoStr, i);
                    if (!returnValue) { return false; }
                }
                return true;
            })
            .WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave")
            .Must((data, key) => {
                // Key positions 0–42 are passed to the key generator, and its result is compared
                // with the final digit.
                var chaveSemDigito = key[..43];
                var verificationCode = _keyGenerator.GetVerificationCode(chaveSemDigito);
                var digitoChave = int.Parse(key[43..44]);
                return digitoChave == verificationCode;
            }).WithErrorByResponseMessage(CodigosErro.ERRO_TAMANHO_INVALIDO, "Chave");
    }
}
