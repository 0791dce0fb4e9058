/*
 * Batch-receipt query that does not derive from DadosBase, so it defines each getter itself. The
 * environment is fixed at construction and returned by GetTipoAmbiente. GetEmail returns an empty
 * string. Every other getter and setter, including SetAmbiente, throws NotImplementedException.
 * Callers must limit themselves to those two methods plus NumeroRecibo and VersaoSchema.
 */
using MidaZa.Domain.Interfaces.RequestPayload;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Consulta;

[ExcludeFromCodeCoverage]
public class DadosConsultaLote : ICustomData
{
    /// <summary>
    /// Set once in the constructor. SetAmbiente throws and cannot change it, unlike the DadosBase
    /// version.
    /// </summary>
    private readonly SefazEnvironment _tipoAmbiente;

    public DadosConsultaLote(SefazEnvironment tipoAmbiente)
    {
        _tipoAmbiente = tipoAmbiente;
    }

    public bool DevolveXmlPdv() => throw new NotImplementedException();

    public string NumeroRecibo { get; set; }
    public string VersaoSchema { get; set; }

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
