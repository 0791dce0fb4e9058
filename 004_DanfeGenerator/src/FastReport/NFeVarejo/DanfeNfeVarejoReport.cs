/*
 * Fills the DanfeNfeVarejo report layout from a DanfeDataSet and the caller's DadosDanfe. The
 * constructor stores its inputs, sets the default thread culture, and wires one handler per band,
 * row, table or label. Each time a page starts, InitializeParameters looks up every report
 * parameter by name and throws if any is missing. The BeforePrint, AfterData and ManualBuild
 * handlers then copy values into those parameters or hide sections, so they rely on that
 * page-start step having run. SetDocumentCopyType must be called before the report is prepared if
 * the contingency copy label is to show anything other than the default Via.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using DanfeGenerator.Models.Datasource;
using FastReport.Data;
using MidaZa.Domain.Extensions;

namespace DanfeGenerator.FastReport.NFeVarejo
{
    [ExcludeFromCodeCoverage]
    public class DanfeNfeVarejoReport : global::FastReport.DanfeNfeVarejo
    {
        /// <summary>
        /// Caller input: the XML, the logo, the authorization URL, the message text and the print
        /// flags read by the handlers.
        /// </summary>
        private readonly DadosDanfe _dadosDanfe;
        private readonly DanfeDataSet _danfeDataSet;
        /// <summary>
        /// Normal or Resumido; Resumido hides the item table and its column titles.
        /// </summary>
        private readonly Formato _formato;
        /// <summary>
        /// Set only through SetDocumentCopyType and read only when the note was issued in plain
        /// contingency.
        /// </summary>
        private Via _documentCopyType;

        #region Parâmetros do Sistema

        /// <summary>
        /// Each field caches one report parameter. They stay null until the first page start, and
        /// any handler that writes to one before then would throw a NullReferenceException.
        /// </summary>
        private Parameter _p_enderEmitxCpl;
        private Parameter _p_emitCNPJ;
        private Parameter _p_prodCount;
        private Parameter _p_valorItens;
        private Parameter _p_desconto;
        private Parameter _p_valorOutros;
        private Parameter _p_valorTotal;
        private Parameter _p_totalvNF;
        private Parameter _p_pagvPag;
        private Parameter _p_detPagtPag;
        private Parameter _p_troco;
        private Parameter _p_urlAutorizacao;
        private Parameter _p_chave;
        private Parameter _p_infoConsumidor;
        private Parameter _p_idedhEmi;
        private Parameter _p_tipoViaDocumento;
        private Parameter _p_mensagemContingencia;
        private Parameter _p_NFedhRecbto;
        private Parameter _p_infoTributos;
        private Parameter _p_NFenProt;
        private Parameter _p_valorFrete;
        private Parameter _p_emitxNome;
        private Parameter _p_enderEmitxLgr;
        private Parameter _p_enderEmitNro;
        private Parameter _p_enderEmitxMun;
        private Parameter _p_enderEmitUF;
        private Parameter _p_prodcProd;
        private Parameter _p_prodxProd;
        private Parameter _p_prodvUnCom;
        private Parameter _p_prodvProd;
        private Parameter _p_produCom;
        private Parameter _p_prodqTrib;
        private Parameter _p_idenNF;
        private Parameter _p_ideSerie;
        private Parameter _p_infAdicInfCpl;
        private Parameter _p_infNFeSuplQRCode;
        private Parameter _p_MsgDestConsumidor;
        private Parameter _p_prodDesc;

        /// <summary>
        /// These four are written only by DataIbsCbs_BeforePrint, and only when at least one
        /// IBS/CBS total is present.
        /// </summary>
        private Parameter _p_valorBaseCalculoIbsCbs;
        private Parameter _p_valorCbs;
        private Parameter _p_valorIbsUf;
        private Parameter _p_valorIbsMun;

        #endregion Parâmetros do Sistema

        /// <summary>
        /// Every lookup goes through GetParameterByName, so a template that lacks any one of these
        /// names stops report generation with InvalidOperationException on the first page.
        /// </summary>
        private void InitializeParameters()
        {
            this._p_enderEmitxCpl = this.GetParameterByName("p_enderEmitxCpl");
            this._p_emitCNPJ = this.GetParameterByName("p_emitCNPJ");
            this._p_prodCount = this.GetParameterByName("p_prodCount");
            this._p_valorItens = this.GetParameterByName("p_valorItens");
            this._p_desconto = this.GetParameterByName("p_desconto");
            this._p_valorOutros = this.GetParameterByName("p_valorOutros");
            this._p_valorTotal = this.GetParameterByName("p_valorTotal");
            this._p_totalvNF = this.GetParameterByName("p_totalvNF");
            this._p_pagvPag = this.GetParameterByName("p_pagvPag");
            this._p_detPagtPag = this.GetParameterByName("p_detPagtPag");
            this._p_troco = this.GetParameterByName("p_troco");
            this._p_urlAutorizacao = this.GetParameterByName("p_urlAutorizacao");
            this._p_chave = this.GetParameterByName("p_chave");
            this._p_infoConsumidor = this.GetParameterByName("p_infoConsumidor");
            this._p_idedhEmi = this.GetParameterByName("p_idedhEmi");
            this._p_tipoViaDocumento = this.GetParameterByName("p_tipoViaDocumento");
            this._p_mensagemContingencia = this.GetParameterByName("p_mensagemContingencia");
            this._p_NFedhRecbto = this.GetParameterByName("p_NFedhRecbto");
            this._p_infoTributos = this.GetParameterByName("p_infoTributos");
            this._p_NFenProt = this.GetParameterByName("p_NFenProt");
            this._p_valorFrete = this.GetParameterByName("p_valorFrete");
            this._p_emitxNome = this.GetParameterByName("p_emitxNome");
            this._p_enderEmitxLgr = this.GetParameterByName("p_enderEmitxLgr");
            this._p_enderEmitNro = this.GetParameterByName("p_enderEmitNro");
            this._p_enderEmitxMun = this.GetParameterByName("p_enderEmitxMun");
            this._p_enderEmitUF = this.GetParameterByName("p_enderEmitUF");
            this._p_prodcProd = this.GetParameterByName("p_prodcProd");
            this._p_prodxProd = this.GetParameterByName("p_prodxProd");
            this._p_prodvUnCom = this.GetParameterByName("p_prodvUnCom");
            this._p_prodvProd = this.GetParameterByName("p_prodvProd");
            this._p_produCom = this.GetParameterByName("p_produCom");
            this._p_prodqTrib = this.GetParameterByName("p_prodqTrib");
            this._p_idenNF = this.GetParameterByName("p_idenNF");
            this._p_ideSerie = this.GetParameterByName("p_ideSerie");
            this._p_infAdicInfCpl = this.GetParameterByName("p_infAdicInfCpl");
            this._p_infNFeSuplQRCode = this.GetParameterByName("p_infNFeSuplQRCode");
            this._p_MsgDestConsumidor = this.GetParameterByName("p_MsgDestConsumidor");
            this._p_prodDesc = this.GetParameterByName("p_prodDesc");
            // The template name here is "p_valorBaseIbsCbs", which differs from the field name.
            this._p_valorBaseCalculoIbsCbs = this.GetParameterByName("p_valorBaseIbsCbs");
            this._p_valorCbs = this.GetParameterByName("p_valorCbs");
            this._p_valorIbsUf = this.GetParameterByName("p_valorIbsUf");
            this._p_valorIbsMun = this.GetParameterByName("p_valorIbsMun");
        }

        public DanfeNfeVarejoReport(DanfeDataSet danfeDataSet, DadosDanfe dadosDanfe, Formato formato)
        {
            // This sets the default culture for the whole process, not just this report. The
            // decimal parsing and ToString calls in the handlers use the current culture, so the
            // numbers stored in the data set must match the format of that culture.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = CultureInfoExtensions.GetCultureInfo();
            this._dadosDanfe = dadosDanfe;
            this._danfeDataSet = danfeDataSet;
            this._formato = formato;
            // The handlers use only the three fields assigned above, so they can be wired before
            // any data is read.
            Page.StartPage += Page1_StartPage;
            DivisaoI.BeforePrint += DivisaoI_BeforePrint;
            DivisaoIICabecalho.BeforePrint += DivisaoIICabecalho_BeforePrint;
            DivisaoIII.BeforePrint += DivisaoIII_BeforePrint;
            DivisaoV.BeforePrint += DivisaoV_BeforePrint;
            DivisaoVI.BeforePrint += DivisaoVI_BeforePrint;
            DivisaoVIIpartI.BeforePrint += DivisaoVIIpartI_BeforePrint;
            DivisaoVIIpartII.BeforePrint += DivisaoVIIpartII_BeforePrint;
            DivisaoVIIIpartI.BeforePrint += DivisaoVIIIpartI_BeforePrint;
            DivisaoVIIIpartII.BeforePrint += DivisaoVIIIpartII_BeforePrint;
            DivisaoX.BeforePrint += DivisaoX_BeforePrint;
            PageFooter.BeforePrint += PageFooter_BeforePrint;
            Table1.ManualBuild += Table1_ManualBuild;
            DescTotItemsRowData.AfterData += DescTotItemsRowData_AfterData;
            OtherVlTotItemsRowData.AfterData += OtherVlTotItemsRowData_AfterData;
            FreightRowData.BeforePrint += FreightRowData_BeforePrint;
            DataIbsCbs.BeforePrint += DataIbsCbs_BeforePrint;
            CopyTypeRowData.BeforePrint += CopyTypeRowData_BeforePrint;
            lblCabEnderEmit.BeforePrint += LblCabEnderEmit_BeforePrint;
            lblQueryUrl.BeforePrint += LblQueryUrl_BeforePrint;
            lblNFeIdColumns.BeforePrint += LblNFeIdColumns_BeforePrint;
            lblNFCeInfo.BeforePrint += LblNFCeInfo_BeforePrint;
            lblAuthDate.BeforePrint += LblAuthDate_BeforePrint;
            lblMessage.BeforePrint += LblMessage_BeforePrint;
            lblTaxBurdenInfo.BeforePrint += LblTaxBurdenInfo_BeforePrint;
            imgLogo.BeforePrint += ImgLogo_BeforePrint;
        }

        private void Page1_StartPage(object sender, EventArgs e)
        {
            // This runs on each page start, so the parameter lookups are repeated for every page
            // before that page's bands print.
            this.InitializeParameters();
        }

        #region BeforePrint

        private void DataIbsCbs_BeforePrint(object sender, EventArgs e)
        {
            // The IBS/CBS row is hidden only when all four totals in the first total row are null
            // or empty. If any one of them has a value, all four are copied, empty ones included.
            // The total table must have at least one row.
            if (this._danfeDataSet.total[0].vBCIBSCBS.IsNullOrEmpty() &&
                this._danfeDataSet.total[0].vCBS.IsNullOrEmpty() &&
                this._danfeDataSet.total[0].vIBSUF.IsNullOrEmpty() &&
                this._danfeDataSet.total[0].vIBSMun.IsNullOrEmpty())
            {
                this.DataIbsCbs.Visible = false;
            }
            else
            {
                this.DataIbsCbs.Visible = true;
                this._p_valorBaseCalculoIbsCbs.Value = this._danfeDataSet.total[0].vBCIBSCBS;
                this._p_valorCbs.Value = this._danfeDataSet.total[0].vCBS;
                this._p_valorIbsUf.Value = this._danfeDataSet.total[0].vIBSUF;
                this._p_valorIbsMun.Value = this._danfeDataSet.total[0].vIBSMun;
            }
        }

        /// <summary>
        /// Must be called before the report prepares; CopyTypeRowData_BeforePrint reads the value
        /// at print time.
        /// </summary>
        public void SetDocumentCopyType(Via documentCopyType)
        {
            this._documentCopyType = documentCopyType;
        }

        private void DivisaoI_BeforePrint(object sender, EventArgs e)
        {
            // Only the first emit row is used. The CNPJ goes through ToString("CNPJ"), while the
            // other issuer fields are copied as they are.
            this._p_emitCNPJ.Value = this._danfeDataSet.emit[0].CNPJ.ToString("CNPJ");
            this._p_emitxNome.Value = this._danfeDataSet.emit[0].xNome;
            this._p_enderEmitxLgr.Value = this._danfeDataSet.emit[0].xLgr;
            this._p_enderEmitNro.Value = this._danfeDataSet.emit[0].nro;
            this._p_enderEmitxMun.Value = this._danfeDataSet.emit[0].xMun;
            this._p_enderEmitUF.Value = this._danfeDataSet.emit[0].UF;
        }

        private void DivisaoIICabecalho_BeforePrint(object sender, EventArgs e)
        {
            // Only Resumido changes anything here; in Normal the header and column titles keep
            // their designed visibility.
            if (this._formato.Equals(Formato.Resumido))
            {
                this.DivisaoIICabecalho.Visible = false;
                this.lblProdCodTitle.Visible = false;
                this.lblProdDescrTitle.Visible = false;
                this.lblProdQtdTitle.Visible = false;
                this.lblProdVlUnitTitle.Visible = false;
                this.lblProdVlTotTitle.Visible = false;
            }
        }

        private void DivisaoIII_BeforePrint(object sender, EventArgs e)
        {
            // troco starts as the sum of all payments and then has vNF subtracted from it. For
            // example, payments of 50.00 and 30.00 against a vNF of 72.50 give 7.50, which is
            // shown as change. Payments equal to vNF give 0, and the change row is hidden.
            var troco = 0m;
            this._p_prodCount.Value = this._danfeDataSet.prod.Count;
            // Each subtotal is matched on its exact description; when no entry matches, the
            // parameter receives null.
            this._p_valorItens.Value = this._danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Valor itens R$")?.Valor;
            this._p_desconto.Value = this._danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Desconto R$")?.Valor;
            this._p_valorOutros.Value = this._danfeDataSet.SubTotais.FirstOrDefault(x => x.Descricao == "Valor outros (+) R$")?.Valor;
            this._p_valorTotal.Value = this._danfeDataSet.total[0].vProd;
            this._p_totalvNF.Value = this._danfeDataSet.total[0].vNF;
            // These are cleared before the loop. With += on the object Value, each payment appends
            // its type or amount followed by a newline, building two line-aligned columns. With no
            // payments both stay null, and troco becomes minus vNF, so the change row is hidden.
            this._p_detPagtPag.Value = null;
            this._p_pagvPag.Value = null;

            for (var i = 0; i < this._danfeDataSet.pag.Count; i++)
            {
                this._p_detPagtPag.Value += this._danfeDataSet.pag[i].tPag + Environment.NewLine;
                this._p_pagvPag.Value += this._danfeDataSet.pag[i].vPag + Environment.NewLine;
                // Convert.ToDecimal parses the string amount with the current culture and throws
                // on text that does not match it.
                troco += Convert.ToDecimal(this._danfeDataSet.pag[i].vPag);
            }

            troco -= Convert.ToDecimal(this._danfeDataSet.total[0].vNF);

            if (troco > 0)
            {
                // Formatted with the current culture set in the constructor.
                this._p_troco.Value = troco.ToString();
            }
            else
            {
                this.ValueChangeRowData.Visible = false;
            }
        }

        private void DivisaoV_BeforePrint(object sender, EventArgs e)
        {
            // The QR code parameter takes the authorization URL from DadosDanfe, not from the
            // XML's supplementary data.
            this._p_infNFeSuplQRCode.Value = this._dadosDanfe.UrlAutorizacao;
        }

        private void DivisaoVI_BeforePrint(object sender, EventArgs e)
        {
            this._p_infoConsumidor.Value = this.GetConsumidorInfo();
        }

        private void DivisaoVIIIpartI_BeforePrint(object sender, EventArgs e)
        {
            var tpEmis = this._danfeDataSet.NFe[0].tpEmis;

            // Both contingency kinds show part I. If a protocol number exists, the
            // pending-authorization part is hidden and its label is blanked. If it does not, that
            // part shows the contingency message. For any other emission type both parts are
            // hidden.
            if (tpEmis == Consts.Contingencia || tpEmis == Consts.ContingenciaEpec)
            {
                this.DivisaoVIIIpartI.Visible = true;

                if (!string.IsNullOrWhiteSpace(this._danfeDataSet.NFe[0].nProt))
                {
                    this.DivisaoVIIIpartIII.Visible = false;
                    this.lblInfoAutPendDivVIII.Text = string.Empty;
                }
                else
                {
                    this.DivisaoVIIIpartIII.Visible = true;
                    this._p_mensagemContingencia.Value = "EMITIDA EM CONTINGÊNCIA";
                }
            }
            else
            {
                this.DivisaoVIIIpartI.Visible = false;
                this.DivisaoVIIIpartIII.Visible = false;
            }
        }

        private void DivisaoVIIIpartII_BeforePrint(object sender, EventArgs e)
        {
            // This part shows only when tpAmb equals the homologation constant and is hidden
            // otherwise.
            if (this._danfeDataSet.NFe[0].tpAmb.Equals(Consts.HomologationEnvironment))
            {
                this.DivisaoVIIIpartII.Visible = true;
            }
            else
            {
                this.DivisaoVIIIpartII.Visible = false;
            }
        }

        private void DivisaoVIIpartI_BeforePrint(object sender, EventArgs e)
        {
            this._p_idenNF.Value = this._danfeDataSet.NFe[0].nNF;
            this._p_ideSerie.Value = this._danfeDataSet.NFe[0].serie;
            // infAd must have at least one row, even when the note has no additional information.
            this._p_infAdicInfCpl.Value = this._danfeDataSet.infAd[0].infCpl;
        }

        private void DivisaoVIIpartII_BeforePrint(object sender, EventArgs e)
        {
            // A whitespace-only nProt counts as present here, while DivisaoVIIIpartI_BeforePrint
            // tests it with IsNullOrWhiteSpace.
            if (string.IsNullOrEmpty(this._danfeDataSet.NFe[0].nProt))
            {
                this.DivisaoVIIpartII.Visible = false;
            }
            else
            {
                this._p_NFenProt.Value = this._danfeDataSet.NFe[0].nProt;
            }
        }

        private void DivisaoX_BeforePrint(object sender, EventArgs e)
        {
            // This only ever turns the section on. When the text is blank, DivisaoX keeps whatever
            // visibility it was designed with.
            if (!string.IsNullOrEmpty(this._dadosDanfe.ImpDestConsumidor) &&
                !string.IsNullOrWhiteSpace(this._dadosDanfe.ImpDestConsumidor))
            {
                this.DivisaoX.Visible = true;
                this._p_MsgDestConsumidor.Value = this._dadosDanfe.ImpDestConsumidor;
            }
        }

        private void PageFooter_BeforePrint(object sender, EventArgs e)
        {
            // The footer is hidden only when ImprimeRodape is false; otherwise it keeps its
            // designed visibility.
            if (!this._dadosDanfe.ImprimeRodape)
            {
                this.PageFooter.Visible = false;
            }
        }

        private void Table1_ManualBuild(object sender, EventArgs e)
        {
            // In Resumido no rows are printed and the whole item division is hidden.
            if (this._formato.Equals(Formato.Resumido))
            {
                this.DivisaoII.Visible = false;
            }
            else
            {
                // For each product, the parameters are loaded before PrintRow, so the row's
                // expressions read that product's values. Row 0 always prints, and row 1 prints
                // only when GerarValoresItens is set. Each row is followed by PrintColumns to emit
                // it. With no products the table produces nothing.
                for (var i = 0; i < this._danfeDataSet.prod.Count; i++)
                {
                    this._p_prodcProd.Value = this._danfeDataSet.prod[i].cProd;
                    this._p_prodxProd.Value = this._danfeDataSet.prod[i].xProd;
                    this._p_prodvUnCom.Value = this._danfeDataSet.prod[i].vUnit;
                    this._p_produCom.Value = this._danfeDataSet.prod[i].uTrib;
                    this._p_prodvProd.Value = this._danfeDataSet.prod[i].vTotal;
                    this._p_prodqTrib.Value = this._danfeDataSet.prod[i].qTrib;
                    this._p_prodDesc.Value = this._danfeDataSet.prod[i].vDesc;

                    Table1.PrintRow(0);
                    Table1.PrintColumns();

                    if (this._dadosDanfe.GerarValoresItens)
                    {
                        Table1.PrintRow(1);
                        Table1.PrintColumns();
                    }
                }
            }
        }

        private void CopyTypeRowData_BeforePrint(object sender, EventArgs e)
        {
            // The copy label appears only for Consts.Contingencia, not for the EPEC kind, unlike
            // DivisaoVIIIpartI.
            if (this._danfeDataSet.NFe[0].tpEmis.Equals(Consts.Contingencia))
            {
                // If no entry in DocumentCopyTypes has the stored Via as its key, FirstOrDefault
                // returns a default pair, and its default Value is assigned.
                this._p_tipoViaDocumento.Value = Consts.DocumentCopyTypes
                    .FirstOrDefault(x => x.Key == this._documentCopyType).Value;
            }
            else
            {
                this.CopyTypeRowData.Visible = false;
            }
        }

        private void DescTotItemsRowData_AfterData(object sender, EventArgs e)
        {
            // AfterData runs after the label has been filled, so its displayed text is what gets
            // tested. Empty text or a value of zero hides the row. Text that cannot be parsed
            // under the current culture throws FormatException.
            if (string.IsNullOrEmpty(this.lblDescTotItems.Text) || decimal.Parse(this.lblDescTotItems.Text) == 0m)
            {
                this.DescTotItemsRowData.Visible = false;
            }
        }

        private void FreightRowData_BeforePrint(object sender, EventArgs e)
        {
            // The freight row shows only when a "Frete R$" subtotal exists and parses to a
            // non-zero value; otherwise it is hidden.
            var valorFrete = this._danfeDataSet.SubTotais
                .FirstOrDefault(x => x.Descricao == "Frete R$")?.Valor;

            if (!string.IsNullOrEmpty(valorFrete) && decimal.Parse(valorFrete) != 0m)
            {
                this._p_valorFrete.Value = valorFrete;
            }
            else
            {
                this.FreightRowData.Visible = false;
            }
        }

        private void OtherVlTotItemsRowData_AfterData(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.lblOtherVlTotItems.Text) || decimal.Parse(this.lblOtherVlTotItems.Text) == 0m)
            {
                this.OtherVlTotItemsRowData.Visible = false;
            }
        }

        private void ImgLogo_BeforePrint(object sender, EventArgs e)
        {
            // The bitmap is chosen from DadosDanfe by UtilDanfeGenerator at print time.
            UtilDanfeGenerator.SetBitmap(this._dadosDanfe, this.imgLogo);
        }

        private void LblAuthDate_BeforePrint(object sender, EventArgs e)
        {
            this._p_NFedhRecbto.Value =
                this._danfeDataSet.NFe[0].dhRecbto.FormatToDateTimeString();
        }

        private void LblCabEnderEmit_BeforePrint(object sender, EventArgs e)
        {
            // The complement gets a trailing comma so it reads as part of the address line. When
            // the complement is empty the parameter is left unset.
            var xCpl = this._danfeDataSet.emit[0].xCpl;
            if (!string.IsNullOrEmpty(xCpl))
            {
                this._p_enderEmitxCpl.Value = xCpl + ",";
            }
        }

        private void LblMessage_BeforePrint(object sender, EventArgs e)
        {
            // Each pipe in Mensagem becomes a line break. A null Mensagem leaves the label text
            // null.
            this.lblMessage.Text = this._dadosDanfe.Mensagem?.Replace("|", Environment.NewLine).Trim();
        }

        private void LblNFCeInfo_BeforePrint(object sender, EventArgs e)
        {
            // dhEmi comes from the "ide" table through Report.GetColumnValue rather than from
            // _danfeDataSet, so it depends on the data registered with the report.
            var dhEmit = this.GetValueStringFrom("ide", "dhEmi");
            this._p_idedhEmi.Value = dhEmit.FormatToDateTimeString();
        }

        private void LblNFeIdColumns_BeforePrint(object sender, EventArgs e)
        {
            this._p_chave.Value = this._danfeDataSet.NFe[0].chave;
        }

        private void LblQueryUrl_BeforePrint(object sender, EventArgs e)
        {
            this._p_urlAutorizacao.Value =
                UtilDanfeGenerator.GetUrlDanfe(this._dadosDanfe, this._danfeDataSet);
        }

        private void LblTaxBurdenInfo_BeforePrint(object sender, EventArgs e)
        {
            // When vTotTrib is present, it is appended as an amount in reais to the fixed text. An
            // empty or null value hides the label.
            var vTotTrib = this._danfeDataSet.total[0].vTotTrib;

            if (!string.IsNullOrEmpty(vTotTrib))
            {
                this._p_infoTributos.Value = "Informação dos Tributos Totais Incidentes (Lei Federal 12.741 /2012). R$ "
                                            + vTotTrib;
            }
            else
            {
                this.lblTaxBurdenInfo.Visible = false;
            }
        }

        private string GetConsumidorInfo()
        {
            // A non-empty "entrega" tag in the XML takes precedence: the delivery details are
            // printed instead of the consumer details.
            var entregaElement = UtilDanfeGenerator.GetConteudoTag(this._dadosDanfe.Xml, "entrega");
            return entregaElement.Length > 0 ? Common.NFCeCommon.GetInfoEntrega(entregaElement) : Common.NFCeCommon.GetInfoConsumidor(this._danfeDataSet);
        }

        #endregion BeforePrint

        private Parameter GetParameterByName(string parameterName)
        {
            // Fails fast with the parameter's name in the message instead of returning null.
            return this.Report.Parameters.FindByName(parameterName) ??
                   throw new InvalidOperationException($"Parâmetro ({parameterName}) não encontrado no relatório!");
        }

        private string GetValueStringFrom(string table, string column)
        {
            // Builds a "table.column" path; the result is null when the report returns no value.
            var columnPath = table + "." + column;
            var value = this.Report.GetColumnValue(columnPath);
            return value?.ToString();
        }
    }
}
