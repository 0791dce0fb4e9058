/*
 * Produces DANFE receipt bytes. It parses the XML into a DanfeDataSet, builds the report from it,
 * registers the XML's data set under "DANFeNFe", prepares the report and exports it.
 */
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;

namespace DanfeGenerator.FastReport.NFeEtiquetaSC;

public class NfeDanfeEtiquetaSC : DanfeBase
{
    private byte[] GerarDanfeNF(DadosDanfe dadosDanfe)
    {
        var dataSet = new DanfeGenerator().GenerateDanfe(dadosDanfe.Xml, dadosDanfe.LogoBinary);
        // Always uses the consumer via and the normal format.
        return GerarBytes(dataSet, dadosDanfe, Via.Consumidor, Formato.Normal);
    }

    protected override byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato)
    {
        var dnfe = new DanfeNfeEtiquetaScReport(dataSet, dadosDanfe);
        // Registered before Prepare, so report column lookups such as ide.dhEmi resolve against
        // this data.
        dnfe.RegisterData(GetDanfeDataSet(dadosDanfe.Xml, "DANFeNFe"));
        dnfe.Prepare();
        return DanfeExport.Export(dadosDanfe, dnfe, 600, 15, 320);
    }

    protected override byte[] GerarDanfe(DadosDanfe dadosDanfe)
    {
        return GerarDanfeNF(dadosDanfe);
    }
}
