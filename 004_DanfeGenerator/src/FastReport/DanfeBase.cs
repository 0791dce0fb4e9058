using System.Data;
using System.IO;
using DanfeGenerator.Interfaces;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;

namespace DanfeGenerator.FastReport
{
    /// <summary>
    /// A document layout: GerarDanfe reads the note and GerarBytes fills, customises, prepares and
    /// exports the layout's report.
    /// </summary>
    public abstract class DanfeBase : IDanfe
    {
        public byte[] GetReportBytes(DadosDanfe dadosDanfe) => GerarDanfe(dadosDanfe);

        protected abstract byte[] GerarDanfe(DadosDanfe dadosDanfe);

        protected abstract byte[] GerarBytes(DanfeDataSet dataSet, DadosDanfe dadosDanfe, Via via, Formato formato);

        /// <summary>Applies the caller's customisation to the report before it is prepared; none by default.</summary>
        protected virtual void CustomizeReport(CustomizacaoDanfe customizacao, Report report)
        {
        }

        /// <summary>The note's XML as the report's data source ("ide.dhEmi" and so on), named dataSetName.</summary>
        protected static DataSet GetDanfeDataSet(string xml, string dataSetName)
        {
            var dataSet = new DataSet(dataSetName);
            using (var reader = new StringReader(xml))
            {
                dataSet.ReadXml(reader);
            }

            return dataSet;
        }
    }
}
