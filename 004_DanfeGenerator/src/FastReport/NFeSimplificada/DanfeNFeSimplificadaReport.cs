/*
 * Fills a FastReport simplified-DANFE layout from a DanfeDataSet by pushing values into report
 * parameters from band event handlers. The constructor stores the dataset, sets the thread default
 * culture and wires each handler. When the page starts, every parameter field is re-fetched by
 * name. Each band's BeforePrint handler then writes formatted strings for its section. The item
 * table is built by hand, one printed row per product. Most sections read only the first row of
 * their table, and some hide their band when that table is empty.
 */
using System;
using DanfeGenerator.Extensions;
using DanfeGenerator.Models.Datasource;
using System.Globalization;

namespace DanfeGenerator.FastReport.NFeSimplificada;

public class DanfeNfeSimplificadaReport : global::FastReport.DanfeNfeSimplificada
{

    /// <summary>
    /// Source for every handler. Most handlers read only index 0 of its tables; the product table
    /// is the one read in full.
    /// </summary>
    private readonly DanfeDataSet _danfeDataSet;

    /// <summary>
    /// Parameter fields start null and are filled by InitializeParameters, so handlers that write
    /// to them depend on the StartPage lookup having run.
    /// </summary>
    private global::FastReport.Data.Parameter _p_Barcode;
    private global::FastReport.Data.Parameter _p_CFOP;
    private global::FastReport.Data.Parameter _p_Chave;
    private global::FastReport.Data.Parameter _p_CidadeUFEmit;
    private global::FastReport.Data.Parameter _p_CNPJIEDest;
    private global::FastReport.Data.Parameter _p_CNPJIEEmit;
    private global::FastReport.Data.Parameter _p_cProd;
    private global::FastReport.Data.Parameter _p_CST;
    private global::FastReport.Data.Parameter _p_DtEmi;
    private global::FastReport.Data.Parameter _p_DtVenc;
    private global::FastReport.Data.Parameter _p_EnderecoDest;
    private global::FastReport.Data.Parameter _p_EnderecoEmit;
    private global::FastReport.Data.Parameter _p_IndexProd;
    private global::FastReport.Data.Parameter _p_InfoComplementar;
    private global::FastReport.Data.Parameter _p_nDup;
    private global::FastReport.Data.Parameter _p_NomeDest;
    private global::FastReport.Data.Parameter _p_NomeEmit;
    private global::FastReport.Data.Parameter _p_NotaSerie;
    private global::FastReport.Data.Parameter _p_QtdTotalItens;
    private global::FastReport.Data.Parameter _p_qTrib;
    private global::FastReport.Data.Parameter _p_TipoEmis;
    private global::FastReport.Data.Parameter _p_TipoNF;
    private global::FastReport.Data.Parameter _p_uTrib;
    private global::FastReport.Data.Parameter _p_vDup;
    private global::FastReport.Data.Parameter _p_vNF;
    private global::FastReport.Data.Parameter _p_vTotal;
    private global::FastReport.Data.Parameter _p_vUnit;
    private global::FastReport.Data.Parameter _p_xProd;

    public DanfeNfeSimplificadaReport(DanfeDataSet danfeDataSet)
    {
        // Sets the process-wide default culture, not just this report's. This affects the
        // culture-dependent number formatting below.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();
        _danfeDataSet = danfeDataSet;
        this.NFeSimplificada.StartPage += this.NFeSimplificada_StartPage;
        this.DivisaoI.BeforePrint += this.DivisaoI_BeforePrint;
        this.DivisaoII.BeforePrint += this.DivisaoII_BeforePrint;
        this.DivisaoIII.BeforePrint += this.DivisaoIII_BeforePrint;
        this.DivisaoIV.BeforePrint += this.DivisaoIV_BeforePrint;
        this.DivisaoV.BeforePrint += this.DivisaoV_BeforePrint;
        this.DivisaoVI.BeforePrint += this.DivisaoVI_BeforePrint;
        this.DivisaoIX.BeforePrint += this.DivisaoIX_BeforePrint;
        this.DivisaoX.BeforePrint += this.DivisaoX_BeforePrint;
        this.Table1.ManualBuild += this.Table1_ManualBuild;
        this.PageFooter.BeforePrint += this.PageFooter_BeforePrint;
    }

    /// <summary>
    /// The barcode gets the access key with all spaces stripped, while DivisaoII shows the same key
    /// with its spacing kept.
    /// </summary>
    private void DivisaoI_BeforePrint(object sender, EventArgs e)
    {
        this._p_Barcode.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
    }

