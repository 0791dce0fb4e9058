/*
 * Defines a 100 by 150 mm label version of the NF-e auxiliary document, with its whole layout held
 * as an embedded FastReport XML string. The constructor loads that string and then calls
 * InternalInit. Every printed value comes from a [p_...] expression in a text or barcode object,
 * so callers supply all data by setting the declared parameters by name. Five data bands stack the
 * note header, the issuer, the recipient, the transport data and the complementary information.
 */
namespace FastReport
{
    /// <summary>
    /// NF-e label layout (etiqueta): the note and its key, issuer, recipient, transport and
    /// additional data, without items.
    /// </summary>
    public class DanfeNfeEtiqueta : Report
    {
        /// <summary>
        /// Same name as the first band in the layout, which holds the logo, the title, the type,
        /// number, series and date line, the total value, the operation nature, the barcode, the
        /// access key and the protocol.
        /// </summary>
        public DataBand DivisaoI;
        /// <summary>
        /// Issuer band: name, CNPJ/CPF and IE on one row, then the full address on the next row.
        /// </summary>
        public DataBand DivisaoII;
        /// <summary>
        /// Recipient band. Its IE caption and value are separate objects at Top 0.5, between the
        /// name row and the address row.
        /// </summary>
        public DataBand DivisaoIII;
        /// <summary>
        /// Transport band with one row: freight type, volumes, kind, gross weight and net weight.
        /// </summary>
        public DataBand DivisaoIV;
        /// <summary>
        /// Last band, holding only the complementary information.
        /// </summary>
        public DataBand DivisaoV;
        /// <summary>
        /// Logo at the top of DivisaoI. The layout gives it no image, so it stays blank until one
        /// is assigned.
        /// </summary>
        public PictureObject imgLogo;
        /// <summary>
        /// Value half of the recipient IE pair, one unit to the right of its caption.
        /// </summary>
        public TextObject lblIEDest;
        public TextObject lblIEDestTitle;
        /// <summary>
        /// Caption for the total value; it shares row Top 2 with lblVlrTotNF.
        /// </summary>
        public TextObject lblVlrNFTitle;
        public TextObject lblVlrTotNF;
        /// <summary>
        /// The only page, 100 mm wide and 150 mm tall.
        /// </summary>
        public ReportPage NFeEtiqueta;

        public DanfeNfeEtiqueta()
        {
            // Loads first, so the page, bands and objects named in Layout exist in the report
            // before InternalInit runs.
            LoadFromString(Layout);
            InternalInit();
        }

        /// <summary>
        /// Raw string literal: the closing quotes' indentation is stripped from every line, so the
        /// XML declaration starts the text, as XML requires. The parameters are declared with no
        /// type or default value.
        /// </summary>
        private const string Layout = """
            <?xml version="1.0" encoding="utf-8"?>
            <Report>
              <Dictionary>
                <Parameter Name="p_BairroDest"/>
                <Parameter Name="p_BairroEmit"/>
                <Parameter Name="p_Barcode"/>
                <Parameter Name="p_CepDest"/>
                <Parameter Name="p_CepEmit"/>
                <Parameter Name="p_ChaveAcesso"/>
                <Parameter Name="p_CidadeDest"/>
                <Parameter Name="p_CidadeEmit"/>
                <Parameter Name="p_CnpjDest"/>
                <Parameter Name="p_CnpjEmit"/>
                <Parameter Name="p_DataEmissao"/>
                <Parameter Name="p_EnderDest"/>
                <Parameter Name="p_EnderEmit"/>
                <Parameter Name="p_Especie"/>
                <Parameter Name="p_IEDest"/>
                <Parameter Name="p_IEEmit"/>
                <Parameter Name="p_InfoCompl"/>
                <Parameter Name="p_NatOp"/>
                <Parameter Name="p_NomeDest"/>
                <Parameter Name="p_NomeEmit"/>
                <Parameter Name="p_NumNota"/>
                <Parameter Name="p_PesoBruto"/>
                <Parameter Name="p_PesoLiq"/>
                <Parameter Name="p_ProtAut"/>
                <Parameter Name="p_QntVol"/>
                <Parameter Name="p_Serie"/>
                <Parameter Name="p_TipoFrete"/>
                <Parameter Name="p_TipoNF"/>
                <Parameter Name="p_UFDest"/>
                <Parameter Name="p_UFEmit"/>
                <Parameter Name="p_VlrTotalNota"/>
              </Dictionary>
              <ReportPage Name="NFeEtiqueta" PaperWidth="100" PaperHeight="150">
                <DataBand Name="DivisaoI">
                  <PictureObject Name="imgLogo"/>
                  <TextObject Text="DANFE SIMPLIFICADO - ETIQUETA"/>
                  <TextObject Top="1" Text="[p_TipoNF]  Nº [p_NumNota]  SÉRIE [p_Serie]  EMISSÃO [p_DataEmissao]"/>
                  <TextObject Name="lblVlrNFTitle" Top="2" Text="VALOR TOTAL R$"/>
                  <TextObject Name="lblVlrTotNF" Top="2" Left="1" Text="[p_VlrTotalNota]"/>
                  <TextObject Top="3" Text="NATUREZA DA OPERAÇÃO [p_NatOp]"/>
                  <BarcodeObject Top="4" Text="[p_Barcode]"/>
                  <TextObject Top="5" Text="CHAVE DE ACESSO [p_ChaveAcesso]"/>
                  <TextObject Top="6" Text="PROTOCOLO DE AUTORIZAÇÃO [p_ProtAut]"/>
                </DataBand>
                <DataBand Name="DivisaoII">
                  <TextObject Text="EMITENTE [p_NomeEmit]  CNPJ/CPF [p_CnpjEmit]  IE [p_IEEmit]"/>
                  <TextObject Top="1" Text="[p_EnderEmit]  [p_BairroEmit]  [p_CepEmit]  [p_CidadeEmit] - [p_UFEmit]"/>
                </DataBand>
                <DataBand Name="DivisaoIII">
                  <TextObject Text="DESTINATÁRIO [p_NomeDest]  CNPJ/CPF [p_CnpjDest]"/>
                  <TextObject Name="lblIEDestTitle" Top="0.5" Text="IE"/>
                  <TextObject Name="lblIEDest" Top="0.5" Left="1" Text="[p_IEDest]"/>
                  <TextObject Top="1" Text="[p_EnderDest]  [p_BairroDest]  [p_CepDest]  [p_CidadeDest] - [p_UFDest]"/>
                </DataBand>
                <DataBand Name="DivisaoIV">
                  <TextObject Text="FRETE [p_TipoFrete]  VOLUMES [p_QntVol]  ESPÉCIE [p_Especie]  PESO BRUTO [p_PesoBruto]  PESO LÍQUIDO [p_PesoLiq]"/>
                </DataBand>
                <DataBand Name="DivisaoV">
                  <TextObject Text="INFORMAÇÕES COMPLEMENTARES [p_InfoCompl]"/>
                </DataBand>
              </ReportPage>
            </Report>
            """;
    }
}
