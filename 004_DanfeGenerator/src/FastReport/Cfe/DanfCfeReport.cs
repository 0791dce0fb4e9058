/*
 * Fills a FastReport template for an electronic SAT fiscal coupon (CF-e) from a DanfeDataSet and
 * the DadosDanfe options. The constructor stores its inputs, sets the default thread culture and
 * subscribes one handler per report band. At each page start the Parameter fields are looked up by
 * name, and the band handlers then read them. Each BeforePrint handler copies values from the
 * first row of the dataset tables into those parameters, or hides its band when the data is
 * missing or zero. Table1 is built by hand, one row per product. The Resumido format leaves out
 * the item list and one other band.
 */
using System;
using System.Globalization;
using System.Linq;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport.Data;

// ReSharper disable once CheckNamespace
namespace DanfeGenerator.FastReport.Cfe;

public class DanfCfeReport : global::FastReport.DanfeCfe
{
    /// <summary>
    /// Display options: barcode hiding, per-item value rows, footer, consumer message, QR code URL
    /// and the logo.
    /// </summary>
    private readonly DadosDanfe _dadosDanfe;
    private readonly DanfeDataSet _danfeDataSet;
    /// <summary>
    /// Chooses between the summarised layout (Resumido) and the detailed one.
    /// </summary>
    private readonly Models.Formato _formato;

    #region Parameters

    /// <summary>
    /// These stay null until InitializeParameters runs at page start, so no handler can run before
    /// that.
    /// </summary>
    private Parameter _p_Barcode;
    private Parameter _p_chaveConsulta;
    private Parameter _p_CodProd;
    private Parameter _p_DescProd;
    private Parameter _p_emitCNPJ;
    private Parameter _p_EmitEndereco;
    private Parameter _p_EmitFantasia;
    private Parameter _p_EmitIE;
    private Parameter _p_EmitIM;
    private Parameter _p_EmitNome;
    private Parameter _p_entregaDesc;
    private Parameter _p_footerDateHour;
    private Parameter _p_idConsumidor;
    private Parameter _p_InfoCompl;
    private Parameter _p_methodOfPayment;
    private Parameter _p_MsgDestConsumidor;
    private Parameter _p_MsgQRCode;
    private Parameter _p_NomeConsumidor;
    private Parameter _p_NomeDest;
    private Parameter _p_numCupDesc;
    private Parameter _p_NumItem;
    private Parameter _p_NumSerieSAT;
    private Parameter _p_ObsFiscal;
    private Parameter _p_prodBrutValue;
    private Parameter _p_prodDesc;
    private Parameter _p_prodDescValue;
    private Parameter _p_QRCode;
    private Parameter _p_QtdProd;
    private Parameter _p_subtotDesc;
    private Parameter _p_subtotValue;
    private Parameter _p_totBrutoItensValue;
    private Parameter _p_totDescAcrItem;
    private Parameter _p_totTribValue;
    private Parameter _p_totValue;
    private Parameter _p_UnidProd;
    private Parameter _p_VlrItemProd;
    private Parameter _p_VlrMP;
    private Parameter _p_VlrUnidProd;

    #endregion

    #region StartReport

    /// <summary>
    /// In the Resumido format the item band is hidden and no rows are printed. Otherwise each
    /// product writes its values into the shared row parameters and then prints row 0. Row 1
    /// (discount or surcharge) is printed only when GerarValoresItens is set and the product's
    /// vValor is not null. Example: three products, two of them with vValor, give five printed
    /// rows.
    /// </summary>
    private void Table1_ManualBuild(object sender, EventArgs e)
    {
        if (_formato.Equals(Models.Formato.Resumido))
        {
            DivisaoIIpartV.Visible = false;
            return;
        }

        for (var i = 0; i < _danfeDataSet.prod.Count; i++)
        {
            _p_NumItem.Value = _danfeDataSet.prod[i].indexProd;
            _p_CodProd.Value = _danfeDataSet.prod[i].cProd;
            _p_DescProd.Value = _danfeDataSet.prod[i].xProd;
            _p_QtdProd.Value = _danfeDataSet.prod[i].qTrib;
            _p_UnidProd.Value = _danfeDataSet.prod[i].uTrib;
            _p_VlrUnidProd.Value = _danfeDataSet.prod[i].vUnit;
            _p_VlrItemProd.Value = _danfeDataSet.prod[i].vTotTrib;
            _p_prodBrutValue.Value = _danfeDataSet.prod[i].vTotal;
            _p_prodDesc.Value = _danfeDataSet.prod[i].sDescricao;
            _p_prodDescValue.Value = _danfeDataSet.prod[i].vValor;

            // The parameters must be set before PrintRow, because the row is rendered with the
            // values they hold at that moment.
            Table1.PrintRow(0);
            Table1.PrintColumns();
            
            // The test reads the value assigned to this product a few lines above, so a discount
            // row is never carried over from an earlier product.
            if (_dadosDanfe.GerarValoresItens && _p_prodDescValue.Value != null)
            {
                Table1.PrintRow(1);
                Table1.PrintColumns();
            }
        }
    }

