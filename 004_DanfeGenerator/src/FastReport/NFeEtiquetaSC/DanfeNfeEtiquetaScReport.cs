/*
 * Fills the parameters of a FastReport receipt-style DANFE layout from a DanfeDataSet and a
 * DadosDanfe, through event handlers hooked up in the constructor. On each page start,
 * InitializeParameters looks up every report parameter by name and stores it in a field. The band
 * BeforePrint handlers and the table ManualBuild handler then write values into those stored
 * parameters, so they rely on StartPage having run first. Several handlers hide labels or whole
 * bands when a subtotal is missing or zero. Most data comes from the first row of each dataset
 * table; the emission date is read from the report's registered data source instead.
 */
using System;
using System.Linq;
using System.Text;
using DanfeGenerator.Extensions;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport.Data;

namespace DanfeGenerator.FastReport.NFeEtiquetaSC;

public class DanfeNfeEtiquetaScReport : global::FastReport.DanfeNfeEtiquetaSc
{
    private readonly DadosDanfe _dadosDanfe;
    private readonly DanfeDataSet _danfeDataSet;

    /// <summary>
    /// Parameter handles stay null until InitializeParameters runs on page start, and every handler
    /// that writes one depends on that.
    /// </summary>
    private Parameter _p_Barcode;
    private Parameter _p_chave;
    private Parameter _p_cProd;
    private Parameter _p_Desconto;
    private Parameter _p_dhEmi;
    private Parameter _p_dhRecbto;
    private Parameter _p_emitCNPJ;
    private Parameter _p_emitEndereco;
    private Parameter _p_emitIE;
    private Parameter _p_emitNome;
    private Parameter _p_infAdicInfCpl;
    private Parameter _p_infoConsumidor;
    private Parameter _p_infoTributos;
    private Parameter _p_nNF;
    private Parameter _p_nProtAut;
    private Parameter _p_nSerie;
    private Parameter _p_qTrib;
    private Parameter _p_tipoViaDocumento;
    private Parameter _p_tPag;
    private Parameter _p_tpNF;
    private Parameter _p_Troco;
    private Parameter _p_urlAutorizacao;
    private Parameter _p_uTrib;
    private Parameter _p_vlrFrete;
    private Parameter _p_vlrOutros;
    private Parameter _p_vlrSubtotal;
    private Parameter _p_vlrTotal;
    private Parameter _p_vlrUnit;
    private Parameter _p_vNF;
    private Parameter _p_vPag;
    private Parameter _p_xProd;

    public DanfeNfeEtiquetaScReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe)
    {
        // Sets the process-wide default thread culture, which governs number parsing and
        // formatting in the handlers (decimal.Parse, Convert.ToDecimal, ToString) on threads that
        // use the default.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = global::DanfeGenerator.Extensions
            .CultureInfoExtensions.GetCultureInfo();
        _dadosDanfe = dadosDanfe;
        _danfeDataSet = danfeDataSet;

        // Hooked first because the page-start handler fills the parameter fields that all the band
        // handlers below write into.
        NFeEtiqueSC.StartPage += NFeEtiqueSC_StartPage;
        ReportTitle.BeforePrint += ReportTitle_BeforePrint;
        Table1.ManualBuild += Table1_ManualBuild;
        DivisaoIII.BeforePrint += DivisaoIII_BeforePrint;
        DivisaoIV.BeforePrint += DivisaoIV_BeforePrint;
        DivisaoV.BeforePrint += DivisaoV_BeforePrint;
        DivisaoVI.BeforePrint += DivisaoVI_BeforePrint;
        DivisaoVII.BeforePrint += DivisaoVII_BeforePrint;
        DivisaoIX.BeforePrint += DivisaoIX_BeforePrint;
        DivisaoX.BeforePrint += DivisaoX_BeforePrint;
        DivisaoXI.BeforePrint += DivisaoXI_BeforePrint;
        DivisaoXII.BeforePrint += DivisaoXII_BeforePrint;
        DivisaoXIII.BeforePrint += DivisaoXIII_BeforePrint;
        DivisaoXIV.BeforePrint += DivisaoXIV_BeforePrint;
        DivisaoXV.BeforePrint += DivisaoXV_BeforePrint;
        DivisaoXVI.BeforePrint += DivisaoXVI_BeforePrint;
    }

    /// <summary>
    /// The discount subtotal is found by its exact description text; when it is absent or empty,
    /// both labels are hidden and the band shrinks by one label height so no blank gap is printed.
    /// </summary>
    private void DivisaoIII_BeforePrint(object sender, EventArgs e)
    {
        var vlrDesconto =
            _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Desconto R$")?.Valor;
        if (string.IsNullOrEmpty(vlrDesconto))
        {
            lblDescontoTitle.Visible = false;
            lblVlrDesconto.Visible = false;
            DivisaoIII.Height -= lblVlrDesconto.Height;
            return;
        }

        _p_Desconto.Value = vlrDesconto;
    }

    /// <summary>
    /// Unlike the discount band, a missing "other values" subtotal hides the whole band rather than
    /// single labels.
    /// </summary>
    private void DivisaoIV_BeforePrint(object sender, EventArgs e)
    {
        var vlrOutros =
            _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Valor outros (+) R$")?.Valor;
        if (string.IsNullOrEmpty(vlrOutros))
        {
            DivisaoIV.Visible = false;
            return;
        }

        _p_vlrOutros.Value = vlrOutros;
    }

    private void DivisaoIX_BeforePrint(object sender, EventArgs e)
    {
        _p_urlAutorizacao.Value = _dadosDanfe.UrlAutorizacao;
        // ReSharper disable once StringLiteralTypo
        _p_chave.Value = _danfeDataSet.NFe[0].chave;
    }

    private void DivisaoV_BeforePrint(object sender, EventArgs e)
    {
        var vlrFrete =
            _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Frete R$")?.Valor;
        // The band shows only when freight exists and parses to a nonzero decimal; "0" hides it,
        // while non-numeric text makes decimal.Parse throw.
        if (!string.IsNullOrEmpty(vlrFrete) && decimal.Parse(vlrFrete) != decimal.Zero)
        {
            _p_vlrFrete.Value = vlrFrete;
            return;
        }

        DivisaoV.Visible = false;
    }

    private void DivisaoVI_BeforePrint(object sender, EventArgs e)
    {
        _p_vNF.Value = _danfeDataSet.total[0].vNF;
    }

    /// <summary>
    /// Lists every payment on its own line and computes the change as the sum of payments minus the
    /// invoice total. With payments of 50 and 30 and a total of 75, this gives 80 − 75 = 5, so the
    /// change is set to "5". When the payments exactly match or fall short, the change is not
    /// positive and Child is hidden instead.
    /// </summary>
    private void DivisaoVII_BeforePrint(object sender, EventArgs e)
    {
        decimal totalPag = 0; // Inicializando a variável para armazenar o total de pagamentos

        for (var i = 0; i < _danfeDataSet.pag.Count; i++)
        {
            // Construir a string para o tipo de pagamento
            _p_tPag.Value = _p_tPag.Value + _danfeDataSet.pag[i].tPag + Environment.NewLine;

            // Construir a string para o valor do pagamento
            _p_vPag.Value = _p_vPag.Value + "R$" + _danfeDataSet.pag[i].vPag + Environment.NewLine;

            // Acumula o valor total dos pagamentos
            totalPag += Convert.ToDecimal(_danfeDataSet.pag[i].vPag);
        }

        // Calcula o troco
        totalPag -= Convert.ToDecimal(_danfeDataSet.total[0].vNF);

        // Atribui o troco ao parâmetro correspondente se for maior que zero
        if (totalPag > 0)
        {
            // ToString uses the current culture's decimal format.
            _p_Troco.Value = totalPag.ToString();
            return;
        }

        Child.Visible = false;
    }

    /// <summary>
    /// Builds the consumer line from dest[0] and only the first delivery row. Example: name "Ana",
    /// street "Rua A", number "10", district "Centro", city "Joinville", UF "SC" yield " Ana - Rua
    /// A, 10, Centro, Joinville, SC - " followed by the document and then the CPF when present.
    /// Blank parts are skipped, but the leading space and separators come from whichever part is
    /// appended.
    /// </summary>
    private void DivisaoX_BeforePrint(object sender, EventArgs e)
    {
        // Verificação de destinatário vazio
        if (string.IsNullOrWhiteSpace(_danfeDataSet.dest[0].documento))
        {
            // A blank document alone decides the "not identified" text, even when a name or
            // delivery address exists.
            _p_infoConsumidor.Value = "NÃO IDENTIFICADO";
            return;
        }

        StringBuilder sb = new StringBuilder();

        // Verificação e append do Nome do Consumidor
        if (!string.IsNullOrWhiteSpace(_danfeDataSet.dest[0].xNome))
        {
            sb.Append($" {_danfeDataSet.dest[0].xNome}");
        }

        // Verificação de dados de entrega
        if (_danfeDataSet.entrega.Count > 0)
        {
            // Verificação e append do Logradouro
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].xLgr))
            {
                sb.Append($" - {_danfeDataSet.entrega[0].xLgr}");
            }

            // Verificação e append do Número
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].nro))
            {
                sb.Append($", {_danfeDataSet.entrega[0].nro}");
            }

            // Verificação e append do Complemento
            // ReSharper disable once StringLiteralTypo
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].xCpl))
            {
                sb.Append($", {_danfeDataSet.entrega[0].xCpl}");
            }

            // Verificação e append do Bairro
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].xBairro))
            {
                sb.Append($", {_danfeDataSet.entrega[0].xBairro}");
            }

            // Verificação e append do Município
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].xMun))
            {
                sb.Append($", {_danfeDataSet.entrega[0].xMun}");
            }

            // Verificação e append da UF
            if (!string.IsNullOrWhiteSpace(_danfeDataSet.entrega[0].UF))
            {
                sb.Append($", {_danfeDataSet.entrega[0].UF}");
            }
        }

        // View Documento
        sb.Append($" - {_danfeDataSet.dest[0].documento}");

        // Verificação e append do CPF
        if (!string.IsNullOrWhiteSpace(_danfeDataSet.dest[0].CPF))
        {
            sb.Append($" {_danfeDataSet.dest[0].CPF}");
        }

        // Atribuição do valor ao parâmetro
        _p_infoConsumidor.Value = sb.ToString();
    }

    private void DivisaoXI_BeforePrint(object sender, EventArgs e)
    {
        _p_nNF.Value = _danfeDataSet.NFe[0].nNF;
        _p_nSerie.Value = _danfeDataSet.NFe[0].serie;
        // The emission date is read through the registered report data (table ide, column dhEmi),
        // not from _danfeDataSet; a null column value arrives as a null string.
        _p_dhEmi.Value = GetValueStringFrom(table: "ide", column: "dhEmi").FormatToDateTimeString();
    }

    private void DivisaoXII_BeforePrint(object sender, EventArgs e)
    {
        _p_nProtAut.Value = _danfeDataSet.NFe[0].nProt;
        _p_dhRecbto.Value = _danfeDataSet.NFe[0].dhRecbto.FormatToDateTimeString();
    }

    private void DivisaoXIII_BeforePrint(object sender, EventArgs e)
    {
        _p_tpNF.Value = _danfeDataSet.NFe[0].tpNF;
        // Fixed text; no via value reaches this report.
        _p_tipoViaDocumento.Value = "Via Consumidor";
    }

    private void DivisaoXIV_BeforePrint(object sender, EventArgs e)
    {
        // The barcode encodes the same access key that DivisaoIX writes to p_chave.
        _p_Barcode.Value = _danfeDataSet.NFe[0].chave;
    }

    private void DivisaoXV_BeforePrint(object sender, EventArgs e)
    {
        var vlrvTotTrib = _danfeDataSet.total[0].vTotTrib;

        // The tax note appears only when vTotTrib is non-empty; otherwise its label is hidden.
        // infCpl is set in both cases, so infAd must have a first row.
        if (!string.IsNullOrEmpty(vlrvTotTrib))
        {
            _p_infoTributos.Value = "Informação dos Tributos Totais Incidentes (Lei Federal 12.741 /2012). R$ " + vlrvTotTrib;
        }
        else
        {
            lblInfoTributos.Visible = false;
        }

        _p_infAdicInfCpl.Value = _danfeDataSet.infAd[0].infCpl;
    }

    private void DivisaoXVI_BeforePrint(object sender, EventArgs e)
    {
        // Becomes null when no "Valor total R$" subtotal exists.
        var vlrTotal =
            _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Valor total R$")?.Valor;
        _p_vlrSubtotal.Value = vlrTotal;
    }

    /// <summary>
    /// Runs on every page start, so the fields are looked up again for each page.
    /// </summary>
    private void InitializeParameters()
    {
        _p_emitNome = Report.GetParameterByName("p_emitNome");
        _p_emitCNPJ = Report.GetParameterByName("p_emitCNPJ");
        _p_emitIE = Report.GetParameterByName("p_emitIE");
        _p_emitEndereco = Report.GetParameterByName("p_emitEndereco");
        _p_cProd = Report.GetParameterByName("p_cProd");
        _p_xProd = Report.GetParameterByName("p_xProd");
        _p_qTrib = Report.GetParameterByName("p_qTrib");
        _p_uTrib = Report.GetParameterByName("p_uTrib");
        _p_vlrUnit = Report.GetParameterByName("p_vlrUnit");
        _p_vlrTotal = Report.GetParameterByName("p_vlrTotal");
        _p_Desconto = Report.GetParameterByName("p_Desconto");
        _p_vlrOutros = Report.GetParameterByName("p_vlrOutros");
        _p_vlrFrete = Report.GetParameterByName("p_vlrFrete");
        _p_vNF = Report.GetParameterByName("p_vNF");
        _p_tPag = Report.GetParameterByName("p_tPag");
        _p_vPag = Report.GetParameterByName("p_vPag");
        _p_Troco = Report.GetParameterByName("p_Troco");
        _p_urlAutorizacao = Report.GetParameterByName("p_urlAutorizacao");
        // ReSharper disable once StringLiteralTypo
        _p_chave = Report.GetParameterByName("p_chave");
        _p_infoConsumidor = Report.GetParameterByName("p_infoConsumidor");
        _p_nNF = Report.GetParameterByName("p_nNF");
        _p_nSerie = Report.GetParameterByName("p_nSerie");
        _p_dhEmi = Report.GetParameterByName("p_dhEmi");
        _p_tipoViaDocumento = Report.GetParameterByName("p_tipoViaDocumento");
        _p_nProtAut = Report.GetParameterByName("p_nProtAut");
        _p_dhRecbto = Report.GetParameterByName("p_dhRecbto");
        _p_tpNF = Report.GetParameterByName("p_tpNF");
        _p_Barcode = Report.GetParameterByName("p_Barcode");
        _p_infoTributos = Report.GetParameterByName("p_infoTributos");
        _p_infAdicInfCpl = Report.GetParameterByName("p_infAdicInfCpl");
        _p_vlrSubtotal = Report.GetParameterByName("p_vlrSubtotal");
    }

    private void NFeEtiqueSC_StartPage(object sender, EventArgs e)
    {
        InitializeParameters();
    }

    /// <summary>
    /// Builds the issuer address as "street, number complement - district, city/UF - country", then
    /// a newline and "Fone: phone". Example: "Rua B, 200 Sala 1 - Centro, Florianópolis/SC -
    /// Brasil". Complement and district are skipped when empty, but city, UF, country and phone are
    /// always written.
    /// </summary>
    private void ReportTitle_BeforePrint(object sender, EventArgs e)
    {
        var enderecoEmitente = new StringBuilder(
            _danfeDataSet.emit[0].xLgr + ", " + _danfeDataSet.emit[0].nro);
        // ReSharper disable once StringLiteralTypo
        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xCpl))
        {
            enderecoEmitente.Append($" {_danfeDataSet.emit[0].xCpl}");
        }

        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xBairro))
        {
            enderecoEmitente.Append($" - {_danfeDataSet.emit[0].xBairro}");
        }

        enderecoEmitente.Append($", {_danfeDataSet.emit[0].xMun}/{_danfeDataSet.emit[0].UF} - {_danfeDataSet.emit[0].xPais}");
        enderecoEmitente.Append($"{Environment.NewLine}Fone: {_danfeDataSet.emit[0].fone}");

        _p_emitNome.Value = _danfeDataSet.emit[0].xNome;
        if (!string.IsNullOrEmpty(_danfeDataSet.emit[0].xFant))
        {
            // The trade name is appended after the legal name only when it is present.
            _p_emitNome.Value = $"{_p_emitNome.Value} - {_danfeDataSet.emit[0].xFant}";
        }

        _p_emitCNPJ.Value = _danfeDataSet.emit[0].CNPJ;
        _p_emitIE.Value = _danfeDataSet.emit[0].IE;
        _p_emitEndereco.Value = enderecoEmitente.ToString();
    }

    /// <summary>
    /// Prints one table row per product by setting the row parameters and then calling PrintRow(0)
    /// and PrintColumns. Values are taken at print time, so they must be set before each print. An
    /// empty product list prints no rows.
    /// </summary>
    private void Table1_ManualBuild(object sender, EventArgs e)
    {
        for (var i = 0; i < _danfeDataSet.prod.Count; i++)
        {
            _p_cProd.Value = _danfeDataSet.prod[i].cProd;
            _p_xProd.Value = _danfeDataSet.prod[i].xProd;
            _p_qTrib.Value = _danfeDataSet.prod[i].qTrib;
            _p_uTrib.Value = _danfeDataSet.prod[i].uTrib;
            _p_vlrUnit.Value = _danfeDataSet.prod[i].vUnit;
            _p_vlrTotal.Value = _danfeDataSet.prod[i].vTotal;
            Table1.PrintRow(0);
            Table1.PrintColumns();
        }
    }

    /// <summary>
    /// Joins the names as "table.column" for the report lookup and returns null when the value is
    /// null.
    /// </summary>
    private string GetValueStringFrom(string table, string column)
    {
        var value = Report.GetColumnValue(table + "." + column);
        return value?.ToString();
    }
}
