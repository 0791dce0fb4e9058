/*
 * Fills a 56 mm receipt layout for a CF-e from a DanfeDataSet, the display options in DadosDanfe
 * and a Formato. The constructor stores these and hooks handlers to the page StartPage event, to
 * the bands' BeforePrint events and to the item table's ManualBuild event, which FastReport calls
 * while it builds the report. The StartPage handler looks up every report parameter by name into
 * fields, and the band handlers depend on those fields being set. Most handlers read the first row
 * of a data-set table, write parameter values, or hide their band. In Resumido format the item
 * table and the fiscal-note band are hidden and a one-line total is shown.
 */
using System.Linq;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport;
using FastReport.Data;
using System;
using System.Globalization;

namespace DanfeGenerator.FastReport.CFe56mm
{
    /// <summary>
    /// The bands, the table and the logo object used here, such as DivisaoI, Table1 and
    /// logoCabecalho, are members of the base report class.
    /// </summary>
    internal class DanfeCfe56MmReport : global::FastReport.DanfeCfe56Mm
    {
        /// <summary>
        /// Set once by the constructor and then only read by the handlers.
        /// </summary>
        private readonly DadosDanfe _dadosDanfe;
        private readonly DanfeDataSet _danfeDataSet;
        private readonly Formato _formato;

        /// <summary>
        /// Set by InitializeParameters, null until then; the handlers write to their Value, and
        /// several append to the Value they find.
        /// </summary>
        private Parameter p_Barcode;
        private Parameter p_Chave;
        private Parameter p_CPFConsumidor;
        private Parameter p_cProd;
        private Parameter p_DateHourEmit;
        private Parameter p_Descricao;
        private Parameter p_DescSubtot;
        private Parameter p_Destinatario;
        private Parameter p_Endereco;
        private Parameter p_EnderecoEntrega;
        private Parameter p_InfoComplementar;
        private Parameter p_InfosEmit;
        private Parameter p_MsgDestConsumidor;
        private Parameter p_NomeAppMobileUF;
        private Parameter p_NomeConsumidor;
        private Parameter p_NumItem;
        private Parameter p_NumNF;
        private Parameter p_NumSerieSAT;
        private Parameter p_ObsFiscal;
        private Parameter p_QRCode;
        private Parameter p_qTrib;
        private Parameter p_TotalResumido;
        private Parameter p_TotDescAcrItem;
        private Parameter p_TotTrib;
        private Parameter p_tPag;
        private Parameter p_uTrib;
        private Parameter p_VlrNF;
        private Parameter p_VlrSubtot;
        private Parameter p_vPag;
        private Parameter p_vTotal;
        private Parameter p_vTotBrutItens;
        private Parameter p_vTotTrib;
        private Parameter p_vUnit;
        private Parameter p_vValor;
        private Parameter p_xFant;
        private Parameter p_xNome;
        private Parameter p_xProd;

        /// <summary>
        /// Runs on page start so the parameter fields are set before the band handlers write to
        /// them.
        /// </summary>
        private void CFe56mm_StartPage(object sender, EventArgs e)
        {
            InitializeParameters();
        }

        private void DivisaoCodBarras_BeforePrint(object sender, EventArgs e)
        {
            // With OcultarCodigoDeBarras set, the whole band is hidden and the key isn't copied;
            // otherwise spaces are removed from the access key before it goes to the barcode.
            if (_dadosDanfe.OcultarCodigoDeBarras)
            {
                DivisaoCodBarras.Visible = false;
                return;
            }

            p_Barcode.Value = _danfeDataSet.NFe[0].chave.Replace(" ", "");
        }

