/*
 * Cancellation and event request. Most ICustomData getters are derived on each call by slicing the
 * ChNFe key through ChaveDataExtractorHelper, passing StatusNota.Autorizado wherever the helper
 * takes a status. DadosBase supplies the environment and DANFE flags. Changing ChNFe changes every
 * derived value.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.RequestPayload;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Cancelamento;

[ExcludeFromCodeCoverage]
public class DadosCancelamento : DadosBase, ICustomData
{
    public AutXML autXML { get; set; }
    public bool CancelaOnline { get; set; }
    public string ChNFe { get; set; }
    public string ChNFeRef { get; set; }
    public string CNPJ_Software_House { get; set; }
    public string CNPJDest { get; set; }
    public DanfeParams DanfeParams { get; set; }
    public string DhEvento { get; set; }
    public string dhHashTentativaEntrega { get; set; }
    public string dhTentativaEntrega { get; set; }
    public string hashTentativaEntrega { get; set; }
    public string latGPS { get; set; }
    public string longGPS { get; set; }
    public int nTentativa { get; set; }
    public short? NumeroCaixa { get; set; }
    public string Protocolo { get; set; }
    public string ProtocoloAutorizacao { get; set; }
    public string SignAC { get; set; }
    public bool? SomenteOnline { get; set; }
    public int tpAutor { get; set; }
    public byte? tpAutorizacao { get; set; }
    public int TpEvento { get; set; }
    public int tpMotivo { get; set; }
    public string Versao { get; set; }
    public string xCorrecao { get; set; }
    public string XJust { get; set; }

    /// <summary>
    /// Newtonsoft skips this member on both read and write, so it keeps its false default unless
    /// code sets it.
    /// </summary>
    [JsonIgnore]
    public bool? Cancelamento_Extemporaneo { get; set; } = false;

    /// <summary>
    /// The consumer-note model bypasses the length check. Other models with a key under 31
    /// characters give an empty series, which GetSerie maps to string.Empty. A null key passes the
    /// check, because a lifted null &lt; 31 is false, and reaches the helper.
    /// </summary>
    private string RetrieveSeriesFromKey(string modelo)
    {
        if (modelo == CommonConsts.ModeloNFCe) // se for nota de consumidor
            return ChaveDataExtractorHelper.GetSerieFromChave(ChNFe, StatusNota.Autorizado);
        else if (ChNFe?.Length < 31) // chave passada incorretamente
            return string.Empty;
        else
            return ChaveDataExtractorHelper.GetSerieFromChave(ChNFe, StatusNota.Autorizado);
    }

    public string GetChave()
    {
        if (string.IsNullOrWhiteSpace(ChNFe))
            return null;
        return ChNFe;
    }

    public string GetCnpj()
    {
        return ChaveDataExtractorHelper.GetCnpjFromChaveNota(ChNFe, StatusNota.Autorizado);
    }

    public string GetEmail()
    {
        return string.Empty;
    }

    public string GetModeloNf()
    {
        return ChaveDataExtractorHelper.GetModeloFromChave(ChNFe, StatusNota.Autorizado);
    }

    public long GetNumeroNota()
    {
        var numeroNota = ChaveDataExtractorHelper.GetNumeroFromChave(ChNFe, StatusNota.Autorizado);
        // A blank extracted number maps to 0. Otherwise Convert.ToInt64 throws on non-digit text
        // and drops leading zeros, so "000000123" becomes 123.
        if (string.IsNullOrWhiteSpace(numeroNota))
            return 0;

        return Convert.ToInt64(numeroNota);
    }

    public string GetSerie()
    {
        var modelo = ChaveDataExtractorHelper.GetModeloFromChave(ChNFe, StatusNota.Autorizado);
        var serie = RetrieveSeriesFromKey(modelo);

        if (string.IsNullOrWhiteSpace(serie))
            return string.Empty;

        // int.Parse strips leading zeros, so an extracted "001" is returned as "1". Non-numeric
        // text throws here.
        return int.Parse(serie).ToString();
    }

    public TipoEmissao GetTipoEmissao()
    {
        var tpEmissao = ChaveDataExtractorHelper.GetTipoEmissaoFromChaveNota(ChNFe);
        // Integer text is cast without a range check, so an undefined number still yields a
        // TipoEmissao. Text that does not parse falls back to Normal.
        if (int.TryParse(tpEmissao, out var parsedTp))
            return (TipoEmissao)parsedTp;
        return TipoEmissao.Normal;
    }

    public TipoEmissao GetTipoEmissaoReference()
    {
        // Same parsing as GetTipoEmissao, but applied to the referenced key ChNFeRef.
        var tpEmissao = ChaveDataExtractorHelper.GetTipoEmissaoFromChaveNota(ChNFeRef);
        if (int.TryParse(tpEmissao, out var parsedTp))
            return (TipoEmissao)parsedTp;
        return TipoEmissao.Normal;
    }
}
