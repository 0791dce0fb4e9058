/*
 * Shared base for request payloads. It stores raw integer and nullable flags and converts them on
 * demand into enums and booleans for the ICustomData getters. Every nullable flag counts as true
 * only when it is exactly true, so null and false behave alike. SetAmbiente fills TpAmb only while
 * the current value resolves to None, so a value already in the payload wins.
 */
using MidaZa.Domain.Extensions;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload;

[ExcludeFromCodeCoverage]
public abstract class DadosBase
{
    public bool? DevolveXml { get; set; }
    public int ExtensaoDanfe { get; set; }
    public bool? GeraDanfe { get; set; }
    public bool? GeraDanfe56mm { get; set; }
    public int IdProduto { get; set; }
    public InternalSourceSystem InternalSourceSystem { get; set; }
    public string ScopedLog { get; set; }
    public byte TpAmb { get; set; }
    public int TpDanfe { get; set; }

    private bool GenerateDanfe()
    {
        return GeraDanfe is true;
    }

    public bool DevolveXmlPdv()
    {
        return DevolveXml is true;
    }

    public RenderReportFormat GetExtensaoDanfe()
    {
        // Enum.Parse accepts the number's text even when no member has that value. Such a value
        // passes through as an undefined RenderReportFormat instead of failing.
        return (RenderReportFormat)Enum.Parse(typeof(RenderReportFormat), ExtensaoDanfe.ToString());
    }

    public bool GetGeraDanfe56mm()
    {
        return GeraDanfe56mm is true;
    }

    public int GetIdProduto()
    {
        return IdProduto;
    }

    public string GetScopedLog()
    {
        if (string.IsNullOrWhiteSpace(ScopedLog))
            return null;

        return ScopedLog;
    }

    public SefazEnvironment GetTipoAmbiente()
    {
        // Parses the numeric text of TpAmb and falls back to None when parsing fails.
        if (!Enum.TryParse(TpAmb.ToString(), out SefazEnvironment sefazEnvironment))
            sefazEnvironment = SefazEnvironment.None;

        return sefazEnvironment;
    }

    public TipoEmissaoDanfe GetTpDanfe()
    {
        return (TipoEmissaoDanfe)Enum.Parse(typeof(TipoEmissaoDanfe), TpDanfe.ToString());
    }

    public void SetAmbiente(byte ambiente)
    {
        // Only overwrites when the payload's own environment is None, so a default passed in never
        // replaces an explicit one.
        var tipoAmbiente = GetTipoAmbiente();
        if (tipoAmbiente == SefazEnvironment.None)
            TpAmb = ambiente;
    }

    public void SetDevolveXmlPdv(bool devolveXml)
    {
        DevolveXml = devolveXml;
    }

    public void SetIdProduto(TipoProduto tipoProduto)
    {
        // Stores the enum's hash code as the product id.
        IdProduto = tipoProduto.GetHashCode();
    }

    public bool ShouldGenerateDanfe()
    {
        var geraDanfe = GenerateDanfe();
        // True when either GeraDanfe or GeraDanfe56mm is exactly true. Both null gives false.
        return geraDanfe ? geraDanfe : GeraDanfe56mm is true;
    }
}
