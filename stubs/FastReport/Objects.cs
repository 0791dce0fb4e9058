// Plain stand-in for the FastReport report engine, which is not served: the report objects the
// report code names (bands, texts, pictures, lines, containers), with only the members it calls.
using System;
using System.Collections.Generic;

namespace FastReport
{
    public class Base
    {
        private Base _parent;

        internal List<Base> ChildObjects { get; } = new();

        public string Name { get; set; }

        public Base Parent
        {
            get => _parent;
            set
            {
                _parent?.ChildObjects.Remove(this);
                _parent = value;
                _parent?.ChildObjects.Add(this);
            }
        }

        public Report Report => this as Report ?? _parent?.Report;
    }

    public class ReportComponentBase : Base
    {
        public event EventHandler BeforePrint;

        public event EventHandler AfterData;

        public bool Visible { get; set; } = true;

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        internal void OnBeforePrint() => BeforePrint?.Invoke(this, EventArgs.Empty);

        internal void OnAfterData() => AfterData?.Invoke(this, EventArgs.Empty);
    }

    public class BandBase : ReportComponentBase
    {
    }

    public class DataBand : BandBase
    {
    }

    public class ChildBand : BandBase
    {
    }

    public class DataFooterBand : BandBase
    {
    }

    public class PageHeaderBand : BandBase
    {
    }

    public class PageFooterBand : BandBase
    {
    }

    public class ReportTitleBand : BandBase
    {
    }

    public class ContainerObject : ReportComponentBase
    {
    }

    public class LineObject : ReportComponentBase
    {
    }

    public class PictureObject : ReportComponentBase
    {
        private byte[] _imageData;

        /// <summary>The picture's image; the PDF export draws no pictures.</summary>
        public void SetImageData(byte[] data) => _imageData = data;
    }

    public class TextOutline
    {
        public bool Enabled { get; set; }
    }

    public class TextObject : ReportComponentBase
    {
        public string Text { get; set; }

        public System.Drawing.Font Font { get; set; }

        public TextOutline TextOutline { get; set; } = new();
    }

    public class Watermark
    {
        public bool Enabled { get; set; } = true;
    }

    public class ReportPage : Base
    {
        public event EventHandler StartPage;

        /// <summary>Paper size in millimetres, as the layout gives it; the export lays the texts out on it.</summary>
        public float PaperWidth { get; set; } = 210;

        public float PaperHeight { get; set; } = 297;

        public Watermark Watermark { get; } = new();

        internal void OnStartPage() => StartPage?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Only the parameter type of Report.CalcExpression.</summary>
    public struct Variant
    {
    }
}

namespace FastReport.Barcode
{
    public class BarcodeObject : TextObject
    {
    }
}

namespace FastReport.Engine
{
    public class ReportEngine
    {
    }
}
