/*
 * Protocol query built like the batch query: it stands apart from DadosBase and takes its
 * environment in the constructor. Only GetTipoAmbiente and GetEmail return, the latter an empty
 * string. All other getters and setters throw NotImplementedException. The key is held as an
 * untyped object in ChaveNota, and GetChave does not read it.
 */
using MidaZa.Domain.Interfaces.RequestPayload;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Consulta;

[ExcludeFromCodeCoverage]
public class DadosConsultaProtocolo : ICustomData
{
    private readonly SefazEnvironment _tipoAmbiente;
    /// <summary>
    /// Typed as object, so any JSON shape deserializes into it. Consumers must cast or convert it
    /// themselves.
    /// </summary>
    public object ChaveNota { get; set; }

    public DadosConsultaProtocolo(SefazEnvironment tipoAmbiente)
    {
        _tipoAmbiente = tipoAmbiente;
    }

    public string VersaoSchema { get; set; }

    public bool DevolveXmlPdv() => throw new NotImplementedException();

    public string GetChave() => throw new NotImplementedException();

    public string GetCnpj() => throw new NotImplementedException();

    public string GetEmail()
    {
        return string.Empty;
    }

    public RenderReportFormat GetExtensaoDanfe() => throw new NotImplementedException();

    public bool GetGeraDanfe56mm() => throw new NotImplementedException();

    public int GetIdProduto() => throw new NotImplementedException();

    public long GetNumeroNota() => throw new NotImplementedException();

    public string GetScopedLog() => throw new NotImplementedException();

    public string GetSerie() => throw new NotImplementedException();

    public SefazEnvironment GetTipoAmbiente() => _tipoAmbiente;

    public TipoEmissao GetTipoEmissao() => throw new NotImplementedException();

    public TipoEmissaoDanfe GetTpDanfe() => throw new NotImplementedException();

    public void SetAmbiente(byte ambiente) => throw new NotImplementedException();

    public void SetDevolveXmlPdv(bool devolveXml) => throw new NotImplementedException();

    public bool ShouldGenerateDanfe() => throw new NotImplementedException();
}
