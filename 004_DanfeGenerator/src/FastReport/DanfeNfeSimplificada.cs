/*
 * Defines a FastReport report for the simplified NF-e (DANFE simplificado), with its whole layout
 * kept in the Layout string. The constructor loads that XML into the report and then calls
 * InternalInit. The public fields name bands and objects of that layout. Every printed value
 * reaches the layout only through the p_ parameters declared in its Dictionary, and nothing in
 * this class assigns them.
 */
namespace FastReport
{
    /// <summary>
    /// Simplified NF-e layout (DANFE simplificado): barcode and key, issuer, note, recipient, items,
    /// totals and invoices.
    /// </summary>
    public class DanfeNfeSimplificada : Report
    {
        /// <summary>
        /// Bands named after the layout's divisions: DivisaoI holds the title and barcode,
        /// DivisaoII the access key, DivisaoIII the emission type, DivisaoIV the issuer, DivisaoV
        /// the note type, number and date, DivisaoVI the recipient, DivisaoIX the totals and
        /// DivisaoX the invoice line.
        /// </summary>
        public DataBand DivisaoI;
        public DataBand DivisaoII;
        public DataBand DivisaoIII;
        public DataBand DivisaoIV;
        public DataBand DivisaoV;
        public DataBand DivisaoVI;
        public DataBand DivisaoIX;
        public DataBand DivisaoX;
        /// <summary>
        /// Caption and amount of the total. In Layout both sit at Top 1, and lblVlrNF is shifted by
        /// Left 1 so the amount prints beside its caption on the same line.
        /// </summary>
        public TextObject lblVlrNF;
        public TextObject lblVlrTotalTitle;
        public ReportPage NFeSimplificada;
        public PageFooterBand PageFooter;
        /// <summary>
        /// Item table of DivisaoVII: one row of nine cells, in the same order as the header text
        /// above it, from p_IndexProd to p_vTotal.
        /// </summary>
        public Table.TableObject Table1;

        public DanfeNfeSimplificada()
        {
            // The layout is loaded first, so InternalInit runs on a report that already holds the
            // page, bands and parameters of Layout.
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Raw string literal with the FastReport XML. Text in square brackets, such as [p_Chave],
        /// is an expression evaluated when the report is prepared, and here it is always a single
        /// parameter. A new printed field needs both a Parameter entry and a bracketed reference.
        /// The page is 100 by 150 in FastReport's millimetre units, and objects inside a band are
        /// stacked by Top values from 0 to 3.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_CFOP"/>
                <Parameter Name="p_Chave"/>
                <Parameter Name="p_CidadeUFEmit"/>
                <Parameter Name="p_CNPJIEDest"/>
                <Parameter Name="p_CNPJIEEmit"/>
                <Parameter Name="p_cProd"/>
                <Parameter Name="p_CST"/>
                <Parameter Name="p_DtEmi"/>
                <Parameter Name="p_DtVenc"/>
                <Parameter Name="p_EnderecoDest"/>
                <Parameter Name="p_EnderecoEmit"/>
                <Parameter Name="p_IndexProd"/>
                <Parameter Name="p_InfoComplementar"/>
                <Parameter Name="p_nDup"/>
                <Parameter Name="p_NomeDest"/>
                <Parameter Name="p_NomeEmit"/>
                <Parameter Name="p_NotaSerie"/>
                <Parameter Name="p_QtdTotalItens"/>
                <Parameter Name="p_qTrib"/>
                <Parameter Name="p_TipoEmis"/>
                <Parameter Name="p_TipoNF"/>
                <Parameter Name="p_uTrib"/>
                <Parameter Name="p_vDup"/>
                <Parameter Name="p_vNF"/>
                <Parameter Name="p_vTotal"/>
                <Parameter Name="p_vUnit"/>
                <Parameter Name="p_xProd"/>
              </Dictionary>
              <ReportPage Name="NFeSimplificada" PaperWidth="100" PaperHeight="150">
                <DataBand Name="DivisaoI">
                  <TextObject Text="DANFE SIMPLIFICADO"/>
                  <BarcodeObject Top="1" Text="[p_Barcode]"/>
                </DataBand>
                <DataBand Name="DivisaoII">
                  <TextObject Text="CHAVE DE ACESSO [p_Chave]"/>
                </DataBand>
                <DataBand Name="DivisaoIII">
                  <TextObject Text="[p_TipoEmis]"/>
                </DataBand>
                <DataBand Name="DivisaoIV">
                  <TextObject Text="EMITENTE [p_NomeEmit]"/>
                  <TextObject Top="1" Text="[p_EnderecoEmit]"/>
                  <TextObject Top="2" Text="[p_CidadeUFEmit]"/>
                  <TextObject Top="3" Text="[p_CNPJIEEmit]"/>
                </DataBand>
                <DataBand Name="DivisaoV">
                  <TextObject Text="[p_TipoNF]  [p_NotaSerie]  EMISSÃO [p_DtEmi]"/>
                </DataBand>
                <DataBand Name="DivisaoVI">
                  <TextObject Text="DESTINATÁRIO [p_NomeDest]"/>
                  <TextObject Top="1" Text="[p_EnderecoDest]"/>
                  <TextObject Top="2" Text="[p_CNPJIEDest]"/>
                </DataBand>
                <DataBand Name="DivisaoVII">
                  <TextObject Text="ITEM  CÓDIGO  DESCRIÇÃO  CFOP  CST  QUANT  UN  V. UNIT  V. TOTAL"/>
                  <TableObject Name="Table1">
                    <TableRow>
                      <TableCell Text="[p_IndexProd]"/>
                      <TableCell Text="[p_cProd]"/>
                      <TableCell Text="[p_xProd]"/>
                      <TableCell Text="[p_CFOP]"/>
                      <TableCell Text="[p_CST]"/>
                      <TableCell Text="[p_qTrib]"/>
                      <TableCell Text="[p_uTrib]"/>
                      <TableCell Text="[p_vUnit]"/>
                      <TableCell Text="[p_vTotal]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoIX">
                  <TextObject Text="QTD. TOTAL DE ITENS [p_QtdTotalItens]"/>
                  <TextObject Name="lblVlrTotalTitle" Top="1" Text="VALOR TOTAL R$"/>
                  <TextObject Name="lblVlrNF" Top="1" Left="1" Text="[p_vNF]"/>
                </DataBand>
                <DataBand Name="DivisaoX">
                  <TextObject Text="DUPLICATA [p_nDup]  VENCIMENTO [p_DtVenc]  VALOR [p_vDup]"/>
                </DataBand>
                <PageFooterBand Name="PageFooter">
                  <TextObject Text="INFORMAÇÕES COMPLEMENTARES [p_InfoComplementar]"/>
                </PageFooterBand>
              </ReportPage>
            </Report>
            """;
    }
}
