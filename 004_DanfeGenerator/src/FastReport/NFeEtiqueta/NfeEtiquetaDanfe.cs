/*
 * Produces the label DANFE as bytes. GerarDanfe parses the XML with DanfeGenerator into a
 * DanfeDataSet. GerarBytes then builds a DanfeNfeEtiquetaReport, registers the "DANFeNFe" data,
 * applies the customization, prepares the report and exports it through DanfeExport.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using CustomizacaoDanfe = DanfeGenerator.Models.CustomizacaoDanfe;
using DadosDanfe = DanfeGenerator.Models.DadosDanfe;
using Formato = DanfeGenerator.Models.Formato;
using Via = DanfeGenerator.Models.Via;
using FastReport;

namespace DanfeGenerator.FastReport.NFeEtiqueta;


public class NfeEtiquetaDanfe : DanfeBase
{
    private static void OcultarValorTotal(DanfeNfeEtiquetaReport danfe)
    {
        danfe.lblVlrNFTitle.Visible = false;
        danfe.lblVlrTotNF.Visible = false;
    }

    private byte[] GerarDanfeNF(DadosDanfe dadosDanfe)
    {
        var danfeDataSet = new DanfeGenerator().GenerateDanfe(dadosDanfe.Xml);

        return GerarBytes(danfeDataSet, dadosDanfe, Via.Consumidor, Formato.Normal);
    }

    protected override void CustomizeReport(CustomizacaoDanfe customizacao, Report report)
    {
        // The cast throws if report is not a DanfeNfeEtiquetaReport.
        if (customizacao.OcultarValorTotal) OcultarValorTotal((DanfeNfeEtiquetaReport) report);
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var report = new DanfeNfeEtiquetaReport(dataSet, dadosDanfe);

        report.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFe"));

        // Must come before Prepare, so the visibility choices are in place when the pages are
        // built.
        CustomizeReport(dadosDanfe.Customizacao, report);

        report.Prepare();
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }

    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe) => GerarDanfeNF(dadosDanfe);
}
