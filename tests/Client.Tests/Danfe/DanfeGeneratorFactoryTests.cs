/*
 * Renders every DANFE layout from the NotaXml samples through DanfeGeneratorFactory. It extracts
 * the PDF text with PdfPig and checks that the issuer name, the access key and the 12,34 total
 * appear. Layouts are grouped by the document they take: NFC-e (model 65), NF-e (model 55) and SAT
 * CF-e. A CF-e cancellation case and an IBS/CBS totals case are added. Every case goes through
 * PdfText, and most also go through AssertPrints.
 */
using DanfeGenerator.FastReport;
using DanfeGenerator.Models;
using UglyToad.PdfPig;

namespace Client.Tests.Danfe;

/// <summary>Each layout prints, from a note's XML, a PDF with the issuer, the access key and the total.</summary>
public class DanfeGeneratorFactoryTests
{
    private const string Chave = "35250112345678000195650010000001231123456780";
    /// <summary>
    /// Same digits as Chave except the model is 55 instead of 65, so the NF-e layouts get a key
    /// that matches their model.
    /// </summary>
    private const string ChaveNfe = "35250112345678000195550010000001231123456780";
    private const string Emitente = "Padaria São João Ltda";

    [Theory]
    [InlineData(DanfeType.ExtratoConsumo)]
    [InlineData(DanfeType.ExtratoConsumoEcologico)]
    public void Nfce_layouts_print_issuer_key_and_total(DanfeType tipo) =>
        AssertPrints(tipo, NotaXml.Nfe("65", Chave, Emitente), Chave, "12,34");

    [Theory]
    [InlineData(DanfeType.DanfeRetratoA4)]
    [InlineData(DanfeType.DanfeA4Simplificado)]
    [InlineData(DanfeType.DanfeRetratoA4SimplificadoPaginaUnica)]
    [InlineData(DanfeType.DanfeRetratoA4SimplificadoResumidoPaginaUnica)]
    [InlineData(DanfeType.NFePaisagem)]
    public void Nfe_layouts_print_issuer_key_and_total(DanfeType tipo) =>
        AssertPrints(tipo, NotaXml.Nfe("55", ChaveNfe, Emitente), ChaveNfe, "12,34");

    [Theory]
    [InlineData(DanfeType.ExtratoConsumoNFCe)]
    [InlineData(DanfeType.ExtratoConsumoNFCeEcologico)]
    public void Cfe_layouts_print_issuer_key_and_total(DanfeType tipo) =>
        AssertPrints(tipo, NotaXml.Cfe(Chave, Emitente), Chave, "12,34");

    [Fact]
    public void Cfe_cancellation_prints_the_cancelled_sale_key() =>
        AssertPrints(DanfeType.ExtratoConsumoNFCeEmitida, NotaXml.CfeCanc(Chave, Chave.Replace("0195", "0196"), Emitente), Chave, "12,34");

    [Fact]
    public void Nfce_prints_the_note_ibs_cbs_totals_not_an_item_s()
    {
        // The note totals carry IBS UF 0.01, IBS Mun 0.02 and CBS 0.11, while the item's IBSCBS
        // carries 9.99, 9.98 and 9.97. The printed values therefore show which group the layout
        // reads.
        var xml = NotaXml.Nfe("65", Chave, Emitente)
            .Replace("</ICMSTot>", "</ICMSTot><IBSCBSTot><vBCIBSCBS>12.34</vBCIBSCBS><gIBS><gIBSUF><vIBSUF>0.01</vIBSUF></gIBSUF>" +
                                   "<gIBSMun><vIBSMun>0.02</vIBSMun></gIBSMun></gIBS><gCBS><vCBS>0.11</vCBS></gCBS></IBSCBSTot>")
            .Replace("</ICMS></imposto>", "</ICMS><IBSCBS><gIBSCBS><gIBSUF><vIBSUF>9.99</vIBSUF></gIBSUF><gIBSMun><vIBSMun>9.98</vIBSMun>" +
                                          "</gIBSMun><gCBS><vCBS>9.97</vCBS></gCBS></gIBSCBS></IBSCBS></imposto>");

        var text = PdfText(DanfeType.ExtratoConsumo, xml);

        // These values print with a dot, as written in the XML, unlike the 12,34 total the other
        // cases look for.
        Assert.Contains("Valor IBS UF R$ 0.01", text);
        Assert.Contains("Valor IBS Mun. R$ 0.02", text);
        Assert.Contains("Valor CBS R$ 0.11", text);
    }

    private static string PdfText(DanfeType tipo, string xml)
    {
        // Every case sets ImprimeVlrNfe and passes only the note XML.
        var pdf = new DanfeGeneratorFactory().Create(tipo).GetReportBytes(new DadosDanfe { Xml = xml, ImprimeVlrNfe = true });
        using var document = PdfDocument.Open(pdf);
        // The text of all pages is joined with no separator, so a match may cross a page break.
        return string.Concat(document.GetPages().Select(page => page.Text));
    }

    private static void AssertPrints(DanfeType tipo, string xml, string chave, string total)
    {
        var text = PdfText(tipo, xml);
        // Case is ignored for the issuer name. Spaces are removed before looking for the key, so a
        // key printed in spaced groups still matches.
        Assert.Contains(Emitente.ToUpper(), text.ToUpper());
        Assert.Contains(chave, text.Replace(" ", ""));
        Assert.Contains(total, text);
    }
}
