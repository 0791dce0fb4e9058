/*
 * Holds the 80 mm SAT receipt layout as an embedded XML string, which the constructor loads. Every
 * printed value comes from a Dictionary parameter written in brackets inside a text, so the
 * receipt is filled by giving those p_ parameters values before the report is prepared. The bands
 * run in layout order: issuer, receipt number, consumer, item table, totals, payment,
 * observations, SAT footer, barcode and QR code. The issuer block is in a data band, not a page
 * header, so it is not repeated at the top of each page. Two bands start hidden.
 */
namespace FastReport
{
    /// <summary>
    /// SAT receipt (extrato do CF-e) on 80 mm paper: issuer, receipt number, consumer, items,
    /// totals and payments, observations, SAT data, key, barcode and QR code.
    /// </summary>
    public class DanfeCfe : Report
    {
        /// <summary>
        /// Each field name repeats a Name attribute in Layout. DivisaoCodBarras holds the barcode
        /// drawn from p_Barcode, placed between the SAT footer and the QR code.
        /// </summary>
        public DataBand DivisaoCodBarras;
        /// <summary>
        /// DivisaoI holds the logo, trade name, legal name, address, and one line with CNPJ, IE and
        /// IM.
        /// </summary>
        public DataBand DivisaoI;
        /// <summary>
        /// Prints only the receipt number text taken from p_numCupDesc.
        /// </summary>
        public DataBand DivisaoIIpartI;
        /// <summary>
        /// Holds only the fixed text "= TESTE =". It has no Visible attribute, so it shows unless
        /// code hides it.
        /// </summary>
        public DataBand DivisaoIIpartII;
        /// <summary>
        /// Consumer CPF/CNPJ on one row and the consumer's name on the next.
        /// </summary>
        public DataBand DivisaoIIpartIII;
        /// <summary>
        /// Column captions for the item table; its eight headings line up with the eight cells in
        /// the first row of Table1.
        /// </summary>
        public DataBand DivisaoIIpartIV;
        /// <summary>
        /// Hosts Table1, the per-item rows.
        /// </summary>
        public DataBand DivisaoIIpartV;
        /// <summary>
        /// Gross total of items: the caption sits at Left 0 and the value from p_totBrutoItensValue
        /// at Left 1 on the same line.
        /// </summary>
        public DataBand DivisaoIVpartI;
        /// <summary>
        /// Total of discounts or surcharges on items, laid out as caption and value on one line.
        /// </summary>
        public DataBand DivisaoIVpartII;
        /// <summary>
        /// Subtotal line whose caption also comes from a parameter (p_subtotDesc), so both sides of
        /// the line are data-driven.
        /// </summary>
        public DataBand DivisaoIVpartIII;
        /// <summary>
        /// Final "TOTAL R$" line with the value from p_totValue.
        /// </summary>
        public DataBand DivisaoIVpartIV;
        /// <summary>
        /// One payment pair only: the method text from p_methodOfPayment and its amount from
        /// p_VlrMP.
        /// </summary>
        public DataBand DivisaoVpartI;
        /// <summary>
        /// Tax-authority observations, printed after the fixed caption from p_ObsFiscal.
        /// </summary>
        public DataBand DivisaoVI;
        /// <summary>
        /// Delivery data from p_entregaDesc on the first row and the recipient name from p_NomeDest
        /// below it.
        /// </summary>
        public DataBand DivisaoVII;
        /// <summary>
        /// Taxpayer observations from p_InfoCompl, then the approximate tax value of the receipt
        /// from p_totTribValue.
        /// </summary>
        public DataBand DivisaoVIII;
        /// <summary>
        /// Starts with Visible="false", so the consumer message in p_MsgDestConsumidor prints only
        /// if code turns the band on.
        /// </summary>
        public DataBand DivisaoIX;
        /// <summary>
        /// QR code drawn from p_QRCode, after the barcode band.
        /// </summary>
        public DataBand DivisaoQRCode;
        /// <summary>
        /// Also starts hidden, so the text in p_MsgQRCode below the QR code prints only when made
        /// visible.
        /// </summary>
        public DataBand DivisaoQRCodeMsg;
        /// <summary>
        /// SAT serial number with date and time on one row, and the consultation key from
        /// p_chaveConsulta on the next.
        /// </summary>
        public DataBand DivisaoRodapeInf;
        /// <summary>
        /// The layout gives this picture no image, so no logo prints unless one is assigned.
        /// </summary>
        public PictureObject imgLogo;
        /// <summary>
        /// The single page is 80 mm wide and 297 mm high, since FastReport paper sizes are in
        /// millimetres.
        /// </summary>
        public ReportPage Page;
        /// <summary>
        /// The footer holds one fixed line of issuing text and prints at the bottom of each page.
        /// </summary>
        public PageFooterBand PageFooter1;
        /// <summary>
        /// Table1 has two rows. The first row has eight cells: item number, code, description,
        /// quantity, unit, unit price, item tax in parentheses and item value. The second row has
        /// two cells: a discount caption and its value.
        /// </summary>
        public Table.TableObject Table1;

