/*
 * Defines an A4 landscape NF-e document (297 by 210 mm) whose layout is an embedded FastReport XML
 * string. The constructor loads it and then calls InternalInit. A page header carries the issuer,
 * note identity, barcode and access key. A single data band then lays out the receipt stub,
 * recipient, invoice and duplicates, tax totals, carrier and product table, and its data footer
 * closes with ISSQN and additional data. All values are [p_...] expressions over the declared
 * parameters, set by name from outside. Two containers in the stub start hidden and appear only if
 * their Visible flag is switched on.
 */
namespace FastReport
{
    /// <summary>
    /// A4 landscape NF-e layout: issuer and key header, then stub, recipient, invoices, tax totals,
    /// carrier and items, closed by the ISSQN and additional data footer.
    /// </summary>
    public class DanfeNfePaisagem : Report
    {
        /// <summary>
        /// Container at Top 2 in the stub, hidden in the layout. When made visible, it shows the
        /// TxtDestName caption beside the recipient name in TxtVlrDestName.
        /// </summary>
        public ContainerObject CtrDestName;
        /// <summary>
        /// Hidden container at Top 3 that pairs a total-value caption with p_VlrTotalNota. The same
        /// parameter also prints in the tax totals row whether or not this container is shown.
        /// </summary>
        public ContainerObject CtrVlDoc;
        /// <summary>
        /// Data footer nested in DivisaoI that prints after the band's content. It holds the ISSQN
        /// block (municipal registration, service total, base and value), the complementary
        /// information and the field reserved for the tax authority.
        /// </summary>
        public DataFooterBand DataFooter1;
        /// <summary>
        /// The single data band holding the whole body: the stub, recipient, invoice and
        /// duplicates, tax totals and carrier in rows Top 0 to 18, followed by the product table.
        /// </summary>
        public DataBand DivisaoI;
        /// <summary>
        /// Page header band. FastReport prints it at the top of each page, so the issuer, note
        /// number, barcode and access key repeat on every page.
        /// </summary>
        public PageHeaderBand Header;
        /// <summary>
        /// Logo in the page header. The layout gives it no image, so it stays blank until one is
        /// assigned.
        /// </summary>
        public PictureObject imgLogo;
        /// <summary>
        /// The only page: 297 mm wide and 210 mm tall.
        /// </summary>
        public ReportPage NFePaisagem;
        /// <summary>
        /// Product table. Its first row is one cell holding all fourteen column captions. Its
        /// second row has fourteen cells, each bound to one parameter, so one set of parameter
        /// values fills a single product row.
        /// </summary>
        public Table.TableObject Table1;
        /// <summary>
        /// Caption inside CtrDestName; it is shown only when the container is visible.
        /// </summary>
        public TextObject TxtDestName;
        /// <summary>
        /// Caption inside CtrVlDoc; it is shown only when the container is visible.
        /// </summary>
        public TextObject TxtValorNota;
        /// <summary>
        /// Recipient name value, one unit right of TxtDestName, bound to p_NomeDest.
        /// </summary>
        public TextObject TxtVlrDestName;
        /// <summary>
        /// Total value inside CtrVlDoc, bound to p_VlrTotalNota.
        /// </summary>
        public TextObject TxtVlrTotalNota;

        /// <summary>
        /// Each instance parses its own copy of the Layout template.
        /// </summary>
        public DanfeNfePaisagem()
        {
            // Loading comes first, so the header, band, containers and table named in Layout exist
            // before InternalInit runs.
            LoadFromString(Layout);
            // Runs against the freshly loaded layout.
            InternalInit();
        }

