using DanfeGenerator.FastReport;
using DanfeGenerator.Models;
using UglyToad.PdfPig;

namespace Client.Tests.Danfe;

/// <summary>Each layout prints, from a note's XML, a PDF with the issuer, the access key and the total.</summary>
public class DanfeGeneratorFactoryTests
{
    private const string Chave = "35250112345678000195650010000001231123456780";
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
        AssertPrints(tipo, NotaXml.Nfe("55", Chave.Remove(20, 2).Insert(20, "55"), Emitente), Chave.Remove(20, 2).Insert(20, "55"), "12,34");

    [Theory]
    [InlineData(DanfeType.ExtratoConsumoNFCe)]
    [InlineData(DanfeType.ExtratoConsumoNFCeEcologico)]
    public void Cfe_layouts_print_issuer_key_and_total(DanfeType tipo) =>
        AssertPrints(tipo, NotaXml.Cfe(Chave, Emitente), Chave, "12,34");

    private static void AssertPrints(DanfeType tipo, string xml, string chave, string total)
    {
        var pdf = new DanfeGeneratorFactory().Create(tipo).GetReportBytes(new DadosDanfe { Xml = xml, ImprimeVlrNfe = true });

        using var document = PdfDocument.Open(pdf);
        var text = string.Concat(document.GetPages().Select(page => page.Text));
        Assert.Contains(Emitente.ToUpper(), text.ToUpper());
        Assert.Contains(chave, text.Replace(" ", ""));
        Assert.Contains(total, text);
    }
}
