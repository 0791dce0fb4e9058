/*
 * Builds a FastReport report that prints the receipt-width auxiliary document for an NFC-e
 * consumer invoice. Its whole layout is an XML string assembled inside InitializeComponent. The
 * constructor calls InitializeComponent, which loads that XML into this report and then runs
 * InternalInit. Content arrives through named parameters that layout texts reference as [p_name]
 * placeholders. All of those parameters are strings except p_prodCount, which is Int32, so amounts
 * and dates must come in already formatted. The public fields carry the Name values of layout
 * objects, and the private helpers forward to System.Math, System.Convert or FastReport's
 * StdFunctions for use in report expressions.
 */
namespace FastReport
{
    /// <summary>
    /// The report is usable as soon as it is constructed, because the constructor loads the layout.
    /// Text comes from parameter values, so these must be set before the report is prepared.
    /// </summary>
    public class DanfeNfce : FastReport.Report
    {
        #region Report Components
        /// <summary>
        /// Get reference to the final Report.
        /// </summary>
        public FastReport.Report Report;
        
        /// <summary>
        /// Gets reference to the internal Report Engines
        /// </summary>
        public FastReport.Engine.ReportEngine Engine;
        
        /// <summary>
        /// Item code cell in Row1, printing p_prodcProd at 5pt. It is the smallest font in the row,
        /// which leaves room for long codes in the 37.8-wide Column1.
        /// </summary>
        public FastReport.Table.TableCell Cell1;
        
        /// <summary>
        /// Discount amount in Row2, right-aligned under the item total. The layout puts a literal
        /// minus before [p_prodDesc], so p_prodDesc should hold an unsigned amount: "1,50" prints
        /// "-1,50".
        /// </summary>
        public FastReport.Table.TableCell Cell10;
        
        /// <summary>
        /// Item description cell, in the widest column (Column2, 98.28). Row1 sets AutoSize, so
        /// long descriptions make the row taller instead of wider.
        /// </summary>
        public FastReport.Table.TableCell Cell2;
        
        /// <summary>
        /// Joins quantity and unit with one space, "[p_prodqTrib] [p_produCom]". For example, "2"
        /// and "UN" print "2 UN".
        /// </summary>
        public FastReport.Table.TableCell Cell3;
        
        /// <summary>
        /// Unit value cell, printing p_prodvUnCom as the caller formatted it.
        /// </summary>
        public FastReport.Table.TableCell Cell4;
        
        /// <summary>
        /// Item total cell, printing p_prodvProd in the last column, which lines up with the "Vl
        /// Total" header.
        /// </summary>
        public FastReport.Table.TableCell Cell5;
        
        /// <summary>
        /// Empty spacer under the code column, so that Row2's discount text lands under the
        /// matching Row1 columns.
        /// </summary>
        public FastReport.Table.TableCell Cell6;
        
        /// <summary>
        /// Fixed italic "Desconto" caption under the description column, paired with the amount in
        /// Cell10.
        /// </summary>
        public FastReport.Table.TableCell Cell7;
        
        /// <summary>
        /// Empty spacer under the quantity column. Together with Cell9, it keeps Cell10 in the
        /// fifth column.
        /// </summary>
        public FastReport.Table.TableCell Cell8;
        
        public FastReport.Table.TableCell Cell9;

        /// <summary>
        /// Get or set the column.
        /// </summary>
        public FastReport.Table.TableColumn Column1;

        /// <summary>
        /// Get or set the column.
        /// </summary>
        public FastReport.Table.TableColumn Column2;

        /// <summary>
        /// Get or set the column.
        /// </summary>
        public FastReport.Table.TableColumn Column3;

        /// <summary>
        /// Get or set the column.
        /// </summary>
        public FastReport.Table.TableColumn Column4;

        /// <summary>
        /// Get or set the column.
        /// </summary>
        public FastReport.Table.TableColumn Column5;
        
        /// <summary>
        /// Band nested in DivisaoVIIpartI that prints p_tipoViaDocumento centered in bold, just
        /// below the invoice number line.
        /// </summary>
        public FastReport.DataBand CopyTypeRowData;

        /// <summary>
        /// Totals row captioned "Desconto R$", showing p_desconto. It sits inside DivisaoIII
        /// between the item total and the "other values" row.
        /// </summary>
        public FastReport.DataBand DescTotItemsRowData;
        
        /// <summary>
        /// Page header at the top of the receipt. The logo covers roughly 0 to 57.46 across, and
        /// the three header texts start at Left 56.7. Band width 264.6 equals the 80 mm paper minus
        /// two 5 mm margins at 3.78 units per mm (70 × 3.78 = 264.6).
        /// </summary>
        public FastReport.PageHeaderBand DivisaoI;
        
        /// <summary>
        /// Per-item band holding Table1. CanBreak and CanShrink let a long row split or shrink. The
        /// header row comes from DivisaoIICabecalho, declared just before it.
        /// </summary>
        public FastReport.DataBand DivisaoII;
        
        /// <summary>
        /// Column captions for the item table, positioned to match Table1's columns. These sit at
        /// cumulative offsets of 0, 37.8, 136.08, 168.21 and 215.46, so moving a column means
        /// moving its caption too.
        /// </summary>
        public FastReport.DataBand DivisaoIICabecalho;
        
        /// <summary>
        /// Container band only 1.89 high whose nested bands print the totals in declared order:
        /// item count and value, discount, other values, freight, amount to pay with payment, then
        /// change.
        /// </summary>
        public FastReport.DataBand DivisaoIII;
        
        /// <summary>
        /// Prints the item count from the Int32 parameter p_prodCount, and the total value from the
        /// string p_valorTotal, on two 11.34-high lines at Top 0 and 12.1.
        /// </summary>
        public FastReport.DataBand DivisaoIIIpartI;
        
        /// <summary>
        /// Bold amount to pay (p_totalvNF), then the "FORMA DE PAGAMENTO" and "VALOR PAGO R$"
        /// captions. Below them are the payment type in Text1 and the paid amount in lblValuePaid,
        /// sharing Top 24.19 so they read as one row.
        /// </summary>
        public FastReport.DataBand DivisaoIIIpartII;
        
        /// <summary>
        /// Access-key lookup block. Its texts are ordered by Top rather than by declaration: the
        /// title at 7.56, the lookup address at 19.66 and the key at 31.
        /// </summary>
        public FastReport.DataBand DivisaoIV;
        
        /// <summary>
        /// Message block with the "Mensagem impressão" title at 0.76, tax information at 12.1 and
        /// additional information at 24.19. Vertical order follows Top, not the order of the
        /// objects in the XML.
        /// </summary>
        public FastReport.DataBand DivisaoIX;
        
        /// <summary>
        /// Band for the QR code. It is 151.2 high, so a 151.2 square code (40 mm × 3.78) fits
        /// exactly.
        /// </summary>
        public FastReport.DataBand DivisaoV;
        
        /// <summary>
        /// Prints p_infoConsumidor centered. KeepTogether and KeepDetail ask the engine not to
        /// split the band across pages, while CanGrow lets it lengthen for multi-line text.
        /// </summary>
        public FastReport.DataBand DivisaoVI;
        
        /// <summary>
        /// Child of the page header that prints the contingency notice between two full-width
        /// rules. The rules start at -18.9 (−5 mm) and are 302.4 wide (80 mm), so they span the
        /// paper edge to edge through the margins. The short rules, 69.93 wide, flank the text on
        /// both sides. Restrictions block moving and resizing it in the designer.
        /// </summary>
        public FastReport.ChildBand DivisaoVIIIpartI;
        
        /// <summary>
        /// Prints the fixed homologation notice (test environment, no fiscal value). The layout
        /// sets no Visible flag here, so the band prints unless something hides it at run time.
        /// </summary>
        public FastReport.DataBand DivisaoVIIIpartII;
        
        /// <summary>
        /// Hidden in the layout with Visible="false". When shown, it prints p_mensagemContingencia,
        /// a line break (the CR LF written as entities in the XML), then "Pendente de autorização".
        /// </summary>
        public FastReport.DataBand DivisaoVIIIpartIII;
        
        /// <summary>
        /// Invoice number, series and issue date line. It is also the parent of the copy-type,
        /// contingency-message and authorization bands, which print inside it in that order.
        /// </summary>
        public FastReport.DataBand DivisaoVIIpartI;
        
        /// <summary>
        /// Authorization protocol (p_NFenProt) and authorization date (p_NFedhRecbto), stacked at
        /// Top 0 and 11.34.
        /// </summary>
        public FastReport.DataBand DivisaoVIIpartII;
        
        /// <summary>
        /// Hidden in the layout with Visible="false". When shown, it prints p_MsgDestConsumidor at
        /// 15.75pt bold, the largest text on the receipt.
        /// </summary>
        public FastReport.DataBand DivisaoX;

        /// <summary>
        /// Totals row captioned "Frete R$", showing p_valorFrete, placed after the other-values
        /// row.
        /// </summary>
        public FastReport.DataBand FreightRowData;
        
        /// <summary>
        /// Header logo, embedded in the layout as PNG data. StretchImage scales it to 57.46 ×
        /// 34.02, and ShiftMode Never keeps it fixed when the header texts grow.
        /// </summary>
        public FastReport.PictureObject imgLogo;
        
        public FastReport.TextObject lblAccessKeyTitle;
        
        public FastReport.TextObject lblAdditionalInfo;
        
        public FastReport.TextObject lblAllVlTotItems;
        
        public FastReport.TextObject lblAllVlTotItemsTitle;
        
        public FastReport.TextObject lblAmountPaidTitle;
        
        public FastReport.TextObject lblAnotherMessageInfo;
        
        public FastReport.TextObject lblAuthDate;
        
        public FastReport.TextObject lblAuthProtocol;
        
        /// <summary>
        /// Address line "[p_enderEmitxLgr], [p_enderEmitNro], [p_enderEmitxCpl][p_enderEmitxMun] -
        /// [p_enderEmitUF]". The complement is followed directly by the city, so any separator
        /// belongs inside p_enderEmitxCpl. An empty complement gives "Street, 10, City - UF".
        /// </summary>
        public FastReport.TextObject lblCabEnderEmit;
        
        public FastReport.TextObject lblCabInfoDoc;
        
        /// <summary>
        /// First header line, "CNPJ: [p_emitCNPJ] [p_emitxNome]". The tax id and name are separated
        /// by a single space, and CanGrow wraps long names.
        /// </summary>
        public FastReport.TextObject lblCabInfoEmit;
        
        public FastReport.TextObject lblCopyType;
        
        public FastReport.TextObject lblDescTotItems;
        
        public FastReport.TextObject lblDescTotItemsTitle;
        
        public FastReport.TextObject lblFreight;

        public FastReport.TextObject lblFreightTitle;

        /// <summary>
        /// Fixed text, so changing the notice means editing the XML string in InitializeComponent.
        /// </summary>
        public FastReport.TextObject lblHomoEnv;
        
        public FastReport.TextObject lblInfoAutPendDivVIII;

        public FastReport.TextObject lblInfoConsumer;

        public FastReport.TextObject lblInfoEmitDivVIII;

        public FastReport.TextObject lblMessage;
        
        /// <summary>
        /// Builds "NFC-e nº [p_idenNF] Série [p_ideSerie] [p_idedhEmi]". The issue date is printed
        /// exactly as passed in.
        /// </summary>
        public FastReport.TextObject lblNFCeInfo;
        
        /// <summary>
        /// Prints the access key p_chave centered. CanGrow lets a key wider than 264.6 wrap onto
        /// more lines.
        /// </summary>
        public FastReport.TextObject lblNFeIdColumns;
        
        public FastReport.TextObject lblOtherVlTotItems;
        
        public FastReport.TextObject lblOtherVlTotItemsTitle;
        
        public FastReport.TextObject lblPaymentMethodTitle;
        
        public FastReport.TextObject lblProdCodTitle;
        
        public FastReport.TextObject lblProdDescrTitle;
        
        public FastReport.TextObject lblProdQtdTitle;
        
        public FastReport.TextObject lblProdVlTotTitle;
        
        public FastReport.TextObject lblProdVlUnitTitle;
        
        /// <summary>
        /// Bound to p_prodCount, the one Int32 parameter. It is printed with default formatting,
        /// while every other amount is passed as text.
        /// </summary>
        public FastReport.TextObject lblQtdTotItems;
        
        public FastReport.TextObject lblQtdTotItemsTitle;
        
        /// <summary>
        /// Lookup address text. CanGrow is not set, so its height stays at 11.34 whatever its
        /// length.
        /// </summary>
        public FastReport.TextObject lblQueryUrl;
        
        public FastReport.TextObject lblTaxBurdenInfo;

        /// <summary>
        /// Multi-line text of the hidden DivisaoVIIIpartIII band. The 22.68 height fits exactly two
        /// 11.34 lines.
        /// </summary>
        public FastReport.TextObject lblTaxMessage;

        /// <summary>
        /// Change amount p_troco. Unlike the other total values, it has no CanGrow, so it stays one
        /// line high.
        /// </summary>
        public FastReport.TextObject lblValueChange;
        
