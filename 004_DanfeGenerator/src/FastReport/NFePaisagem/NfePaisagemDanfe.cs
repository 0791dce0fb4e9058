/*
 * Produces the landscape DANFE the same way as the label variant, using DanfeNfePaisagemReport and
 * the "DANFeNFePaisagem" data name. Its only customization is driven by the Canhoto setting, which
 * decides whether the note-value group and the recipient-name group are shown. That setting is
 * applied before Prepare.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;
using CustomizacaoDanfe = DanfeGenerator.Models.CustomizacaoDanfe;
using DadosDanfe = DanfeGenerator.Models.DadosDanfe;
using Formato = DanfeGenerator.Models.Formato;
using Via = DanfeGenerator.Models.Via;

namespace DanfeGenerator.FastReport.NFePaisagem;

public class NfePaisagemDanfe : DanfeBase
{
    /// <summary>
    /// Each helper sets its three controls to visible or hidden, so both groups are always set
    /// explicitly.
    /// </summary>
    private static void CustomizaCanhoto(CustomizacaoCanhoto customizacao, DanfeNfePaisagemReport danfe)
    {
        ExibirValorNota(customizacao, danfe);
        ExibirNomeDestinatario(customizacao, danfe);
    }

    private static void ExibirNomeDestinatario(CustomizacaoCanhoto customizacao, DanfeNfePaisagemReport danfe)
    {
        // Destinatario or Todas show the recipient name; ValorNota, for example, hides it.
        var exibir = customizacao is CustomizacaoCanhoto.Destinatario or CustomizacaoCanhoto.Todas;

        danfe.CtrDestName.Visible = exibir;
        danfe.TxtDestName.Visible = exibir;
        danfe.TxtVlrDestName.Visible = exibir;
    }

    private static void ExibirValorNota(CustomizacaoCanhoto customizacao, DanfeNfePaisagemReport danfe)
    {
        // ValorNota or Todas show the value; Destinatario shows only the name, and any other value
        // hides both groups.
        var exibir = customizacao is CustomizacaoCanhoto.ValorNota or CustomizacaoCanhoto.Todas;

        danfe.CtrVlDoc.Visible = exibir;
        danfe.TxtValorNota.Visible = exibir;
        danfe.TxtVlrTotalNota.Visible = exibir;
    }

    private byte[] GerarDanfeNF(DadosDanfe dadosDanfe)
    {
        var danfeDataSet = new DanfeGenerator().GenerateDanfe(dadosDanfe.Xml);

        return GerarBytes(danfeDataSet, dadosDanfe, Via.Consumidor, Formato.Normal);
    }

    protected override void CustomizeReport(CustomizacaoDanfe customizacao, Report report) =>
        CustomizaCanhoto((CustomizacaoCanhoto)customizacao.Canhoto, (DanfeNfePaisagemReport)report);

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var report = new DanfeNfePaisagemReport(dataSet, dadosDanfe);

        report.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFePaisagem"));

        // Runs before Prepare so the visibility choices reach the built pages.
        CustomizeReport(dadosDanfe.Customizacao, report);

        report.Prepare();
            
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }
    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe) => GerarDanfeNF(dadosDanfe);
}
