/*
 * Fills a label-style FastReport DANFE layout from a DanfeDataSet just before each section prints.
 * The constructor wires the page and band events. At every page start, each report parameter is
 * looked up by name into a field. The five division handlers then copy the first row of their
 * tables (NFe, total, emit, dest, transp, vol, infAd) into those parameters, uppercasing street,
 * district and city names. A division whose table is empty is hidden, except the issuer block,
 * which is left as it is, and the logo is drawn from DadosDanfe by a shared helper.
 */
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using System.Globalization;
using FastReport;
using FastReport.Data;

namespace DanfeGenerator.FastReport.NFeEtiqueta;

public class DanfeNfeEtiquetaReport : global::FastReport.DanfeNfeEtiqueta
{
    /// <summary>
    /// Supplies the ImprimeVlrNfe option for the note total and the source for the logo.
    /// </summary>
    private readonly DadosDanfe _dadosDanfe;
    /// <summary>
    /// Parsed note data; every handler reads only row 0 of each table it uses.
    /// </summary>
    private readonly DanfeDataSet _danfeDataSet;

    /// <summary>
    /// These parameter handles stay null until InitializeParameters runs at page start, and the
    /// BeforePrint handlers depend on that order.
    /// </summary>
    private Parameter _p_BairroDest;
    private Parameter _p_BairroEmit;
    private Parameter _p_Barcode;
    private Parameter _p_CepDest;
    private Parameter _p_CepEmit;
    private Parameter _p_ChaveAcesso;
    private Parameter _p_CidadeDest;
    private Parameter _p_CidadeEmit;
    private Parameter _p_CnpjDest;
    private Parameter _p_CnpjEmit;
    private Parameter _p_DataEmissao;
    private Parameter _p_EnderDest;
    private Parameter _p_EnderEmit;
    private Parameter _p_Especie;
    private Parameter _p_IEDest;
    private Parameter _p_IEEmit;
    private Parameter _p_InfoCompl;
    private Parameter _p_NatOp;
    private Parameter _p_NomeDest;
    private Parameter _p_NomeEmit;
    private Parameter _p_NumNota;
    private Parameter _p_PesoBruto;
    private Parameter _p_PesoLiq;
    private Parameter _p_ProtAut;
    private Parameter _p_QntVol;
    private Parameter _p_Serie;
    private Parameter _p_TipoFrete;
    private Parameter _p_TipoNF;
    private Parameter _p_UFDest;
    private Parameter _p_UFEmit;
    private Parameter _p_VlrTotalNota;

    public DanfeNfeEtiquetaReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe)
    {
        // Sets the default culture for threads created afterwards in the whole application, not
        // just for this report, so number and date formatting follows CultureInfoExtensions.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();

        _dadosDanfe = dadosDanfe;
        _danfeDataSet = danfeDataSet;

        // Parameters are resolved on each page start, before the band handlers of that page write
        // to them.
        NFeEtiqueta.StartPage += NFeEtiqueta_StartPage;

        DivisaoI.BeforePrint += DivisaoI_BeforePrint;
        DivisaoII.BeforePrint += DivisaoII_BeforePrint;
        DivisaoIII.BeforePrint += DivisaoIII_BeforePrint;
        DivisaoIV.BeforePrint += DivisaoIV_BeforePrint;
        DivisaoV.BeforePrint += DivisaoV_BeforePrint;

        imgLogo.BeforePrint += ImgLogo_BeforePrint;
    }

    private void DivisaoI_BeforePrint(object sender, EventArgs e)
    {
        if (_danfeDataSet.NFe.Count > 0)
        {
            // tpNF must parse as an integer or int.Parse throws; "0" gives "0 - ENTRADA" and any
            // other number, such as "1" or "5", gives "1 - SAÍDA".
            var tipoNf = int.Parse(_danfeDataSet.NFe[0].tpNF);
            _p_TipoNF.Value = tipoNf == 0 ? "0 - ENTRADA" : "1 - SAÍDA";
            _p_NumNota.Value = _danfeDataSet.NFe[0].nNF;
            _p_Serie.Value = _danfeDataSet.NFe[0].serie;
            _p_NatOp.Value = _danfeDataSet.NFe[0].natOp.ToUpper();
            _p_DataEmissao.Value = _danfeDataSet.NFe[0].dEmi.FormatToDateTimeString();
            // The barcode takes the key with its spaces removed ("1234 5678" becomes "12345678"),
            // while the printed key keeps its spacing.
            _p_Barcode.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
            _p_ChaveAcesso.Value = _danfeDataSet.NFe[0].chave;
            _p_ProtAut.Value = _danfeDataSet.NFe[0].nProt;
        }

        // The total shows only when a total row exists and ImprimeVlrNfe is set; otherwise its
        // title and value labels are hidden. Nothing here makes them visible again, so a hide done
        // earlier by OcultarValorTotal still holds.
        if (_danfeDataSet.total.Count > 0 && _dadosDanfe.ImprimeVlrNfe)
            _p_VlrTotalNota.Value = _danfeDataSet.total[0].vNF;
        else
        {
            lblVlrNFTitle.Visible = false;
            lblVlrTotNF.Visible = false;
        }
    }


    private void DivisaoII_BeforePrint(object sender, EventArgs e)
    {
        // With no issuer row the division still prints, using whatever values the issuer
        // parameters already had.
        if (_danfeDataSet.emit.Count == 0) return;

        _p_NomeEmit.Value = _danfeDataSet.emit[0].xNome;
        _p_CnpjEmit.Value = _danfeDataSet.emit[0].CNPJ;
        _p_IEEmit.Value = _danfeDataSet.emit[0].IE;
        // Street and number are joined as "RUA A, 10" from xLgr "Rua A" and nro "10"; xLgr,
        // xBairro and xMun must be non-null because ToUpper is called on them.
        _p_EnderEmit.Value = _danfeDataSet.emit[0].xLgr.ToUpper() + ", " + _danfeDataSet.emit[0].nro;
        _p_BairroEmit.Value = _danfeDataSet.emit[0].xBairro.ToUpper();
        _p_CepEmit.Value = _danfeDataSet.emit[0].CEP;
        _p_UFEmit.Value = _danfeDataSet.emit[0].UF;
        _p_CidadeEmit.Value = _danfeDataSet.emit[0].xMun.ToUpper();
    }

    private void DivisaoIII_BeforePrint(object sender, EventArgs e)
    {
        // With no recipient row, the whole recipient division is hidden.
        if (_danfeDataSet.dest.Count == 0)
        {
            DivisaoIII.Visible = false;
            return;
        }

        _p_NomeDest.Value = _danfeDataSet.dest[0].xNome;
        _p_CnpjDest.Value = _danfeDataSet.dest[0].CPF;
        _p_IEDest.Value = _danfeDataSet.dest[0].IE;
        _p_EnderDest.Value = _danfeDataSet.dest[0].xLgr.ToUpper() + ", " + _danfeDataSet.dest[0].nro;
        _p_BairroDest.Value = _danfeDataSet.dest[0].xBairro.ToUpper();
        _p_CepDest.Value = _danfeDataSet.dest[0].CEP;
        _p_UFDest.Value = _danfeDataSet.dest[0].UF;
        _p_CidadeDest.Value = _danfeDataSet.dest[0].xMun.ToUpper();

        // An empty or null recipient IE hides its label and title; otherwise the recipient IE
        // parameter is set with the recipient IE.
        if (string.IsNullOrEmpty(_danfeDataSet.dest[0].IE))
        {
            lblIEDest.Visible = false;
            lblIEDestTitle.Visible = false;
        }
        else
            _p_IEDest.Value = _danfeDataSet.dest[0].IE;
    }

    private void DivisaoIV_BeforePrint(object sender, EventArgs e)
    {
        if (_danfeDataSet.transp.Count == 0)
        {
            DivisaoIV.Visible = false;
            return;
        }

        // modFrete must be non-null because ToUpper is applied to it; volume data is optional.
        _p_TipoFrete.Value = _danfeDataSet.transp[0].modFrete.ToUpper();

        // Without a vol row, the volume parameters keep their previous values.
        if (_danfeDataSet.vol.Count > 0)
        {
            _p_QntVol.Value = _danfeDataSet.vol[0].qVol;
            _p_Especie.Value = _danfeDataSet.vol[0].esp;
            _p_PesoBruto.Value = _danfeDataSet.vol[0].pesoB;
            _p_PesoLiq.Value = _danfeDataSet.vol[0].pesoL;
        }
    }

    private void DivisaoV_BeforePrint(object sender, EventArgs e)
    {
        // Without an infAd row, the additional-information division is hidden.
        if (_danfeDataSet.infAd.Count > 0)
            _p_InfoCompl.Value = _danfeDataSet.infAd[0].infCpl;
        else
            DivisaoV.Visible = false;
    }

    /// <summary>
    /// Runs each time the logo prints, passing the whole DadosDanfe and the picture object to
    /// SetBitmap.
    /// </summary>
    private void ImgLogo_BeforePrint(object sender, EventArgs e) =>
        UtilDanfeGenerator.SetBitmap(_dadosDanfe, imgLogo);

    /// <summary>
    /// Each field is named after its template parameter with a leading underscore, so renaming a
    /// parameter in the template means changing its string here.
    /// </summary>
    private void InitializeParameters()
    {
        _p_TipoNF = Report.GetParameterByName("p_TipoNF");
        _p_NumNota = Report.GetParameterByName("p_NumNota");
        _p_Serie = Report.GetParameterByName("p_Serie");
        _p_VlrTotalNota = Report.GetParameterByName("p_VlrTotalNota");

        _p_NatOp = Report.GetParameterByName("p_NatOp");
        _p_DataEmissao = Report.GetParameterByName("p_DataEmissao");

        _p_Barcode = Report.GetParameterByName("p_Barcode");
        _p_ChaveAcesso = Report.GetParameterByName("p_ChaveAcesso");
        _p_ProtAut = Report.GetParameterByName("p_ProtAut");

        _p_NomeEmit = Report.GetParameterByName("p_NomeEmit");
        _p_CnpjEmit = Report.GetParameterByName("p_CnpjEmit");
        _p_IEEmit = Report.GetParameterByName("p_IEEmit");
        _p_EnderEmit = Report.GetParameterByName("p_EnderEmit");
        _p_BairroEmit = Report.GetParameterByName("p_BairroEmit");
        _p_CepEmit = Report.GetParameterByName("p_CepEmit");
        _p_UFEmit = Report.GetParameterByName("p_UFEmit");
        _p_CidadeEmit = Report.GetParameterByName("p_CidadeEmit");
        _p_NomeDest = Report.GetParameterByName("p_NomeDest");
        _p_CnpjDest = Report.GetParameterByName("p_CnpjDest");
        _p_CidadeDest = Report.GetParameterByName("p_CidadeDest");
        _p_EnderDest = Report.GetParameterByName("p_EnderDest");
        _p_BairroDest = Report.GetParameterByName("p_BairroDest");
        _p_CepDest = Report.GetParameterByName("p_CepDest");
        _p_IEDest = Report.GetParameterByName("p_IEDest");
        _p_UFDest = Report.GetParameterByName("p_UFDest");

        _p_TipoFrete = Report.GetParameterByName("p_TipoFrete");
        _p_QntVol = Report.GetParameterByName("p_QntVol");
        _p_Especie = Report.GetParameterByName("p_Especie");
        _p_PesoBruto = Report.GetParameterByName("p_PesoBruto");
        _p_PesoLiq = Report.GetParameterByName("p_PesoLiq");

        _p_InfoCompl = Report.GetParameterByName("p_InfoCompl");
    }

    /// <summary>
    /// Fires at every page start, so the lookups are repeated on each page.
    /// </summary>
    private void NFeEtiqueta_StartPage(object sender, EventArgs e) => InitializeParameters();
}