        private void DivisaoI_BeforePrint(object sender, EventArgs e)
        {
            var numExtrato = string.Empty;
            // Homologation prints the fixed number 000000 and production prints the document
            // number; any other tpAmb leaves it empty, giving just "Extrato ".
            switch (_danfeDataSet.NFe[0].tpAmb)
            {
                case Consts.HomologationEnvironment:
                    numExtrato = "000000";
                    break;
                case Consts.ProductionEnvironment:
                    numExtrato = _danfeDataSet.NFe[0].nNF;
                    break;
            }

            p_NumNF.Value = "Extrato " + numExtrato;
        }

        private void DivisaoII_BeforePrint(object sender, EventArgs e)
        {
            var tipoAmbiente = _danfeDataSet.NFe[0].tpAmb;
            // The band shows only for homologation and is hidden for production; for any other
            // value its visibility stays as the template set it.
            switch (tipoAmbiente)
            {
                case Consts.HomologationEnvironment:
                    DivisaoII.Visible = true;
                    return;
                case Consts.ProductionEnvironment:
                    DivisaoII.Visible = false;
                    return;
            }
        }

        private void DivisaoIII_BeforePrint(object sender, EventArgs e)
        {
            p_CPFConsumidor.Value = _danfeDataSet.dest[0].CPF;
            p_NomeConsumidor.Value = _danfeDataSet.dest[0].xNome;
        }

        private void DivisaoIV_BeforePrint(object sender, EventArgs e)
        {
            // The total is appended to the text the parameter already holds (a null Value counts
            // as empty) after Convert.ToDecimal under the current culture; in other formats the
            // band is hidden.
            if (_formato.Equals(Formato.Resumido))
                p_TotalResumido.Value = p_TotalResumido.Value + Convert.ToDecimal(_danfeDataSet.total[0].vNF).ToString();
            else
                DivisaoIV.Visible = false;
        }

        private void DivisaoIX_BeforePrint(object sender, EventArgs e)
        {
            // The message band is shown only when ImpDestConsumidor has a non-whitespace
            // character; otherwise its visibility stays as the template set it.
            if (string.IsNullOrEmpty(_dadosDanfe.ImpDestConsumidor) == false && _dadosDanfe.ImpDestConsumidor.Trim().Any() == true)
            {
                DivisaoIX.Visible = true;
                p_MsgDestConsumidor.Value = _dadosDanfe.ImpDestConsumidor;
            }

        }

        private void DivisaoV_BeforePrint(object sender, EventArgs e)
        {
            p_ObsFiscal.Value = _danfeDataSet.infAd[0].infAdFisco;
        }

        /// <summary>
        /// Subscribed to DivisaoV before DivisaoV_BeforePrint, and handlers run in subscription
        /// order, so in Resumido format the band is hidden first and the other handler still fills
        /// the fiscal note.
        /// </summary>
        private void DivisaoV_BeforePrint1(object sender, EventArgs e)
        {
            if (_formato.Equals(Formato.Resumido))
                DivisaoV.Visible = false;
        }

        private void DivisaoVII_BeforePrint(object sender, EventArgs e)
        {
            // Subtotal rows are found by their exact description text; a missing row gives null,
            // which counts as not shown.
            var valorTotalBruto = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Total Bruto de Itens")?.Valor;
            var valorTotalDescontos = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Total de descontos/acréscimos sobre item")?.Valor;
            // Both values go through decimal.Parse under the current culture, and spaces are
            // removed from the discount first, so "- 1,50" reads as -1.50 in pt-BR; a zero or
            // missing value is shown as the fixed text "0,00".
            var descontoAcrescimoVisible = !string.IsNullOrEmpty(valorTotalDescontos) && decimal.Parse(valorTotalDescontos.Replace(" ", string.Empty)) != default;
            var totalBrutoVisible = !string.IsNullOrEmpty(valorTotalBruto) && decimal.Parse(valorTotalBruto) != default;

            // Only the first row that describes a discount or a surcharge on the subtotal is used;
            // when there is neither, both subtotal labels are hidden.
            var descTitle = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Desconto sobre subtotal" || x.Descricao == "Acréscimo sobre subtotal")?.Descricao;

            if (totalBrutoVisible)
                p_vTotBrutItens.Value = valorTotalBruto;
            else
                p_vTotBrutItens.Value = "0,00";
            if (descontoAcrescimoVisible)
                p_TotDescAcrItem.Value = valorTotalDescontos;
            else
                p_TotDescAcrItem.Value = "0,00";

            if (!string.IsNullOrEmpty(descTitle))
            {
                var descValue = _danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == descTitle)?.Valor;
                p_DescSubtot.Value = descTitle;
                p_VlrSubtot.Value = descValue;
            }
            else
            {
                lblDescSubtot.Visible = false;
                lblVlrSubtot.Visible = false;
            }
        }

