/*
 * Produces the simplified DANFE as bytes from the XML. GerarDanfe goes through GerarDanfeNF, which
 * builds a DanfeDataSet from the XML and calls GerarBytes with the consumer copy in normal format.
 * GerarBytes builds the report over that dataset, registers a second dataset under
 * "DANFeNFeSimplificada", applies customizations, prepares the report and exports it.
 */
using DanfeGenerator.FastReport;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;

namespace DanfeGenerator.FastReport.NFeSimplificada;

public class NfeSimplificadaDanfe : DanfeBase
{
    /// <summary>
    /// Hides both the title and the value label for the invoice total.
    /// </summary>
    private static void OcultarValorTotal(DanfeNfeSimplificadaReport danfe)
    {
        danfe.lblVlrTotalTitle.Visible = false;
        danfe.lblVlrNF.Visible = false;
    }

    private byte[] GerarDanfeNF(DadosDanfe dadosDanfe)
    {
        DanfeGenerator generator = new DanfeGenerator();
        DanfeDataSet danfeDataSet = generator.GenerateDanfe(dadosDanfe.Xml, null);
        return GerarBytes(danfeDataSet, dadosDanfe, Via.Consumidor, Formato.Normal);
    }

    protected override void CustomizeReport(CustomizacaoDanfe customizacao, Report report)
    {
        if (customizacao.OcultarValorTotal)
        {
            // The cast throws InvalidCastException if the report is not a
            // DanfeNfeSimplificadaReport. GerarBytes always passes one.
            OcultarValorTotal((DanfeNfeSimplificadaReport)report);
        }
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        DanfeNfeSimplificadaReport report = new DanfeNfeSimplificadaReport(dataSet);
        report.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFeSimplificada"));
        // Runs before Prepare so the hidden labels take effect in the prepared output.
        CustomizeReport(dadosDanfe.Customizacao, report);
        report.Prepare();
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }

    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe)
    {
        return GerarDanfeNF(dadosDanfe);
    }
}