        /// <summary>
        /// Raw string literal whose indentation is stripped, so the XML declaration starts the
        /// text. The duplicate section has exactly four fixed slots, each with a number, due date
        /// and value. The first value is named p_VlrDup and the others p_VlrDupl2 to p_VlrDupl4, so
        /// callers must use those exact names; a fifth installment has no place in the layout. The
        /// header prints the fixed legend 0 - ENTRADA 1 - SAÍDA with p_TipoNF beside it.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_AliqIcmsProd"/>
                <Parameter Name="p_AliqIpiProd"/>
                <Parameter Name="p_BairroDest"/>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_BaseICMS"/>
                <Parameter Name="p_CalcIcmsProd"/>
                <Parameter Name="p_CalcIssqn"/>
                <Parameter Name="p_CepDest"/>
                <Parameter Name="p_CfopProd"/>
                <Parameter Name="p_Chave"/>
                <Parameter Name="p_CnpjDest"/>
                <Parameter Name="p_CnpjEmit"/>
                <Parameter Name="p_CnpjTransp"/>
                <Parameter Name="p_CodAntt"/>
                <Parameter Name="p_CodProd"/>
                <Parameter Name="p_CstProd"/>
                <Parameter Name="p_DescProd"/>
                <Parameter Name="p_DtEmis"/>
                <Parameter Name="p_DtEntrSaid"/>
                <Parameter Name="p_DtVencDupl"/>
                <Parameter Name="p_DtVencDupl2"/>
                <Parameter Name="p_DtVencDupl3"/>
                <Parameter Name="p_DtVencDupl4"/>
                <Parameter Name="p_EnderDest"/>
                <Parameter Name="p_EnderEmit"/>
                <Parameter Name="p_EnderTransp"/>
                <Parameter Name="p_EspecieTransp"/>
                <Parameter Name="p_FoneDest"/>
                <Parameter Name="p_FoneEmit"/>
                <Parameter Name="p_HoraSaida"/>
                <Parameter Name="p_IcmsST"/>
                <Parameter Name="p_IE"/>
                <Parameter Name="p_IEDest"/>
                <Parameter Name="p_IETransp"/>
                <Parameter Name="p_IETrib"/>
                <Parameter Name="p_InfoCompl"/>
                <Parameter Name="p_InscMun"/>
                <Parameter Name="p_MarcaVeic"/>
                <Parameter Name="p_MunicipioDest"/>
                <Parameter Name="p_MunTransp"/>
                <Parameter Name="p_NatOp"/>
                <Parameter Name="p_NcmProd"/>
                <Parameter Name="p_nNF"/>
                <Parameter Name="p_NomeDest"/>
                <Parameter Name="p_NomeEmit"/>
                <Parameter Name="p_NomeTransp"/>
                <Parameter Name="p_NumDupl"/>
                <Parameter Name="p_NumDupl2"/>
                <Parameter Name="p_NumDupl3"/>
                <Parameter Name="p_NumDupl4"/>
                <Parameter Name="p_NumFatura"/>
                <Parameter Name="p_NumVeic"/>
                <Parameter Name="p_OutrasDesp"/>
                <Parameter Name="p_PesoBruto"/>
                <Parameter Name="p_PesoLiq"/>
                <Parameter Name="p_PlacaVeic"/>
                <Parameter Name="p_ProtAut"/>
                <Parameter Name="p_QtdProd"/>
                <Parameter Name="p_QtdTransp"/>
                <Parameter Name="p_ReservFisco"/>
                <Parameter Name="p_SerieNF"/>
                <Parameter Name="p_TipoFrete"/>
                <Parameter Name="p_TipoNF"/>
                <Parameter Name="p_UFDest"/>
                <Parameter Name="p_UFTransp"/>
                <Parameter Name="p_UfVeiculo"/>
                <Parameter Name="p_UnProd"/>
                <Parameter Name="p_VlrAproxTrib"/>
                <Parameter Name="p_VlrDescImp"/>
                <Parameter Name="p_VlrDesconto"/>
                <Parameter Name="p_VlrDup"/>
                <Parameter Name="p_VlrDupl2"/>
                <Parameter Name="p_VlrDupl3"/>
                <Parameter Name="p_VlrDupl4"/>
                <Parameter Name="p_VlrFatura"/>
                <Parameter Name="p_VlrFrete"/>
                <Parameter Name="p_VlrICMS"/>
                <Parameter Name="p_VlrIcmsProd"/>
                <Parameter Name="p_VlrIcmsSubs"/>
                <Parameter Name="p_VlrIpiProd"/>
                <Parameter Name="p_VlrIssqn"/>
                <Parameter Name="p_VlrLiquido"/>
                <Parameter Name="p_VlrSeguro"/>
                <Parameter Name="p_VlrTotalNota"/>
                <Parameter Name="p_VlrTotIPI"/>
                <Parameter Name="p_VlrTotProd"/>
                <Parameter Name="p_VlrTotProdImp"/>
                <Parameter Name="p_VlrTotServ"/>
                <Parameter Name="p_VlrUnitProd"/>
              </Dictionary>
              <ReportPage Name="NFePaisagem" PaperWidth="297" PaperHeight="210">
                <PageHeaderBand Name="Header">
                  <PictureObject Name="imgLogo"/>
                  <TextObject Text="[p_NomeEmit]"/>
                  <TextObject Top="1" Text="[p_EnderEmit]  [p_FoneEmit]"/>
                  <TextObject Top="2" Text="DANFE - DOCUMENTO AUXILIAR DA NOTA FISCAL ELETRÔNICA  0 - ENTRADA  1 - SAÍDA  [p_TipoNF]  [p_nNF]  [p_SerieNF]"/>
                  <BarcodeObject Top="3" Text="[p_Barcode]"/>
                  <TextObject Top="4" Text="CHAVE DE ACESSO [p_Chave]"/>
                  <TextObject Top="5" Text="Consulta de autenticidade no portal nacional da NF-e www.nfe.fazenda.gov.br/portal ou no site da Sefaz Autorizadora"/>
                  <TextObject Top="6" Text="NATUREZA DA OPERAÇÃO [p_NatOp]  PROTOCOLO DE AUTORIZAÇÃO DE USO [p_ProtAut]"/>
                  <TextObject Top="7" Text="INSCRIÇÃO ESTADUAL [p_IE]  INSC. ESTADUAL DO SUBST. TRIB. [p_IETrib]  CNPJ [p_CnpjEmit]"/>
                </PageHeaderBand>
                <DataBand Name="DivisaoI">
                  <TextObject Text="RECEBEMOS DE [p_NomeEmit] OS PRODUTOS E/OU SERVIÇOS CONSTANTES DA NOTA FISCAL ELETRÔNICA INDICADA  [p_nNF]  [p_SerieNF]"/>
                  <TextObject Top="1" Text="DATA DE RECEBIMENTO  IDENTIFICAÇÃO E ASSINATURA DO RECEBEDOR"/>
                  <ContainerObject Name="CtrDestName" Top="2" Visible="false">
                    <TextObject Name="TxtDestName" Text="DESTINATÁRIO:"/>
                    <TextObject Name="TxtVlrDestName" Left="1" Text="[p_NomeDest]"/>
                  </ContainerObject>
                  <ContainerObject Name="CtrVlDoc" Top="3" Visible="false">
                    <TextObject Name="TxtValorNota" Text="VALOR TOTAL: R$"/>
                    <TextObject Name="TxtVlrTotalNota" Left="1" Text="[p_VlrTotalNota]"/>
                  </ContainerObject>
                  <TextObject Top="4" Text="DESTINATÁRIO / REMETENTE"/>
                  <TextObject Top="5" Text="NOME / RAZÃO SOCIAL [p_NomeDest]  CNPJ / CPF [p_CnpjDest]  DATA DA EMISSÃO [p_DtEmis]"/>
                  <TextObject Top="6" Text="ENDEREÇO [p_EnderDest]  BAIRRO / DISTRITO [p_BairroDest]  CEP [p_CepDest]  DATA DA SAÍDA / ENTRADA [p_DtEntrSaid]"/>
                  <TextObject Top="7" Text="MUNICÍPIO [p_MunicipioDest]  FONE / FAX [p_FoneDest]  UF [p_UFDest]  INSCRIÇÃO ESTADUAL [p_IEDest]  HORA DA SAÍDA [p_HoraSaida]"/>
                  <TextObject Top="8" Text="FATURA [p_NumFatura]  VALOR ORIGINAL [p_VlrFatura]  DESCONTO [p_VlrDesconto]  VALOR LÍQUIDO [p_VlrLiquido]"/>
                  <TextObject Top="9" Text="DUPLICATAS [p_NumDupl] [p_DtVencDupl] [p_VlrDup]  [p_NumDupl2] [p_DtVencDupl2] [p_VlrDupl2]  [p_NumDupl3] [p_DtVencDupl3] [p_VlrDupl3]  [p_NumDupl4] [p_DtVencDupl4] [p_VlrDupl4]"/>
                  <TextObject Top="10" Text="CÁLCULO DO IMPOSTO"/>
                  <TextObject Top="11" Text="BASE DE CÁLC. DO ICMS [p_BaseICMS]  VALOR DO ICMS [p_VlrICMS]  BASE DE CÁLC. ICMS S.T. [p_IcmsST]  VALOR DO ICMS SUBST. [p_VlrIcmsSubs]  V. TOTAL PRODUTOS [p_VlrTotProdImp]"/>
                  <TextObject Top="12" Text="VALOR DO FRETE [p_VlrFrete]  VALOR DO SEGURO [p_VlrSeguro]  DESCONTO [p_VlrDescImp]  OUTRAS DESPESAS [p_OutrasDesp]  VALOR TOTAL IPI [p_VlrTotIPI]"/>
                  <TextObject Top="13" Text="V. APROX. DOS TRIBUTOS [p_VlrAproxTrib]  V. TOTAL DA NOTA [p_VlrTotalNota]"/>
                  <TextObject Top="14" Text="TRANSPORTADOR / VOLUMES TRANSPORTADOS"/>
                  <TextObject Top="15" Text="NOME / RAZÃO SOCIAL [p_NomeTransp]  FRETE [p_TipoFrete]  CÓDIGO ANTT [p_CodAntt]  PLACA DO VEÍCULO [p_PlacaVeic]  UF [p_UfVeiculo]  CNPJ / CPF [p_CnpjTransp]"/>
                  <TextObject Top="16" Text="ENDEREÇO [p_EnderTransp]  MUNICÍPIO [p_MunTransp]  UF [p_UFTransp]  INSCRIÇÃO ESTADUAL [p_IETransp]"/>
                  <TextObject Top="17" Text="QUANTIDADE [p_QtdTransp]  ESPÉCIE [p_EspecieTransp]  MARCA [p_MarcaVeic]  NUMERAÇÃO [p_NumVeic]  PESO BRUTO [p_PesoBruto]  PESO LÍQUIDO [p_PesoLiq]"/>
                  <TextObject Top="18" Text="DADOS DOS PRODUTOS / SERVIÇOS"/>
                  <TableObject Name="Table1">
                    <TableRow>
                      <TableCell Text="CÓDIGO  DESCRIÇÃO  NCM/SH  CST  CFOP  UN  QUANT  VALOR UNIT  VALOR TOTAL  BC ICMS  VALOR ICMS  VALOR IPI  ALÍQ. ICMS  ALÍQ. IPI"/>
                    </TableRow>
                    <TableRow>
                      <TableCell Text="[p_CodProd]"/>
                      <TableCell Text="[p_DescProd]"/>
                      <TableCell Text="[p_NcmProd]"/>
                      <TableCell Text="[p_CstProd]"/>
                      <TableCell Text="[p_CfopProd]"/>
                      <TableCell Text="[p_UnProd]"/>
                      <TableCell Text="[p_QtdProd]"/>
                      <TableCell Text="[p_VlrUnitProd]"/>
                      <TableCell Text="[p_VlrTotProd]"/>
                      <TableCell Text="[p_CalcIcmsProd]"/>
                      <TableCell Text="[p_VlrIcmsProd]"/>
                      <TableCell Text="[p_VlrIpiProd]"/>
                      <TableCell Text="[p_AliqIcmsProd]"/>
                      <TableCell Text="[p_AliqIpiProd]"/>
                    </TableRow>
                  </TableObject>
                  <DataFooterBand Name="DataFooter1">
                    <TextObject Text="CÁLCULO DO ISSQN"/>
                    <TextObject Top="1" Text="INSCRIÇÃO MUNICIPAL [p_InscMun]  VALOR TOTAL DOS SERVIÇOS [p_VlrTotServ]  BASE DE CÁLCULO DO ISSQN [p_CalcIssqn]  VALOR DO ISSQN [p_VlrIssqn]"/>
                    <TextObject Top="2" Text="DADOS ADICIONAIS"/>
                    <TextObject Top="3" Text="INFORMAÇÕES COMPLEMENTARES [p_InfoCompl]"/>
                    <TextObject Top="4" Text="RESERVADO AO FISCO [p_ReservFisco]"/>
                  </DataFooterBand>
                </DataBand>
              </ReportPage>
            </Report>
            """;
    }
}
