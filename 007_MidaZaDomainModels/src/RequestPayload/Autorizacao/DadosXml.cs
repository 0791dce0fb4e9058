/*
 * Reads the ICustomData answers from a whole XML document sent with the sale. The access key,
 * issuer CNPJ, number, series and emission type come from that XML, and the e-mail comes from
 * EmailNfce.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.RequestPayload;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Document whose XML the point of sale sends ready; its key, issuer, number and series are read
/// from that XML.
/// </summary>
[ExcludeFromCodeCoverage]
public class DadosXml : DadosBase, ICustomData
{
    public string EmailNfce { get; set; }
    public string ImpDestConsumidor { get; set; }
    public string Xml { get; set; }

    /// <summary>
    /// This is parsed again on every access, so each getter reparses Xml. If parsing fails, the
    /// getters query an empty XDocument instead of failing here.
    /// </summary>
    private XDocument Document => XDocumentHelper.TryParse(Xml, out var document) ? document : new XDocument();

    public string GetChave() => Document.GetChaveNotaFromIdAttribute();

    public string GetCnpj() => Document.GetFirstElementByName("emit")?.GetFirstElementByName("CNPJ")?.Value;

    public string GetEmail() => EmailNfce;

    /// <summary>
    /// A missing or non-numeric nNF yields 0, and "000123" yields 123.
    /// </summary>
    public long GetNumeroNota() => long.TryParse(Document.GetFirstElementByName("nNF")?.Value, out var numero) ? numero : 0;

    public string GetSerie() => Document.GetFirstElementByName("serie")?.Value;

    /// <summary>
    /// A missing or non-integer tpEmis yields Normal, and "9" is cast to (TipoEmissao)9.
    /// </summary>
    public TipoEmissao GetTipoEmissao() =>
        int.TryParse(Document.GetFirstElementByName("tpEmis")?.Value, out var tpEmis) ? (TipoEmissao)tpEmis : TipoEmissao.Normal;
}