        public FastReport.TextObject lblValueChangeTitle;
        
        public FastReport.TextObject lblValuePaid;
        
        public FastReport.TextObject lblVlToPayTotItems;
        
        public FastReport.TextObject lblVlToPayTotItemsTitle;
        
        /// <summary>
        /// Full-width top rule of the contingency block, at Top 1.89. Line15 is its twin at 28.35,
        /// so the notice text at 5.29 to 25.7 sits between them.
        /// </summary>
        public FastReport.LineObject Line1;

        public FastReport.LineObject Line10;

        public FastReport.LineObject Line11;

        public FastReport.LineObject Line12;

        public FastReport.LineObject Line13;

        public FastReport.LineObject Line14;

        public FastReport.LineObject Line15;

        /// <summary>
        /// First of six short left-hand rules spaced 3.78 apart (Top 5.67 to 24.57). Line9 to
        /// Line14 repeat them on the right, starting at Left 213.57.
        /// </summary>
        public FastReport.LineObject Line3;

        public FastReport.LineObject Line4;

        public FastReport.LineObject Line5;

        public FastReport.LineObject Line6;

        public FastReport.LineObject Line7;

        public FastReport.LineObject Line8;
        
        public FastReport.LineObject Line9;

        /// <summary>
        /// Footer logo embedded as JPEG data. Its Left of 245.7 plus its width of 18.9 ends exactly
        /// at the band's 264.6 right edge.
        /// </summary>
        public FastReport.PictureObject LogoRodape;
        
        /// <summary>
        /// Despite the name, this is a dotted line object across the top of the footer band, not a
        /// text.
        /// </summary>
        public FastReport.LineObject MsgRodape;

        /// <summary>
        /// Totals row captioned "Valor outros (+) R$", showing p_valorOutros.
        /// </summary>
        public FastReport.DataBand OtherVlTotItemsRowData;
        
        /// <summary>
        /// The single page: 80 × 180 mm with 5 mm margins. UnlimitedHeight lets it extend past 180
        /// mm, so a long item list stays on one continuous receipt.
        /// </summary>
        public FastReport.ReportPage Page;
        
        /// <summary>
        /// Footer holding the dotted rule, a fixed credit text and the small logo. CanGrow lets the
        /// text wrap.
        /// </summary>
        public FastReport.PageFooterBand PageFooter;
        
        /// <summary>
        /// QR code built from p_infNFeSuplQRCode with high error correction and UTF-8 encoding.
        /// Left 56.7 centers it, since (264.6 − 151.2) / 2 = 56.7. ShowText is off, so the payload
        /// is not printed beneath it.
        /// </summary>
        public FastReport.Barcode.BarcodeObject QrCode;
        
        /// <summary>
        /// Item row. AutoSize with MinHeight 3.78 and MaxHeight 0 lets it grow to fit wrapped text,
        /// and CanBreak allows it to split across a page break.
        /// </summary>
        public FastReport.Table.TableRow Row1;

        /// <summary>
        /// Discount row printed under every item row. It has no visibility condition in the layout.
        /// </summary>
        public FastReport.Table.TableRow Row2;

        /// <summary>
        /// Gets or sets the table object.
        /// </summary>
        public FastReport.Table.TableObject Table1;
        
        /// <summary>
        /// Payment type text p_detPagtPag, aligned with lblValuePaid on the same row.
        /// </summary>
        public FastReport.TextObject Text1;

        /// <summary>
        /// Fixed footer credit text. Its width of 245.7 stops where LogoRodape begins, so the two
        /// do not overlap.
        /// </summary>
        public FastReport.TextObject Text2;
        
        /// <summary>
        /// Totals row captioned "Troco R$", the last band nested in DivisaoIII.
        /// </summary>
        public FastReport.DataBand ValueChangeRowData;
        #endregion Report Components

        #region User Code

        /// <summary>
        /// This and the next four helpers pass the cell to its own table's aggregate. The cell must
        /// be non-null and reach a table through its Table property, because that property is read
        /// directly.
        /// </summary>
        private object Sum(FastReport.Table.TableCell cell)
        {
            return cell.Table.Sum(cell);
        }

        private object Min(FastReport.Table.TableCell cell)
        {
            return cell.Table.Min(cell);
        }

        private object Max(FastReport.Table.TableCell cell)
        {
            return cell.Table.Max(cell);
        }

        private object Avg(FastReport.Table.TableCell cell)
        {
            return cell.Table.Avg(cell);
        }

        private object Count(FastReport.Table.TableCell cell)
        {
            return cell.Table.Count(cell);
        }
        
        protected override object CalcExpression(string expression, Variant Value)
        {
            return null;
        }
        
        /// <summary>
        /// System.Math.Abs throws OverflowException for sbyte.MinValue (-128), because +128 does
        /// not fit. The short, int and long overloads behave the same way at their minimum values.
        /// </summary>
        private sbyte Abs(sbyte value)
        {
            return System.Math.Abs(value);
        }

        private short Abs(short value)
        {
            return System.Math.Abs(value);
        }

        /// <summary>
        /// Abs(-5) returns 5, but Abs(int.MinValue) throws OverflowException instead of returning a
        /// value.
        /// </summary>
        private int Abs(int value)
        {
            return System.Math.Abs(value);
        }

        private long Abs(long value)
        {
            return System.Math.Abs(value);
        }

        /// <summary>
        /// For float and double, Abs(NaN) is NaN and Abs(-0.0) is 0.0. No exception is possible.
        /// </summary>
        private float Abs(float value)
        {
            return System.Math.Abs(value);
        }

        private double Abs(double value)
        {
            return System.Math.Abs(value);
        }

        private decimal Abs(decimal value)
        {
            return System.Math.Abs(value);
        }

        /// <summary>
        /// Acos and Asin return NaN for inputs outside [-1, 1], for example Acos(1.5). Results are
        /// in radians.
        /// </summary>
        private double Acos(double d)
        {
            return System.Math.Acos(d);
        }

        private double Asin(double d)
        {
            return System.Math.Asin(d);
        }

        private double Atan(double d)
        {
            return System.Math.Atan(d);
        }

        /// <summary>
        /// Rounds toward positive infinity: Ceiling(2.1) is 3 and Ceiling(-2.1) is -2.
        /// </summary>
        private double Ceiling(double a)
        {
            return System.Math.Ceiling(a);
        }

        private decimal Ceiling(decimal d)
        {
            return System.Math.Ceiling(d);
        }

        private double Cos(double d)
        {
            return System.Math.Cos(d);
        }

        private double Exp(double d)
        {
            return System.Math.Exp(d);
        }

        /// <summary>
        /// Rounds toward negative infinity, which differs from Truncate for negatives: Floor(-2.7)
        /// is -3, while Truncate(-2.7) is -2.
        /// </summary>
        private double Floor(double d)
        {
            return System.Math.Floor(d);
        }

        private decimal Floor(decimal d)
        {
            return System.Math.Floor(d);
        }

        /// <summary>
        /// Natural logarithm. Log(0) returns negative infinity and Log(-1) returns NaN, without
        /// throwing.
        /// </summary>
        private double Log(double d)
        {
            return System.Math.Log(d);
        }

        /// <summary>
        /// The overload is chosen by argument types at compile time. Maximum(1, 2.5) promotes both
        /// arguments to double and uses the double version.
        /// </summary>
        private int Maximum(int val1, int val2)
        {
            return FastReport.Functions.StdFunctions.Maximum(val1, val2);
        }

        private long Maximum(long val1, long val2)
        {
            return FastReport.Functions.StdFunctions.Maximum(val1, val2);
        }

        private float Maximum(float val1, float val2)
        {
            return FastReport.Functions.StdFunctions.Maximum(val1, val2);
        }

        private double Maximum(double val1, double val2)
        {
            return FastReport.Functions.StdFunctions.Maximum(val1, val2);
        }

        private decimal Maximum(decimal val1, decimal val2)
        {
            return FastReport.Functions.StdFunctions.Maximum(val1, val2);
        }

        private int Minimum(int val1, int val2)
        {
            return FastReport.Functions.StdFunctions.Minimum(val1, val2);
        }

        private long Minimum(long val1, long val2)
        {
            return FastReport.Functions.StdFunctions.Minimum(val1, val2);
        }

        private float Minimum(float val1, float val2)
        {
            return FastReport.Functions.StdFunctions.Minimum(val1, val2);
        }

        private double Minimum(double val1, double val2)
        {
            return FastReport.Functions.StdFunctions.Minimum(val1, val2);
        }
        
        private decimal Minimum(decimal val1, decimal val2)
        {
            return FastReport.Functions.StdFunctions.Minimum(val1, val2);
        }
        
        /// <summary>
        /// System.Math.Round without a mode rounds midpoints to the even neighbour: Round(2.5) is 2
        /// and Round(3.5) is 4.
        /// </summary>
        private double Round(double a)
        {
            return System.Math.Round(a);
        }

        private decimal Round(decimal d)
        {
            return System.Math.Round(d);
        }

        /// <summary>
        /// Rounds to digits decimal places with midpoints to even. Because binary doubles rarely
        /// hold an exact midpoint, decimal input gives more predictable results.
        /// </summary>
        private double Round(double value, int digits)
        {
            return System.Math.Round(value, digits);
        }

        /// <summary>
        /// Decimal midpoints also go to even: Round(2.345m, 2) is 2.34 and Round(2.355m, 2) is
        /// 2.36.
        /// </summary>
        private decimal Round(decimal d, int decimals)
        {
            return System.Math.Round(d, decimals);
        }

        private double Sin(double a)
        {
            return System.Math.Sin(a);
        }

        /// <summary>
        /// Returns NaN for negative input, for example Sqrt(-4), without throwing.
        /// </summary>
        private double Sqrt(double d)
        {
            return System.Math.Sqrt(d);
        }

        private double Tan(double a)
        {
            return System.Math.Tan(a);
        }
        
        /// <summary>
        /// Drops the fractional part toward zero: Truncate(2.7) is 2 and Truncate(-2.7) is -2.
        /// </summary>
        private double Truncate(double d)
        {
            return System.Math.Truncate(d);
        }

        private decimal Truncate(decimal d)
        {
            return System.Math.Truncate(d);
        }
        
        /// <summary>
        /// Asc and Chr forward to StdFunctions, converting between a character and an integer code.
        /// </summary>
        private int Asc(char c)
        {
            return FastReport.Functions.StdFunctions.Asc(c);
        }

        private char Chr(int i)
        {
            return FastReport.Functions.StdFunctions.Chr(i);
        }
        
        /// <summary>
        /// Contains and the string helpers after it take the source string first. This order
        /// matches StdFunctions, not instance-method syntax.
        /// </summary>
        private bool Contains(string s, string value)
        {
            return FastReport.Functions.StdFunctions.Contains(s, value);
        }
        
        private string Insert(string s, int startIndex, string value)
        {
            return FastReport.Functions.StdFunctions.Insert(s, startIndex, value);
        }

        private int Length(string s)
        {
            return FastReport.Functions.StdFunctions.Length(s);
        }

        private string LowerCase(string s)
        {
            return FastReport.Functions.StdFunctions.LowerCase(s);
        }

        private string PadLeft(string s, int totalWidth)
        {
            return FastReport.Functions.StdFunctions.PadLeft(s, totalWidth);
        }

        private string PadLeft(string s, int totalWidth, char paddingChar)
        {
            return FastReport.Functions.StdFunctions.PadLeft(s, totalWidth, paddingChar);
        }

        private string PadRight(string s, int totalWidth)
        {
            return FastReport.Functions.StdFunctions.PadRight(s, totalWidth);
        }

        private string PadRight(string s, int totalWidth, char paddingChar)
        {
            return FastReport.Functions.StdFunctions.PadRight(s, totalWidth, paddingChar);
        }

        private string Remove(string s,int startIndex)
        {
            return FastReport.Functions.StdFunctions.Remove(s, startIndex);
        }

        private string Remove(string s, int startIndex, int count)
        {
            return FastReport.Functions.StdFunctions.Remove(s, startIndex, count);
        }

        private string Replace(string s, string oldValue, string newValue)
        {
            return FastReport.Functions.StdFunctions.Replace(s, oldValue, newValue);
        }

        /// <summary>
        /// The two Substring overloads take a start index and an optional length. Both arguments
        /// pass unchanged to StdFunctions.
        /// </summary>
        private string Substring(string s, int startIndex)
        {
            return FastReport.Functions.StdFunctions.Substring(s,startIndex);
        }

        private string Substring(string s, int startIndex, int length)
        {
            return FastReport.Functions.StdFunctions.Substring(s, startIndex, length);
        }

        private string TitleCase(string s)
        {
            return FastReport.Functions.StdFunctions.TitleCase(s);
        }

        private string Trim(string s)
        {
            return FastReport.Functions.StdFunctions.Trim(s);
        }
        
        private string UpperCase(string s)
        {
            return FastReport.Functions.StdFunctions.UpperCase(s);
        }

