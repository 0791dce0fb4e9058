// Plain stand-in for the FastReport report engine, which is not served: the PDF export writes the
// prepared texts of each page, line after line, through PdfSharpCore; lines wrap at the paper
// width and run on to a new PDF page at its foot.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        internal abstract void Export(Report report, Stream stream);
    }
}

namespace FastReport.Export.PdfSimple
{
    public class PDFSimpleExport : ExportBase
    {
        private const double Margin = 14;

        /// <summary>
        /// This is never read in this stub, which writes each page's text as lines. FastReport's
        /// PDFSimpleExport draws each page as a picture at this resolution.
        /// </summary>
        public int ImageDpi { get; set; } = 300;

        /// <summary>
        /// This is also never read here, while FastReport compresses those page pictures as JPEG at
        /// this quality.
        /// </summary>
        public int JpegQuality { get; set; } = 90;

        internal override void Export(Report report, Stream stream)
        {
            using var document = new PdfDocument();
            var font = new XFont("Arial", 7);
            using var measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
            foreach (var prepared in report.PreparedPages)
            {
                XGraphics graphics = null;
                var y = double.MaxValue;
                var width = XUnit.FromMillimeter(prepared.Page.PaperWidth);
                var height = XUnit.FromMillimeter(prepared.Page.PaperHeight);
                foreach (var line in prepared.Lines.SelectMany(l => Wrap(l, font, measure, width.Point - 2 * Margin)))
                {
                    if (y + font.Height > height.Point - Margin)
                    {
                        graphics?.Dispose();
                        var page = document.AddPage();
                        page.Width = width;
                        page.Height = height;
                        graphics = XGraphics.FromPdfPage(page);
                        y = Margin;
                    }

                    graphics.DrawString(line, font, XBrushes.Black, new XPoint(Margin, y + font.Height));
                    y += font.Height * 1.2;
                }

                graphics?.Dispose();
            }

            document.Save(stream, false);
        }

        private static IEnumerable<string> Wrap(string line, XFont font, XGraphics measure, double width)
        {
            var current = string.Empty;
            foreach (var word in line.Split(' '))
            {
                var next = current.Length == 0 ? word : current + " " + word;
                if (current.Length > 0 && measure.MeasureString(next, font).Width > width)
                {
                    yield return current;
                    next = word;
                }

                current = next;
            }

            yield return current;
        }
    }
}