    #endregion

    #region Divisions

    /// <summary>
    /// Returns right after hiding the band, so the barcode parameter is left unset.
    /// </summary>
    private void DivisaoCodBarras_BeforePrint(object sender, EventArgs e)
    {
        if (_dadosDanfe.OcultarCodigoDeBarras)
        {
            DivisaoCodBarras.Visible = false;
            return;
        }

        // Spaces are removed from the access key before it is encoded, so a spaced key like "1234
        // 5678" becomes "12345678".
        _p_Barcode.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
    }

    private void DivisaoI_BeforePrint(object sender, EventArgs e)
    {
        _p_EmitFantasia.Value = _danfeDataSet.emit[0].xFant;
        _p_EmitNome.Value = _danfeDataSet.emit[0].xNome;
        // Parts are joined with single spaces, so an empty complement leaves a double space
        // between number and district.
        _p_EmitEndereco.Value =
            $"{_danfeDataSet.emit[0].xLgr}, {_danfeDataSet.emit[0].nro} {_danfeDataSet.emit[0].xCpl} {_danfeDataSet.emit[0].xBairro} {_danfeDataSet.emit[0].xMun} {_danfeDataSet.emit[0].CEP}";
        // The "CNPJ" format string is passed to ToString to get the formatted registry number.
        _p_emitCNPJ.Value = _danfeDataSet.emit[0].CNPJ.ToString("CNPJ");
        _p_EmitIE.Value = _danfeDataSet.emit[0].IE;
        _p_EmitIM.Value = _danfeDataSet.emit[0].IM;
    }

    private void DivisaoIIpartI_BeforePrint(object sender, EventArgs e)
    {
        // Stays empty for an environment code that is neither homologation nor production, which
        // gives "Extrato  " with no number.
        var numExtrato = string.Empty;
        switch (_danfeDataSet.NFe[0].tpAmb)
        {
            case Consts.HomologationEnvironment:
                numExtrato = "000000";
                break;
            case Consts.ProductionEnvironment:
                numExtrato = _danfeDataSet.NFe[0].nNF;
                break;
        }

        // The line break puts the extract number and the coupon title on separate lines.
        _p_numCupDesc.Value = $"Extrato {numExtrato} {Environment.NewLine} CUPOM FISCAL ELETRÔNICO - SAT";
    }

    /// <summary>
    /// Visible only in the homologation environment. For any other code the visibility set in the
    /// template is kept.
    /// </summary>
    private void DivisaoIIpartII_BeforePrint(object sender, EventArgs e)
    {
        switch (_danfeDataSet.NFe[0].tpAmb)
        {
            case Consts.HomologationEnvironment:
                DivisaoIIpartII.Visible = true;
                return;
            case Consts.ProductionEnvironment:
                DivisaoIIpartII.Visible = false;
                return;
        }
    }

    private void DivisaoIIpartIII_BeforePrint(object sender, EventArgs e)
    {
        _p_idConsumidor.Value = _danfeDataSet.dest[0].CPF;
        _p_NomeConsumidor.Value = _danfeDataSet.dest[0].xNome;
    }

