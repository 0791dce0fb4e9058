/*
 * Defines an 80 mm wide, 297 mm tall receipt-style NF-e layout, held as an embedded FastReport XML
 * string. The constructor loads that string before calling InternalInit. Every value is a [p_...]
 * expression over the dictionary's parameters, so callers supply all data by parameter name. The
 * item table is a single row of parameters, not a bound data source. Bands run from the issuer
 * title through the items, totals, payment, lookup key, consumer, note identity, protocol, barcode
 * and tax text.
 */
namespace FastReport
{
    /// <summary>
    /// NF-e label layout in the consumer receipt form: issuer, items, totals, payments, key and
    /// lookup address, consumer, note and authorisation.
    /// </summary>
    public class DanfeNfeEtiquetaSc : Report
    {
        /// <summary>
        /// Child band nested in DivisaoVII that holds the change (troco) caption and value. A
        /// FastReport child band prints directly after its parent, so change always follows the
        /// payment lines.
        /// </summary>
        public ChildBand Child;
        /// <summary>
        /// Discount band. It comes after DivisaoXVI in the layout. Its caption and value both have
        /// Height 11.34, so the two line up.
        /// </summary>
        public DataBand DivisaoIII;
        /// <summary>
        /// Band for other charges added to the total, as a caption and value pair.
        /// </summary>
        public DataBand DivisaoIV;
        /// <summary>
        /// Band for the freight value.
        /// </summary>
        public DataBand DivisaoV;
        /// <summary>
        /// Band for the amount to pay, taken from p_vNF rather than from the subtotal.
        /// </summary>
        public DataBand DivisaoVI;
        /// <summary>
        /// Payment band. Captions sit on the first row, and one payment type with its paid amount
        /// sits on the second row, so only one payment pair has a place.
        /// </summary>
        public DataBand DivisaoVII;
        /// <summary>
        /// Lookup block on three rows: a fixed caption, the authorisation URL and the access key.
        /// </summary>
        public DataBand DivisaoIX;
        /// <summary>
        /// Consumer line; all consumer data arrives as one preformatted p_infoConsumidor string.
        /// </summary>
        public DataBand DivisaoX;
        /// <summary>
        /// Note number, series and emission date-time on a single line.
        /// </summary>
        public DataBand DivisaoXI;
        /// <summary>
        /// Authorisation protocol on the first row and the receipt date-time on the second.
        /// </summary>
        public DataBand DivisaoXII;
        /// <summary>
        /// Note type and copy type, joined by a dash.
        /// </summary>
        public DataBand DivisaoXIII;
        /// <summary>
        /// Band holding only the barcode drawn from p_Barcode.
        /// </summary>
        public DataBand DivisaoXIV;
        /// <summary>
        /// Last band: the tax information text, with the complementary information on the row
        /// below.
        /// </summary>
        public DataBand DivisaoXV;
        /// <summary>
        /// Subtotal band. In the layout it sits directly after the items band and before
        /// DivisaoIII, so its place follows the XML order, not the numeral order.
        /// </summary>
        public DataBand DivisaoXVI;
        /// <summary>
        /// Discount caption, paired with lblVlrDesconto.
        /// </summary>
        public TextObject lblDescontoTitle;
        /// <summary>
        /// Tax text inside DivisaoXV; its entire content is p_infoTributos.
        /// </summary>
        public TextObject lblInfoTributos;
        /// <summary>
        /// Discount value, one unit to the right of its caption and at the same height.
        /// </summary>
        public TextObject lblVlrDesconto;
        /// <summary>
        /// The only page: 80 mm wide and 297 mm tall.
        /// </summary>
        public ReportPage NFeEtiqueSC;
        /// <summary>
        /// Title band, printed once at the start: issuer name, CNPJ and IE, address and document
        /// title.
        /// </summary>
        public ReportTitleBand ReportTitle;
        /// <summary>
        /// Item table with one row of six cells, each bound to a single parameter, so one set of
        /// parameter values fills exactly one item row. Column captions are a separate text object
        /// above it.
        /// </summary>
        public Table.TableObject Table1;