        /// <summary>
        /// The layout must load before InternalInit runs, because until then the named bands and
        /// objects do not exist in the report.
        /// </summary>
        public DanfeCfe()
        {
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Every bracketed name used in a band is declared in Dictionary. Adding a value to a band
        /// therefore means adding its p_ parameter here as well. Top and Left attributes give row
        /// and column order inside a band.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_chaveConsulta"/>
                <Parameter Name="p_CodProd"/>
                <Parameter Name="p_DescProd"/>
                <Parameter Name="p_emitCNPJ"/>
                <Parameter Name="p_EmitEndereco"/>
                <Parameter Name="p_EmitFantasia"/>
                <Parameter Name="p_EmitIE"/>
                <Parameter Name="p_EmitIM"/>
                <Parameter Name="p_EmitNome"/>
                <Parameter Name="p_entregaDesc"/>
                <Parameter Name="p_footerDateHour"/>
                <Parameter Name="p_idConsumidor"/>
                <Parameter Name="p_InfoCompl"/>
                <Parameter Name="p_methodOfPayment"/>
                <Parameter Name="p_MsgDestConsumidor"/>
                <Parameter Name="p_MsgQRCode"/>
                <Parameter Name="p_NomeConsumidor"/>
                <Parameter Name="p_NomeDest"/>
                <Parameter Name="p_numCupDesc"/>
                <Parameter Name="p_NumItem"/>
                <Parameter Name="p_NumSerieSAT"/>
                <Parameter Name="p_ObsFiscal"/>
                <Parameter Name="p_prodBrutValue"/>
                <Parameter Name="p_prodDesc"/>
                <Parameter Name="p_prodDescValue"/>
                <Parameter Name="p_QRCode"/>
                <Parameter Name="p_QtdProd"/>
                <Parameter Name="p_subtotDesc"/>
                <Parameter Name="p_subtotValue"/>
                <Parameter Name="p_totBrutoItensValue"/>
                <Parameter Name="p_totDescAcrItem"/>
                <Parameter Name="p_totTribValue"/>
                <Parameter Name="p_totValue"/>
                <Parameter Name="p_UnidProd"/>
                <Parameter Name="p_VlrItemProd"/>
                <Parameter Name="p_VlrMP"/>
                <Parameter Name="p_VlrUnidProd"/>
              </Dictionary>
              <ReportPage Name="Page" PaperWidth="80" PaperHeight="297">
                <DataBand Name="DivisaoI">
                  <PictureObject Name="imgLogo"/>
                  <TextObject Text="[p_EmitFantasia]"/>
                  <TextObject Top="1" Text="[p_EmitNome]"/>
                  <TextObject Top="2" Text="[p_EmitEndereco]"/>
                  <TextObject Top="3" Text="CNPJ [p_emitCNPJ]  IE [p_EmitIE]  IM [p_EmitIM]"/>
                </DataBand>
                <DataBand Name="DivisaoIIpartI">
                  <TextObject Text="[p_numCupDesc]"/>
                </DataBand>
                <DataBand Name="DivisaoIIpartII">
                  <TextObject Text="= TESTE ="/>
                </DataBand>
                <DataBand Name="DivisaoIIpartIII">
                  <TextObject Text="CPF/CNPJ do Consumidor: [p_idConsumidor]"/>
                  <TextObject Top="1" Text="Razão Social/Nome: [p_NomeConsumidor]"/>
                </DataBand>
                <DataBand Name="DivisaoIIpartIV">
                  <TextObject Text="# | COD | DESC | QTD | UN | VL UN R$ | (VL TR R$)* | VL ITEM R$"/>
                </DataBand>
                <DataBand Name="DivisaoIIpartV">
                  <TableObject Name="Table1">
                    <TableRow>
                      <TableCell Text="[p_NumItem]"/>
                      <TableCell Text="[p_CodProd]"/>
                      <TableCell Text="[p_DescProd]"/>
                      <TableCell Text="[p_QtdProd]"/>
                      <TableCell Text="[p_UnidProd]"/>
                      <TableCell Text="[p_VlrUnidProd]"/>
                      <TableCell Text="([p_VlrItemProd])"/>
                      <TableCell Text="[p_prodBrutValue]"/>
                    </TableRow>
                    <TableRow>
                      <TableCell Text="[p_prodDesc]"/>
                      <TableCell Text="[p_prodDescValue]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoIVpartI">
                  <TextObject Text="Total bruto de itens"/>
                  <TextObject Left="1" Text="[p_totBrutoItensValue]"/>
                </DataBand>
                <DataBand Name="DivisaoIVpartII">
                  <TextObject Text="Total de descontos/acréscimos sobre item"/>
                  <TextObject Left="1" Text="[p_totDescAcrItem]"/>
                </DataBand>
                <DataBand Name="DivisaoIVpartIII">
                  <TextObject Text="[p_subtotDesc]"/>
                  <TextObject Left="1" Text="[p_subtotValue]"/>
                </DataBand>
                <DataBand Name="DivisaoIVpartIV">
                  <TextObject Text="TOTAL R$"/>
                  <TextObject Left="1" Text="[p_totValue]"/>
                </DataBand>
                <DataBand Name="DivisaoVpartI">
                  <TextObject Text="[p_methodOfPayment]"/>
                  <TextObject Left="1" Text="[p_VlrMP]"/>
                </DataBand>
                <DataBand Name="DivisaoVI">
                  <TextObject Text="OBSERVAÇÕES DO FISCO [p_ObsFiscal]"/>
                </DataBand>
                <DataBand Name="DivisaoVII">
                  <TextObject Text="DADOS PARA ENTREGA [p_entregaDesc]"/>
                  <TextObject Top="1" Text="Destinatário: [p_NomeDest]"/>
                </DataBand>
                <DataBand Name="DivisaoVIII">
                  <TextObject Text="OBSERVAÇÕES DO CONTRIBUINTE [p_InfoCompl]"/>
                  <TextObject Top="1" Text="Valor aproximado dos tributos deste cupom R$ [p_totTribValue]"/>
                </DataBand>
                <DataBand Name="DivisaoIX" Visible="false">
                  <TextObject Text="[p_MsgDestConsumidor]"/>
                </DataBand>
                <DataBand Name="DivisaoRodapeInf">
                  <TextObject Text="SAT No. [p_NumSerieSAT]  [p_footerDateHour]"/>
                  <TextObject Top="1" Text="[p_chaveConsulta]"/>
                </DataBand>
                <DataBand Name="DivisaoCodBarras">
                  <BarcodeObject Text="[p_Barcode]"/>
                </DataBand>
                <DataBand Name="DivisaoQRCode">
                  <BarcodeObject Text="[p_QRCode]"/>
                </DataBand>
                <DataBand Name="DivisaoQRCodeMsg" Visible="false">
                  <TextObject Text="[p_MsgQRCode]"/>
                </DataBand>
                <PageFooterBand Name="PageFooter1">
                  <TextObject Text="Documento emitido por Beltaro Fiscal Flow"/>
                </PageFooterBand>
              </ReportPage>
            </Report>
            """;
    }
}