    private void DivisaoIIpartIV_BeforePrint(object sender, EventArgs e)
    {
        if (_formato.Equals(Models.Formato.Resumido)) DivisaoIIpartIV.Visible = false;
    }

    /// <summary>
    /// The gross item total is found by its exact label in SubTotais. The band is hidden when the
    /// entry is missing, empty or parses to zero. Parsing uses the thread's current culture.
    /// </summary>
    private void DivisaoIVpartI_BeforePrint(object sender, EventArgs e)
    {
        var totBrut = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Total Bruto de Itens")?.Valor;
        if (!string.IsNullOrEmpty(totBrut) && (decimal.Parse(totBrut) != decimal.Zero))
        {
            _p_totBrutoItensValue.Value = totBrut;
            return;
        }

        DivisaoIVpartI.Visible = false;
    }

    private void DivisaoIVpartII_BeforePrint(object sender, EventArgs e)
    {
        var descAcrItem = _danfeDataSet.SubTotais
            .FirstOrDefault(x => x.Descricao == "Total de descontos/acréscimos sobre item")?.Valor;
        if (!string.IsNullOrEmpty(descAcrItem))
        {
            // Spaces are removed before parsing, so a signed value written as "- 2" becomes "-2"
            // and parses.
            descAcrItem = descAcrItem.Replace(" ", string.Empty);
        }

        if (!string.IsNullOrEmpty(descAcrItem) && (decimal.Parse(descAcrItem) != decimal.Zero))
        {
            _p_totDescAcrItem.Value = descAcrItem;
            return;
        }

        DivisaoIVpartII.Visible = false;
    }