        public DanfeNfeEtiquetaSc()
        {
            // Loads first, so every object named in Layout exists before InternalInit runs.
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Raw string literal whose indentation is stripped, so the XML declaration begins the
        /// text. The items band in this layout is named DivisaoII.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_chave"/>
                <Parameter Name="p_cProd"/>
                <Parameter Name="p_Desconto"/>
                <Parameter Name="p_dhEmi"/>
                <Parameter Name="p_dhRecbto"/>
                <Parameter Name="p_emitCNPJ"/>
                <Parameter Name="p_emitEndereco"/>
                <Parameter Name="p_emitIE"/>
                <Parameter Name="p_emitNome"/>
                <Parameter Name="p_infAdicInfCpl"/>
                <Parameter Name="p_infoConsumidor"/>
                <Parameter Name="p_infoTributos"/>
                <Parameter Name="p_nNF"/>
                <Parameter Name="p_nProtAut"/>
                <Parameter Name="p_nSerie"/>
                <Parameter Name="p_qTrib"/>
                <Parameter Name="p_tipoViaDocumento"/>
                <Parameter Name="p_tPag"/>
                <Parameter Name="p_tpNF"/>
                <Parameter Name="p_Troco"/>
                <Parameter Name="p_urlAutorizacao"/>
                <Parameter Name="p_uTrib"/>
                <Parameter Name="p_vlrFrete"/>
                <Parameter Name="p_vlrOutros"/>
                <Parameter Name="p_vlrSubtotal"/>
                <Parameter Name="p_vlrTotal"/>
                <Parameter Name="p_vlrUnit"/>
                <Parameter Name="p_vNF"/>
                <Parameter Name="p_vPag"/>
                <Parameter Name="p_xProd"/>
              </Dictionary>
              <ReportPage Name="NFeEtiqueSC" PaperWidth="80" PaperHeight="297">
                <ReportTitleBand Name="ReportTitle">
                  <TextObject Text="[p_emitNome]"/>
                  <TextObject Top="1" Text="CNPJ: [p_emitCNPJ]  IE: [p_emitIE]"/>
                  <TextObject Top="2" Text="[p_emitEndereco]"/>
                  <TextObject Top="3" Text="Documento Auxiliar da Nota Fiscal Eletrônica"/>
                </ReportTitleBand>
                <DataBand Name="DivisaoII">
                  <TextObject Text="Código  Descrição  Qtd  UN  Vl Unit  Vl Total"/>
                  <TableObject Name="Table1">
                    <TableRow>
                      <TableCell Text="[p_cProd]"/>
                      <TableCell Text="[p_xProd]"/>
                      <TableCell Text="[p_qTrib]"/>
                      <TableCell Text="[p_uTrib]"/>
                      <TableCell Text="[p_vlrUnit]"/>
                      <TableCell Text="[p_vlrTotal]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoXVI">
                  <TextObject Text="Valor total R$"/>
                  <TextObject Left="1" Text="[p_vlrSubtotal]"/>
                </DataBand>
                <DataBand Name="DivisaoIII">
                  <TextObject Name="lblDescontoTitle" Height="11.34" Text="Desconto R$"/>
                  <TextObject Name="lblVlrDesconto" Left="1" Height="11.34" Text="[p_Desconto]"/>
                </DataBand>
                <DataBand Name="DivisaoIV">
                  <TextObject Text="Valor outros (+) R$"/>
                  <TextObject Left="1" Text="[p_vlrOutros]"/>
                </DataBand>
                <DataBand Name="DivisaoV">
                  <TextObject Text="Frete R$"/>
                  <TextObject Left="1" Text="[p_vlrFrete]"/>
                </DataBand>
                <DataBand Name="DivisaoVI">
                  <TextObject Text="Valor a pagar R$"/>
                  <TextObject Left="1" Text="[p_vNF]"/>
                </DataBand>
                <DataBand Name="DivisaoVII">
                  <TextObject Text="FORMA DE PAGAMENTO"/>
                  <TextObject Left="1" Text="VALOR PAGO"/>
                  <TextObject Top="1" Text="[p_tPag]"/>
                  <TextObject Top="1" Left="1" Text="[p_vPag]"/>
                  <ChildBand Name="Child">
                    <TextObject Text="Troco R$"/>
                    <TextObject Left="1" Text="[p_Troco]"/>
                  </ChildBand>
                </DataBand>
                <DataBand Name="DivisaoIX">
                  <TextObject Text="Consulte pela chave de acesso em"/>
                  <TextObject Top="1" Text="[p_urlAutorizacao]"/>
                  <TextObject Top="2" Text="[p_chave]"/>
                </DataBand>
                <DataBand Name="DivisaoX">
                  <TextObject Text="CONSUMIDOR [p_infoConsumidor]"/>
                </DataBand>
                <DataBand Name="DivisaoXI">
                  <TextObject Text="NF-e nº [p_nNF] Série [p_nSerie] [p_dhEmi]"/>
                </DataBand>
                <DataBand Name="DivisaoXII">
                  <TextObject Text="Protocolo de autorização: [p_nProtAut]"/>
                  <TextObject Top="1" Text="Data de autorização: [p_dhRecbto]"/>
                </DataBand>
                <DataBand Name="DivisaoXIII">
                  <TextObject Text="[p_tpNF] - [p_tipoViaDocumento]"/>
                </DataBand>
                <DataBand Name="DivisaoXIV">
                  <BarcodeObject Text="[p_Barcode]"/>
                </DataBand>
                <DataBand Name="DivisaoXV">
                  <TextObject Name="lblInfoTributos" Text="[p_infoTributos]"/>
                  <TextObject Top="1" Text="[p_infAdicInfCpl]"/>
                </DataBand>
              </ReportPage>
            </Report>
            """;
    }
}
