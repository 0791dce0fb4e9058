/*
 * Builds the 80 mm SAT receipt along the same path as the 56 mm one: a data set from the XML and
 * logo, then a DanfCfeReport that is prepared and exported.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;

namespace DanfeGenerator.FastReport.Cfe;

/// <summary>SAT receipt (sale or cancellation, as the XML says) on 80 mm paper.</summary>
public class CfeDanfe : DanfeBase
{
    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe)
    {
        var dataSet = new DanfeGenerator().GenerateDanfeNFC(dadosDanfe.Xml, dadosDanfe.LogoBinary);
        // The copy is fixed to Via.Consumidor here; only the format comes from the request.
        return GerarBytes(dataSet, dadosDanfe, Via.Consumidor, dadosDanfe.Formato);
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var report = new DanfCfeReport(dataSet, dadosDanfe, formato);
        report.Prepare();
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }
}
