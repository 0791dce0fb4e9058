/*
 * Query request that reads number, series and CNPJ directly from its own properties instead of a
 * key. It also builds a lowercase composite string for IOutputCacheKeyResolver. GetChave, GetEmail
 * and GetTipoEmissao throw NotImplementedException, so callers must avoid them for this type.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Consulta;

[ExcludeFromCodeCoverage]
public class DadosConsulta : DadosBase, ICustomData, IOutputCacheKeyResolver
{
    public string Cnpj { get; set; }
    public DanfeParams DanfeParams { get; set; }
    public string ImpDestConsumidor { get; set; }
    public long NNF { get; set; }
    public string Protocolo { get; set; }
    public int Serie { get; set; }
    public int SerieSat { get; set; }

    public string GetChave()
    {
        throw new NotImplementedException();
    }

    public string GetCnpj()
    {
        if (string.IsNullOrWhiteSpace(Cnpj))
            return null;
        return Cnpj;
    }

    public string GetDestaqueConsumidor()
    {
        if (string.IsNullOrWhiteSpace(ImpDestConsumidor))
            return null;
        return ImpDestConsumidor;
    }

    public string GetEmail()
    {
        throw new NotImplementedException();
    }

    public long GetNumeroNota()
    {
        return NNF;
    }

    public string GetSerie()
    {
        return Serie.ToString();
    }

    public TipoEmissao GetTipoEmissao()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// For example, Cnpj "AB", NNF 12, Serie 1 and DevolveXml true give "ab-12-1-nfce-true". A null
    /// DevolveXml leaves the last segment empty, giving "ab-12-1-nfce-".
    /// </summary>
    public string Resolve()
    {
        return $"{Cnpj}-{NNF}-{Serie}-{TipoProduto.NFCe}-{DevolveXml}".ToLower();
    }

    /// <summary>
    /// Same composite as Resolve without the DevolveXml segment. Two requests that differ only in
    /// DevolveXml therefore print the same text but resolve differently.
    /// </summary>
    public override string ToString()
    {
        return $"{Cnpj}-{NNF}-{Serie}-{TipoProduto.NFCe}".ToLower();
    }
}
