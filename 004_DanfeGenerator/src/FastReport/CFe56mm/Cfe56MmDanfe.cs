/*
 * Builds a 56 mm SAT receipt: the XML and logo become a DanfeDataSet, which fills a
 * DanfeCfe56MmReport that is prepared and then exported to bytes, always as the consumer copy.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;

namespace DanfeGenerator.FastReport.CFe56mm;

/// <summary>SAT receipt (sale or cancellation, as the XML says) on 56 mm paper.</summary>
public class Cfe56MmDanfe : DanfeBase
{
    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe)
    {
        var dataSet = new DanfeGenerator().GenerateDanfeNFC(dadosDanfe.Xml, dadosDanfe.LogoBinary);
        return GerarBytes(dataSet, dadosDanfe, Via.Consumidor, dadosDanfe.Formato);
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var report = new DanfeCfe56MmReport(dataSet, dadosDanfe, formato);
        // Prepare must run before Export, which works on the prepared pages rather than on the
        // layout.
        report.Prepare();
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }
}
