/*
 * Renders an NFC-e consumer receipt. GerarDanfe builds the print data set from the XML and logo.
 * GerarBytes then fills the report, marks it as the consumer copy and exports it in the Formato
 * given at construction.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;

namespace DanfeGenerator.FastReport.NFeVarejo;

/// <summary>Consumer receipt of an NFC-e, with the items (Normal) or without them (Resumido).</summary>
public class NfeVarejoDanfe(Formato formato) : DanfeBase
{
    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe)
    {
        var dataSet = new DanfeGenerator().GenerateDanfeNFC(dadosDanfe.Xml, dadosDanfe.LogoBinary);
        return GerarBytes(dataSet, dadosDanfe, Via.Consumidor, formato);
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var report = new DanfeNfeVarejoReport(dataSet, dadosDanfe, formato);
        report.SetDocumentCopyType(via);
        report.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFCe"));
        // Prepare comes after RegisterData, so the report is built with the registered data
        // available.
        report.Prepare();
        return DanfeExport.Export(dadosDanfe, report, 600, 15, 320);
    }
}