    private void DivisaoII_BeforePrint(object sender, EventArgs e)
    {
        _p_Chave.Value = _danfeDataSet.NFe[0].chave;
    }

    private void DivisaoIII_BeforePrint(object sender, EventArgs e)
    {
        // Joins the protocol number and the receipt time with a single space.
        _p_TipoEmis.Value = _danfeDataSet.NFe[0].nProt + " " + _danfeDataSet.NFe[0].dhRecbto.FormatToDateTimeString();
    }

    private void DivisaoIV_BeforePrint(object sender, EventArgs e)
    {
        if (_danfeDataSet.emit.Count == 0)
        {
            return;
        }

        // Gives "street, number", then " - district" is appended only when the district is
        // present, and city/UF goes into a separate parameter.
        var endereco = _danfeDataSet.emit[0].xLgr + ", " + _danfeDataSet.emit[0].nro;
        var cidade = _danfeDataSet.emit[0].xMun + "/" + _danfeDataSet.emit[0].UF;
        // The IE suffix is left out when IE is null or empty, giving just "CNPJ: <number>".
        var inscricao = string.IsNullOrEmpty(_danfeDataSet.emit[0].IE) ? "" : " IE: " + _danfeDataSet.emit[0].IE;
        var cnpj = "CNPJ: " + _danfeDataSet.emit[0].CNPJ + inscricao;

        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xBairro))
        {
            endereco = endereco + " - " + _danfeDataSet.emit[0].xBairro;
        }

        _p_NomeEmit.Value = _danfeDataSet.emit[0].xNome;
        _p_EnderecoEmit.Value = endereco;
        _p_CidadeUFEmit.Value = cidade;
        _p_CNPJIEEmit.Value = cnpj;
    }

    /// <summary>
    /// The item count is the number of product rows, turned into a string. The total comes from the
    /// first row of total.
    /// </summary>
    private void DivisaoIX_BeforePrint(object sender, EventArgs e)
    {
        this._p_QtdTotalItens.Value = this._danfeDataSet.prod.Count.ToString();
        this._p_vNF.Value = _danfeDataSet.total[0].vNF;
    }

    private void DivisaoV_BeforePrint(object sender, EventArgs e)
    {
        // With no NFe row, the type, number/series and issue date parameters keep whatever values
        // they already had.
        if (this._danfeDataSet.NFe.Count <= 0)
        {
            return;
        }

        this._p_TipoNF.Value = this._danfeDataSet.NFe[0].tpNF;
        // The "," in the custom format inserts the culture's group separator, which is then forced
        // to "." for commas. For example, nNF "1234" with series "1" gives "Número: 000.001.234 -
        // Série: 001". Non-numeric nNF or serie makes Parse throw FormatException.
        this._p_NotaSerie.Value = "Número: " + long.Parse(this._danfeDataSet.NFe[0].nNF).ToString("000,000,000").Replace(",", ".") + " - " + "Série: " + int.Parse(this._danfeDataSet.NFe[0].serie).ToString("000");
        this._p_DtEmi.Value = this._danfeDataSet.NFe[0].dEmi.FormatToDateTimeString();
    }

    private void DivisaoVI_BeforePrint(object sender, EventArgs e)
    {
        if (this._danfeDataSet.dest.Count == 0)
        {
            return;
        }

        // Unlike the issuer, the recipient's city/UF is appended to the address line instead of
        // having its own parameter.
        var endereco = _danfeDataSet.dest[0].xLgr + ", " + _danfeDataSet.dest[0].nro;
        var inscricao = string.IsNullOrEmpty(_danfeDataSet.dest[0].IE) ? "" : " IE: " + _danfeDataSet.dest[0].IE;
        // Only the CPF field feeds this "CPF/CNPJ" text, with " IE: ..." added when IE is
        // non-empty.
        var cnpj = "CPF/CNPJ: " + _danfeDataSet.dest[0].CPF + inscricao;

        if (!string.IsNullOrEmpty(_danfeDataSet.dest[0].xBairro))
        {
            endereco = endereco + " - " + _danfeDataSet.dest[0].xBairro;
        }

        endereco = endereco + " " + _danfeDataSet.dest[0].xMun + "/" + _danfeDataSet.dest[0].UF;

        _p_NomeDest.Value = _danfeDataSet.dest[0].xNome;
        _p_EnderecoDest.Value = endereco;
        _p_CNPJIEDest.Value = cnpj;
    }

    private void DivisaoX_BeforePrint(object sender, EventArgs e)
    {
        // Only the first duplicate is shown. With none, the whole band is hidden rather than left
        // blank.
        if (_danfeDataSet.dup.Count > 0)
        {
            _p_nDup.Value = _danfeDataSet.dup[0].nDup;
            _p_DtVenc.Value = _danfeDataSet.dup[0].dVenc;
            _p_vDup.Value = _danfeDataSet.dup[0].vDup;
        }
        else
        {
            DivisaoX.Visible = false;
        }
    }

    /// <summary>
    /// Binds each field to the report parameter of the same name with a "p_" prefix. The names must
    /// match the layout's parameters.
    /// </summary>
    private void InitializeParameters()
    {
        _p_Barcode = Report.GetParameterByName("p_Barcode");
        _p_Chave = Report.GetParameterByName("p_Chave");
        _p_TipoEmis = Report.GetParameterByName("p_TipoEmis");
        _p_NomeEmit = Report.GetParameterByName("p_NomeEmit");
        _p_EnderecoEmit = Report.GetParameterByName("p_EnderecoEmit");
        _p_CidadeUFEmit = Report.GetParameterByName("p_CidadeUFEmit");
        _p_CNPJIEEmit = Report.GetParameterByName("p_CNPJIEEmit");
        _p_TipoNF = Report.GetParameterByName("p_TipoNF");
        _p_NotaSerie = Report.GetParameterByName("p_NotaSerie");
        _p_DtEmi = Report.GetParameterByName("p_DtEmi");
        _p_NomeDest = Report.GetParameterByName("p_NomeDest");
        _p_EnderecoDest = Report.GetParameterByName("p_EnderecoDest");
        _p_CNPJIEDest = Report.GetParameterByName("p_CNPJIEDest");
        _p_IndexProd = Report.GetParameterByName("p_IndexProd");
        _p_cProd = Report.GetParameterByName("p_cProd");
        _p_xProd = Report.GetParameterByName("p_xProd");
        _p_CFOP = Report.GetParameterByName("p_CFOP");
        _p_CST = Report.GetParameterByName("p_CST");
        _p_qTrib = Report.GetParameterByName("p_qTrib");
        _p_uTrib = Report.GetParameterByName("p_uTrib");
        _p_vUnit = Report.GetParameterByName("p_vUnit");
        _p_vTotal = Report.GetParameterByName("p_vTotal");
        _p_QtdTotalItens = Report.GetParameterByName("p_QtdTotalItens");
        _p_vNF = Report.GetParameterByName("p_vNF");
        _p_nDup = Report.GetParameterByName("p_nDup");
        _p_vDup = Report.GetParameterByName("p_vDup");
        _p_InfoComplementar = Report.GetParameterByName("p_InfoComplementar");
        _p_DtVenc = Report.GetParameterByName("p_DtVenc");
    }

    /// <summary>
    /// Runs at every page start, so the field references are refreshed before the bands of that
    /// page fire BeforePrint.
    /// </summary>
    private void NFeSimplificada_StartPage(object sender, EventArgs e)
    {
        InitializeParameters();
    }

    private void PageFooter_BeforePrint(object sender, EventArgs e)
    {
        // Shows only the first infCpl. With no infAd rows, the footer band is hidden.
        if (_danfeDataSet.infAd.Count > 0)
        {
            _p_InfoComplementar.Value = _danfeDataSet.infAd[0].infCpl;
        }
        else
        {
            PageFooter.Visible = false;
        }
    }

    /// <summary>
    /// For each product, the row parameters are set first, then template row 0 is printed with
    /// those values, so the order of steps matters. With zero products, no item rows are printed.
    /// </summary>
    private void Table1_ManualBuild(object sender, EventArgs e)
    {
        for (int i = 0; i < _danfeDataSet.prod.Count; i++)
        {
            _p_IndexProd.Value = _danfeDataSet.prod[i].indexProd;
            _p_cProd.Value = _danfeDataSet.prod[i].cProd;
            _p_xProd.Value = _danfeDataSet.prod[i].xProd;
            _p_CFOP.Value = _danfeDataSet.prod[i].CFOP;
            _p_CST.Value = _danfeDataSet.prod[i].CST;
            _p_qTrib.Value = _danfeDataSet.prod[i].qTrib;
            _p_uTrib.Value = _danfeDataSet.prod[i].uTrib;
            _p_vUnit.Value = _danfeDataSet.prod[i].vUnit;
            _p_vTotal.Value = _danfeDataSet.prod[i].vTotal;
            Table1.PrintRow(0);
            Table1.PrintColumns();
        }
    }
}
