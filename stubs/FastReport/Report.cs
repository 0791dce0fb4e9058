// Plain stand-in for the FastReport report engine, which is not served. A Report loads its layout
// (the FRX text of LoadFromString, or objects made in code), holds parameters and registered data,
// and Prepare() runs the page, band and object events and table ManualBuild as the engine does,
// filling each text's [expressions]; the prepared pages are the texts that print, in layout order,
// which an export writes out. No geometry, fonts or pictures are laid out.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FastReport.Data;
using FastReport.Engine;
using FastReport.Export;
using FastReport.Table;

namespace FastReport
{
    public class PreparedPage
    {
        internal PreparedPage(ReportPage page)
        {
            Page = page;
        }

        public ReportPage Page { get; }

        public List<string> Lines { get; } = new();
    }

    public class PreparedPages : List<PreparedPage>
    {
    }

    public class Report : Base
    {
        private static readonly Dictionary<string, Type> ObjectTypes = typeof(Report).Assembly.GetTypes()
            .Where(t => typeof(Base).IsAssignableFrom(t)).ToDictionary(t => t.Name);

        private DataSet _data;

        public ParameterCollection Parameters { get; } = new();

        public PreparedPages PreparedPages { get; } = new();

        public IEnumerable<Base> AllObjects => Descendants(this);

        private static IEnumerable<Base> Descendants(Base parent) =>
            parent.ChildObjects.SelectMany(child => Descendants(child).Prepend(child));

        public void RegisterData(DataSet data) => _data = data;

        /// <summary>Value of "table.column" in the first row of the registered data, or null.</summary>
        public object GetColumnValue(string complexName)
        {
            var names = complexName.Split('.', 2);
            var table = names.Length == 2 ? _data?.Tables[names[0]] : null;
            if (table is null || table.Rows.Count == 0 || !table.Columns.Contains(names[1]))
            {
                return null;
            }

            var value = table.Rows[0][names[1]];
            return value == DBNull.Value ? null : value;
        }

        protected virtual object CalcExpression(string expression, Variant value) => null;

        /// <summary>Fills each [expression] of a text: a parameter, a "table.column", else CalcExpression.</summary>
        internal string CalcText(string text) => Regex.Replace(text ?? string.Empty, @"\[([^\[\]]+)\]", match =>
        {
            var expression = match.Groups[1].Value;
            var parameter = Parameters.FindByName(expression);
            var value = parameter != null ? parameter.Value
                : expression.Contains('.') ? GetColumnValue(expression)
                : CalcExpression(expression, default);
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        });

        /// <summary>Reads an FRX layout: its parameters and its pages, bands and objects with their properties.</summary>
        public void LoadFromString(string frx)
        {
            var root = XDocument.Parse(frx.TrimStart('\uFEFF')).Root;
            foreach (var parameter in root.Element("Dictionary")?.Elements("Parameter") ?? [])
            {
                Parameters.Add(new Parameter((string)parameter.Attribute("Name")));
            }

            foreach (var element in root.Elements().Where(e => e.Name != "Dictionary"))
            {
                Load(element, this);
            }
        }

        private static void Load(XElement element, Base parent)
        {
            if (!ObjectTypes.TryGetValue(element.Name.LocalName, out var type))
            {
                return;
            }

            var obj = (Base)Activator.CreateInstance(type);
            foreach (var attribute in element.Attributes())
            {
                var property = type.GetProperty(attribute.Name.LocalName);
                if (property?.CanWrite == true && (property.PropertyType == typeof(string) || property.PropertyType.IsPrimitive))
                {
                    property.SetValue(obj, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            obj.Parent = parent;
            foreach (var child in element.Elements())
            {
                Load(child, obj);
            }
        }

        /// <summary>Points the designer's fields at the loaded objects of the same name, Report at this report.</summary>
        protected void InternalInit()
        {
            var objects = AllObjects.Where(o => o.Name != null).GroupBy(o => o.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(Report))
                {
                    field.SetValue(this, this);
                }
                else if (field.FieldType == typeof(ReportEngine))
                {
                    field.SetValue(this, new ReportEngine());
                }
                else if (objects.TryGetValue(field.Name, out var obj) && field.FieldType.IsInstanceOfType(obj))
                {
                    field.SetValue(this, obj);
                }
            }
        }

        public bool Prepare()
        {
            PreparedPages.Clear();
            foreach (var page in ChildObjects.OfType<ReportPage>())
            {
                var prepared = new PreparedPage(page);
                PreparedPages.Add(prepared);
                page.OnStartPage();
                foreach (var band in page.ChildObjects.OfType<BandBase>().OrderBy(b => b is PageFooterBand))
                {
                    ShowBand(band, prepared.Lines);
                }
            }

            return true;
        }

        /// <summary>
        /// BeforePrint runs even on a hidden band, so that it can show itself; a visible band then
        /// fills its objects (BeforePrint, text, AfterData), runs AfterData, prints if still
        /// visible, and then shows its nested bands.
        /// </summary>
        private void ShowBand(BandBase band, List<string> output)
        {
            band.OnBeforePrint();
            if (!band.Visible)
            {
                return;
            }

            var lines = new List<string>();
            var texts = new List<(TextObject Obj, string Original, float Top)>();
            void Fill(Base parent, float top)
            {
                foreach (var obj in parent.ChildObjects.OfType<ReportComponentBase>().Where(o => o is not BandBase))
                {
                    obj.OnBeforePrint();
                    if (obj is TextObject text)
                    {
                        texts.Add((text, text.Text, top + text.Top));
                        text.Text = CalcText(text.Text);
                        obj.OnAfterData();
                    }
                    else if (obj is TableObject table && table.Visible)
                    {
                        table.Build(lines);
                    }
                    else if (obj is ContainerObject && obj.Visible)
                    {
                        Fill(obj, top + obj.Top);
                    }
                }
            }

            Fill(band, 0);
            band.OnAfterData();
            var printed = texts.Where(t => t.Obj.Visible).Select(t => (t.Obj, t.Obj.Text, t.Top)).ToList();
            texts.ForEach(t => t.Obj.Text = t.Original);
            if (!band.Visible)
            {
                return;
            }

            // Texts that stand on one line of the band print as one line, left to right.
            output.AddRange(printed.GroupBy(t => t.Top).OrderBy(g => g.Key)
                .Select(g => string.Join("  ", g.OrderBy(t => t.Obj.Left).Select(t => t.Text).Where(t => t.Length > 0)))
                .SelectMany(line => line.Split('\n').Select(l => l.TrimEnd('\r')))
                .Where(line => line.Trim().Length > 0));
            output.AddRange(lines);
            foreach (var child in band.ChildObjects.OfType<BandBase>())
            {
                ShowBand(child, output);
            }
        }

        public void Export(ExportBase export, Stream stream) => export.Export(this, stream);
    }
}