        /// <summary>
        /// The amount is a double, so a fractional argument such as 0.5 is accepted. AddMonths and
        /// AddYears, further on, take only whole int values.
        /// </summary>
        private System.DateTime AddDays(System.DateTime date, double value)
        {
            return FastReport.Functions.StdFunctions.AddDays(date, value);
        }

        private System.DateTime AddHours(System.DateTime date, double value)
        {
            return FastReport.Functions.StdFunctions.AddHours(date, value);
        }

        private System.DateTime AddMinutes(System.DateTime date, double value)
        {
            return FastReport.Functions.StdFunctions.AddMinutes(date, value);
        }

        private System.DateTime AddMonths(System.DateTime date, int value)
        {
            return FastReport.Functions.StdFunctions.AddMonths(date, value);
        }

        private System.DateTime AddSeconds(System.DateTime date, double value)
        {
            return FastReport.Functions.StdFunctions.AddSeconds(date, value);
        }

        private System.DateTime AddYears(System.DateTime date, int value)
        {
            return FastReport.Functions.StdFunctions.AddYears(date, value);
        }

        /// <summary>
        /// Returns a TimeSpan rather than a number, so use its members (for example Days) to get a
        /// count.
        /// </summary>
        private System.TimeSpan DateDiff(System.DateTime date1, System.DateTime date2)
        {
            return FastReport.Functions.StdFunctions.DateDiff(date1, date2);
        }

        private System.DateTime DateSerial(int year, int month, int day)
        {
            return FastReport.Functions.StdFunctions.DateSerial(year, month, day);
        }

        private int Day(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Day(date);
        }

        private string DayOfWeek(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.DayOfWeek(date);
        }

        private int DayOfYear(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.DayOfYear(date);
        }

        private int DaysInMonth(int year, int month)
        {
            return FastReport.Functions.StdFunctions.DaysInMonth(year, month);
        }

        private int Hour(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Hour(date);
        }
        
        private int Minute(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Minute(date);
        }
        
        private int Month(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Month(date);
        }
        
        private string MonthName(int month)
        {
            return FastReport.Functions.StdFunctions.MonthName(month);
        }

        private int Second(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Second(date);
        }

        private int WeekOfYear(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.WeekOfYear(date);
        }
        
        private int Year(System.DateTime date)
        {
            return FastReport.Functions.StdFunctions.Year(date);
        }

        /// <summary>
        /// The arguments are collected into one params array and passed on, so Format("{0}-{1}", a,
        /// b) reaches StdFunctions.Format with a two-element array.
        /// </summary>
        private string Format(string format, params object[] args)
        {
            return FastReport.Functions.StdFunctions.Format(format, args);
        }
        
        private string FormatCurrency(object value)
        {
            return FastReport.Functions.StdFunctions.FormatCurrency(value);
        }
        
        private string FormatCurrency(object value,int decimalDigits)
        {
            return FastReport.Functions.StdFunctions.FormatCurrency(value, decimalDigits);
        }
        
        private string FormatDateTime(System.DateTime value)
        {
            return FastReport.Functions.StdFunctions.FormatDateTime(value);
        }
        
        private string FormatDateTime(System.DateTime value, string format)
        {
            return FastReport.Functions.StdFunctions.FormatDateTime(value,format);
        }
        
        private string FormatNumber(object value)
        {
            return FastReport.Functions.StdFunctions.FormatNumber(value);
        }
        
        private string FormatNumber(object value,int decimalDigits)
        {
            return FastReport.Functions.StdFunctions.FormatNumber(value, decimalDigits);
        }

        private string FormatPercent(object value)
        {
            return FastReport.Functions.StdFunctions.FormatPercent(value);
        }
        
        private string FormatPercent(object value, int decimalDigits)
        {
            return FastReport.Functions.StdFunctions.FormatPercent(value, decimalDigits);
        }

        /// <summary>
        /// The To* helpers that call System.Convert throw InvalidCastException for values with no
        /// conversion, and FormatException for unparsable strings.
        /// </summary>
        private bool ToBoolean(object value)
        {
            return System.Convert.ToBoolean(value);
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException outside 0 to 255: ToByte(300) and ToByte(-1)
        /// both fail.
        /// </summary>
        private byte ToByte(object value)
        {
            return System.Convert.ToByte(value);
        }

        private char ToChar(object value)
        {
            return System.Convert.ToChar(value);
        }

        /// <summary>
        /// Strings are parsed with the current culture, so the same text can yield different dates,
        /// or fail, under different cultures.
        /// </summary>
        private System.DateTime ToDateTime(object value)
        {
            return System.Convert.ToDateTime(value);
        }

        private decimal ToDecimal(object value)
        {
            return System.Convert.ToDecimal(value);
        }

        private double ToDouble(object value)
        {
            return System.Convert.ToDouble(value);
        }

        /// <summary>
        /// Convert.ToInt32 rounds doubles to even: 2.5 gives 2 and 3.5 gives 4. The string "2.5"
        /// throws FormatException, and values beyond the int range throw OverflowException.
        /// </summary>
        private int ToInt32(object value)
        {
            return System.Convert.ToInt32(value);
        }

        private string ToRoman(object value)
        {
            return FastReport.Functions.StdFunctions.ToRoman(value);
        }

        private float ToSingle(object value)
        {
            return System.Convert.ToSingle(value);
        }

        /// <summary>
        /// Takes one object argument, so it is an overload alongside the parameterless
        /// object.ToString, not a replacement for it.
        /// </summary>
        private string ToString(object value)
        {
            return System.Convert.ToString(value);
        }
        
        /// <summary>
        /// Each ToWords overload forwards unchanged. A second string argument selects the
        /// currencyName form, two strings select the one/many forms, and a trailing bool sets
        /// decimalPartToWord.
        /// </summary>
        private string ToWords(object value)
        {
            return FastReport.Functions.StdFunctions.ToWords(value);
        }
        
        private string ToWords(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWords(value, decimalPartToWord);
        }

        private string ToWords(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWords(value, currencyName);
        }

        private string ToWords(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWords(value, currencyName, decimalPartToWord);
        }

        private string ToWords(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWords(value, one, many);
        }

        private string ToWords(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWords(value, one, many, decimalPartToWord);
        }

        private string ToWordsIn(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value);
        }

        private string ToWordsIn(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value, decimalPartToWord);
        }