        private void DivisaoVIII_BeforePrint(object sender, EventArgs e)
        {
            p_VlrNF.Value = _danfeDataSet.total[0].vNF;

            // Each pag row adds one line to the type text and one to the amount text, so the two
            // columns line up row by row; the lines are appended to the Value the parameters
            // already hold.
            for (var i = 0; i < _danfeDataSet.pag.Count; i++)
            {
                p_tPag.Value = p_tPag.Value + _danfeDataSet.pag[i].tPag + Environment.NewLine;
                p_vPag.Value = p_vPag.Value + _danfeDataSet.pag[i].vPag + Environment.NewLine;
            }
        }

        private void DivisaoX_BeforePrint(object sender, EventArgs e)
        {
            // Writes the same fiscal note as DivisaoV_BeforePrint into the shared p_ObsFiscal
            // parameter.
            p_ObsFiscal.Value = _danfeDataSet.infAd[0].infAdFisco;
        }

        private void DivisaoXI_BeforePrint(object sender, EventArgs e)
        {
            var entregaString = _danfeDataSet.infAd[0].entrega;
            // The delivery block appears only when infAd has delivery text, and it then names the
            // recipient from the first dest row.
            if (!string.IsNullOrEmpty(entregaString))
            {
                p_EnderecoEntrega.Value = entregaString;
                p_Destinatario.Value = _danfeDataSet.dest[0].xNome;
            }
            else
                DivisaoXI.Visible = false;
        }

        private void DivisaoXII_BeforePrint(object sender, EventArgs e)
        {
            p_InfoComplementar.Value = _danfeDataSet.infAd[0].infCpl;
            p_TotTrib.Value = _danfeDataSet.total[0].vTotTrib;
        }

        private void DivisaoXIII_BeforePrint(object sender, EventArgs e)
        {
            p_NumSerieSAT.Value = _danfeDataSet.NFe[0].nSerieSAT;
            p_DateHourEmit.Value = _danfeDataSet.NFe[0].dEmi;
            p_Chave.Value = _danfeDataSet.NFe[0].chave;
        }

        private void DivisaoXIV_BeforePrint(object sender, EventArgs e)
        {
            p_QRCode.Value = _dadosDanfe.UrlAutorizacao;
        }

        private void DivisaoXV_BeforePrint(object sender, EventArgs e)
        {
            // Without an app name the parameter keeps whatever Value it already had.
            if (!string.IsNullOrEmpty(_dadosDanfe.NomeAppMobileUF))
            {
                p_NomeAppMobileUF.Value =
                    $"Consulte o QR Code pelo aplicativo \"{_dadosDanfe.NomeAppMobileUF}\", disponível na AppStore (Apple) e PlayStore (Android)";
            }
        }

