using System.IO;
using DanfeGenerator.Models;
using FastReport;
using FastReport.Export.PdfSimple;

namespace DanfeGenerator.FastReport
{
    public static class DanfeExport
    {
        /// <summary>
        /// The prepared report as a PDF, its pictures at imageDpi and jpegQuality (printDpi is for
        /// printer output, which the PDF does not use); the report engine exports PDF whatever
        /// RenderReportFormat the caller names.
        /// </summary>
        public static byte[] Export(DadosDanfe dadosDanfe, Report report, int imageDpi, int jpegQuality, int printDpi)
        {
            using var stream = new MemoryStream();
            report.Export(new PDFSimpleExport { ImageDpi = imageDpi, JpegQuality = jpegQuality }, stream);
            return stream.ToArray();
        }
    }
}
