/*
 * Holds the 56 mm SAT receipt layout as an embedded XML string, which the constructor loads.
 * Values come in through bracketed p_ parameters. Unlike the 80 mm layout, the issuer block is in
 * a page header band, so it repeats on every page. A summary TOTAL line also prints before the
 * item table as well as after it. Parameter names differ from the 80 mm layout for the same data
 * (p_xProd against p_DescProd, for example), so code filling one layout cannot reuse the other's
 * names.
 */
namespace FastReport
{
    /// <summary>
    /// SAT receipt (extrato do CF-e) on 56 mm paper: issuer, receipt number, consumer, items,
    /// totals and payments, observations, key, barcode and QR code.
    /// </summary>
    public class DanfeCfe56Mm : Report
    {
        /// <summary>
        /// Page 56 mm wide and 297 mm high.
        /// </summary>
        public ReportPage CFe56mm;
        /// <summary>
        /// Barcode from p_Barcode, placed after the SAT data band DivisaoXIII and before the QR
        /// code band DivisaoXIV.
        /// </summary>
        public DataBand DivisaoCodBarras;
        /// <summary>
        /// Receipt number from p_NumNF, followed by the fixed CF-e SAT title line.
        /// </summary>
        public DataBand DivisaoI;
        /// <summary>
        /// Holds only the fixed text "= TESTE ="; with no Visible attribute it shows unless code
        /// hides it.
        /// </summary>
        public DataBand DivisaoII;
        /// <summary>
        /// Consumer CPF/CNPJ and, on the row below, the consumer name.
        /// </summary>
        public DataBand DivisaoIII;
        /// <summary>
        /// Early total from p_TotalResumido, printed before the item list; DivisaoVIII repeats the
        /// total from p_VlrNF after the items.
        /// </summary>
        public DataBand DivisaoIV;
        /// <summary>
        /// Column captions matching the eight cells in the first row of Table1.
        /// </summary>
        public DataBand DivisaoV;
        /// <summary>
        /// Hosts Table1, the item rows.
        /// </summary>
        public DataBand DivisaoVI;
        /// <summary>
        /// Gross item total, item discounts or surcharges, and the subtotal line on three rows.
        /// </summary>
        public DataBand DivisaoVII;
        /// <summary>
        /// Final total on the first row, then the payment method and its amount side by side on the
        /// second.
        /// </summary>
        public DataBand DivisaoVIII;
        /// <summary>
        /// Starts hidden and is declared last in the layout, after DivisaoXV, not between
        /// DivisaoVIII and DivisaoX, so when shown the consumer message comes at the end.
        /// </summary>
        public DataBand DivisaoIX;
        /// <summary>
        /// Tax-authority observations from p_ObsFiscal.
        /// </summary>
        public DataBand DivisaoX;
        /// <summary>
        /// Delivery address from p_EnderecoEntrega and the recipient from p_Destinatario.
        /// </summary>
        public DataBand DivisaoXI;
        /// <summary>
        /// Taxpayer observations plus the receipt-level tax value p_TotTrib; the per-item tax goes
        /// through the separate p_vTotTrib in Table1.
        /// </summary>
        public DataBand DivisaoXII;
        /// <summary>
        /// SAT serial number, emission date and time, and the access key on three separate rows.
        /// </summary>
        public DataBand DivisaoXIII;
        /// <summary>
        /// QR code from p_QRCode.
        /// </summary>
        public DataBand DivisaoXIV;
        /// <summary>
        /// Text from p_NomeAppMobileUF printed just under the QR code.
        /// </summary>
        public DataBand DivisaoXV;
        /// <summary>
        /// Subtotal caption; it shares Top 2 with lblVlrSubtot at Left 1, so caption and value
        /// print on one line.
        /// </summary>
        public TextObject lblDescSubtot;
        /// <summary>
        /// Subtotal value from p_VlrSubtot, the right half of the subtotal line.
        /// </summary>
        public TextObject lblVlrSubtot;
        /// <summary>
        /// Logo in the page header, so it repeats on each page; the layout gives it no image.
        /// </summary>
        public PictureObject logoCabecalho;
        /// <summary>
        /// Fixed line of issuing text at the foot of each page.
        /// </summary>
        public PageFooterBand PageFooter1;
        /// <summary>
        /// Page header with logo, trade name, legal name, address and issuer data from p_InfosEmit,
        /// printed at the top of every page.
        /// </summary>
        public PageHeaderBand PageHeader;
        /// <summary>
        /// Same two-row shape as the 80 mm table: eight item cells, then a discount caption and
        /// value.
        /// </summary>
        public Table.TableObject Table1;

