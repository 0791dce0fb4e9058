/*
 * Holds the A4 portrait NF-e layout as an embedded XML string, which the constructor loads. Every
 * printed value comes from a bracketed p_ parameter. The page header band carries the receipt
 * stub, issuer block, DANFE title, barcode and access key, operation nature, protocol and
 * registrations, so all of it repeats at the top of each page. Data bands follow for the
 * recipient, delivery place, invoices, tax totals, carrier and products. The page footer repeats
 * the ISSQN and additional data on each page. Two stub containers and the continuation band start
 * hidden.
 */
namespace FastReport
{
    /// <summary>
    /// A4 portrait NF-e layout: stub (canhoto), issuer and key header repeated on each page, then
    /// recipient, delivery place, invoices, tax totals, carrier, items and additional data.
    /// </summary>
    public class DanfeNfe : Report
    {
        /// <summary>
        /// Drawn from p_Barcode2, a parameter separate from p_chaveNFe, so the barcode and the
        /// printed key are filled independently.
        /// </summary>
        public Barcode.BarcodeObject Barcode2;
        /// <summary>
        /// The receipt stub at the top of the header, 75.6 high; Container2 starts at Top 75.6,
        /// exactly where this one ends.
        /// </summary>
        public ContainerObject Container1;
        /// <summary>
        /// Issuer block with logo, trade name, legal name, address, and city/UF, CEP and phone on
        /// one row.
        /// </summary>
        public ContainerObject Container2;
        /// <summary>
        /// DANFE title, the entry/exit code from p_tipoNF after its fixed legend, and number and
        /// series. Its Top of 80 puts it at nearly the same height as Container2 at 75.6.
        /// </summary>
        public ContainerObject Container3;
        /// <summary>
        /// Barcode, access key and authenticity-check captions; its Top of 151.2 is twice the stub
        /// height of 75.6.
        /// </summary>
        public ContainerObject Container6;
        /// <summary>
        /// Operation nature and authorization protocol, starting 56.7 below Container6 (207.9 −
        /// 151.2).
        /// </summary>
        public ContainerObject Container8;
        /// <summary>
        /// Issuer IE, substitute IE and CNPJ, another 56.7 lower at 264.6, leaving 294.84 − 264.6 =
        /// 30.24 of the header for this row.
        /// </summary>
        public ContainerObject Container10;
        /// <summary>
        /// Starts hidden; when shown, it adds a recipient-name row to the stub below the signature
        /// row.
        /// </summary>
        public ContainerObject CtDestName;
        /// <summary>
        /// Starts hidden; when shown, it adds the total invoice value to the stub on the row after
        /// CtDestName.
        /// </summary>
        public ContainerObject CtVlrDoc;
        /// <summary>
        /// Recipient or sender: name, CNPJ/CPF, issue date, address, district, CEP, exit date,
        /// city, phone, UF, IE and exit time.
        /// </summary>
        public DataBand DivisaoI;
        /// <summary>
        /// Delivery place with its own title object, so the heading can be addressed apart from the
        /// data rows.
        /// </summary>
        public DataBand DivisaoII;
        /// <summary>
        /// Invoice and installment section holding Table2.
        /// </summary>
        public DataBand DivisaoIII;
        /// <summary>
        /// Tax totals on three rows: ICMS and ST bases and values with product total, then freight,
        /// insurance, discount, other costs and IPI, then approximate taxes and invoice total.
        /// </summary>
        public DataBand DivisaoIV;
        /// <summary>
        /// Carrier name, freight mode, vehicle data and document, then address data, then volume
        /// quantity, kind, brand, numbering and weights.
        /// </summary>
        public DataBand DivisaoV;
        /// <summary>
        /// Product section holding Table1.
        /// </summary>
        public DataBand DivisaoVI;
        /// <summary>
        /// Starts hidden with a fixed height of 94.5; when shown it carries the additional-data
        /// continuation from p_InfComplAdd.
        /// </summary>
        public DataBand DivisaoVII;
        /// <summary>
        /// Footer picture with no image in the layout; it shares Top 5 with lblMsgRodape.
        /// </summary>
        public PictureObject imgRodape;
        /// <summary>
        /// Caption of the authenticity row; lblSiteTitle and lblHtmlFazenda sit on the same Top 2
        /// row at Left 1 and 2.
        /// </summary>
        public TextObject lblConsultAutTitle;
        /// <summary>
        /// Receipt-date caption, 18.9 high, a quarter of the stub's 75.6.
        /// </summary>
        public TextObject lblDataRecebTitle;
        /// <summary>
        /// Fixed text pointing to the authorizing Sefaz, last on the authenticity row.
        /// </summary>
        public TextObject lblHtmlFazenda;
        /// <summary>
        /// Heading of the delivery-place band DivisaoII.
        /// </summary>
        public TextObject lblInfosLocEntrTitle;
        /// <summary>
        /// Protocol value from p_ProtAutorizacao, beside lblProtAutTitle on the same row.
        /// </summary>
        public TextObject lblInfProt;
        /// <summary>
        /// Footer text that is empty in the layout, so it prints nothing unless text is assigned.
        /// </summary>
        public TextObject lblMsgRodape;
        /// <summary>
        /// Operation-nature caption, 18.9 high, with the p_natOper value beside it at Left 1.
        /// </summary>
        public TextObject lblNatOpTitle;
        /// <summary>
        /// Protocol caption on the second row of Container8.
        /// </summary>
        public TextObject lblProtAutTitle;
        /// <summary>
        /// Stub sentence that names the issuer through p_NomeEmit, the same parameter used in the
        /// issuer block.
        /// </summary>
        public TextObject lblRecebProdTitle;
        /// <summary>
        /// Fixed text with the national NF-e portal address, in the middle of the authenticity row.
        /// </summary>
        public TextObject lblSiteTitle;
        /// <summary>
        /// Issuer logo in the header; the layout gives it no image, and it repeats on every page.
        /// </summary>
        public PictureObject logoNFe;
        /// <summary>
        /// Page 210 by 297 mm.
        /// </summary>
        public ReportPage NFe;
        /// <summary>
        /// Footer with the ISSQN block, the additional data, the print message, and the picture and
        /// message at Top 5.
        /// </summary>
        public PageFooterBand PageFooter1;
        /// <summary>
        /// Fixed header height of 294.84; Container10 starts at 264.6, so contents placed below
        /// 294.84 would fall outside the band.
        /// </summary>
        public PageHeaderBand PageHeader;
        /// <summary>
        /// Third row of Table1 with one cell for the product's additional information from
        /// p_infAdProd, under each product's data row.
        /// </summary>
        public Table.TableRow Row3;
        /// <summary>
        /// Three rows: Row1 is a single caption cell listing fifteen headings, Row2 has fifteen
        /// value cells in the same order, and Row3 holds the additional information.
        /// </summary>
        public Table.TableObject Table1;
        /// <summary>
        /// One row, Row4, with installment number, due date and value.
        /// </summary>
        public Table.TableObject Table2;
        /// <summary>
        /// Caption of the hidden recipient row in the stub.
        /// </summary>
        public TextObject TxDestName;
        /// <summary>
        /// Caption of the hidden total-value row in the stub.
        /// </summary>
        public TextObject TxValorNota;
        /// <summary>
        /// Holds the recipient's identification and signature caption, beside the receipt-date
        /// caption.
        /// </summary>
        public TextObject txtRecebNomeEmit;
        /// <summary>
        /// Recipient name from p_DestNome, the same parameter shown in DivisaoI.
        /// </summary>
        public TextObject TxVlrDestName;
        /// <summary>
        /// Total from p_VlrTotalNF, the same value printed in the tax totals of DivisaoIV.
        /// </summary>
        public TextObject TxVlrTotalNota;