        /// <summary>
        /// Each lookup goes through GetParameterByName, which throws InvalidOperationException when
        /// the template lacks the name, so every name listed here must exist in the report.
        /// </summary>
        private void InitializeParameters()
        {
            p_xFant = Report.GetParameterByName("p_xFant");
            p_xNome = Report.GetParameterByName("p_xNome");
            p_Endereco = Report.GetParameterByName("p_Endereco");
            p_InfosEmit = Report.GetParameterByName("p_InfosEmit");

            p_NumNF = Report.GetParameterByName("p_NumNF");
            p_CPFConsumidor = Report.GetParameterByName("p_CPFConsumidor");
            p_NomeConsumidor = Report.GetParameterByName("p_NomeConsumidor");

            p_TotalResumido = Report.GetParameterByName("p_TotalResumido");

            p_NumItem = Report.GetParameterByName("p_NumItem");
            p_cProd = Report.GetParameterByName("p_cProd");
            p_qTrib = Report.GetParameterByName("p_qTrib");
            p_uTrib = Report.GetParameterByName("p_uTrib");
            p_vUnit = Report.GetParameterByName("p_vUnit");
            p_vTotTrib = Report.GetParameterByName("p_vTotTrib");
            p_vTotal = Report.GetParameterByName("p_vTotal");
            p_Descricao = Report.GetParameterByName("p_Descricao");
            p_vValor = Report.GetParameterByName("p_vValor");
            p_xProd = Report.GetParameterByName("p_xProd");

            p_vTotBrutItens = Report.GetParameterByName("p_vTotBrutItens");
            p_TotDescAcrItem = Report.GetParameterByName("p_TotDescAcrItem");
            p_DescSubtot = Report.GetParameterByName("p_DescSubtot");
            p_VlrSubtot = Report.GetParameterByName("p_VlrSubtot");
            p_VlrNF = Report.GetParameterByName("p_VlrNF");

            p_tPag = Report.GetParameterByName("p_tPag");
            p_vPag = Report.GetParameterByName("p_vPag");

            p_ObsFiscal = Report.GetParameterByName("p_ObsFiscal");

            p_EnderecoEntrega = Report.GetParameterByName("p_EnderecoEntrega");
            p_Destinatario = Report.GetParameterByName("p_Destinatario");
            p_InfoComplementar = Report.GetParameterByName("p_InfoComplementar");

            p_NumSerieSAT = Report.GetParameterByName("p_NumSerieSAT");
            p_DateHourEmit = Report.GetParameterByName("p_DateHourEmit");
            p_Chave = Report.GetParameterByName("p_Chave");

            p_Barcode = Report.GetParameterByName("p_Barcode");
            p_QRCode = Report.GetParameterByName("p_QRCode");
            p_NomeAppMobileUF = Report.GetParameterByName("p_NomeAppMobileUF");

            p_TotTrib = Report.GetParameterByName("p_TotTrib");
            p_MsgDestConsumidor = Report.GetParameterByName("p_MsgDestConsumidor");
        }

        private void LogoCabecalho_BeforePrint(object sender, EventArgs e)
        {
            UtilDanfeGenerator.SetBitmap(_dadosDanfe, logoCabecalho);
        }

        private void PageFooter1_BeforePrint(object sender, EventArgs e)
        {
            PageFooter1.Visible = _dadosDanfe.ImprimeRodape;
        }

        private void PageHeader_BeforePrint(object sender, EventArgs e)
        {
            p_xFant.Value = _danfeDataSet.emit[0].xFant;
            p_xNome.Value = _danfeDataSet.emit[0].xNome;
            // The address parts are joined with single spaces, so an empty part such as xCpl
            // leaves a double space.
            p_Endereco.Value = $"{_danfeDataSet.emit[0].xLgr}, {_danfeDataSet.emit[0].nro} {_danfeDataSet.emit[0].xCpl} {_danfeDataSet.emit[0].xBairro} {_danfeDataSet.emit[0].xMun} {_danfeDataSet.emit[0].CEP}";
            // The CNPJ goes through the string ToString("CNPJ") mask, which reformats only a
            // 14-character value.
            p_InfosEmit.Value = $"CNPJ {_danfeDataSet.emit[0].CNPJ.ToString("CNPJ")}" +
                                $"IE {_danfeDataSet.emit[0].IE}" +
                                $"IM {_danfeDataSet.emit[0].IM}";
        }