        /// <summary>
        /// Loads the layout first so that InternalInit finds the bands and objects it names.
        /// </summary>
        public DanfeCfe56Mm()
        {
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Every bracketed name used in the bands is declared in Dictionary; a new printed value
        /// needs its parameter added here too.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_Chave"/>
                <Parameter Name="p_CPFConsumidor"/>
                <Parameter Name="p_cProd"/>
                <Parameter Name="p_DateHourEmit"/>
                <Parameter Name="p_Descricao"/>
                <Parameter Name="p_DescSubtot"/>
                <Parameter Name="p_Destinatario"/>
                <Parameter Name="p_Endereco"/>
                <Parameter Name="p_EnderecoEntrega"/>
                <Parameter Name="p_InfoComplementar"/>
                <Parameter Name="p_InfosEmit"/>
                <Parameter Name="p_MsgDestConsumidor"/>
                <Parameter Name="p_NomeAppMobileUF"/>
                <Parameter Name="p_NomeConsumidor"/>
                <Parameter Name="p_NumItem"/>
                <Parameter Name="p_NumNF"/>
                <Parameter Name="p_NumSerieSAT"/>
                <Parameter Name="p_ObsFiscal"/>
                <Parameter Name="p_QRCode"/>
                <Parameter Name="p_qTrib"/>
                <Parameter Name="p_TotalResumido"/>
                <Parameter Name="p_TotDescAcrItem"/>
                <Parameter Name="p_TotTrib"/>
                <Parameter Name="p_tPag"/>
                <Parameter Name="p_uTrib"/>
                <Parameter Name="p_VlrNF"/>
                <Parameter Name="p_VlrSubtot"/>
                <Parameter Name="p_vPag"/>
                <Parameter Name="p_vTotal"/>
                <Parameter Name="p_vTotBrutItens"/>
                <Parameter Name="p_vTotTrib"/>
                <Parameter Name="p_vUnit"/>
                <Parameter Name="p_vValor"/>
                <Parameter Name="p_xFant"/>
                <Parameter Name="p_xNome"/>
                <Parameter Name="p_xProd"/>
              </Dictionary>
              <ReportPage Name="CFe56mm" PaperWidth="56" PaperHeight="297">
                <PageHeaderBand Name="PageHeader">
                  <PictureObject Name="logoCabecalho"/>
                  <TextObject Text="[p_xFant]"/>
                  <TextObject Top="1" Text="[p_xNome]"/>
                  <TextObject Top="2" Text="[p_Endereco]"/>
                  <TextObject Top="3" Text="[p_InfosEmit]"/>
                </PageHeaderBand>
                <DataBand Name="DivisaoI">
                  <TextObject Text="[p_NumNF]"/>
                  <TextObject Top="1" Text="CUPOM FISCAL ELETRÔNICO - SAT"/>
                </DataBand>
                <DataBand Name="DivisaoII">
                  <TextObject Text="= TESTE ="/>
                </DataBand>
                <DataBand Name="DivisaoIII">
                  <TextObject Text="CPF/CNPJ do Consumidor: [p_CPFConsumidor]"/>
                  <TextObject Top="1" Text="Razão Social/Nome: [p_NomeConsumidor]"/>
                </DataBand>
                <DataBand Name="DivisaoIV">
                  <TextObject Text="TOTAL R$ [p_TotalResumido]"/>
                </DataBand>
                <DataBand Name="DivisaoV">
                  <TextObject Text="# | COD | DESC | QTD | UN | VL UN R$ | (VL TR R$)* | VL ITEM R$"/>
                </DataBand>
                <DataBand Name="DivisaoVI">
                  <TableObject Name="Table1">
                    <TableRow>
                      <TableCell Text="[p_NumItem]"/>
                      <TableCell Text="[p_cProd]"/>
                      <TableCell Text="[p_xProd]"/>
                      <TableCell Text="[p_qTrib]"/>
                      <TableCell Text="[p_uTrib]"/>
                      <TableCell Text="[p_vUnit]"/>
                      <TableCell Text="([p_vTotTrib])"/>
                      <TableCell Text="[p_vTotal]"/>
                    </TableRow>
                    <TableRow>
                      <TableCell Text="[p_Descricao]"/>
                      <TableCell Text="[p_vValor]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoVII">
                  <TextObject Text="Total bruto de itens [p_vTotBrutItens]"/>
                  <TextObject Top="1" Text="Total de descontos/acréscimos sobre item [p_TotDescAcrItem]"/>
                  <TextObject Name="lblDescSubtot" Top="2" Text="[p_DescSubtot]"/>
                  <TextObject Name="lblVlrSubtot" Top="2" Left="1" Text="[p_VlrSubtot]"/>
                </DataBand>
                <DataBand Name="DivisaoVIII">
                  <TextObject Text="TOTAL R$ [p_VlrNF]"/>
                  <TextObject Top="1" Text="[p_tPag]"/>
                  <TextObject Top="1" Left="1" Text="[p_vPag]"/>
                </DataBand>
                <DataBand Name="DivisaoX">
                  <TextObject Text="OBSERVAÇÕES DO FISCO [p_ObsFiscal]"/>
                </DataBand>
                <DataBand Name="DivisaoXI">
                  <TextObject Text="DADOS PARA ENTREGA [p_EnderecoEntrega]"/>
                  <TextObject Top="1" Text="Destinatário: [p_Destinatario]"/>
                </DataBand>
                <DataBand Name="DivisaoXII">
                  <TextObject Text="OBSERVAÇÕES DO CONTRIBUINTE [p_InfoComplementar]"/>
                  <TextObject Top="1" Text="Valor aproximado dos tributos deste cupom R$ [p_TotTrib]"/>
                </DataBand>
                <DataBand Name="DivisaoXIII">
                  <TextObject Text="SAT No. [p_NumSerieSAT]"/>
                  <TextObject Top="1" Text="[p_DateHourEmit]"/>
                  <TextObject Top="2" Text="[p_Chave]"/>
                </DataBand>
                <DataBand Name="DivisaoCodBarras">
                  <BarcodeObject Text="[p_Barcode]"/>
                </DataBand>
                <DataBand Name="DivisaoXIV">
                  <BarcodeObject Text="[p_QRCode]"/>
                </DataBand>
                <DataBand Name="DivisaoXV">
                  <TextObject Text="[p_NomeAppMobileUF]"/>
                </DataBand>
                <DataBand Name="DivisaoIX" Visible="false">
                  <TextObject Text="[p_MsgDestConsumidor]"/>
                </DataBand>
                <PageFooterBand Name="PageFooter1">
                  <TextObject Text="Documento emitido por Beltaro Fiscal Flow"/>
                </PageFooterBand>
              </ReportPage>
            </Report>
            """;
    }
}