        /// <summary>
        /// Loads the layout before InternalInit so that the containers, bands and objects it refers
        /// to already exist.
        /// </summary>
        public DanfeNfe()
        {
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Every bracketed name in the page is declared in Dictionary. Some parameters appear in
        /// several places, such as p_numNF and p_serie in both the stub and the title block, so one
        /// value feeds each copy.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_BairroEntr"/>
                <Parameter Name="p_Barcode2"/>
                <Parameter Name="p_BCICMSProd"/>
                <Parameter Name="p_BCISSQN"/>
                <Parameter Name="p_BCST"/>
                <Parameter Name="p_CepEmit"/>
                <Parameter Name="p_CEPEntr"/>
                <Parameter Name="p_CFOP"/>
                <Parameter Name="p_chaveNFe"/>
                <Parameter Name="p_CidadeUFEmit"/>
                <Parameter Name="p_CNPJEmit"/>
                <Parameter Name="p_CNPJEntr"/>
                <Parameter Name="p_CodProd"/>
                <Parameter Name="p_CST"/>
                <Parameter Name="p_DescProd"/>
                <Parameter Name="p_DestBairro"/>
                <Parameter Name="p_DestCEP"/>
                <Parameter Name="p_DestCNPJ"/>
                <Parameter Name="p_DestEndereco"/>
                <Parameter Name="p_DestFone"/>
                <Parameter Name="p_DestIE"/>
                <Parameter Name="p_DestMunicipio"/>
                <Parameter Name="p_DestNome"/>
                <Parameter Name="p_DestUF"/>
                <Parameter Name="p_Documento"/>
                <Parameter Name="p_DtEmi"/>
                <Parameter Name="p_DtEntSai"/>
                <Parameter Name="p_DtVenc"/>
                <Parameter Name="p_EndEmit"/>
                <Parameter Name="p_EnderEntr"/>
                <Parameter Name="p_FoneEntr"/>
                <Parameter Name="p_HrSaida"/>
                <Parameter Name="p_ICMSST"/>
                <Parameter Name="p_IEEmit"/>
                <Parameter Name="p_IEEntr"/>
                <Parameter Name="p_IESTEmit"/>
                <Parameter Name="p_IM"/>
                <Parameter Name="p_infAdProd"/>
                <Parameter Name="p_InfCompl"/>
                <Parameter Name="p_InfComplAdd"/>
                <Parameter Name="p_modFrete"/>
                <Parameter Name="p_MsgImpressao"/>
                <Parameter Name="p_MunEntr"/>
                <Parameter Name="p_natOper"/>
                <Parameter Name="p_NCM"/>
                <Parameter Name="p_nDup"/>
                <Parameter Name="p_NomeEmit"/>
                <Parameter Name="p_NomeEntr"/>
                <Parameter Name="p_NomeFant"/>
                <Parameter Name="p_NomeTransp"/>
                <Parameter Name="p_numNF"/>
                <Parameter Name="p_PercICMS"/>
                <Parameter Name="p_PercIPI"/>
                <Parameter Name="p_ProtAutorizacao"/>
                <Parameter Name="p_QtdeProd"/>
                <Parameter Name="p_serie"/>
                <Parameter Name="p_TelEmit"/>
                <Parameter Name="p_tipoNF"/>
                <Parameter Name="p_TotalISSQN"/>
                <Parameter Name="p_TranpPesoBruto"/>
                <Parameter Name="p_TranspEnder"/>
                <Parameter Name="p_TranspEsp"/>
                <Parameter Name="p_TranspIE"/>
                <Parameter Name="p_TranspMarca"/>
                <Parameter Name="p_TranspMun"/>
                <Parameter Name="p_TranspNumVol"/>
                <Parameter Name="p_TranspPesoLiq"/>
                <Parameter Name="p_TranspQtdVol"/>
                <Parameter Name="p_TranspUF"/>
                <Parameter Name="p_UFEntr"/>
                <Parameter Name="p_UnidadeProd"/>
                <Parameter Name="p_vDup"/>
                <Parameter Name="p_veicRNTC"/>
                <Parameter Name="p_veicUF"/>
                <Parameter Name="p_veiPlaca"/>
                <Parameter Name="p_VlrAproxTrib"/>
                <Parameter Name="p_VlrAproxTribProd"/>
                <Parameter Name="p_vlrBC"/>
                <Parameter Name="p_VlrDesconto"/>
                <Parameter Name="p_VlrFrete"/>
                <Parameter Name="p_vlrICMS"/>
                <Parameter Name="p_vlrICMSProd"/>
                <Parameter Name="p_VlrIPI"/>
                <Parameter Name="p_VlrISSQN"/>
                <Parameter Name="p_VlrOutro"/>
                <Parameter Name="p_VlrSeguro"/>
                <Parameter Name="p_VlrTotalIPI"/>
                <Parameter Name="p_VlrTotalNF"/>
                <Parameter Name="p_VlrTotalProd"/>
                <Parameter Name="p_VlrTotalUnidProd"/>
                <Parameter Name="p_VlrUnitario"/>
              </Dictionary>
              <ReportPage Name="NFe" PaperWidth="210" PaperHeight="297">
                <PageHeaderBand Name="PageHeader" Height="294.84">
                  <ContainerObject Name="Container1" Height="75.6">
                    <TextObject Name="lblRecebProdTitle" Height="18.9" Text="RECEBEMOS DE [p_NomeEmit] OS PRODUTOS E/OU SERVIÇOS CONSTANTES DA NOTA FISCAL ELETRÔNICA INDICADA AO LADO"/>
                    <TextObject Name="lblDataRecebTitle" Top="1" Height="18.9" Text="DATA DE RECEBIMENTO"/>
                    <TextObject Name="txtRecebNomeEmit" Top="1" Left="1" Text="IDENTIFICAÇÃO E ASSINATURA DO RECEBEDOR"/>
                    <TextObject Top="1" Left="2" Text="NF-e Nº [p_numNF] SÉRIE [p_serie]"/>
                    <ContainerObject Name="CtDestName" Top="2" Visible="false">
                      <TextObject Name="TxDestName" Text="DESTINATÁRIO:"/>
                      <TextObject Name="TxVlrDestName" Left="1" Text="[p_DestNome]"/>
                    </ContainerObject>
                    <ContainerObject Name="CtVlrDoc" Top="3" Visible="false">
                      <TextObject Name="TxValorNota" Text="VALOR TOTAL: R$"/>
                      <TextObject Name="TxVlrTotalNota" Left="1" Text="[p_VlrTotalNF]"/>
                    </ContainerObject>
                  </ContainerObject>
                  <ContainerObject Name="Container2" Top="75.6">
                    <PictureObject Name="logoNFe"/>
                    <TextObject Text="[p_NomeFant]"/>
                    <TextObject Top="1" Text="[p_NomeEmit]"/>
                    <TextObject Top="2" Text="[p_EndEmit]"/>
                    <TextObject Top="3" Text="[p_CidadeUFEmit]  [p_CepEmit]  [p_TelEmit]"/>
                  </ContainerObject>
                  <ContainerObject Name="Container3" Top="80">
                    <TextObject Text="DANFE - DOCUMENTO AUXILIAR DA NOTA FISCAL ELETRÔNICA"/>
                    <TextObject Top="1" Text="0 - ENTRADA  1 - SAÍDA  [p_tipoNF]"/>
                    <TextObject Top="2" Text="Nº [p_numNF]  SÉRIE [p_serie]"/>
                  </ContainerObject>
                  <ContainerObject Name="Container6" Top="151.2">
                    <BarcodeObject Name="Barcode2" Text="[p_Barcode2]"/>
                    <TextObject Top="1" Text="CHAVE DE ACESSO [p_chaveNFe]"/>
                    <TextObject Name="lblConsultAutTitle" Top="2" Text="Consulta de autenticidade no portal nacional da NF-e"/>
                    <TextObject Name="lblSiteTitle" Top="2" Left="1" Text="www.nfe.fazenda.gov.br/portal"/>
                    <TextObject Name="lblHtmlFazenda" Top="2" Left="2" Text="ou no site da Sefaz Autorizadora"/>
                  </ContainerObject>
                  <ContainerObject Name="Container8" Top="207.9">
                    <TextObject Name="lblNatOpTitle" Height="18.9" Text="NATUREZA DA OPERAÇÃO"/>
                    <TextObject Left="1" Text="[p_natOper]"/>
                    <TextObject Name="lblProtAutTitle" Top="1" Text="PROTOCOLO DE AUTORIZAÇÃO DE USO"/>
                    <TextObject Name="lblInfProt" Top="1" Left="1" Text="[p_ProtAutorizacao]"/>
                  </ContainerObject>
                  <ContainerObject Name="Container10" Top="264.6">
                    <TextObject Text="INSCRIÇÃO ESTADUAL [p_IEEmit]  INSC. ESTADUAL DO SUBST. TRIB. [p_IESTEmit]  CNPJ [p_CNPJEmit]"/>
                  </ContainerObject>
                </PageHeaderBand>
                <DataBand Name="DivisaoI">
                  <TextObject Text="DESTINATÁRIO / REMETENTE"/>
                  <TextObject Top="1" Text="NOME / RAZÃO SOCIAL [p_DestNome]  CNPJ / CPF [p_DestCNPJ]  DATA DA EMISSÃO [p_DtEmi]"/>
                  <TextObject Top="2" Text="ENDEREÇO [p_DestEndereco]  BAIRRO / DISTRITO [p_DestBairro]  CEP [p_DestCEP]  DATA DA SAÍDA / ENTRADA [p_DtEntSai]"/>
                  <TextObject Top="3" Text="MUNICÍPIO [p_DestMunicipio]  FONE / FAX [p_DestFone]  UF [p_DestUF]  INSCRIÇÃO ESTADUAL [p_DestIE]  HORA DA SAÍDA [p_HrSaida]"/>
                </DataBand>
                <DataBand Name="DivisaoII">
                  <TextObject Name="lblInfosLocEntrTitle" Text="INFORMAÇÕES DO LOCAL DE ENTREGA"/>
                  <TextObject Top="1" Text="NOME / RAZÃO SOCIAL [p_NomeEntr]  CNPJ / CPF [p_CNPJEntr]  INSCRIÇÃO ESTADUAL [p_IEEntr]"/>
                  <TextObject Top="2" Text="ENDEREÇO [p_EnderEntr]  BAIRRO / DISTRITO [p_BairroEntr]  CEP [p_CEPEntr]"/>
                  <TextObject Top="3" Text="MUNICÍPIO [p_MunEntr]  UF [p_UFEntr]  FONE / FAX [p_FoneEntr]"/>
                </DataBand>
                <DataBand Name="DivisaoIII">
                  <TextObject Text="FATURA / DUPLICATA"/>
                  <TableObject Name="Table2">
                    <TableRow Name="Row4">
                      <TableCell Text="Num. [p_nDup]"/>
                      <TableCell Text="Venc. [p_DtVenc]"/>
                      <TableCell Text="Valor [p_vDup]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoIV">
                  <TextObject Text="CÁLCULO DO IMPOSTO"/>
                  <TextObject Top="1" Text="BASE DE CÁLC. DO ICMS [p_vlrBC]  VALOR DO ICMS [p_vlrICMS]  BASE DE CÁLC. ICMS S.T. [p_BCST]  VALOR DO ICMS SUBST. [p_ICMSST]  V. TOTAL PRODUTOS [p_VlrTotalProd]"/>
                  <TextObject Top="2" Text="VALOR DO FRETE [p_VlrFrete]  VALOR DO SEGURO [p_VlrSeguro]  DESCONTO [p_VlrDesconto]  OUTRAS DESPESAS [p_VlrOutro]  VALOR TOTAL IPI [p_VlrTotalIPI]"/>
                  <TextObject Top="3" Text="V. APROX. DOS TRIBUTOS [p_VlrAproxTrib]  V. TOTAL DA NOTA [p_VlrTotalNF]"/>
                </DataBand>
                <DataBand Name="DivisaoV">
                  <TextObject Text="TRANSPORTADOR / VOLUMES TRANSPORTADOS"/>
                  <TextObject Top="1" Text="NOME / RAZÃO SOCIAL [p_NomeTransp]  FRETE [p_modFrete]  CÓDIGO ANTT [p_veicRNTC]  PLACA DO VEÍCULO [p_veiPlaca]  UF [p_veicUF]  CNPJ / CPF [p_Documento]"/>
                  <TextObject Top="2" Text="ENDEREÇO [p_TranspEnder]  MUNICÍPIO [p_TranspMun]  UF [p_TranspUF]  INSCRIÇÃO ESTADUAL [p_TranspIE]"/>
                  <TextObject Top="3" Text="QUANTIDADE [p_TranspQtdVol]  ESPÉCIE [p_TranspEsp]  MARCA [p_TranspMarca]  NUMERAÇÃO [p_TranspNumVol]  PESO BRUTO [p_TranpPesoBruto]  PESO LÍQUIDO [p_TranspPesoLiq]"/>
                </DataBand>
                <DataBand Name="DivisaoVI">
                  <TextObject Text="DADOS DOS PRODUTOS / SERVIÇOS"/>
                  <TableObject Name="Table1">
                    <TableRow Name="Row1">
                      <TableCell Text="CÓDIGO  DESCRIÇÃO  NCM/SH  CST  CFOP  UN  QUANT  VALOR UNIT  VALOR TOTAL  BC ICMS  VALOR ICMS  VALOR IPI  ALÍQ. ICMS  ALÍQ. IPI  V. APROX. TRIB."/>
                    </TableRow>
                    <TableRow Name="Row2">
                      <TableCell Text="[p_CodProd]"/>
                      <TableCell Text="[p_DescProd]"/>
                      <TableCell Text="[p_NCM]"/>
                      <TableCell Text="[p_CST]"/>
                      <TableCell Text="[p_CFOP]"/>
                      <TableCell Text="[p_UnidadeProd]"/>
                      <TableCell Text="[p_QtdeProd]"/>
                      <TableCell Text="[p_VlrUnitario]"/>
                      <TableCell Text="[p_VlrTotalUnidProd]"/>
                      <TableCell Text="[p_BCICMSProd]"/>
                      <TableCell Text="[p_vlrICMSProd]"/>
                      <TableCell Text="[p_VlrIPI]"/>
                      <TableCell Text="[p_PercICMS]"/>
                      <TableCell Text="[p_PercIPI]"/>
                      <TableCell Text="[p_VlrAproxTribProd]"/>
                    </TableRow>
                    <TableRow Name="Row3">
                      <TableCell Text="[p_infAdProd]"/>
                    </TableRow>
                  </TableObject>
                </DataBand>
                <DataBand Name="DivisaoVII" Height="94.5" Visible="false">
                  <TextObject Text="DADOS ADICIONAIS (CONTINUAÇÃO) [p_InfComplAdd]"/>
                </DataBand>
                <PageFooterBand Name="PageFooter1">
                  <TextObject Text="CÁLCULO DO ISSQN"/>
                  <TextObject Top="1" Text="INSCRIÇÃO MUNICIPAL [p_IM]  VALOR TOTAL DOS SERVIÇOS [p_TotalISSQN]  BASE DE CÁLCULO DO ISSQN [p_BCISSQN]  VALOR DO ISSQN [p_VlrISSQN]"/>
                  <TextObject Top="2" Text="DADOS ADICIONAIS"/>
                  <TextObject Top="3" Text="[p_InfCompl]"/>
                  <TextObject Top="4" Text="[p_MsgImpressao]"/>
                  <PictureObject Name="imgRodape" Top="5"/>
                  <TextObject Name="lblMsgRodape" Top="5" Text=""/>
                </PageFooterBand>
              </ReportPage>
            </Report>
            """;
    }
}