        private string ToWordsIn(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value, currencyName);
        }

        private string ToWordsIn(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value, currencyName, decimalPartToWord);
        }

        private string ToWordsIn(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value, one, many);
        }

        private string ToWordsIn(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsIn(value, one, many, decimalPartToWord);
        }

        private string ToWordsDe(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value);
        }
        
        private string ToWordsDe(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value, decimalPartToWord);
        }

        private string ToWordsDe(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value, currencyName);
        }

        private string ToWordsDe(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value, currencyName, decimalPartToWord);
        }

        private string ToWordsDe(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value, one, many);
        }

        private string ToWordsDe(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsDe(value, one, many, decimalPartToWord);
        }

        private string ToWordsEnGb(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value);
        }
        
        private string ToWordsEnGb(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value, decimalPartToWord);
        }

        private string ToWordsEnGb(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value, currencyName);
        }

        private string ToWordsEnGb(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value, currencyName, decimalPartToWord);
        }

        private string ToWordsEnGb(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value, one, many);
        }

        private string ToWordsEnGb(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEnGb(value, one, many, decimalPartToWord);
        }

        private string ToWordsEs(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value);
        }
        
        private string ToWordsEs(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value, decimalPartToWord);
        }

        private string ToWordsEs(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value, currencyName);
        }

        private string ToWordsEs(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value, currencyName, decimalPartToWord);
        }

        private string ToWordsEs(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value, one, many);
        }

        private string ToWordsEs(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsEs(value, one, many, decimalPartToWord);
        }

        private string ToWordsFr(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value);
        }
        
        private string ToWordsFr(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value, decimalPartToWord);
        }

        private string ToWordsFr(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value, currencyName);
        }

        private string ToWordsFr(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value, currencyName, decimalPartToWord);
        }

        private string ToWordsFr(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value, one, many);
        }

        private string ToWordsFr(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsFr(value, one, many, decimalPartToWord);
        }

        private string ToWordsNl(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value);
        }
        
        private string ToWordsNl(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value, decimalPartToWord);
        }

        private string ToWordsNl(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value, currencyName);
        }

        private string ToWordsNl(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value, currencyName, decimalPartToWord);
        }

        private string ToWordsNl(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value, one, many);
        }

        private string ToWordsNl(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsNl(value, one, many, decimalPartToWord);
        }

        private string ToWordsRu(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value);
        }
        
        private string ToWordsRu(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value, decimalPartToWord);
        }

        private string ToWordsRu(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value, currencyName);
        }

        private string ToWordsRu(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value, currencyName, decimalPartToWord);
        }

        /// <summary>
        /// The Ru and Ukr families replace one/many with male plus one/two/many, so their
        /// six-argument forms take a bool first.
        /// </summary>
        private string ToWordsRu(object value, bool male, string one, string two, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value, male, one, two, many);
        }

        private string ToWordsRu(object value, bool male, string one, string two, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsRu(value, male, one, two, many, decimalPartToWord);
        }

        private string ToWordsUkr(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value);
        }
        
        private string ToWordsUkr(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value, decimalPartToWord);
        }

        private string ToWordsUkr(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value, currencyName);
        }

        private string ToWordsUkr(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value, currencyName, decimalPartToWord);
        }

        private string ToWordsUkr(object value, bool male, string one, string two, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value, male, one, two, many);
        }

        private string ToWordsUkr(object value, bool male, string one, string two, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsUkr(value, male, one, two, many, decimalPartToWord);
        }

        private string ToWordsSp(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value);
        }
        
        private string ToWordsSp(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value, decimalPartToWord);
        }

        private string ToWordsSp(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value, currencyName);
        }

        private string ToWordsSp(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value, currencyName, decimalPartToWord);
        }

        private string ToWordsSp(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value, one, many);
        }

        private string ToWordsSp(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsSp(value, one, many, decimalPartToWord);
        }

        private string ToWordsPersian(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value);
        }
        
        private string ToWordsPersian(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value, decimalPartToWord);
        }

        private string ToWordsPersian(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value, currencyName);
        }

        private string ToWordsPersian(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value, currencyName, decimalPartToWord);
        }

        private string ToWordsPersian(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value, one, many);
        }

        private string ToWordsPersian(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPersian(value, one, many, decimalPartToWord);
        }

        private string ToWordsPl(object value)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value);
        }
        
        private string ToWordsPl(object value, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value, decimalPartToWord);
        }

        private string ToWordsPl(object value, string currencyName)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value, currencyName);
        }

        private string ToWordsPl(object value, string currencyName, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value, currencyName, decimalPartToWord);
        }

        private string ToWordsPl(object value, string one, string many)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value, one, many);
        }

        private string ToWordsPl(object value, string one, string many, bool decimalPartToWord)
        {
            return FastReport.Functions.StdFunctions.ToWordsPl(value, one, many, decimalPartToWord);
        }

        /// <summary>
        /// Converts a value to letters through StdFunctions. The isUpper overload selects the
        /// letter case.
        /// </summary>
        private string ToLetters(object value)
        {
            return FastReport.Functions.StdFunctions.ToLetters(value);
        }
        
        private string ToLetters(object value, bool isUpper)
        {
            return FastReport.Functions.StdFunctions.ToLetters(value, isUpper);
        }
        
        private string ToLettersRu(object value)
        {
            return FastReport.Functions.StdFunctions.ToLettersRu(value);
        }
        
        private string ToLettersRu(object value, bool isUpper)
        {
            return FastReport.Functions.StdFunctions.ToLettersRu(value, isUpper);
        }
        
        /// <summary>
        /// The choices go in as one params array, and the double index is passed through as given.
        /// </summary>
        private object Choose(double index, params object[] choice)
        {
            return FastReport.Functions.StdFunctions.Choose(index, choice);
        }
        
        /// <summary>
        /// Both truePart and falsePart are evaluated before the call, as ordinary arguments. Side
        /// effects or exceptions in the unused branch still happen.
        /// </summary>
        private object IIf(bool expression, object truePart, object falsePart)
        {
            return FastReport.Functions.StdFunctions.IIf(expression, truePart, falsePart);
        }
        
        /// <summary>
        /// Takes a flat params list and hands it to StdFunctions.Switch as one array.
        /// </summary>
        private object Switch(params object[] expressions)
        {
            return FastReport.Functions.StdFunctions.Switch(expressions);
        }

        /// <summary>
        /// Passes this class's Report field, not this instance, together with the name to check.
        /// </summary>
        private bool IsNull(string name)
        {
            return FastReport.Functions.StdFunctions.IsNull(this.Report, name);
        }

        /// <summary>
        /// The expression is evaluated before the call, so IfNull substitutes the default only for
        /// a value that is already computed.
        /// </summary>
        private object IfNull(object expression, object defaultValue)
        {
            return FastReport.Functions.StdFunctions.IfNull(expression, defaultValue);
        }
        #endregion User Code

        #region Report Designer generated code
        /// <summary>
        /// Assembles the layout XML in consecutive string pieces, including the embedded logo
        /// images, then loads it and calls InternalInit. Splitting the text means a single
        /// attribute or name may be cut across two pieces, so edit whole pieces in order.
        /// LoadFromString must run before InternalInit, so that the loaded objects are present when
        /// it runs.
        /// </summary>
        private void InitializeComponent() {
            string resource = "\uFEFF<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Report ScriptLanguage=\"CSharp\" ReportInfo.Created=\"07/15/2020 10:16:19\" ReportInfo.Modified=\"03/05/2026 09:56:56\" ReportInfo.CreatorVersion=\"2025.1.0.0\">\r\n  <Dictionary>\r\n    <Relation Name=\"Transforms_Transform\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Transforms_Id\" ChildColumns=\"Transforms_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Reference_Transforms\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Reference_Id\" ChildColumns=\"Reference_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Reference_DigestMethod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Reference_Id\" ChildColumns=\"Reference_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"SignedInfo_CanonicalizationMethod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"SignedInfo_Id\" ChildColumns=\"SignedInfo_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"SignedInfo_SignatureMethod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"SignedInfo_Id\" ChildColumns=\"SignedInfo_Id";
            resource += "\" Enabled=\"true\"/>\r\n    <Relation Name=\"SignedInfo_Reference\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"SignedInfo_Id\" ChildColumns=\"SignedInfo_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"KeyInfo_X509Data\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"KeyInfo_Id\" ChildColumns=\"KeyInfo_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Signature_SignedInfo\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Signature_Id\" ChildColumns=\"Signature_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Signature_KeyInfo\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Signature_Id\" ChildColumns=\"Signature_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"emit_enderEmit\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"emit_Id\" ChildColumns=\"emit_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"ICMS_ICMS00\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"ICMS_Id\" ChildColumns=\"ICMS_Id\" Enabled=\"true\"/>\r\n";
            resource += "    <Relation Name=\"imposto_ICMS\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"imposto_Id\" ChildColumns=\"imposto_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"det_prod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"det_Id\" ChildColumns=\"det_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"det_imposto\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"det_Id\" ChildColumns=\"det_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"total_ICMSTot\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"total_Id\" ChildColumns=\"total_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"pag_detPag\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"pag_Id\" ChildColumns=\"pag_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_ide\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_emit\" ParentDataSource=\"null\" ChildDataSource=\"null\" Parent";
            resource += "Columns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_dest\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_det\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_total\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_transp\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_pag\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_infAdic\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r";
            resource += "\n    <Relation Name=\"infNFe_infRespTec\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"NFe_infNFe\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"NFe_Id\" ChildColumns=\"NFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"NFe_infNFeSupl\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"NFe_Id\" ChildColumns=\"NFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"NFe_Signature\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"NFe_Id\" ChildColumns=\"NFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"protNFe_infProt\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"protNFe_Id\" ChildColumns=\"protNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"nfeProc_NFe\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"nfeProc_Id\" ChildColumns=\"nfeProc_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"nfeProc_protNFe\" ParentDataSource=\"null\" Chil";
            resource += "dDataSource=\"null\" ParentColumns=\"nfeProc_Id\" ChildColumns=\"nfeProc_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"emit_enderEmit\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"emit_Id\" ChildColumns=\"emit_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"ICMS_ICMS00\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"ICMS_Id\" ChildColumns=\"ICMS_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"imposto_ICMS\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"imposto_Id\" ChildColumns=\"imposto_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"det_prod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"det_Id\" ChildColumns=\"det_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"total_ICMSTot\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"total_Id\" ChildColumns=\"total_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"pag_detPag\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"pag_Id\" ChildColumns=\"pag_Id\" Enabled=\"tru";
            resource += "e\"/>\r\n    <Relation Name=\"infNFe_ide\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Transforms_Transform\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Transforms_Id\" ChildColumns=\"Transforms_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Reference_Transforms\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Reference_Id\" ChildColumns=\"Reference_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"SignedInfo_CanonicalizationMethod\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"SignedInfo_Id\" ChildColumns=\"SignedInfo_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"KeyInfo_X509Data\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"KeyInfo_Id\" ChildColumns=\"KeyInfo_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"Signature_SignedInfo\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"Signature_Id\" ChildColumns=\"Signature";
            resource += "_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"NFe_infNFe\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"NFe_Id\" ChildColumns=\"NFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"protNFe_infProt\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"protNFe_Id\" ChildColumns=\"protNFe_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"nfeProc_NFe\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"nfeProc_Id\" ChildColumns=\"nfeProc_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"emit_enderEmit\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"emit_Id\" ChildColumns=\"emit_Id\" Enabled=\"true\"/>\r\n    <Relation Name=\"infNFe_emit\" ParentDataSource=\"null\" ChildDataSource=\"null\" ParentColumns=\"infNFe_Id\" ChildColumns=\"infNFe_Id\" Enabled=\"true\"/>\r\n    <Parameter Name=\"p_enderEmitxCpl\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_emitCNPJ\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_valorItens\" DataTy";
            resource += "pe=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_desconto\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_valorTotal\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_totalvNF\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodCount\" DataType=\"System.Int32\" AsString=\"\"/>\r\n    <Parameter Name=\"p_valorOutros\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodqTrib\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_pagvPag\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_detPagtPag\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_troco\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_urlAutorizacao\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_chave\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_infoConsumidor\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_idedhEmi\" Data";
            resource += "Type=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_tipoViaDocumento\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_NFedhRecbto\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_infoTributos\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_mensagemContingencia\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_NFenProt\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_valorFrete\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_emitxNome\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_enderEmitxLgr\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_enderEmitNro\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_enderEmitxMun\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_enderEmitUF\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodcProd\" DataType=\"System.String\" AsString=\"\"/>\r\n";
            resource += "    <Parameter Name=\"p_prodxProd\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodvUnCom\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodvProd\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_idenNF\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_ideSerie\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_infAdicInfCpl\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_produCom\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_infNFeSuplQRCode\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_MsgDestConsumidor\" DataType=\"System.String\" AsString=\"\"/>\r\n    <Parameter Name=\"p_prodDesc\" DataType=\"System.String\" AsString=\"\"/>\r\n  </Dictionary>\r\n  <ReportPage Name=\"Page\" PaperWidth=\"80\" PaperHeight=\"180\" LeftMargin=\"5\" TopMargin=\"5\" RightMargin=\"5\" BottomMargin=\"5\" Guides=\"56.7,472.5,274.81,0,57.46,264.6,302.4,60.48,207.9,268.38,37";
            resource += ".8,177.66,179.55,207.52,233.23,236.25,266.11,175.39,269.89\" Watermark.Font=\"Arial, 60pt\" UnlimitedHeight=\"true\">\r\n    <PageHeaderBand Name=\"DivisaoI\" Width=\"264.6\" Height=\"60.48\" CanGrow=\"true\" Guides=\"0,11.34,12.1,23.44,24.19,35.53,3.78,37.8\">\r\n      <TextObject Name=\"lblCabInfoEmit\" Left=\"56.7\" Width=\"218.11\" Height=\"11.34\" CanGrow=\"true\" Text=\"CNPJ: [p_emitCNPJ] [p_emitxNome]\" Font=\"Arial, 7pt\" />\r\n      <TextObject Name=\"lblCabEnderEmit\" Left=\"56.7\" Top=\"12.1\" Width=\"218.11\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_enderEmitxLgr], [p_enderEmitNro], [p_enderEmitxCpl][p_enderEmitxMun] - [p_enderEmitUF]\" Font=\"Arial, 7pt\" />\r\n      <TextObject Name=\"lblCabInfoDoc\" Left=\"56.7\" Top=\"23.44\" Width=\"218.11\" Height=\"18.9\" CanGrow=\"true\" Text=\"Documento Auxiliar da Nota Fiscal de Consumidor Eletrônica\" Font=\"Arial, 7pt\" TextOutline.Width=\"0.5\"/>\r\n      <PictureObject Name=\"imgLogo\" Top=\"3.78\" Width=\"57.46\" He";
            resource += "ight=\"34.02\" ShiftMode=\"Never\" SizeMode=\"StretchImage\" ImageAlign=\"Top_Left\" ImageFormat=\"Png\" Image=\"iVBORw0KGgoAAAANSUhEUgAAAPAAAACdCAYAAACKP/UWAAAABGdBTUEAALGPC/xhBQAAOtxJREFUeF7tXQmYNEV5rq67qrtnZuf/+Q0Cyg8RBA1ojBAED1QCGjGi5vBKokSRGOOFJvGOeItBImo8gsYDY0RADKAiaoyKBwiKyqHcoHIjcv4c5nn7qW9TW9sz07O7szu72+/zfE/P9FldXW/VV1999RVjaxsZY4wzxhRjbBNjbCcp5V5CiAOVUs+VUr5Sa/0Oa+1HyrI8sSiKbxVFcZb3/vnh2hYtWiwxcsZY1zm3rVLqoc65g5RSL+WcH8E5/3in0/mitfa7zrnztNZXaa1vU0r9Vkr5WyHEb7Ms+y1jbFY459U+CI5jn5TyRsbYU1aYxHg2SYsWawLbGGPOLori1yAeyEaExH8QNd0HUmJLRI3JWycgOrbe+8vzPH9ImoAlBLSCgjHWZ4zdB+/GGNtBa70rY+wxWuunM8aep5R6MSqq9OIWLVYdOOcfiIlGZKMtkRZba+08csZCrS5di990rdaa7vUjY8zvpukYE1DhS8bY1oyxBzLG/lAI8adSyjdprU+UUp5jjLlMa32jUuquOI2UHsbY36Y3bdFi1cEYcxGpuakQ6WLigpxE1PT89Nq4BYc456gF/0qe52ghm0Izxn6HMfZQIcSTGWPoZx8rpTxbSvnLPM/vYIzdi2dEBJ2tQKhCMcbMHjPGvCh9SIsWqw02z/M7qbBjCzIT6WJiYx8RugmB4xY8z/M5x3AvpdR/McY2pAkK0M657aSU+3LO/94Y8yGt9Rkgq7X2zjQtdF/ah21aKdH/SO3/u/ShLVqsKiil9qACjoIdE43IACLGreggIVLjPnRtfF3aGuJ3URTHe+/vG5KzyTm3N+f8H7z3x2VZ9kPG2PW9Xq86H613XcXivZ/9Hbe+sa";
            resource += "SGtnD9mxljMsmSFi1WDzjnrwYp0tY0/R+3pkTU9JxUgvp857A+NcQY82Mp5We11j/RWl9njLmH7k0qLxE2fiZVCOlzcW7c2sbH4r55lmUnwvKe5kmLFqsGUsoT6go6hFo7HKPjcSvLOb+bc34t5/x8IcS3syw7iXN+NOf8lYwxWHv3Yozto5T6Dd0vJvEwGVY5UBqi4ana8+M0p/vCNb9kjG2X5kmLFisFwxjbhTH2p5zz12P8Nsuyr3HOz+Gc/xjWXyHEaVLKw6ngZln2A1J3IWSsyvP8HsbY1VrrH+IapdR/cM7fwhg7hDH2BMbYg8MwzQxjrMMY8+H5UElhIaZx1u2891viCmKUJXuU1BGShAxnEGqJ6XwifLwvdCFatFgxgETPZYydaK29hjG2pSiK2UKcChVqY8xZwXnjF0SKxOjzMcbYVoGQIn1oU2CsNSZOSsaFCJEvbYnj/nZKbLomtkKH81/ROnW0WG5wpdQfMMaO55zfisIZG5zSAp9K1IK9gHNeWaBjCWS/hTH22PTBC8DL4nuDQCm5FiJxKwwCR2PMs/eHQQ7nIU+wj66hPArXQI3emCa6RYtJAY4LJ2itoeLWFua0sA8S59xt6ThvbOSx1n4ntMILhTTGfInSRURK01En8TsNkkHvGqzVGBe+qe5Y/B/PKcsS7p0tWkwc93POXUQkIHUwVQ+bDPnUFf5YNY0MQy9JEzEGNOccLVztc4YJzhl1HvIB6YQ4525ljP2Kc46uwT8yxnZD/1wI8WXq86baCeVBlmXXLbKiatFiNMqyPCUuvNjWOTM0FboG94r7hiRh/y+NMTumaWkIK4SAKj57/9hgNq4gvaQig4xKqZsZY+cxxj4vhHgWHD+Cx1aMrYUQc7oJsRELEu75/sX09Vu0aILLqADXGW6iwlhX6LdQqxYX3rRVqutLWmvfmiakITYppe5NNYS61n+U0HsIIX7DOT9XCPFJxthfMMbgBDKMeFmWZZ/HPdK8itMR8uE5rUGrxcSQZdmFKGwoyESKeKyWCjr9l1LeAi";
            resource += "cJIcS/w5jkvT+HCBsXXiJHfB+Ic+5apdSnGWN7p2lpiAPjCiN+ziiJ0+e9vzPLsp8wxj4ihHgGY2zbMFTVFLvDOp9WVrGEtN0uhEClMM69W7RoBu89CnEt2ajAW2uvN8Z8kzH2JiEExmvvH8Zngb2ttVfRNXVkhjHLGAPigvT7hPHdBcEY80F6BoxHNEYL10f8hiFukGRZdqcQAhrHp0JLi9lLmCq4EFit9efoHesqEapoOOc3cs4xS8mlN2nRYrHAFLmqwMUtb/Bf/rpS6gWYrRMMMnWtCFTNF8D6TMSKSWytvYEx9kGl1O+j0KcXLwC7SCn3sdaiInhkImjV4alVK0qpP2SMPWAxFUiCxzjnKst9rK2kXYqgudwmhPiQtfZ+6U1atFgMzk6NTWVZYrsljAs3gbfWfibuDyqlbhRCwIizc40RaK0Ac4c/n7a+MXnpP84Jw2o/Yozt2faLWywJ0IeNC1tilEHfsCk2wUUSETgYY+/A8FR6whrFQUKIas5wStxUiMhaa4wlv44x1ktv1qLFuPhpbKSiwhYsx8eM2Xqib7zexj5ntNZfRN6lBE5V6djgFsaavx0if7RosWBcTAWKClrUCsPA1bYSo/F7jLHTYtISWVNSUz5jf+i6wJL9+kUY01qsZ3DOr04LGRVArfXdCN6WXtOiFjDm7YRYYFLK66WU98YaTZzHcWVJ54TRALTGw8afW7SYA5tl2R1xq1CzfVZ6UYuRwESGv+OcXwInkXR8HNu6fVmW3cM5/7d12A1psUDATbAqPOlQUtQ6YOy2xcLgpZSPZ4ydjrjXcR4nfeE4v9Eao1vzzCGxvVq0qCzQT0pbA5JoJhE8tchpo8XCgP7tQ5RS7+Wc/9Q5N2+6ZRowzxhzlxDiS1LKxy3huHWLtQQp5dvifhq1BHErHKbKtf3gpQEcYbZnjL3YGPN1TMpIx+DTvBdC3Mw5/3BwhGkNXS3+H0KI/6GCks7oQcGKokC2qw0sPTYIIaABfaIoiutilTrtHwdSX1GW5bsZY5vTG7VYn8D47g";
            resource += "3pbJpoeKMSOOO3RpWJAurx7tbaw51z1cSSWOj70DfJ8xznIGQPYoa1WMd4bGx9Tltg+u+cO7tV3ZYFUK+xCNxfM8a+iRhk9G1SMud5juE9eNC1UT/WK7z3CDA3h7RpgYms0K3f7vICcaUfJYQ4ljF2KypaUrHjrdb6DiHER0IUzxbrCJs455glNI+0kRMH1frtYl0rB0TvxJTHtwohEKJnXmWLVjnLMsThbrWk9QLO+WtBUFLJyHCSDicFFRszZ1qsPHpCiOcIIX4Zd3dA4rIsr8VKiukFLdYmttVazwaFi9366DeNAQshbsrzHKv3tZgeoFV+GOccay9jrBjfCsEW2mAB6wDGGPPZNI4yWuK6yQxCiO+Hha1bTCcQGBBzrrHkTIs1Dh36s1VER6hesXGEWuCEyJ9onetbtFh5QL16NmPsmpigsaQtcBh3PDS9UYsWLZYXmM97WJ7nVxNBySkgbn0hyVjwjfDfTW/WokWL5YHQWj9YSnmclBLeVBVhydJM5K2zPCNyI2Psb5YoCF2LFi3GxK5Kqfdxzi8DQVN3SZA39r2l35iPmmXZGcH3uS4CZYv5QD5By8GKjpBNQeB+SkL7sHJjU+C+mFcc3wv/Y8G+1IkD48HYR+mJ0wSJ9y9U4vvFgjRNcuYauoKUJ/OkKIpqm+f5fSCrrQFCULlnCyE+b639BfVpI3LOUZFT4xUW7VJKHRkWOmvRHL9jrT3dWnuFMeZyY8ylxphLjDEXG2Mu0lqT/IxzjjWUG0FKubdS6iJr7eXW2succ5BLnXOXQPAcrfVl1lrE1Zod6lNKPdxa+32kB9fG14V0DZKLlVJDRWudCr1b9V9KiagifzL3TRaMvhDiQKzggVUwiqI4xzl3QXh/yo9YLtdaXz4zM3N5p9O5XCl1WZ7nh4Vht6kFZrQ82xhzHGPsUsZYpSqnLW468A8hx41A5CtCxk+y9lyr2KyU+jlpMhDKY5KoogTZmo7XHhB/r0EipcRazHEE0MdLKRFIft65cZmYhIQQTM+L0rIQPLYsy/8CGZ";
            resource += "1zt8frX8XvQnkdC70jnWOtffuYQRmXByE4+PsYY1c55+5CommJy5isePmYzKkFOpAXwdgQmaPFwrA5y7KfpYW5TrIsg8dU0/WRKwKPEiklVsWYJTAigCAm13IQNhVrLYLcL4jASqk9rbVfCf7dc+6bNkiDBNdFk3CQN2+bRgI/WSl1Q+qMAaGPVvfCaaYYYxDLGAtlT90LrjJsFkJAPZ7X4tUJY+wt6Q0GoCLwoPvS964jsFLqeroubaWGSfqMVNLzU3HOoUyNS2ArpUTXrdIeo/JZ3TMt36OEzsPWWjt1BN5JKYXA6bUEjV84/k1qCLXAWZbho7dDREsAa22lQqeFbZAopU5vaFzBGlTzrk+Fcz6HwFChOefXp+cthwQt8OAoLUNhrd1eCPFVlEsiXdyKUqWBbTrddZBgVRE0YBDOOQg8Pd1CIcRJceuKF0tbW7wwMoEyhEgb3CURi+nEYMlrsTTYzDn/OX2PYRK+xzWMsZFL1oRF5GavqxMck1JembbAg1ToND3jSnq/VMYk8IMZY1jlcvb6uBKMn0llPE1Pmq6UC8656SIwrGuUOCImZUDqSUUZghcMpIax45CGtX+L5oAK/fMmBZzO4Zy/PL1JDea1wHXPEEKAwLENY5bAaQGftAQVeiSBlVJYmvW8QYRNfRWavgOdRxrn1KnQ8KaKCsFswmPy0v6o5b1XKQXrJ1boa7H0qFTotDDVCRXMLMtObRBpch6B60QIgRGEWQIPa4HTdKR2kSYS35dmrdH+PM/vEUKM6gPvKKX8XtrloPvWDX+m58bHIWlgQJKpI3BRFJfHfd04A+P9saukc+6/w6yVFpNBYwJD0JcLbq1YjmUYlpzAaUGHphaTOW61BwnOqyM+3gtrMI8wYiGO10lxI5SmM+7+4Z5RpVdtIzvOvDTgfjiO9wrHp4vAqLlS9aLOOYMyAct7YBA8HuhvseQYi8BRwRulai45gSGo9HEsbsHSvmNTobHvqBt3B2PsuXNf4/+htX5jFG+82sYNT9z6pv768XPi58fbVPI8f+";
            resource += "tURSoJi2DNJjD+CDQOnLbK3vstjLGj20XKJobGBKZWDITRWn9mhGvlYgh8wyACxy0ZLOLOufdAGGPv4ZwfOUqMMUdi2Adbxlgl2I+tlPJdQ9aU3ommstZZlGlfqi4jnVrr27Is+3GWZccLIbD0zJHwGoQgLdgiDfiNrVLqPcaYo4QQf5wmYqWxXZZlv4pfLn75uHWO1RPvPcbYXjOGF1CL5mhM4FiUUviOw5YWXXIC1xg6oQVgvvfE/d7zPP8y0oSGJlWHU6MrJGiR8ChDwIK9vPf3XSvlFy80pz9DGRCpMrPHiMyc81ustZhhNNW+oasQIPBFKVnqhL5P1Pd8WnozQpNhpHDPxgSGoGzgGCr9EMJ2OfC7aXoQNjclMiQaA/5BaM3X3KjJLp1OB4P31YvGRI77CPFvZFQ471YhxJPTG7ZYFBoTGEKVbejyoGtTO045BoHnDCMNIzDtI5JYa5eFwN7746hVTdNE5RfHIuMTVgzBbKI1i5fHHf74Y+F33LknlYTO1VrfyhjbI71hiwVjh6YEjr9DKLTwmKpdKmUSBI4l2EqWg8Al+r5xemKVOS2/YcH5YbaBNYH7KKW+nhI3/UipUMFRSt3UTmBYMuxgrW1M4Pg7he/xqPSGAAjc5PvWERi+8oPOJwGJlkmF3s1aC0PqyHdhjMGKff/0BmsSUsrHCCFmVek69WSQhBb60jDpucXi0JjAEKpEo1kzGKucFzhwrRAY/sh1VucB8vGpGredMLDcyWu63e68tWYHSUzyUJDObP2iF42xCAxJxi2hRs/7BlLKA9YCgUNo4nnPr5E7tNa7ptevdfQZY8fTGHATSUmc5/nJ7RjxotCYwPEYJ/UDwxaO/XOwRggsYB8Y5GgRS5ZlF4eQOOsOWDvnx03VlPjDktVPa434z+1ylQvD5oUQGBIV7DemN10jBMYQ0OwEnEGCtAb/cCzqti6xZ5Zls2FjB0nc+sYeW0VR3MM5x+LR7SoM46MxgSGhsM75JtZaLDQ3ZzhpEQR+HCb0DzqfZJkInIeAA7MaR5";
            resource += "0grZxzDKmtJkcNTEbZKjiY3DdsEU8OAtflWLBvpJb7F4yxOda+QUIfF4WHWoFOp3OHlPJVixw4N51OBxrBejKOjUVgyn9IYnicE0xwjRAYDcJVo7TDQOB3LrLsTQxbbbVVYa3dB9NA8zw/Rkp5uvf++2VZnquUQqC9C6SUF2KBdmPMBcaY862152utz1dKne+cO7/b7X4pvW8KOG2/Ls2cVLz31RbEjVU6/LbW/iY4o8+ziiZA7YN+259JKV9jrf2QEOIUa+2PUKDyPMdLvDJtVdYoGhOY8jsmF1Wg1to3xzddKwR2zlUtcNp9iAVplVJOI4Ef6Jw7gjF2tjHmJrI1pX36OIJI+m50PDhfjQSI9VG60aAbDpIwsH6dEOJJwT/WaK13U0odrJQ6Skp5glLqW6hVlFJXSylvw8uQ4B5oVXAfY8w9IXzMw9JErjFsRvjYNC/HkdAio/KchTHmAGqhhxX+EJFjDoGHzUYiWS4CQ4UeVR4jAk9Lhb8N1gWz1l4FT7GUsE0lft+NGzfiOzUCjFFfjj960wQEAoOEN0kpoRYgvvTNUsotsVfXoA+RPiu8PPrmL1kOh/kVwqIJDAl5Cq8lwhPwLSivB/UhWwIvKTA0e4gx5jJy8RxV3odJfN2GDRsatcAEROz/IS6sm+AwSvBgIjMVoiYvQefjdzxMEiIMfhpxrNOErgE0VqFHiZTyHXRT7/0cR45BssYIvJIqNAxonyCfbMojbLFvVD++TuL37ff7jVtgwjaMsUvG8dAaJUTkQR+CJM4ECF4+EBsR/HdLE7rKsWQE1lrPqtHkC039rkHfsSXwkgAW4lNSouL/oHwfJnXvixUj0oc2ATxbLgN5mtQgTcg5TMKHmLMvzgAcL4oClnIUnLUyrXHJCGytRZD+So1GC1xn9EplDRH4XStEYGirJ8K4S/mdcmVcXtS9b7fbxcop40NKuQ9InD6kToYlctixWIiwUJvpGmROfH0oPJjXDC1htQMExgyaeXkxrqAAee8razSs0Ng3Kt9bAi8Kfefcx2NPxp";
            resource += "i8aTz1JhKTPf7d6XQuSR8+Dp6YZRk+9LwHjiOUoEGS9pfTF4+t1RCl1FmMsYeniV1l2Oyca0TgQQU4FiwWFu67PwrTqGtaAi8YtiiK16PBicswpYcaonFV6PQ+9LssS5SRReFAxtgv0wfWCR66ECNWfA4RNSVxuk9KifnJz17FKnVF4Kb5M+o8jDeG5TL3x39S6wbJYggshPjLua+y5JhmAj8KLqd4fjpcR+UTeUT7Rn2H+F0GEJgq5kXhSUIIrAwwr2ZpmsC0ZqKXHfRxRgmuE0LcK4T419UYPdNai8kMVQsc52GaH/Qx0/3pOSg0Wut/IhV6lKSOHIyxx4VAAfPOjZ8D4Zwfyxh7Kee8EvxehLzMGPNirfWDorQUWmssKFCbhvj3MhN4Q5Zl30dep98D+4YRWGt9F+f8Z1JKeFb9OyrQURwAV4KdZEmwf1jeY16N00QC4arfcTifphVAKqEgVfdUSiGUChYXXzUIBEb/Zl6hrHvPdH8qKDTW2m+GiIrzjqeyEAKTxJXKUggKt1IqjgtdTiGBM6XUIWn0VqQh7gtT+rDFcc75bUqp04QQf4oZaDRvWSl1Bs5LDV+x4HpjzE/ThCwG+wohrqOHpq3xIImJHtdM8ZDRQiQuBFismTH2lDTB04qYwIMkKgRzQsvUCfLYOXeNMeaFaSFPz4UshsDxvQfdfxwxxtwNr70oLdNI4G6WZRfgudRFTNND/ymCZshjdPNSPwY4J1WjPMMasPB+302uXRywHitj7Jqm5CUJLUT1O752WA00jqAAYwVGY8wrlumDLgpNCYwg+5zzs0a1wjiutcZyOHO86QbJUhB4qWQ1EJginYRnVs+PW2NI3BJzztGgYCVPeGml2NZae2u64kWdZFl2UnrxUmBnrKw3LoljWcy1qVCGBsePOznnn6qp9aYKTQhMWgrn/DNYDnQYgSE4zjnfMuo8yBQSGKGLCdNIYATUr54bV5CkRVJ5DkY+xFMfNkryPGvt3Ti/QTd0zmSVpQQMR99oQsSgBpLcRTVZk4I2roSWGF";
            resource += "v0HWojN04DBhE4zpPQqlaFFJXSoPxK96f/62SaCGytxQSWaSawds7dQmU9VJQD08U5/8cBLS+AqZKVKk4z/NLr6X/Y9/j0BksNOJLDgvhnwar4WsbYP4UlSWFQwSoC8VBPzjn/j+hl5yR8oRI7gEBCzXhXnudT6YI5DoE552/gnP99+pHrrkn/p8dI1hCBl8OVEuW7eia+CbWaKHMgNRE7fC+kexB5MVz3ajRi6RpO6XcKlcTNYWhw6rA1JjfXJXyUUM0U1VDzjteoJc+ctllNdQRO3ylqgRE651FZlo0MvJD2lQdVkFNGYPTdF9oHXg4CPzWkc/a5se0myeM3pBcTELZICFFFwKFrSAVPyzKOCyG+vgzvtmDsmGXZd8kUTwmPLdPjBN0bJiGzsBDX1MTvAoGdc7METgsm/UZBwep8iFZijDk7fq+aiqqxpAQe5sgRF9BBv4dJWummAmIkBC6wsHzdOGn6ezkILKV8bfrc+P2ifMAyqRgqSgENFF6Nl6XXpkLH8d2VUn+V3miqUBTFLoyxs+qGpehFmvSxRwndI7T6U9EvHofAUsp/Dpd9MM4PaqHT920iITZ4IwKTEKFC6zD7Oz1vXPHe32utnUfguM9J56a/l4PAQoiPpM9N3yGoxNfVqM/bcM7fiMALuK7u2vQb4pywasf2yb2mEg/KsuycuCBQ/yB9scVInudU2JAxj0wTsdwYh8De+4rAWutn4R0W0/KSDCBwbVTK1PMoyzIseAdV8GpjzDWIsjJKcN4gwZioEAI2FAJcKWdV6EF5s1wEllJ+Nn1unD/03zmHBePuF+w+f2StfX2e5+cTcdPrUqFyX5YlyipCS62aYPW7aa3PTV9oEhJUUtSUz2kQw2tiGIfAWus34Rqt9S55ns/6pccue+PKOAQmwTGou1JKpGcP59yewS8gFqyf1VQw1PJwpdTvJ8aaPMuyqWmBRxEY3yCkBUND53a73Tn52IS8caWcZRkWTkBFsKqwqzFmIiSmmi02QiilzlvJTFoIgcFhY8w36J1GFYphMg";
            resource += "6BSWWmykIIMem+WR4bsQblzbQQmCTu3tT134cJWbTRuAghVo1HYQo4iFSGmtS4tRQS368oClhc0WKsCMYhsLWWCIw1g94ZG/qaePPUyTgEjq4h48qkpxNiqHHVtMBIZ0zY2FaQnlsnVDFmWXZnqKxXU5zredhJSvlD6v8uVEVMJa0Q0M8wxmCq5IpgHAJHRixEnTwwhNCZ947jyDgERoGk74DfQoiJExhGLHr+oLyZFgJD4somUYfnnZsKzkF5VEp9bK2sMrET5/wHKekWKpHqN2fLGHtB+uDlwjgELopilsCMsZksy86N1bWFyDgEhpDxDMeXQ4UmAuN5g/JmWghM/9Mx3aaTdUI5P6HJKgyrCVip4Xt4QarR8KJxpoxTiClT48yXUk7Mz3QUxiEwWaEJWusT6Vj6nk0lJTAcObTWswROtyShBV42AqdpSH8vB4GFEEMJDIkbm7RcDspLqhSVUseE2OxrC91ud0eME8d9iTQT0swaJHXXK6WwruyKRPQYh8CxCg1orV9HfrQL7WIsksDTpkJPtM/YhMDpMSInfZ/0O4VG6d41Hvu8wg7w2IozgVqepuSF1BVIYwwCAazIwmzjEJgxNofAsNg7536F42nBaCpTTuDKkYOeOShvpoXAsX0g3p+eR/tgeMQCCOgqps9aq9hRCPHNWGUch7yUcfEWYozBUBJWh1t2jEPgpA9MQGC/ee/ZVFYBgau1kdI0pL+ngcCDhMooEXvDhg13MMZQ5p6/mpw0lgTW2s1Zln0NmUIZM04fsK5AWmsxlLQiq7uPQ2CtdR2B/3MpHTlaAg9GEwLjO6BcYosWFt8NW+fczXmeXyiEOI4xhrA6a6+vOwa2R3whyrBUZRkmdQUyVAAr4lY5DoE553UEPkhKiRp93rs2kTVEYMwHXnECh313YHEzxtgxSql3c85fbK3dd60MDS0VtpNSnkIzlZq2QHUFMli0Yx/cZcM4BLbW1hHYKaWqfvBCZMoJDCMW/IrnpSH9LYT4EM5Pb7CUEEJ8On1unCf4H7QhpDmdzN";
            resource += "CiBlgI/HPjTDesK5ChBR8WPWFiGIfAA1RoeGWdmxampjLlBLZCiNlVQQblTSAwDJETHT8VQrwvfW6cJ9F+TMBfX33bRQAfbTayRyrx0FO6P/5vjEENvuyZPg6B02EkgpTy8PT9mkpK4FGOHLQ/dDsmTWDOOa/CzgwTfEvMdJp0XHDO+cvjZ6bb2AqtlFpV4Y1XFP1+HxP03xsbs+LfKHQpYVOiaK2/uBIT/cch8KAWGJFNjDFY2GzOOzaRKScwy7Ls9NTOkaYtOj4sgNxSYE6sbTJWpfuwNcYclV7cYjhKzvnb0hCfacwhkrgQBIvhjyddg9dhiQgMLMgvetoJjPhqRVHUpiH+j29orcVqB5P0xtoBFUU8my0exqTfIX1YdmWiKv1ahMccVWRw+pHrPjxJ+PjIcLhtLivGIXCNI8csjDFVbLFxZdoJjPwxxsyJAYY01KVPKQWPpknOLIOn1LVUYcT5EXfVkDeBzEemN2gxGpic/6bUX3rQR6fMx7ne+0mrYPMwDoEHWKEJf5C+VxOZdgKHaKdztItB3zKQ6tpJWqONMe+P+7ppGuK05HmOif1PSu/RYjQe5r2vov41ERSGUGM+Ob3RpDEOgQcZsSLMe7dRsgoIjDQdkaZjmCilYLmeyNrRYb3sOS1wrDqn+SalvEVKiZUi17Sf81JjWynlD+IMbehyeWh6o0ljHAKPaIGB2hCswyQQeFu6wTQSGEY6IUS1gsEooVaRc359URRPn4DzhDfGVO6rsScg8iW2s5B3HERrfSdj7K14j5UM37SaYKSUJ1KGpgasQSKlfNty15RLTGDMaJn3XsNklRAYY7CYMTYvPaME60kxxl4YuhgInQTfgY1hyZ1BguNbDfHsehrWqkqfVSexH7TWGprBP0spHx3CzoLQlJb+EJlZd66XUsq3xFEUBxXIWLD20JCPNhGAwHFg92EEbqBCb0wnjyeW0XkyLoFJ8JxlCKkTY+ssyxCEcI5tIzUm1QmOQRAuV0p5vpTybCnlWakopUh+AOIbY16EdfzShKBVt9";
            resource += "b+Lz0/DWcUT+iPjVuUjrAfS7RgneAqLUqpM8PidfT7TCnlmfidZRnS8tk0EWsaQohZH+G0UA+SEDAdNeKyIRC4WuCbPnLd74YERmG7Be8bdxmGGVtq+sCPn1ICA4d2u11K99D3SmXU+9A5RDr811pDIxs0LLW7MWY2MigE6UmfEzSVeV24mMwp0eNKifY755Zsge/Vgl2w+jmRt8nH9t6jr4J1XJfNpXKJCYxlX+FEX10Tq2+DuhGrjMCwLn+KSEHS5NsuREYQGAEgDi2K4lakJ81fjF1THo6bvjTv8T/Pc2hp6wpeCPGdNHNGiVIKwxAHpTebFJaawFg7CYWpqX/4KiMwAFX6NKRvmHfWYoTuZa19+xACAyWW6hFC3INrQks5ez1VoLFKTZI+M5a0MsD/brd7afrwNQ9jzJGDVJg6oYx1zoHEj0vvNwlMgMDb0nW0rVPtSELEi9VEYGAHIcT/omA3+a5NJSYYpAGBWVmWG6y1H9ZaYz2k6j6phkD70vunQuem74Rj3W533bXAwBO11rdRJqSZmgrOodpSKQWDCVYKmCgmQODCWnsmFSJqieveH/vC0iWNx4FJVpjAANYL+jLSAiKPq6Y2EWPMO0YROACW4qOVUrPLhcZdt7RFHSVxf5ikLMt1SWCY6S9pasSiQkDR8bMsQ0s80UgdEyAw8Hfp9WmBoH1SShhiVlsLTNjgvf8gfbdRacbxYZKeHwgMT7AmwOgF/Ah+TfdCGRqXvJC6tHQ6nXVJYMxm+WIg47xMqZO0Jg8q5sSCjk2IwI8gNQwFaFAhCgRGMIDZpWUCgW8clV9TQmBAaq3/TEp51SAiNpU074MK3ZTAhB2llLPxuumeTdKVfqf42vWqQgOHYdnKNLPSjBqUweHYhQPWe10KVOPAsZaQpoVUxLCY2EhYa+/PGKsW6ca90j4V/cc2z3O4nMZrQz1ea31TPJRBaYjvAS1lSghMsJxzhNW5IbYKp0QaJXEFnuf5QggMYBTjGZzzi+KJNU3TkJ4bvhMq+XWJ3bIsuz4tgKkMyl";
            resource += "wiNwbTJ7GmcLfbRZC+n+FZZJRBISL1C1uQG4Sx1mKB7ybw1tqPxguf4Z4oTHRP6qsZY35hrZ0lsLX28Uqpivx0HrXidC0Igq21dtKB3RcCpZSC59U3rLXX5nm+BXlApB4mRHbkU3hPuD826QMPAtwmHyul/JxS6lIp5a3w4AqVcfWMWJAGKm/0n76d9/7n6c3XCzIp5fdTYjaViMD4sN9Mws8sBbYqiuIoY8zxUsrjtNbHGWOw/RwJjnnvj3POjRO367Fa6+ONMZ9jjFX3zLKsun+WZZ+DzMzMnOC9RySS2HnlIUVRHFuW5SlZlp2sta4Ev6WUJxtj8PuUPM9PstY+NrpuGoFx48cYYw7jnL9XKXWslPJ4rfUXtNb/ncjJQoiTrbWnaK1PLYriS3meY+nZpQr4b5RSD+GcH4LJGUKI/0CQPCHESUKIL0CQLillJZQu5LnW+hTv/fvTG64nvH1QC9tEiMD4bYz52kpM/G/RYj0Di1DfnhJzHAGBaUimKAoMX8ABvUWLFsuATGv905SUCxH0R0L/8cMrtRxLixbrEe9ZjBpNEhmF7g6rBS57JMsWLdYjdo77sgsVslRim2UZvLxg8WzRosWkkWXZlbF5noTM9ylZB0k8VmitRbymA9JntWjRYomRZdmVsXmehMz3KVkHSTxWaK1FvKYD0me1aNFiidHv97uc80tDH/XWPM+vYIydmWXZ6Vrr3zjnfuuc+3Dd5CExjDFvDwrzz3dMHLR/+RmzMUIIISP5P4C6AmT+hYgYI9c57FqbXB64Te4A7cOmzO+/xlYXpv3OmXrzDOn1RrRkg7jf/YJ+e2o8NbfQfR9DtwQWd/TZEHS/fu0/cSwUgAh0bkDcF/ZjPdJzjnvWyxtSDQIVeD8M8i+n2vRNC5OxJd/sa+7jYv6P/TOVrPD0eFhuZ1lWS3mOcsyuBWOpP1wqzpN7xqhQogfcVvNkjd+a3vfHc8ibemEYtiKzFL8ye8fjcThb8YoCOPPP8bf+9a3+N0eM8Q8Aj+PMQzPmQ58DKkT+l3ynMEnFOfNZ/+Xt/fT+0/Of9nV/Up45OFUaaaxzJCK4VMhcYzHrUOGWM3uFAj5b+9rJ+9/62d//aeHjwyDvNeAqIjNYCVJ15+RDnHoT1JCc3mOnLPDRkMXhU3LQhuUmMzREEEOkkpXH39+AvFEOXNaWwJw2dkcOaV5LHyKg8fR4tUk9MjHcBk01hNwY2mWxJzJgfN0hS8Jh3AeK0Ob9w9Lz3kTDsFlkMRh/7ejJCkyQHGH7p8+9hVSXDO7AKlbFKUHQDjs0rzwUu9Bfd9/DJMwTIY7U5kpISMqzDbBgxz5iREYMcxEo4CwCQgwtFwASqLZf/LNHY2p9t+mcSOMJGzhjIYyBnDz4AgNTvmvvd95N1ac8zgYI6x+R3kzUyZtwHgvtKDBQZsbMJ+N1jRUmXyM8S2r0NNgcVRITQ0vnBrYX4aBD/JUIfFeiPD1J8YpuWSRp0y5ZKI2xS+TspU9yiNjCfFv1pJ9cZtoiUPIxL2ClAVDRaLlVPV9wtr5bamWeNRRS4IlD3iJiBhx6BzeXP0DETnNBqzp+vj57QfEdtZBaGi4YUX8FAikKsZzJZYyiBASpIV5pwKQSl9a8EJJYZn4vD3Lg76+oBW0YYkVw+9UGgRJ8w+vzOBMysjkckM/6+HbNpU5OXD0L0XIF9DSXzKBnkkmrq6OcYQJtf2Ou8LkjPfuxjklCoTYlVm/ui2BcL0x9e/aewm+hR4Xw/87+s7fxMgKwJefF5ra2y1zYE6OLuDiPvjdQ1tIzs2tuv9Djb+3nEdIPbrUZWMmY7RHRXuxLmyO+gi2ZsYVmXSAFeVyvOpqVbbAiSJw2ccdUsl+SxMEWakUsxlHplUUUA1l5ebdF3mjtfzdLFoVzV+p+cL5tnb0NN3UlCWIBeP8ZDy3eG9bRHMqnL63ZTkV9uqPlVLhHVrRbVtv/JJqGvxtOdPiX+xsv2m5CDvdNOX/GyyclxIcJKHY9eAeqlcMKZ8tyYkp4/nvnLwvpffvrz33MsFlSrR1EqlgnjnZmSLjnTr49Rj0Zu6rOXA54RNwWfEzIWHxo7ER27EHV/T+cDM2R/zZHjFZ3euIf+8UzQ93hl8YsIjumeiVrDYi/C0nZdX/Ac4z5QwW/vJnwr/zmPyZtxfpvjQd7RRAGdIB29y/oJqV7kMOeJwYxnmgh3NvY8Yhm+J3WvxrYybjKmEKnSwmnnIOoNEWBGjXGXyUaCtuhG1ODWB7vLuQvMdHgsvzfwqxuz12X0FEaFSmAM0vq5vhVIg+lBdxpCRRGcUoRkGkRe1v8rsP5Y9dTnZaKvc4sk5TkqHzm9xJzj7TpLhg1eX0Q4mOsvL5aODsDW1Mc+xwoGJtGeLsf/x9+/vYz/nBrffNjHI4J6MwGvV/PrlRXq+bVPr9n9wD4T34vpxEFVMg4cKeD6S5FfecwF6eGXfHVE7jSW+3NRufMDRoKCHUU7gZVdaBH94O/+e+4JhFnsxvEX/G0U9hYwE3Eh9ftt87q/V+bXL5qtkiFwtv07tWtnl+BhqQyTQD3qpPNG/1ZnmDLnIPWWVR8l4VOmjnCr6mpcfsfr9MzfmE9qZXLb+vn7Z4qupsFL7Zzn+Qfgv9rK9d5/6uP5/9y/dXvk5v/U/YX/+3DX3/oHWaHh/1zedfPfH5+S3jbyZf3/HxpRDsv//77tb+6/ndfz/2uHy9bVtG1Xl5k0dzN7c9f2w1//z+fPbvRP8f/+cfq/mf7tr+v/+r+t8++u7//gOz8+cz/H+9d+/cfM/x/ZKv9+d/3NfzOf/43+yO/GoP/8Pdu/yFHifv+n84D++D3+vEX/13/l99/7n/2df/fn6W/f/m37f/d5v/r/+z/dv2kUf/5zf+3Ff7b+fMX/P/+f/v/7MP+b/+tffX/9+Z/+a0r/H+/eR/7X/77/9v3f9n/H5/97/8A/8b/3//u3//+8f/Q//n9/+P/vv38//7v//x///nP/wf/+X6/GTVTuAbdQAAAABJRU5ErkJggg==\"/>\r\n      <ChildBand Name=\"DivisaoVIIIpartI\" Restrictions=\"DontMove, DontResize\" Top=\"61.84\" Width=\"264.6\" Height=\"30.24\" Guides=\"5.290001,16.63,14.36,25.7,1.889999,28.35,9.449997,18.9,18.9,18.9\">\r\n        <TextObject Name=\"lblInfoEmitDivVIII\" Top=\"5.29\" Width=\"264.6\" Height=\"11.34\" Anchor=\"Top, Bottom, Left, Right\" CanGrow=\"true\" Text=\"EMITIDA EM CONTINGÊNCIA\" HorzAlign=\"Center\" VertAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n        <TextObject Name=\"lblInfoAutPendDivVIII\" T";
            resource += "op=\"14.36\" Width=\"264.6\" Height=\"11.34\" Anchor=\"Top, Bottom, Left, Right\" CanGrow=\"true\" Text=\"Pendente de autorização\" HorzAlign=\"Center\" VertAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n        <LineObject Name=\"Line1\" Left=\"-18.9\" Top=\"1.89\" Width=\"302.4\" Anchor=\"None\"/>\r\n        <LineObject Name=\"Line3\" Left=\"-18.9\" Top=\"5.67\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line4\" Left=\"-18.9\" Top=\"9.45\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line5\" Left=\"-18.9\" Top=\"13.23\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line6\" Left=\"-18.9\" Top=\"17.01\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line7\" Left=\"-18.9\" Top=\"20.79\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line8\" Left=\"-18.9\" Top=\"24.57\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line9\" Left=\"213.57\" Top=\"5.67\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line10\" Left=\"213.57\" Top=\"17.01\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line11\" Left=\"213.57\" Top=\"9.45";
            resource += "\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line12\" Left=\"213.57\" Top=\"13.23\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line13\" Left=\"213.57\" Top=\"20.79\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line14\" Left=\"213.57\" Top=\"24.57\" Width=\"69.93\"/>\r\n        <LineObject Name=\"Line15\" Left=\"-18.9\" Top=\"28.35\" Width=\"302.4\" Anchor=\"None\"/>\r\n      </ChildBand>\r\n    </PageHeaderBand>\r\n    <DataBand Name=\"DivisaoIICabecalho\" Top=\"94.28\" Width=\"264.6\" Height=\"15.12\" CanGrow=\"true\">\r\n      <TextObject Name=\"lblProdCodTitle\" Top=\"1.89\" Width=\"43.47\" Height=\"11.34\" CanGrow=\"true\" Text=\"Código\" Padding=\"0, 0, 2, 0\" Font=\"Arial, 7pt, style=Bold\"  />\r\n      <TextObject Name=\"lblProdDescrTitle\" Left=\"49.14\" Top=\"1.89\" Width=\"113.4\" Height=\"11.34\" CanGrow=\"true\" Text=\"Descrição\" Padding=\"1, 0, 2, 0\" Font=\"Arial, 7pt, style=Bold\" TextOutline.Width=\"0.5\" />\r\n      <TextObject Name=\"l";
            resource += "blProdQtdTitle\" Left=\"134.19\" Top=\"1.89\" Width=\"37.8\" Height=\"11.34\" CanGrow=\"true\" GrowToBottom=\"true\" Text=\"Qtd UN\" Padding=\"0, 0, 0, 0\" Font=\"Arial, 7pt, style=Bold\" />\r\n      <TextObject Name=\"lblProdVlUnitTitle\" Left=\"173.88\" Top=\"1.89\" Width=\"41.58\" Height=\"11.34\" CanGrow=\"true\" GrowToBottom=\"true\" Text=\"Vl Unit\" Font=\"Arial, 7pt, style=Bold\" />\r\n      <TextObject Name=\"lblProdVlTotTitle\" Left=\"219.24\" Top=\"1.89\" Width=\"41.58\" Height=\"11.34\" CanGrow=\"true\" Text=\"Vl Total\" HorzAlign=\"Right\" Font=\"Arial, 7pt, style=Bold\" />\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoII\" Top=\"111.17\" Width=\"264.6\" Height=\"37.8\" CanGrow=\"true\" CanShrink=\"true\" CanBreak=\"true\" FirstRowStartsNewPage=\"true\" Guides=\"0,18.89999,11.34\">\r\n      <TableObject Name=\"Table1\" Width=\"262.71\" Height=\"37.8\">\r\n        <TableColumn Name=\"Column1\" Width=\"37.8\"/>\r\n        <TableColumn Name=\"Column2\" Width=\"98.";
            resource += "28\"/>\r\n        <TableColumn Name=\"Column3\" Width=\"32.13\"/>\r\n        <TableColumn Name=\"Column4\" Width=\"47.25\"/>\r\n        <TableColumn Name=\"Column5\" Width=\"47.25\"/>\r\n        <TableRow Name=\"Row1\" MinHeight=\"3.78\" MaxHeight=\"0\" AutoSize=\"true\" CanBreak=\"true\">\r\n          <TableCell Name=\"Cell1\" Text=\"[p_prodcProd]\" Padding=\"1, 1, 2, 1\" Font=\"Arial, 5pt\"  />\r\n          <TableCell Name=\"Cell2\" Text=\"[p_prodxProd]\" Padding=\"0, 1, 2, 1\" Font=\"Arial, 5.75pt\" />\r\n          <TableCell Name=\"Cell3\" Text=\"[p_prodqTrib] [p_produCom]\" Padding=\"0, 1, 2, 1\" Font=\"Arial, 6pt\" />\r\n          <TableCell Name=\"Cell4\" Text=\"[p_prodvUnCom]\" Padding=\"0, 1, 2, 1\" Font=\"Arial, 6pt\" />\r\n          <TableCell Name=\"Cell5\" Text=\"[p_prodvProd]\" Padding=\"0, 1, 2, 1\" Font=\"Arial, 6pt\" />\r\n        </TableRow>\r\n        <TableRow Name=\"Ro";
            resource += "w2\">\r\n          <TableCell Name=\"Cell6\" Font=\"Arial, 10pt\"/>\r\n          <TableCell Name=\"Cell7\" Text=\"Desconto\" Padding=\"0, 1, 2, 0\" Font=\"Arial, 5.7pt, style=Italic\" />\r\n          <TableCell Name=\"Cell8\" Font=\"Arial, 10pt\"/>\r\n          <TableCell Name=\"Cell9\" Font=\"Arial, 10pt\"/>\r\n          <TableCell Name=\"Cell10\" Text=\"-[p_prodDesc]\" HorzAlign=\"Right\" Font=\"Arial, 5.7pt, style=Italic\" />\r\n        </TableRow>\r\n      </TableObject>\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoIII\" Top=\"150.75\" Width=\"264.6\" Height=\"1.89\" CanGrow=\"true\" Guides=\"0,11.34,12.10001,23.44,24.19,35.53,36.28999,47.62999,48.38,59.72,60.48,71.81999,24.23,35.56999,73.71001,85.05\">\r\n      <DataBand Name=\"DivisaoIIIpartI\" Top=\"154.42\" Width=\"264.6\" Height=\"23.44\">\r\n        <TextObject Name=\"lblQtdTotItemsTitle\" Width=\"175.39\" Height=\"11.34\" Text=\"Qtde. total de itens\" Font=\"Arial, 7pt\" />\r\n        <TextObje";
            resource += "ct Name=\"lblQtdTotItems\" Left=\"179.55\" Width=\"90.34\" Height=\"11.34\" Anchor=\"Top, Right\" CanGrow=\"true\" Text=\"[p_prodCount]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblAllVlTotItemsTitle\" Top=\"12.1\" Width=\"175.39\" Height=\"11.34\" Text=\"Valor total R$\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblAllVlTotItems\" Left=\"179.55\" Top=\"12.1\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_valorTotal]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" TextOutline.Width=\"0.5\"/>\r\n      </DataBand>\r\n      <DataBand Name=\"DescTotItemsRowData\" Top=\"179.64\" Width=\"264.6\" Height=\"11.34\">\r\n        <TextObject Name=\"lblDescTotItemsTitle\" Width=\"175.39\" Height=\"11.34\" Text=\"Desconto R$\" Font=\"Arial, 7pt\"  />\r\n        <TextObject Name=\"lblDescTotItems\" Left=\"179.55\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"tru";
            resource += "e\" Text=\"[p_desconto]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" />\r\n      </DataBand>\r\n      <DataBand Name=\"OtherVlTotItemsRowData\" Top=\"192.75\" Width=\"264.6\" Height=\"11.34\">\r\n        <TextObject Name=\"lblOtherVlTotItemsTitle\" Width=\"175.39\" Height=\"11.34\" Text=\"Valor outros (+) R$\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblOtherVlTotItems\" Left=\"179.55\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_valorOutros]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" TextOutline.Width=\"0.5\"/>\r\n      </DataBand>\r\n      <DataBand Name=\"FreightRowData\" Top=\"205.87\" Width=\"264.6\" Height=\"11.34\">\r\n        <TextObject Name=\"lblFreightTitle\" Width=\"175.39\" Height=\"11.34\" Text=\"Frete R$\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblFreight\" Left=\"179.55\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_valorFrete]\" Padding=\"2, 0, 4, 0\" HorzAl";
            resource += "ign=\"Right\" Font=\"Arial, 7pt\" />\r\n      </DataBand>\r\n      <DataBand Name=\"DivisaoIIIpartII\" Top=\"218.99\" Width=\"264.6\" Height=\"35.53\" CanGrow=\"true\" Guides=\"9.45\">\r\n        <TextObject Name=\"lblVlToPayTotItemsTitle\" Top=\"0.76\" Width=\"175.39\" Height=\"11.34\" Text=\"Valor a pagar R$\" Font=\"Arial, 7pt, style=Bold\" />\r\n        <TextObject Name=\"lblVlToPayTotItems\" Left=\"179.55\" Top=\"0.76\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_totalvNF]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt, style=Bold\" />\r\n        <TextObject Name=\"lblPaymentMethodTitle\" Top=\"12.1\" Width=\"175.39\" Height=\"11.34\" Text=\"FORMA DE PAGAMENTO\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblAmountPaidTitle\" Left=\"179.55\" Top=\"12.1\" Width=\"90.34\" Height=\"11.34\" Text=\"VALOR PAGO R$\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" />\r\n ";
            resource += "       <TextObject Name=\"Text1\" Top=\"24.19\" Width=\"175.39\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_detPagtPag]\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblValuePaid\" Left=\"179.55\" Top=\"24.19\" Width=\"90.34\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_pagvPag]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" />\r\n      </DataBand>\r\n      <DataBand Name=\"ValueChangeRowData\" Top=\"256.3\" Width=\"264.6\" Height=\"11.34\">\r\n        <TextObject Name=\"lblValueChangeTitle\" Width=\"175.39\" Height=\"11.34\" Text=\"Troco R$\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblValueChange\" Left=\"179.55\" Width=\"90.34\" Height=\"11.34\" Text=\"[p_troco]\" Padding=\"2, 0, 4, 0\" HorzAlign=\"Right\" Font=\"Arial, 7pt\" />\r\n      </DataBand>\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoIV\" Top=\"269.42\" Width=\"264.6\" Height=\"54.81\" CanGrow=\"true\" Guides=\"12.10001,23.44,24.19,35.53,0,11";
            resource += ".34\">\r\n      <TextObject Name=\"lblQueryUrl\" Top=\"19.66\" Width=\"264.6\" Height=\"11.34\" Text=\"[p_urlAutorizacao]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n      <TextObject Name=\"lblNFeIdColumns\" Top=\"31\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_chave]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n      <TextObject Name=\"lblAccessKeyTitle\" Top=\"7.56\" Width=\"264.6\" Height=\"11.34\" Text=\"Consulte pela chave de acesso em\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoVI\" Top=\"326\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" CanBreak=\"true\" Guides=\"0,11.34\" KeepTogether=\"true\" KeepDetail=\"true\">\r\n      <TextObject Name=\"lblInfoConsumer\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" GrowToBottom=\"true\" Text=\"[p_infoConsumidor]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n    </DataBand>\r\n    <DataBand Name=\"Divi";
            resource += "saoVIIpartI\" Top=\"339.12\" Width=\"264.6\" Height=\"18.9\" Guides=\"0,11.34,12.10001,23.44,24.19,35.53\">\r\n      <TextObject Name=\"lblNFCeInfo\" Top=\"7.56\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"NFC-e nº [p_idenNF] Série [p_ideSerie] [p_idedhEmi]\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n      <DataBand Name=\"CopyTypeRowData\" Top=\"359.8\" Width=\"264.6\" Height=\"11.34\">\r\n        <TextObject Name=\"lblCopyType\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_tipoViaDocumento]\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n      </DataBand>\r\n      <DataBand Name=\"DivisaoVIIIpartIII\" Top=\"372.92\" Width=\"264.6\" Height=\"26.46\" Visible=\"false\">\r\n        <TextObject Name=\"lblTaxMessage\" Width=\"264.6\" Height=\"22.68\" CanGrow=\"true\" Text=\"[p_mensagemContingencia]&#13;&#10;Pendente de autorização\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n      </DataBand>";
            resource += "\r\n      <DataBand Name=\"DivisaoVIIpartII\" Top=\"401.15\" Width=\"264.6\" Height=\"26.46\">\r\n        <TextObject Name=\"lblAuthProtocol\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"Protocolo de autorização: [p_NFenProt]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n        <TextObject Name=\"lblAuthDate\" Top=\"11.34\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"Data de autorização: [p_NFedhRecbto]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n      </DataBand>\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoVIIIpartII\" Top=\"429.39\" Width=\"264.6\" Height=\"26.46\" CanGrow=\"true\">\r\n      <TextObject Name=\"lblHomoEnv\" Top=\"7.56\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"EMITIDA EM AMBIENTE DE HOMOLOGAÇÃO – SEM VALOR FISCAL\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoV\" Top=\"457.63\" Width=\"264.6\" Height=\"151.2\" CanGrow=\"true\">\r\n      ";
            resource += "<BarcodeObject Name=\"QrCode\" Left=\"56.7\" Width=\"151.2\" Height=\"151.2\" Anchor=\"Top, Bottom, Left, Right\" AutoSize=\"false\" Text=\"[p_infNFeSuplQRCode]\" ShowText=\"false\" AllowExpressions=\"true\" Barcode=\"QR Code\" Barcode.ErrorCorrection=\"H\" Barcode.Encoding=\"UTF8\" Barcode.QuietZone=\"true\" Barcode.ShowMarker=\"false\"/>\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoIX\" Top=\"610.61\" Width=\"264.6\" Height=\"49.14\" CanGrow=\"true\">\r\n      <TextObject Name=\"lblMessage\" Top=\"0.76\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"Mensagem impressão\" HorzAlign=\"Center\" Font=\"Arial, 7pt, style=Bold\" />\r\n      <TextObject Name=\"lblAdditionalInfo\" Top=\"24.19\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_infAdicInfCpl]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n      <TextObject Name=\"lblTaxBurdenInfo\" Top=\"12.1\" Width=\"264.6\" Height=\"11.34\" CanGrow=\"true\" Text=\"[p_infoTributos]\" HorzAlign=\"Center\" Font=\"Arial, 7pt\"";
            resource += " />\r\n    </DataBand>\r\n    <DataBand Name=\"DivisaoX\" Top=\"661.53\" Width=\"264.6\" Height=\"28.35\" Visible=\"false\" CanGrow=\"true\">\r\n      <TextObject Name=\"lblAnotherMessageInfo\" Width=\"264.6\" Height=\"26.46\" CanGrow=\"true\" Text=\"[p_MsgDestConsumidor]\" HorzAlign=\"Center\" Font=\"Arial, 15.75pt, style=Bold\" />\r\n    </DataBand>\r\n    <PageFooterBand Name=\"PageFooter\" Top=\"691.65\" Width=\"264.6\" Height=\"15.12\" CanGrow=\"true\">\r\n      <PictureObject Name=\"LogoRodape\" Left=\"245.7\" Top=\"1.89\" Width=\"18.9\" Height=\"11.34\" ImageFormat=\"Jpeg\" Image=\"/9j/4AAQSkZJRgABAgEAlgCWAAD/4QBKRXhpZgAATU0AKgAAAAgAAwEaAAUAAAABAAAAMgEbAAUAAAABAAAAOgEoAAMAAAABAAIAAAAAAAAAlgAAAAEAAACWAAAAAQAA/+IMWElDQ19QUk9GSUxFAAEBAAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmt";
            resource += "wdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjY";
            resource += "tMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+U";
            resource += "UBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5";
            resource += "veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf///9sAQwAGBAQEBQQGBQUGCQYFBgkLCAYGCAsMCgoLCgoMEAwMDAwMDBAMDg8QDw4MExMUFBMTHBsbGxwfHx8fHx8fHx8f/9sAQwEHBwcNDA0YEBAYGhURFRofHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8fHx8f/8AAEQgAIgA";
            resource += "5AwERAAIRAQMRAf/EABoAAAIDAQEAAAAAAAAAAAAAAAAGAwUHCAT/xAA7EAABAwICBggDBAsAAAAAAAACAQMEAAURBiFBEhM0BzFRYTJSMzU2ImJjcSMUFYGhokOj02RVFkYI/8QAFAEBAAAAAAAAAAAAAAAAAAAAAP/EABQRAQAAAAAAAAAAAAAAAAAAAAD/2gAMAwEAAhEDEQA/AOqaAoCgKAoFDN3NbJeVJSwbpLcW5ICODBYZcccJC7uC4I3p7SSgVOX9wzDzBzWOdJe3AyzalcZsts2sUdeIFbcec1EooS6dS6E6FxDWqAoCgKAoCg5k/wCgM/2K83gLXZ2GXnoG01KvIoiuFjoKO0fgFelda4omjHaB55E807FcLPBylJALfdITaMxRTQ3KEcVUh6ndZjrXSmtEDYqBfyDe518ylAuk7Z/FSN7vFbTZH7t4200adQ0E0O9Rm3L69LubTsW2PffDu1a/CAMcHCBw1Vd5oLb2k68NVBQxucGV3XGHHY1xh2qWaNxL3KiG1BcIlwHB5ehC1KQon66BjlZmtcTMUOwSVNqbPZN6EZDg07ul+NsD1uCnxKPVQQuX60XK8z8qtOOlMaiK5OdZTAWBe+AAV3oF0kLaEepMaBay/wAiuW9mRFW3fmTyfvrgW/X7N2iA1+xQe298nuXt1aREtLVtkAqEzLtojEdbJNKEO7TYVU+YVoGX8tkf3GT/AAP5VAocprzAay6OXZTwRr5aJEiLMgOEguoSvmYEIrgpAYGioSaKBVzmq/4xzKHFUQ7xAbPDRiJpBEk/SKqlBoXMSJGPl3mJgmhVlu1yibbwTZFWmCJvBNWyQoqUCdnKSxcchZYsrLZS82XNmG7Y92Ww6w+20BlMU0RVAGkxUl19H2Ba8oTjQoVxsM1tWM2Q5BvX5XS23JRukqhLE1RNtsxw2fD0dqhoNAUBQZZzD98Wj2t5jHqnqXmJ3fl8HbQWt89Kzf6L6jF4rye5F436vg7dmgas1+1rx5HAyeL4fyS876fj7KBfsvveJ6T7djc";
            resource += "NxXnlw/8AR9XbhQWv++pwXpZd3j+IHv8A0PD82NBf0BQFB//Z\"/>\r\n      <LineObject Name=\"MsgRodape\" Width=\"264.6\" Border.Style=\"Dot\"/>\r\n      <TextObject Name=\"Text2\" Top=\"3.78\" Width=\"245.7\" Height=\"11.34\" CanGrow=\"true\" Text=\"Documento emitido por Beltaro Fiscal Flow | www.beltaro.example/fiscal-flow\" HorzAlign=\"Center\" Font=\"Arial, 7pt\" />\r\n    </PageFooterBand>\r\n  </ReportPage>\r\n</Report>\r\n";
            this.LoadFromString(resource);
            this.InternalInit();
        }
        #endregion Report Designer generated code
        #region Constructor
        
        /// <summary>
        /// Constructing the report is enough to get the full layout. No separate load call is
        /// needed before setting parameters.
        /// </summary>
        public DanfeNfce()
        {
            InitializeComponent();
        }
        #endregion
    }
}