    private void DivisaoIVpartIII_BeforePrint(object sender, EventArgs e)
    {
        // Takes the first subtotal labelled either as a discount or as a surcharge on the
        // subtotal. That label becomes the band title.
        var descTitle = _danfeDataSet.SubTotais
            .FirstOrDefault(x => x.Descricao is "Desconto sobre subtotal" or "Acréscimo sobre subtotal")?
            .Descricao;
        if (!string.IsNullOrEmpty(descTitle))
        {
            // Looking up the same label again returns the same first entry, so title and value
            // match.
            var subtotDescValue = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == descTitle)?.Valor;

            _p_subtotDesc.Value = descTitle;
            _p_subtotValue.Value = subtotDescValue;
        }
        else DivisaoIVpartIII.Visible = false;
    }

    private void DivisaoIVpartIV_BeforePrint(object sender, EventArgs e)
    {
        _p_totValue.Value = _danfeDataSet.total[0].vNF;
    }

    /// <summary>
    /// Each payment is appended with a trailing line break to whatever the parameters already hold.
    /// Two payments give two lines in the method column, with the matching values side by side.
    /// </summary>
    private void DivisaoVpartI_BeforePrint(object sender, EventArgs e)
    {
        for (var index = 0; index < _danfeDataSet.pag.Count; index++)
        {
            _p_methodOfPayment.Value += $"{_danfeDataSet.pag[index].tPag}{Environment.NewLine}";
            _p_VlrMP.Value += $"{_danfeDataSet.pag[index].vPag}{Environment.NewLine}";
        }
    }

    private void DivisaoVI_BeforePrint(object sender, EventArgs e)
    {
        // The null-conditional guards against a null first infAd row. An empty fiscal note hides
        // the band.
        if (!string.IsNullOrEmpty(_danfeDataSet.infAd[0]?.infAdFisco))
        {
            _p_ObsFiscal.Value = _danfeDataSet.infAd[0].infAdFisco;
            return;
        }

        DivisaoVI.Visible = false;
    }

    /// <summary>
    /// The delivery band is shown only when delivery text exists, and it pairs that text with the
    /// recipient name from dest[0].
    /// </summary>
    private void DivisaoVII_BeforePrint(object sender, EventArgs e)
    {
        var entregaString = _danfeDataSet.infAd[0].entrega;

        if (!string.IsNullOrEmpty(entregaString))
        {
            _p_entregaDesc.Value = entregaString;
            _p_NomeDest.Value = _danfeDataSet.dest[0].xNome;
        }
        else DivisaoVII.Visible = false;
    }

    private void DivisaoVIII_BeforePrint(object sender, EventArgs e)
    {
        _p_InfoCompl.Value = _danfeDataSet.infAd[0].infCpl;
        _p_totTribValue.Value = _danfeDataSet.total[0].vTotTrib;
    }

    private void DivisaoIX_BeforePrint(object sender, EventArgs e)
    {
        // The whitespace check alone would be enough. When it fails, the band keeps the visibility
        // set in the template.
        if (!string.IsNullOrEmpty(_dadosDanfe.ImpDestConsumidor) && !string.IsNullOrWhiteSpace(_dadosDanfe.ImpDestConsumidor))
        {
            DivisaoIX.Visible = true;
            _p_MsgDestConsumidor.Value = _dadosDanfe.ImpDestConsumidor;
        }
    }

    private void DivisaoRodapeInf_BeforePrint(object sender, EventArgs e)
    {
        _p_NumSerieSAT.Value = _danfeDataSet.NFe[0].nSerieSAT;
        _p_footerDateHour.Value = _danfeDataSet.NFe[0].dEmi;
        _p_chaveConsulta.Value = _danfeDataSet.NFe[0].chave;
    }

    /// <summary>
    /// The QR code content is the authorization URL taken as it is from DadosDanfe.
    /// </summary>
    private void DivisaoQRCode_BeforePrint(object sender, EventArgs e)
    {
        _p_QRCode.Value = _dadosDanfe.UrlAutorizacao;
    }

    /// <summary>
    /// The app message is shown only when a state app name is given, and the name is put in quotes
    /// inside a fixed text.
    /// </summary>
    private void DivisaoQRCodeMsg_BeforePrint(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(_dadosDanfe.NomeAppMobileUF))
        {
            DivisaoQRCodeMsg.Visible = true;
            _p_MsgQRCode.Value =
                $"Consulte o QR Code pelo aplicativo \"{_dadosDanfe.NomeAppMobileUF}\", disponível na AppStore (Apple) e PlayStore (Android)";
        }
    }

    #endregion

    #region Report Properties

    /// <summary>
    /// Loading the logo into the picture object is left to DadosDanfe.
    /// </summary>
    private void ImgLogo_BeforePrint(object sender, EventArgs e)
    {
        _dadosDanfe.SetBitmap(imgLogo);
    }

    private void PageFooter1_BeforePrint(object sender, EventArgs e)
    {
        PageFooter1.Visible = _dadosDanfe.ImprimeRodape;
    }

    #endregion

    /// <summary>
    /// Runs on every page start, so the parameter fields are looked up again for each page.
    /// </summary>
    private void Page_StartPage(object sender, EventArgs e)
    {
        InitializeParameters();
    }

    /// <summary>
    /// Each name must match a parameter defined in the report template, because the band handlers
    /// read these fields.
    /// </summary>
    private void InitializeParameters()
    {
        _p_prodDesc = Report.GetParameterByName("p_prodDesc");
        _p_prodDescValue = Report.GetParameterByName("p_prodDescValue");
        _p_totDescAcrItem = Report.GetParameterByName("p_totDescAcrItem");
        _p_subtotDesc = Report.GetParameterByName("p_subtotDesc");
        _p_subtotValue = Report.GetParameterByName("p_subtotValue");
        _p_methodOfPayment = Report.GetParameterByName("p_methodOfPayment");
        _p_footerDateHour = Report.GetParameterByName("p_footerDateHour");
        _p_MsgQRCode = Report.GetParameterByName("p_MsgQRCode");
        _p_emitCNPJ = Report.GetParameterByName("p_emitCNPJ");
        _p_totBrutoItensValue = Report.GetParameterByName("p_totBrutoItensValue");
        _p_chaveConsulta = Report.GetParameterByName("p_chaveConsulta");
        _p_prodBrutValue = Report.GetParameterByName("p_prodBrutValue");
        _p_totValue = Report.GetParameterByName("p_totValue");
        _p_totTribValue = Report.GetParameterByName("p_totTribValue");
        _p_entregaDesc = Report.GetParameterByName("p_entregaDesc");
        _p_numCupDesc = Report.GetParameterByName("p_numCupDesc");
        _p_idConsumidor = Report.GetParameterByName("p_idConsumidor");
        _p_NomeConsumidor = Report.GetParameterByName("p_NomeConsumidor");
        _p_EmitFantasia = Report.GetParameterByName("p_EmitFantasia");
        _p_EmitNome = Report.GetParameterByName("p_EmitNome");
        _p_EmitEndereco = Report.GetParameterByName("p_EmitEndereco");
        _p_EmitIE = Report.GetParameterByName("p_EmitIE");
        _p_EmitIM = Report.GetParameterByName("p_EmitIM");
        _p_NumItem = Report.GetParameterByName("p_NumItem");
        _p_CodProd = Report.GetParameterByName("p_CodProd");
        _p_DescProd = Report.GetParameterByName("p_DescProd");
        _p_QtdProd = Report.GetParameterByName("p_QtdProd");
        _p_UnidProd = Report.GetParameterByName("p_UnidProd");
        _p_VlrUnidProd = Report.GetParameterByName("p_VlrUnidProd");
        _p_VlrItemProd = Report.GetParameterByName("p_VlrItemProd");
        _p_VlrMP = Report.GetParameterByName("p_VlrMP");
        _p_ObsFiscal = Report.GetParameterByName("p_ObsFiscal");
        _p_NomeDest = Report.GetParameterByName("p_NomeDest");
        _p_InfoCompl = Report.GetParameterByName("p_InfoCompl");
        _p_NumSerieSAT = Report.GetParameterByName("p_NumSerieSAT");
        _p_Barcode = Report.GetParameterByName("p_Barcode");
        _p_QRCode = Report.GetParameterByName("p_QRCode");
        _p_MsgDestConsumidor = Report.GetParameterByName("p_MsgDestConsumidor");
    }

    /// <summary>
    /// Sets the process-wide default culture before any parsing or formatting happens. All handlers
    /// below only run when the report is prepared, not at construction.
    /// </summary>
    public DanfCfeReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe, Models.Formato formato)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();
        _danfeDataSet = danfeDataSet;
        _dadosDanfe = dadosDanfe;
        _formato = formato;
        #region Report Cfe Resumido/Detalhado

        Page.StartPage += Page_StartPage;
        DivisaoI.BeforePrint += DivisaoI_BeforePrint;
        DivisaoIIpartI.BeforePrint += DivisaoIIpartI_BeforePrint;
        DivisaoIIpartII.BeforePrint += DivisaoIIpartII_BeforePrint;
        DivisaoIIpartIII.BeforePrint += DivisaoIIpartIII_BeforePrint;
        DivisaoIIpartIV.BeforePrint += DivisaoIIpartIV_BeforePrint;
        DivisaoIVpartI.BeforePrint += DivisaoIVpartI_BeforePrint;
        DivisaoIVpartII.BeforePrint += DivisaoIVpartII_BeforePrint;
        DivisaoIVpartIII.BeforePrint += DivisaoIVpartIII_BeforePrint;
        DivisaoIVpartIV.BeforePrint += DivisaoIVpartIV_BeforePrint;
        DivisaoVpartI.BeforePrint += DivisaoVpartI_BeforePrint;
        DivisaoVI.BeforePrint += DivisaoVI_BeforePrint;
        DivisaoVII.BeforePrint += DivisaoVII_BeforePrint;
        DivisaoVIII.BeforePrint += DivisaoVIII_BeforePrint;
        DivisaoIX.BeforePrint += DivisaoIX_BeforePrint;
        DivisaoRodapeInf.BeforePrint += DivisaoRodapeInf_BeforePrint;
        DivisaoCodBarras.BeforePrint += DivisaoCodBarras_BeforePrint;
        DivisaoQRCode.BeforePrint += DivisaoQRCode_BeforePrint;
        DivisaoQRCodeMsg.BeforePrint += DivisaoQRCodeMsg_BeforePrint;

        //Detalhado
        Table1.ManualBuild += Table1_ManualBuild;

        //Demais Propriedades
        imgLogo.BeforePrint += ImgLogo_BeforePrint;
        PageFooter1.BeforePrint += PageFooter1_BeforePrint;

        #endregion
    }
}
