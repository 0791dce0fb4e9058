// Plain stand-in for the FastReport report engine, which is not served: a table whose rows are
// printed by hand (ManualBuild, PrintRow, PrintColumns) or all at once, and its aggregates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FastReport.Table
{
    public class TableObject : ReportComponentBase
    {
        private readonly List<(TableCell Cell, string Text)> _printed = new();
        private List<string> _output;
        private TableRow _row;

        public event EventHandler ManualBuild;

        internal IEnumerable<TableRow> Rows => ChildObjects.OfType<TableRow>();

        public void PrintRow(int index) => _row = Rows.ElementAt(index);

        public void PrintColumns()
        {
            if (_row is null || !_row.Visible)
            {
                return;
            }

            var texts = _row.Cells.Select(cell => (cell, Text: Report.CalcText(cell.Text))).ToList();
            _printed.AddRange(texts);
            // The cells become one text line joined by two spaces, with empty cells dropped.
            // FastReport instead lays the cells out at their column widths and row heights.
            _output.Add(string.Join("  ", texts.Select(t => t.Text).Where(t => t.Length > 0)));
        }

        /// <summary>Prints the rows into output: through ManualBuild when it has handlers, else each row once.</summary>
        internal void Build(List<string> output)
        {
            _output = output;
            _printed.Clear();
            if (ManualBuild is null)
            {
                for (var i = 0; i < Rows.Count(); i++)
                {
                    PrintRow(i);
                    PrintColumns();
                }
            }
            else
            {
                ManualBuild(this, EventArgs.Empty);
            }
        }

        private IEnumerable<decimal> Values(TableCell cell) =>
            _printed.Where(p => p.Cell == cell)
                .Select(p => decimal.TryParse(p.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var value) ? value : 0m);

        public object Sum(TableCell cell) => Values(cell).Sum();

        public object Min(TableCell cell) => Values(cell).DefaultIfEmpty().Min();

        public object Max(TableCell cell) => Values(cell).DefaultIfEmpty().Max();

        public object Avg(TableCell cell) => Values(cell).DefaultIfEmpty().Average();

        public object Count(TableCell cell) => _printed.Count(p => p.Cell == cell);
    }

    public class TableColumn : Base
    {
    }

    public class TableRow : Base
    {
        public bool Visible { get; set; } = true;

        internal IEnumerable<TableCell> Cells => ChildObjects.OfType<TableCell>();
    }

    public class TableCell : TextObject
    {
        public TableObject Table => Parent?.Parent as TableObject;
    }
}