        private void Table1_ManualBuild(object sender, EventArgs e)
        {
            // In Resumido format the item band is hidden and no rows are printed.
            if (_formato.Equals(Formato.Resumido))
                DivisaoVI.Visible = false;
            else
            {
                for (var i = 0; i < _danfeDataSet.prod.Count; i++)
                {
                    // Each product's values are copied into the item parameters first; then table
                    // row 0 and row 1 are printed, each followed by PrintColumns, so each product
                    // takes two rows in the output.
                    p_NumItem.Value = _danfeDataSet.prod[i].indexProd;
                    p_cProd.Value = _danfeDataSet.prod[i].cProd;
                    p_xProd.Value = _danfeDataSet.prod[i].xProd;
                    p_qTrib.Value = _danfeDataSet.prod[i].qTrib;
                    p_uTrib.Value = _danfeDataSet.prod[i].uTrib;
                    p_vUnit.Value = _danfeDataSet.prod[i].vUnit;
                    p_vTotTrib.Value = _danfeDataSet.prod[i].vTotTrib;
                    p_vTotal.Value = _danfeDataSet.prod[i].vTotal;
                    p_Descricao.Value = _danfeDataSet.prod[i].sDescricao;
                    p_vValor.Value = _danfeDataSet.prod[i].vValor;
                    Table1.PrintRow(0);
                    Table1.PrintColumns();
                    Table1.PrintRow(1);
                    Table1.PrintColumns();
                }
            }
        }

        public DanfeCfe56MmReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe, Formato formato)
        {
            // DefaultThreadCurrentCulture is static, so this sets the default culture for the
            // whole application, not just for this report.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();

            _dadosDanfe = dadosDanfe;
            _danfeDataSet = danfeDataSet;
            _formato = formato;
            // Handlers are attached once per instance; order matters only for DivisaoV, which gets
            // two handlers that run in the order they are added.
            CFe56mm.StartPage += new EventHandler(CFe56mm_StartPage);
            PageHeader.BeforePrint += new EventHandler(PageHeader_BeforePrint);
            DivisaoI.BeforePrint += new EventHandler(DivisaoI_BeforePrint);
            DivisaoII.BeforePrint += new EventHandler(DivisaoII_BeforePrint);
            DivisaoIII.BeforePrint += new EventHandler(DivisaoIII_BeforePrint);
            DivisaoIV.BeforePrint += new EventHandler(DivisaoIV_BeforePrint);
            DivisaoV.BeforePrint += new EventHandler(DivisaoV_BeforePrint1);
            DivisaoVII.BeforePrint += new EventHandler(DivisaoVII_BeforePrint);
            DivisaoVIII.BeforePrint += new EventHandler(DivisaoVIII_BeforePrint);
            DivisaoV.BeforePrint += new EventHandler(DivisaoV_BeforePrint);
            DivisaoX.BeforePrint += new EventHandler(DivisaoX_BeforePrint);
            DivisaoXI.BeforePrint += new EventHandler(DivisaoXI_BeforePrint);
            DivisaoXII.BeforePrint += new EventHandler(DivisaoXII_BeforePrint);
            DivisaoXIII.BeforePrint += new EventHandler(DivisaoXIII_BeforePrint);
            DivisaoCodBarras.BeforePrint += new EventHandler(DivisaoCodBarras_BeforePrint);
            DivisaoXIV.BeforePrint += new EventHandler(DivisaoXIV_BeforePrint);
            DivisaoXV.BeforePrint += new EventHandler(DivisaoXV_BeforePrint);
            DivisaoIX.BeforePrint += new EventHandler(DivisaoIX_BeforePrint);
            logoCabecalho.BeforePrint += new EventHandler(LogoCabecalho_BeforePrint);
            Table1.ManualBuild += new EventHandler(Table1_ManualBuild);
            PageFooter1.BeforePrint += new EventHandler(PageFooter1_BeforePrint);
        }
    }
}
