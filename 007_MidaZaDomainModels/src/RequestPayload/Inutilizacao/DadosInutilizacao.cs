/*
 * Number-range voiding request. GetNumeroNota reports only the start of the range, and HasRange
 * says whether the end differs from it. The key is always null and the emission type always
 * Normal.
 */
using MidaZa.Domain.Interfaces.RequestPayload;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Inutilizacao;

[ExcludeFromCodeCoverage]
public class DadosInutilizacao : DadosBase, ICustomData
{
    public int Ano { get; set; }
    public string Cnpj { get; set; }
    public bool? Controle_Retorno_PDV { get; set; }
    public long NNfFin { get; set; }
    public long NNfIni { get; set; }
    public int Serie { get; set; }
    public string Versao { get; set; }
    public string XJust { get; set; }

    public string GetChave()
    {
        return null;
    }

    public string GetCnpj()
    {
        if (string.IsNullOrWhiteSpace(Cnpj))
            return null;
        return Cnpj;
    }

    public string GetEmail()
    {
        return string.Empty;
    }

    public long GetNumeroNota()
    {
        return NNfIni;
    }

    public string GetSerie()
    {
        return Serie.ToString();
    }

    public TipoEmissao GetTipoEmissao()
    {
        return TipoEmissao.Normal;
    }

    /// <summary>
    /// For example, NNfIni 10 with NNfFin 10 gives false, while 10 to 15 gives true. An end below
    /// the start also counts as a range.
    /// </summary>
    public bool HasRange => !NNfFin.Equals(NNfIni);
}
