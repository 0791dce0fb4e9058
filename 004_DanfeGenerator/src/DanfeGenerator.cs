/*
 * Builds a DanfeDataSet from a fiscal document XML string. GenerateDanfe and GenerateDanfeNFC
 * first pass the input through _util.VerficarXml, which also sets the nfcom flag. A
 * GetSourceDataSet* method then loads the XML into a typed source DataSet, and the matching
 * GetDanfeDataSet* method copies its rows into a new DanfeDataSet, reformatting numbers, dates and
 * document numbers. Four source shapes are handled: NfeDataSet, NfeDataSet4, CfeDataSet and
 * CfeCancDataSet. The static converters share only the ns namespace, set the current thread
 * culture first and overwrite some source fields as they go; failures reach callers as
 * DanfeGeneratorException.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using DanfeGenerator.Exceptions;
using DanfeGenerator.Extensions;
using DanfeGenerator.Helpers;
using DanfeGenerator.Models;
using static DanfeGenerator.Models.Consts;
using DanfeGenerator.Models.Datasource;

namespace DanfeGenerator
{
    /// <summary>
    /// Marked visible to COM, so COM clients can create the class through its implicit public
    /// parameterless constructor and call GenerateDanfe and GenerateDanfeNFC; the private static
    /// converters are not exposed that way.
    /// </summary>
    [ComVisible(true)]
    public class DanfeGenerator
    {
        /// <summary>
        /// The only instance state. It is handed the static ns namespace, which is declared further
        /// down but is already initialized here, because static field initializers run before the
        /// first instance is built. Both public methods use it only to run VerficarXml on the
        /// incoming XML.
        /// </summary>
        private readonly UtilDanfeGenerator _util = new UtilDanfeGenerator(ns);

        /// <summary>
        /// Converts a CfeDataSet into a new DanfeDataSet. The NFe row is added first because every
        /// later row (emit, dest, prod, pag, total, SubTotais, ISSQN, infAd) is linked to
        /// ds2.NFe[0]. Rows at index 0 of ide, infCFe, emit, enderEmit, dest, pgto, total and
        /// ICMSTot are read without a count check, so each of those tables must hold at least one
        /// row; an empty one throws IndexOutOfRangeException, which the public caller wraps.
        /// </summary>
        private static DanfeDataSet GetDanfeDataSetVersao006(CfeDataSet ds1, byte[] logoBinary = null)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfoExtensions.GetCultureInfo();

            var ds2 = new DanfeDataSet();
            var ender = string.Empty;
            var infAdProd = string.Empty;
            var totalItens = 0;
            // dEmi is read as eight digits YYYYMMDD and hEmi as six digits HHMMSS, giving
            // 'DD/MM/YYYY - HH:MM:SS'. Shorter strings make Substring throw
            // ArgumentOutOfRangeException.
            var emissao = ds1.ide[0].dEmi.Substring(6, 2) + "/" + ds1.ide[0].dEmi.Substring(4, 2) + "/" + ds1.ide[0].dEmi.Substring(0, 4) + " - " + ds1.ide[0].hEmi.Substring(0, 2) + ":" +
                          ds1.ide[0].hEmi.Substring(2, 2) + ":" + ds1.ide[0].hEmi.Substring(4, 2);
            // The key comes from the infCFe Id attribute with the text 'CFe' removed before
            // masking, and nserieSAT goes through FormataChave. Empty strings fill the columns
            // this method has no source for.
            ds2.NFe.AddNFeRow("1", string.Empty, string.Empty, string.Empty, string.Empty, ds1.ide[0].nCFe, string.Empty, "1", ds1.ide[0].tpAmb,
                              UtilDanfeGenerator.FormataChave(ds1.ide[0].nserieSAT), "1", ds1.ide[0].cUF, UtilDanfeGenerator.GetChaveMasked(ds1.infCFe[0].Id.Replace("CFe", "")), null, emissao, string.Empty,
                              string.Empty);

            //Emitente
            var enderCompl = ds1.enderEmit[0].IsxCplNull() ? string.Empty : ds1.enderEmit[0].xCpl;
            // Optional columns are guarded with their Is...Null methods because reading a DBNull
            // column through a typed DataSet property throws StrongTypingException; an absent
            // value becomes an empty string here.
            var im = ds1.emit[0].IsIMNull() ? string.Empty : ds1.emit[0].IM;
            var emitfanta = ds1.emit[0].IsxFantNull() ? string.Empty : ds1.emit[0].xFant;
            // Unlike the other optional emitter fields, a missing street number is kept as null
            // instead of an empty string.
            var nroEnder = ds1.enderEmit[0].IsnroNull() ? null : ds1.enderEmit[0].nro;

            // The emitter CNPJ and CEP go through StringExtensions.ToString with the 'CNPJ' and
            // 'CEP' modes; the logo bytes, null when the caller passes none, are stored on this
            // row as the last argument.
            ds2.emit.AddemitRow(ds2.NFe[0], StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ"), ds1.emit[0].xNome, emitfanta, "", ds1.enderEmit[0].xLgr, nroEnder, enderCompl, ds1.enderEmit[0].xBairro,
                                ds1.enderEmit[0].xMun, string.Empty, StringExtensions.ToString(ds1.enderEmit[0].CEP, "CEP"), string.Empty, string.Empty, ds1.emit[0].IE, string.Empty, im, logoBinary);

            //Destinatário
            ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ");
            // The destination label carries a trailing space ('CPF ' or 'CNPJ '). A CPF wins over
            // a CNPJ when both are present; with neither, both label and number stay empty.
            var tipoDoc = string.Empty;
            var numeroDoc = string.Empty;
            // dest[0] is read without a count check, so the CFe must contain a dest row even when
            // it carries no document.
            var cpfdest = ds1.dest[0].IsCPFNull() ? string.Empty : ds1.dest[0].CPF;
            var cnpjdest = ds1.dest[0].IsCNPJNull() ? string.Empty : ds1.dest[0].CNPJ;

            if (!string.IsNullOrEmpty(cpfdest))
            {
                tipoDoc = "CPF ";
                numeroDoc = StringExtensions.ToString(cpfdest, "CPF");
            }
            else if (!string.IsNullOrEmpty(cnpjdest))
            {
                tipoDoc = "CNPJ ";
                numeroDoc = StringExtensions.ToString(cnpjdest, "CNPJ");
            }
            else
            {
                tipoDoc = "";
            }

            var destName = ds1.dest[0].IsxNomeNull() ? string.Empty : ds1.dest[0].xNome;

            // Only the document number, name and label are filled; every destination address
            // column receives an empty string.
            ds2.dest.AdddestRow(ds2.NFe[0], numeroDoc, destName, tipoDoc, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            // Itens da NF
            var isdesc = false;
            // Accumulator for the 'Total de descontos/acréscimos sobre item' subtotal. It is not
            // touched inside the item loop; after the loop it becomes vOutro minus vDesc taken
            // from ICMSTot.
            var vTotalDescItem = 0.0M;

            // One pass per prod row. det, imposto and ISSQN rows are matched to the item by
            // position i, each guarded by a count check, while the ICMS group rows further down
            // are matched by det_Id through their parent rows.
            for (var i = 0; i < ds1.prod.Count; i++)
            {
                if (ds1.det.Count > i && !ds1.det[i].IsinfAdProdNull())
                {
                    infAdProd = ds1.det[i].infAdProd;
                }

                // Defaults to '0' when there is no imposto row at this position or its vItem12741
                // column is null, so the formatting calls below always receive a string.
                var vitem12741 = "0";
                if (ds1.imposto.Count > i)
                {
                    var impostoRow = ds1.imposto[i];
                    vitem12741 = impostoRow.IsvItem12741Null() ? "0" : impostoRow.vItem12741;
                }

                var prodRow = ds1.prod[i];

                // An empty string means absent for the four per-item adjustments; the blocks below
                // test against "" rather than null.
                var vdesc = prodRow.IsvDescNull() ? string.Empty : prodRow.vDesc;
                var voutro = prodRow.IsvOutroNull() ? string.Empty : prodRow.vOutro;
                var vRatDesc = prodRow.IsvRatDescNull() ? string.Empty : prodRow.vRatDesc;
                var vRatAcr = prodRow.IsvRatAcrNull() ? string.Empty : prodRow.vRatAcr;
                // Two parallel text columns: strInfoDescAcr holds labels and strValoresDescAcr the
                // signed values, one entry per line, so line n of one matches line n of the other.
                // Example: vDesc "1.00" and vOutro "0.50" give the labels 'desconto sobre item'
                // and 'acréscimo sobre item' on two lines, and the values '- ' and '+ ' each
                // followed by its formatted amount.
                var strInfoDescAcr = new StringBuilder();
                var strValoresDescAcr = new StringBuilder();

                // A per-item discount, and below a per-item surcharge, sets isdesc, which later
                // adds the 'Total Bruto de Itens' subtotal row; the apportioned amounts and the
                // ISSQN lines do not set it.
                if (vdesc != "")
                {
                    strInfoDescAcr.Append("desconto sobre item");
                    // The dot in the XML value is swapped for a comma before 'Dec' formatting, as
                    // for the other amounts below.
                    strValoresDescAcr.Append("- " + StringExtensions.ToString(vdesc.Replace(".", ","), "Dec"));
                    isdesc = true;
                }
                if (voutro != "")
                {
                    // Only the label builder is tested, but both builders always gain a newline
                    // together, so their line counts stay equal and the first entry has no leading
                    // newline.
                    if (strInfoDescAcr.ToString() != "")
                    {
                        strInfoDescAcr.Append(Environment.NewLine);
                        strValoresDescAcr.Append(Environment.NewLine);
                    }
                    strInfoDescAcr.Append("acréscimo sobre item");
                    strValoresDescAcr.Append("+ " + StringExtensions.ToString(voutro.Replace(".", ","), "Dec"));
                    isdesc = true;
                }
                if (vRatDesc != "")
                {
                    decimal vRatDescD;
                    // The apportioned discount is parsed back from its formatted text with
                    // decimal.TryParse; a failed parse leaves 0. Only a value above zero adds the
                    // 'rateio de desconto sobre subtotal' line, so a present "0.00" prints
                    // nothing.
                    decimal.TryParse(StringExtensions.ToString(vRatDesc.Replace(".", ","), "Dec"), out vRatDescD);

                    if (vRatDescD > 0)
                    {
                        if (strInfoDescAcr.ToString() != "")
                        {
                            strInfoDescAcr.Append(Environment.NewLine);
                            strValoresDescAcr.Append(Environment.NewLine);
                        }
                        strInfoDescAcr.Append("rateio de desconto sobre subtotal");
                        strValoresDescAcr.Append("- " + StringExtensions.ToString(vRatDesc.Replace(".", ","), "Dec"));
                    }
                }
                if (vRatAcr != "")
                {
                    decimal vRatAcrD;
                    // Same rule for the apportioned surcharge: only a parsed value above zero adds
                    // a '+' line.
                    decimal.TryParse(StringExtensions.ToString(vRatAcr.Replace(".", ","), "Dec"), out vRatAcrD);
                    if (vRatAcrD > 0)
                    {
                        if (strInfoDescAcr.ToString() != "")
                        {
                            strInfoDescAcr.Append(Environment.NewLine);
                            strValoresDescAcr.Append(Environment.NewLine);
                        }
                        strInfoDescAcr.Append("rateio de acréscimo sobre subtotal");
                        strValoresDescAcr.Append("+ " + StringExtensions.ToString(vRatAcr.Replace(".", ","), "Dec"));
                    }
                }

                // ISSQN
                if (ds1.ISSQN.Count > i)
                {
                    // Null when the item has no ISSQN deduction; Convert.ToDecimal turns a null
                    // string into 0, so the test below then fails and no deduction line is
                    // written.
                    var vDeducISSQN = ds1.ISSQN[i].IsvDeducISSQNNull() ? null : StringExtensions.ToString(ds1.ISSQN[i].vDeducISSQN.Replace(".", ","), "Dec");
                    if (Convert.ToDecimal(vDeducISSQN) > 0)
                    {
                        if (strInfoDescAcr.ToString() != "")
                        {
                            strInfoDescAcr.Append(Environment.NewLine);
                            strValoresDescAcr.Append(Environment.NewLine);
                        }
                        strInfoDescAcr.Append("dedução para ISSQN");
                        // Unlike the other entries, this value is the already formatted
                        // vDeducISSQN behind a '- ' prefix.
                        strValoresDescAcr.Append($"- {vDeducISSQN}");
                    }

                    // The ISSQN base is always appended whenever this item has an ISSQN row, even
                    // when it is zero.
                    var vBCISSQN = StringExtensions.ToString(ds1.ISSQN[i].vBC.Replace(".", ","), "Dec");
                    if (strInfoDescAcr.ToString() != "")
                    {
                        strInfoDescAcr.Append(Environment.NewLine);
                        strValoresDescAcr.Append(Environment.NewLine);
                    }
                    strInfoDescAcr.Append("base de cálculo ISSQN");
                    // The base is written with no sign prefix.
                    strValoresDescAcr.Append($"{vBCISSQN}");
                }

                // Counts loop passes, so after the loop it equals ds1.prod.Count; it feeds the
                // item-count column of the total row.
                totalItens++;
                var moreThenTwoDigits = false;
                // Chooses three decimals for the unit price only when the third fractional digit
                // is not zero. Examples: "12.345" has the fraction "345" with third digit '5', so
                // 'Dec3'; "12.340" ends in '0', so 'Dec'; "12.50" has only two digits, so 'Dec'.
                // vUnCom must contain a '.', otherwise index 1 does not exist and the split result
                // throws.
                var vUnComSplitted = prodRow.vUnCom.Split('.');
                if (vUnComSplitted[1].Length > 2)
                {
                    if (vUnComSplitted[1][2] != '0')
                    {
                        moreThenTwoDigits = true;
                    }
                }

                ds2.prod.AddprodRow(ds2.NFe[0],
                                    prodRow.cProd,
                                    prodRow.xProd,
                                    prodRow.NCM,
                                    prodRow.CFOP, prodRow.uCom,
                                    Convert.ToDouble(prodRow.qCom.Replace(".", ",")).ToString(),
                                    StringExtensions.ToString(prodRow.vUnCom.Replace(".", ","), moreThenTwoDigits ? "Dec3" : "Dec"),
                                    StringExtensions.ToString(prodRow.vProd.Replace(".", ","), "Dec"),
                                    "", "", "", "", "", "",
                                    infAdProd,
                                    StringExtensions.ToString(vitem12741.Replace(".", ","), "Dec"), (i + 1).ToString("000"),
                                    strInfoDescAcr.ToString(),
                                    strValoresDescAcr.ToString(),
                                    "", "", "", "", "", "");

                // Inicializando variáveis
                var cst = "0";
                // Defaults used when no ICMS group matches. In this CFe converter vBC, vIpi and
                // pIpi are never reassigned, so those columns always receive the formatted '0'.
                var vBC = "0";
                var vIcms = "0";
                var pIcms = "0";
                var vIpi = "0";
                var pIpi = "0";

                // Finds the item's ICMS group by walking each candidate row up to its imposto
                // parent and comparing det_Id with the item's. Tables are tried in the order
                // ICMS00, ICMS40, ICMSSN102, ICMSSN900, and only the first with a match is used.
                // The code is the Orig text followed by CST or CSOSN, e.g. Orig "0" and CST "00"
                // give "000".
                if (ds1.ICMS00.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    // Any has already shown that a matching row exists, so FirstOrDefault cannot
                    // return null here.
                    var icms00 = ds1.ICMS00.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms00.Orig + icms00.CST;
                    vIcms = icms00.vICMS;
                    pIcms = icms00.pICMS;
                }
                else if (ds1.ICMS40.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms40 = ds1.ICMS40.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms40.Orig + icms40.CST;
                }
                else if (ds1.ICMSSN102.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn102 = ds1.ICMSSN102.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn102.Orig + icmssn102.CSOSN;
                }
                else if (ds1.ICMSSN900.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    // Besides ICMS00, ICMSSN900 is the only group here that supplies the ICMS
                    // value and rate; ICMS40 and ICMSSN102 set only the code.
                    var icmssn900 = ds1.ICMSSN900.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn900.Orig + icmssn900.CSOSN;
                    vIcms = icmssn900.vICMS;
                    pIcms = icmssn900.pICMS;
                }

                // ds2.prod[i] is the row added in this same pass, since exactly one prod row is
                // added per iteration and nothing else adds to ds2.prod. Each value is swapped to
                // comma form and formatted before being stored; vTotTrib reuses vitem12741.
                if (cst != null) ds2.prod[i].CST = cst;
                if (vBC != null) ds2.prod[i].vBC = StringExtensions.ToString(vBC.Replace(".", ","), "Dec");
                if (vIcms != null) ds2.prod[i].vICMS = StringExtensions.ToString(vIcms.Replace(".", ","), "Dec");
                if (pIcms != null) ds2.prod[i].pICMS = StringExtensions.ToString(pIcms.Replace(".", ","), "Dec");
                if (vIpi != null) ds2.prod[i].vIPI = StringExtensions.ToString(vIpi.Replace(".", ","), "Dec");
                if (pIpi != null) ds2.prod[i].pIPI = StringExtensions.ToString(pIpi.Replace(".", ","), "Dec");
                if (vitem12741 != null) ds2.prod[i].vTotTrib = StringExtensions.ToString(vitem12741.Replace(".", ","), "Dec");
            }

            //Pagamento
            foreach (var pg in ds1.MP)
            {
                // The payment code in cMP is replaced on the source row by its description from
                // MethodsOfPayment before being copied, so ds1 holds descriptions afterwards; the
                // amount is formatted as usual.
                var description = string.Empty;
                MethodsOfPayment.TryGetValue(pg.cMP, out description);
                pg.cMP = description;
                ds2.pag.AddpagRow(ds2.NFe[0], pg.cMP, StringExtensions.ToString(pg.vMP.Replace(".", ","), "Dec"));
            }

            //Totais NF
            var vCFeLei = ds1.total[0].IsvCFeLei12741Null() ? "0" : ds1.total[0].vCFeLei12741;
            // Change stays empty unless pgto[0].vTroco converts to a non-zero decimal; pgto must
            // therefore hold a row.
            var vTroco = "";
            if (Convert.ToDecimal(ds1.pgto[0].vTroco) != 0)
            {
                vTroco = ds1.pgto[0].vTroco;
            }

            var vDescSubtot = "";
            var vAcresSubtot = "";
            // DescAcrEntr is optional; without it both subtotal adjustments stay empty and their
            // SubTotais rows are skipped.
            if (ds1.DescAcrEntr.Count > 0)
            {
                vDescSubtot = ds1.DescAcrEntr[0].IsvDescSubtotNull() ? string.Empty : ds1.DescAcrEntr[0].vDescSubtot;
                vAcresSubtot = ds1.DescAcrEntr[0].IsvAcresSubtotNull() ? string.Empty : ds1.DescAcrEntr[0].vAcresSubtot;
            }

            if (vTroco != "")
            {
                // Added after the loop over MP, so the 'Troco R$' row follows every payment row in
                // ds2.pag.
                ds2.pag.AddpagRow(ds2.NFe[0], "Troco R$", StringExtensions.ToString(vTroco.Replace(".", ","), "Dec"));
            }

            // ICMSTot.vProd fills two columns. vPIS and vCOFINS get only the comma swap, without
            // 'Dec' formatting. The item count uses '##0', so 0 items print as '0' and 12 as '12'.
            // The two subtotal adjustment strings are passed as read from the XML.
            ds2.total.AddtotalRow(ds2.NFe[0], StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vICMS.Replace(".", ","), "Dec"),
                                  string.Empty, string.Empty,
                                  StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"),
                                  string.Empty, string.Empty,
                                  StringExtensions.ToString(ds1.ICMSTot[0].vDesc.Replace(".", ","), "Dec"),
                                  string.Empty, string.Empty,
                                  ds1.ICMSTot[0].vPIS.Replace(".", ","), ds1.ICMSTot[0].vCOFINS.Replace(".", ","),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vOutro.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.total[0].vCFe.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(vCFeLei.Replace(".", ","), "Dec"),
                                  totalItens.ToString("##0"),
                                  vDescSubtot,
                                  vAcresSubtot,
                                  string.Empty, string.Empty, string.Empty, string.Empty);

            // Each flag is true when its subtotal adjustment is present and adds its own SubTotais
            // row below.
            var isdescsubtot = vDescSubtot != "";
            var isacressubtot = vAcresSubtot != "";

            // Net item adjustment from the totals: vOutro minus vDesc. Example: vDesc "1.50" and
            // vOutro "0.50" give -1.00, which the branch below negates and prints as '- ' followed
            // by 1.00 in '#,##0.00' form; equal values give 0 and no row.
            vTotalDescItem -= Convert.ToDecimal(ds1.ICMSTot[0].vDesc.Replace(".", ","));
            vTotalDescItem += Convert.ToDecimal(ds1.ICMSTot[0].vOutro.Replace(".", ","));

            // SubTotais rows are added in display order: gross item total, net item adjustment,
            // subtotal discount, subtotal surcharge. The gross row appears only when some item had
            // a discount or surcharge or a subtotal adjustment exists.
            if (isdesc || isdescsubtot || isacressubtot)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Total Bruto de Itens", StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"));
            }

            if (vTotalDescItem > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Total de descontos/acréscimos sobre item", $"+ {vTotalDescItem:#,##0.00}");
            }
            else if (vTotalDescItem < 0)
            {
                // Negated so the amount prints positive after the explicit '- ' sign.
                vTotalDescItem *= -1;
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Total de descontos/acréscimos sobre item", $"- {vTotalDescItem:#,##0.00}");
            }

            if (isdescsubtot)
            {
                // The subtotal discount is converted to decimal after the dot-to-comma swap and
                // printed with a '- ' prefix and '#,##0.00'.
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Desconto sobre subtotal", $"- {Convert.ToDecimal(vDescSubtot.Replace(".", ",")):#,##0.00}");
            }

            if (isacressubtot)
            {
                // The subtotal surcharge uses the same conversion with a '+ ' prefix.
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Acréscimo sobre subtotal", $"+ {Convert.ToDecimal(vAcresSubtot.Replace(".", ",")):#,##0.00}");
            }

            // ISSQN
            if (ds1.ISSQNtot.Count > 0)
            {
                // The ISSQNtot vISS value fills two columns of the ISSQN row; the row exists only
                // when ISSQNtot has a row.
                ds2.ISSQN.AddISSQNRow(ds2.NFe[0], ds1.ISSQNtot[0].vBC.Replace(".", ","), ds1.ISSQNtot[0].vISS.Replace(".", ","), ds1.ISSQNtot[0].vISS.Replace(".", ","));
            }

            //Endereço de entrega
            if (ds1.entrega.Count > 0)
            {
                // Delivery address text for infAd; a complement that is not null is followed by a
                // space so it sits between the number and the district. Without an entrega row
                // ender stays empty.
                var infocpl = "";
                infocpl = ds1.entrega[0].xCpl != null ? ds1.entrega[0].xCpl + " " : "";
                ender = $"Endereço: {ds1.entrega[0].xLgr}, {ds1.entrega[0].nro} {infocpl}{ds1.entrega[0].xBairro} {ds1.entrega[0].xMun} - {ds1.entrega[0].UF}";
            }

            //Informações Adicionais
            var obsFisco = string.Empty;
            // Only the first obsFisco row is used, joined as 'xCampo;xTexto'.
            if (ds1.obsFisco.Count > 0)
            {
                obsFisco = ds1.obsFisco[0].xCampo + ";" + ds1.obsFisco[0].xTexto;
            }

            // The fiscal observation text reaches infAd only inside this branch; without an
            // infAdic row it is dropped and only the delivery text is kept.
            if (ds1.infAdic.Count > 0)
            {
                var infCompl = string.Empty;

                if (!ds1.infAdic[0].IsinfCplNull() && !string.IsNullOrEmpty(ds1.infAdic[0].infCpl))
                {
                    infCompl = ds1.infAdic[0].infCpl;
                }
                ds2.infAd.AddinfAdRow(ds2.NFe[0], obsFisco, infCompl, string.Empty, string.Empty, string.Empty, ender);
            }
            else
            {
                ds2.infAd.AddinfAdRow(ds2.NFe[0], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, ender);
            }

            return ds2;
        }

        /// <summary>
        /// Converts a CfeCancDataSet. Two NFe rows are added: the first carries the cancelled key
        /// chCanc with the infCFe emission time, the second the document Id with the ide emission
        /// time, and every child row links to ds2.NFe[0], the first one. No items, payments or
        /// taxes are copied; totals are zeros except vCFe. ide, infCFe, emit, enderEmit and total
        /// need a row at index 0.
        /// </summary>
        private static DanfeDataSet GetDanfeDataSetVersao006Canc(CfeCancDataSet ds1, byte[] logoBinary = null)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfoExtensions.GetCultureInfo();

            var ds2 = new DanfeDataSet();
            var ender = string.Empty;

            var totalItens = 0;
            // ide and infCFe each carry their own dEmi/hEmi pair; both are reformatted to
            // 'DD/MM/YYYY - HH:MM:SS' from the same digit positions as in the sale converter.
            var emissao = ds1.ide[0].dEmi.Substring(6, 2) + "/" + ds1.ide[0].dEmi.Substring(4, 2) + "/" + ds1.ide[0].dEmi.Substring(0, 4) + " - " + ds1.ide[0].hEmi.Substring(0, 2) + ":" +
                          ds1.ide[0].hEmi.Substring(2, 2) + ":" + ds1.ide[0].hEmi.Substring(4, 2);
            var emissaoInfCFe = ds1.infCFe[0].dEmi.Substring(6, 2) + "/" + ds1.infCFe[0].dEmi.Substring(4, 2) + "/" + ds1.infCFe[0].dEmi.Substring(0, 4) + " - " + ds1.infCFe[0].hEmi.Substring(0, 2) + ":" +
                          ds1.infCFe[0].hEmi.Substring(2, 2) + ":" + ds1.infCFe[0].hEmi.Substring(4, 2);

            // The environment column is not read from tpAmb here: it is
            // Consts.HomologationEnvironment when signAC equals the fixed literal and
            // Consts.ProductionEnvironment otherwise.
            ds2.NFe.AddNFeRow("1", string.Empty, string.Empty, string.Empty, string.Empty, ds1.ide[0].nCFe, string.Empty, "1", ds1.ide[0].signAC == "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT" ? Consts.HomologationEnvironment : Consts.ProductionEnvironment,
                              UtilDanfeGenerator.FormataChave(ds1.ide[0].nserieSAT), "1", ds1.ide[0].cUF, UtilDanfeGenerator.GetChaveMasked(ds1.infCFe[0].chCanc.Replace("CFe", "")), null, emissaoInfCFe, string.Empty,
                              string.Empty);

            // Second header row; later rows reference only NFe[0], so this row has no children.
            ds2.NFe.AddNFeRow("1", string.Empty, string.Empty, string.Empty, string.Empty, ds1.ide[0].nCFe, string.Empty, "1", ds1.ide[0].signAC == "SGR-SAT SISTEMA DE GESTAO E RETAGUARDA DO SAT" ? Consts.HomologationEnvironment : Consts.ProductionEnvironment,
                              UtilDanfeGenerator.FormataChave(ds1.ide[0].nserieSAT), "1", ds1.ide[0].cUF, UtilDanfeGenerator.GetChaveMasked(ds1.infCFe[0].Id.Replace("CFe", "")), null, emissao, string.Empty,
                              string.Empty);

            //Emitente
            var enderCompl = ds1.enderEmit[0].IsxCplNull() ? string.Empty : ds1.enderEmit[0].xCpl;
            var emitfanta = ds1.emit[0].IsxFantNull() ? string.Empty : ds1.emit[0].xFant;
            var nroEnder = ds1.enderEmit[0].IsnroNull() ? null : ds1.enderEmit[0].nro;

            // Same emitter row as in the sale converter, except that the municipal registration
            // column is always empty.
            ds2.emit.AddemitRow(ds2.NFe[0], StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ"), ds1.emit[0].xNome, emitfanta, "", ds1.enderEmit[0].xLgr, nroEnder, enderCompl, ds1.enderEmit[0].xBairro,
                                ds1.enderEmit[0].xMun, string.Empty, StringExtensions.ToString(ds1.enderEmit[0].CEP, "CEP"), string.Empty, string.Empty, ds1.emit[0].IE, string.Empty, "", logoBinary);

            //Destinatário
            ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ");
            var tipoDoc = string.Empty;
            var numeroDoc = string.Empty;

            // dest is optional in this shape; with no row, or no document on it, label and number
            // stay empty.
            if (ds1.dest.Count > 0)
            {
                var cpfdest = ds1.dest[0].IsCPFNull() ? string.Empty : ds1.dest[0].CPF;
                var cnpjdest = ds1.dest[0].IsCNPJNull() ? string.Empty : ds1.dest[0].CNPJ;

                if (!string.IsNullOrEmpty(cpfdest))
                {
                    tipoDoc = "CPF ";
                    numeroDoc = StringExtensions.ToString(cpfdest, "CPF");
                }
                else if (!string.IsNullOrEmpty(cnpjdest))
                {
                    tipoDoc = "CNPJ ";
                    numeroDoc = StringExtensions.ToString(cnpjdest, "CNPJ");
                }
            }

            // The destination name is always empty for a cancellation.
            var destName = "";
            ds2.dest.AdddestRow(ds2.NFe[0], numeroDoc, destName, tipoDoc, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            //Totais NF
            var vMP = "0";

            ds2.total.AddtotalRow(ds2.NFe[0], "0",
                                  "0",
                                  string.Empty, string.Empty,
                                  "0",
                                  string.Empty, string.Empty,
                                  "0",
                                  string.Empty, string.Empty,
                                  "0", "0", "0",
                                  StringExtensions.ToString(ds1.total[0].vCFe.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(vMP.Replace(".", ","), "Dec"),
                                  totalItens.ToString("##0"),
                                  string.Empty,
                                  string.Empty,
                                  string.Empty, string.Empty, string.Empty, string.Empty);

            //Informações Adicionais
            if (ds1.obsFisco.Count > 0)
            {
                // For a cancellation the obsFisco xTexto goes into the complementary-information
                // column; ender is never assigned in this method, so the address column is empty.
                var infCompl = string.Empty;

                if (!string.IsNullOrEmpty(ds1.obsFisco[0].xTexto))
                {
                    infCompl = ds1.obsFisco[0].xTexto;
                }
                ds2.infAd.AddinfAdRow(ds2.NFe[0], string.Empty, infCompl, string.Empty, string.Empty, string.Empty, ender);
            }
            else
            {
                ds2.infAd.AddinfAdRow(ds2.NFe[0], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, ender);
            }
            return ds2;
        }

        /// <summary>
        /// Converts an NfeDataSet. Sections run in this order: header, emitter, entrega, retirada,
        /// destination, items with ICMS and IPI, ISSQN and SubTotais, payments and change, dup,
        /// fat, total, transport, volumes and additional information. NFe is added first because
        /// all rows link to ds2.NFe[0]. ide, infNFe, emit, enderEmit, ICMSTot and transp need a row
        /// at index 0; the other sections check counts.
        /// </summary>
        private static DanfeDataSet GetDanfeDataSetVersao3(NfeDataSet ds1, byte[] logoBinary = null)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfoExtensions.GetCultureInfo();

            var ds2 = new DanfeDataSet();
            var strInfoAdFisco = new StringBuilder();
            var dataContingencia = string.Empty;
            var strInfoCpl = new StringBuilder();
            var infAdProd = string.Empty;
            var totalItens = 0;

            // nNF is rewritten on the source row: FormataChave is applied and its dots are
            // removed, and the header row below reads the rewritten value.
            ds1.ide[0].nNF = UtilDanfeGenerator.FormataChave(ds1.ide[0].nNF).Replace(".", "");

            // Protocol status, number and receipt time are empty without an infProt row. Times are
            // parsed as DateTimeOffset, and .DateTime keeps the clock time written in the XML,
            // dropping the offset without converting, so '...T10:30:00-03:00' prints '10:30:00'. A
            // missing dhEmi prints the literal '1900-01-01', not in the dd/MM/yyyy form used
            // otherwise; dhSaiEnt is split into the current culture's short date and short time.
            ds2.NFe.AddNFeRow("1",
                              ds1.infProt.Count > 0 ? ds1.infProt[0].cStat : string.Empty,
                              ds1.infProt.Count > 0 ? ds1.infProt[0].nProt : string.Empty,
                              ds1.infProt.Count <= 0 ? string.Empty : DateTimeOffset.Parse(ds1.infProt[0].dhRecbto, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy HH:mm:ss"),
                              ds1.ide[0].natOp,
                              ds1.ide[0].nNF,
                              ds1.ide[0].serie,
                              ds1.ide[0].tpNF,
                              ds1.ide[0].tpAmb,
                              string.Empty,
                              ds1.ide[0].tpEmis,
                              ds1.ide[0].cUF, UtilDanfeGenerator.GetChaveMasked(ds1.infNFe[0].Id.Replace("NFe", "")), null,
                              string.IsNullOrEmpty(ds1.ide[0].dhEmi) ? "1900-01-01" : DateTimeOffset.Parse(ds1.ide[0].dhEmi, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy") + " " + DateTimeOffset.Parse(ds1.ide[0].dhEmi, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("HH:mm:ss"),
                              string.IsNullOrEmpty(ds1.ide[0].dhSaiEnt) ? string.Empty : DateTimeOffset.Parse(ds1.ide[0].dhSaiEnt, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortDateString(),
                              string.IsNullOrEmpty(ds1.ide[0].dhSaiEnt) ? string.Empty : DateTimeOffset.Parse(ds1.ide[0].dhSaiEnt, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortTimeString());

            //Emitente
            string fone;
            // An empty or null emitter phone stays empty instead of going through the 'Fone'
            // formatter.
            if (ds1.enderEmit[0].fone == "" || ds1.enderEmit[0].fone == null)
            {
                fone = "";
            }
            else
            {
                fone = StringExtensions.ToString(ds1.enderEmit[0].fone, "Fone");
            }
            // xFant, nro and xCpl are passed straight through; IEST falls back to an empty string
            // when null.
            ds2.emit.AddemitRow(ds2.NFe[0],
                                StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ"),
                                ds1.emit[0].xNome, ds1.emit[0].xFant, "",
                                ds1.enderEmit[0].xLgr, ds1.enderEmit[0].nro, ds1.enderEmit[0].xCpl, ds1.enderEmit[0].xBairro,
                                ds1.enderEmit[0].xMun, ds1.enderEmit[0].UF, StringExtensions.ToString(ds1.enderEmit[0].CEP, "CEP"), ds1.enderEmit[0].xPais,
                                fone,
                                ds1.emit[0].IE, ds1.emit[0].IEST ?? "", "", logoBinary);

            // The emitter document is the formatted CNPJ; when that formatting yields null, the
            // formatted CPF is used instead.
            ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ");
            if (ds2.emit[0].documento == null)
            {
                ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CPF, "CPF");
            }

            //Entrega
            var docEntrega = string.Empty; var cnpjEntrega = string.Empty; var nomeEntrega = string.Empty; var conjEntrega = string.Empty;
            var nroEntrega = string.Empty; var municEntrega = string.Empty; var nomeMunicEntrega = string.Empty; var ufEntrega = string.Empty;
            var cepEntrega = string.Empty;

            var codPaisEntrega = string.Empty; var paisEntrega = string.Empty; var telEntrega = string.Empty;
            var emailEntrega = string.Empty; var ieEntrega = string.Empty;
            var logradouroEntrega = string.Empty;
            var bairroEntrega = string.Empty;
            // Delivery data. A CNPJ that is not blank goes into cnpjEntrega; otherwise the CPF is
            // formatted into docEntrega, so only one of the two is set. CEP and phone become null
            // when their columns are null; the remaining fields are copied as read.
            if (ds1.entrega.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(ds1.entrega[0].CNPJ))
                {
                    cnpjEntrega = StringExtensions.ToString(ds1.entrega[0].CNPJ, "CNPJ");
                }
                else
                {
                    docEntrega = StringExtensions.ToString(ds1.entrega[0].CPF, "CPF");
                }

                nomeEntrega = ds1.entrega[0].xNome; conjEntrega = ds1.entrega[0].xCpl; logradouroEntrega = ds1.entrega[0].xLgr;
                nroEntrega = ds1.entrega[0].nro;
                municEntrega = ds1.entrega[0].cMun;
                nomeMunicEntrega = ds1.entrega[0].xMun;
                bairroEntrega = ds1.entrega[0].xBairro;
                ufEntrega = ds1.entrega[0].UF;
                cepEntrega = ds1.entrega[0].IsCEPNull() ? null : StringExtensions.ToString(ds1.entrega[0].CEP, "CEP");
                codPaisEntrega = ds1.entrega[0].cPais; paisEntrega = ds1.entrega[0].xPais;
                telEntrega = ds1.entrega[0].IsfoneNull() ? null : StringExtensions.ToString(ds1.entrega[0].fone, "Fone");
                emailEntrega = ds1.entrega[0].email; ieEntrega = ds1.entrega[0].IE;
            }

            // The entrega row is added even when the source has none, then holding the empty
            // defaults.
            ds2.entrega.AddentregaRow(ds2.NFe[0], docEntrega, cnpjEntrega, nomeEntrega, conjEntrega, nroEntrega, municEntrega, nomeMunicEntrega, ufEntrega, cepEntrega,
                                      codPaisEntrega, paisEntrega, telEntrega, emailEntrega, ieEntrega, logradouroEntrega, bairroEntrega);

            //Retirada
            var docRetirada = string.Empty;
            var cnpjRetirada = string.Empty;
            var nomeRetirada = string.Empty;
            var conjRetirada = string.Empty;
            var nroRetirada = string.Empty;
            var municRetirada = string.Empty;
            var nomeMunicRetirada = string.Empty;
            var ufRetirada = string.Empty;
            var cepRetirada = string.Empty;
            var codPaisRetirada = string.Empty;
            var paisRetirada = string.Empty;
            var telRetirada = string.Empty;
            var emailRetirada = string.Empty;
            var ieRetirada = string.Empty;
            var logradouroRetirada = string.Empty;
            var bairroRetirada = string.Empty;
            // Pick-up data. Here the CPF is tested before the CNPJ, and when both are empty
            // neither document column is set; the optional complement, e-mail and IE fall back to
            // empty strings.
            if (ds1.retirada.Count > 0)
            {
                var cpf = ds1.retirada[0].IsCPFNull() ? string.Empty : ds1.retirada[0].CPF;
                var cnpj = ds1.retirada[0].IsCNPJNull() ? string.Empty : ds1.retirada[0].CNPJ;
                if (!string.IsNullOrEmpty(cpf))
                {
                    docRetirada = StringExtensions.ToString(cpf, "CPF");
                }
                else if (!string.IsNullOrEmpty(cnpj))
                {
                    cnpjRetirada = StringExtensions.ToString(cnpj, "CNPJ");
                }

                nomeRetirada = ds1.retirada[0].xNome;
                conjRetirada = ds1.retirada[0].IsxCplNull() ? string.Empty : ds1.retirada[0].xCpl;
                nroRetirada = ds1.retirada[0].nro;
                municRetirada = ds1.retirada[0].cMun;
                nomeMunicRetirada = ds1.retirada[0].xMun;
                ufRetirada = ds1.retirada[0].UF;
                cepRetirada = StringExtensions.ToString(ds1.retirada[0].CEP, "CEP");
                codPaisRetirada = ds1.retirada[0].cPais;
                paisRetirada = ds1.retirada[0].xPais;
                telRetirada = StringExtensions.ToString(ds1.retirada[0].fone, "Fone");
                emailRetirada = ds1.retirada[0].IsemailNull() ? string.Empty : ds1.retirada[0].email;
                ieRetirada = ds1.retirada[0].IsIENull() ? string.Empty : ds1.retirada[0].IE;
                logradouroRetirada = ds1.retirada[0].xLgr;
                bairroRetirada = ds1.retirada[0].xBairro;
            }
            // Like entrega, a retirada row is always added, empty when the source has none.
            ds2.retirada.AddretiradaRow(ds2.NFe[0], docRetirada, cnpjRetirada, nomeRetirada, conjRetirada, nroRetirada, municRetirada, nomeMunicRetirada, ufRetirada, cepRetirada,
                                        codPaisRetirada, paisRetirada, telRetirada, emailRetirada, ieRetirada, logradouroRetirada, bairroRetirada);

            //Destinatário
            var tipoDoc = string.Empty;
            var numeroDoc = string.Empty;

            // Each destination value is empty when there is no dest row. The label carries ' - '
            // after the document type. CPF is preferred, then CNPJ, then idEstrangeiro, which is
            // shown unformatted; with none of them the label reads 'NÃO IDENTIFICADO' and the
            // number stays empty.
            var cpfdest = ds1.dest.Count > 0 ? ds1.dest[0].CPF : string.Empty;
            var cnpjdest = ds1.dest.Count > 0 ? ds1.dest[0].CNPJ : string.Empty;
            var iddest = ds1.dest.Count > 0 ? ds1.dest[0].idEstrangeiro : string.Empty;

            if (!string.IsNullOrEmpty(cpfdest))
            {
                tipoDoc = "CPF - ";
                numeroDoc = StringExtensions.ToString(cpfdest, "CPF");
            }
            else if (!string.IsNullOrEmpty(cnpjdest))
            {
                tipoDoc = "CNPJ - ";
                numeroDoc = StringExtensions.ToString(cnpjdest, "CNPJ");
            }
            else if (!string.IsNullOrEmpty(iddest))
            {
                tipoDoc = "ID Estrangeiro - ";
                numeroDoc = iddest;
            }
            else
            {
                tipoDoc = "NÃO IDENTIFICADO";
            }

            var nome = string.Empty;
            var ie = string.Empty;
            var fonedest = string.Empty;

            var lgdest = string.Empty;
            var nrodest = string.Empty;
            var cpldest = string.Empty;
            var bairrodest = string.Empty;
            var munidest = string.Empty;
            var ufdest = string.Empty;
            var cepdest = string.Empty;
            // enderDest is optional; without it every destination address column, phone and CEP
            // included, stays empty.
            if (ds1.enderDest.Count > 0)
            {
                fonedest = StringExtensions.ToString(ds1.enderDest[0].fone, "Fone");

                // Inicializa variáveis necessárias
                lgdest = ds1.enderDest[0].xLgr;
                nrodest = ds1.enderDest[0].nro;
                bairrodest = ds1.enderDest[0].xBairro;
                munidest = ds1.enderDest[0].xMun;
                ufdest = ds1.enderDest[0].UF;
                cepdest = StringExtensions.ToString(ds1.enderDest[0].CEP, "CEP");
                cpldest = ds1.enderDest[0].xCpl;
            }

            // nome is kept in a local because the fixed-literal check near the end compares
            // against it.
            if (ds1.dest.Count > 0)
            {
                nome = ds1.dest[0].xNome;
                ie = ds1.dest[0].IE;
            }

            // Adiciona o destinatário ao dataset
            ds2.dest.AdddestRow(ds2.NFe[0], numeroDoc, nome, tipoDoc, lgdest, nrodest, cpldest, bairrodest, munidest, ufdest, cepdest, fonedest, ie);

            //Itens da NF
            for (var i = 0; i < ds1.prod.Count; i++)
            {
                // Items are matched to det and imposto by position i; the ICMS and IPI group rows
                // are matched by det_Id further down.
                if (ds1.det.Count > i)
                {
                    infAdProd = ds1.det[i].infAdProd;
                }

                // Starts as '0', is replaced by imposto[i].vTotTrib when that row exists, and is
                // replaced again in the IPI branch below when the item has an IPITrib row.
                var vTotTrib = "0";

                if (ds1.imposto.Count > i)
                {
                    vTotTrib = ds1.imposto[i].vTotTrib;
                }

                var prodRow = ds1.prod[i];
                // vDesc and vOutro are read without null checks, while freight and insurance fall
                // back to empty strings when absent.
                var vdesc = prodRow.vDesc;
                var voutro = prodRow.vOutro;
                var vfrete = prodRow.IsvFreteNull() ? string.Empty : prodRow.vFrete;
                var vseg = prodRow.IsvSegNull() ? string.Empty : prodRow.vSeg;

                totalItens++;
                var moreThenTwoDigits = false;
                // Same three-decimal rule as in the CFe converter, applied to vUnTrib: "1.2345"
                // has third fractional digit '4' and selects 'Dec3'.
                var vUnTribSplitted = prodRow.vUnTrib.Split('.');
                if (vUnTribSplitted[1].Length > 2)
                {
                    if (vUnTribSplitted[1][2] != '0')
                    {
                        moreThenTwoDigits = true;
                    }
                }

                // Unit, quantity and unit price come from the Trib columns. Discount, other
                // charges, insurance and freight fill the last amount columns in that order, each
                // formatted with 'Dec'; the two empty strings after the item number take the
                // places where the CFe converter passes its adjustment labels and values.
                ds2.prod.AddprodRow(ds2.NFe[0],
                                    prodRow.cProd,
                                    prodRow.xProd,
                                    prodRow.NCM,
                                    prodRow.CFOP, prodRow.uTrib, Convert.ToDouble(prodRow.qTrib.Replace(".", ",")).ToString(),
                                    StringExtensions.ToString(prodRow.vUnTrib.Replace(".", ","), moreThenTwoDigits ? "Dec3" : "Dec"),
                                    StringExtensions.ToString(prodRow.vProd.Replace(".", ","), "Dec"),
                                    "", "", "", "", "", "",
                                    infAdProd,
                                    StringExtensions.ToString(vTotTrib.Replace(".", ","), "Dec"), (i + 1).ToString("000"), "", "",
                                    StringExtensions.ToString(vdesc.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(voutro.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(vseg.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(vfrete.Replace(".", ","), "Dec"), "", "");

                // Defaults used when no group matches; vIpi and pIpi change only in the IPITrib
                // branch.
                var cst = "0";
                var vBC = "0";
                var vIcms = "0";
                var pIcms = "0";
                var vIpi = "0";
                var pIpi = "0";

                // ICMS00 is tested in its own if statement; the else-if chain that follows,
                // starting at ICMS02, runs regardless, so a match there overwrites what ICMS00
                // set. Within the chain only the first table holding a row for this det_Id is
                // used.
                if (ds1.ICMS00.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms00 = ds1.ICMS00.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms00.orig + icms00.CST;
                    vBC = icms00.vBC;
                    vIcms = icms00.vICMS;
                    pIcms = icms00.pICMS;
                }

                if (ds1.ICMS02.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms02 = ds1.ICMS02.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    // Groups that set only cst, such as ICMS02 here, leave base, value and rate at
                    // their '0' defaults.
                    cst = icms02.orig + icms02.CST;
                }
                else if (ds1.ICMS10.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms10 = ds1.ICMS10.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms10.orig + icms10.CST;
                    vBC = icms10.vBC;
                    vIcms = icms10.vICMS;
                    pIcms = icms10.pICMS;
                }
                else if (ds1.ICMS15.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms15 = ds1.ICMS15.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms15.orig + icms15.CST;
                }
                else if (ds1.ICMS20.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms20 = ds1.ICMS20.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms20.orig + icms20.CST;
                    vBC = icms20.vBC;
                    vIcms = icms20.vICMS;
                    pIcms = icms20.pICMS;
                }
                else if (ds1.ICMS30.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms30 = ds1.ICMS30.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms30.orig + icms30.CST;
                }
                else if (ds1.ICMS40.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms40 = ds1.ICMS40.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms40.orig + icms40.CST;
                    // For ICMS40 the base and rate are set to '0,00', already in comma form, while
                    // vIcms keeps its '0' default.
                    vBC = "0,00";
                    pIcms = "0,00";
                }
                else if (ds1.ICMS51.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms51 = ds1.ICMS51.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms51.orig + icms51.CST;
                    // ICMS51 copies each amount only when its column is neither null nor empty;
                    // otherwise the '0' default remains. ICMS90 and ICMSSN900 below follow the
                    // same rule.
                    if (!icms51.IsvBCNull() && icms51.vBC != string.Empty)
                    {
                        vBC = icms51.vBC;
                    }

                    if (!icms51.IsvICMSNull() && icms51.vICMS != string.Empty)
                    {
                        vIcms = icms51.vICMS;
                    }

                    if (!icms51.IspICMSNull() && icms51.pICMS != string.Empty)
                    {
                        pIcms = icms51.pICMS;
                    }
                }
                else if (ds1.ICMS53.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms53 = ds1.ICMS53.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms53.orig + icms53.CST;
                }
                else if (ds1.ICMS60.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms60 = ds1.ICMS60.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms60.orig + icms60.CST;
                }
                else if (ds1.ICMS61.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms61 = ds1.ICMS61.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms61.orig + icms61.CST;
                }
                else if (ds1.ICMSST.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmsSt = ds1.ICMSST.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmsSt.orig + icmsSt.CST;
                }
                else if (ds1.ICMS70.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms70 = ds1.ICMS70.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms70.orig + icms70.CST;
                    vBC = icms70.vBC;
                    vIcms = icms70.vICMS;
                    pIcms = icms70.pICMS;
                }
                else if (ds1.ICMS90.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms90 = ds1.ICMS90.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms90.orig + icms90.CST;
                    if (!icms90.IsvBCNull() && icms90.vBC != string.Empty)
                    {
                        vBC = icms90.vBC;
                    }

                    if (!icms90.IsvICMSNull() && icms90.vICMS != string.Empty)
                    {
                        vIcms = icms90.vICMS;
                    }

                    if (!icms90.IspICMSNull() && icms90.pICMS != string.Empty)
                    {
                        pIcms = icms90.pICMS;
                    }
                }
                else if (ds1.ICMSSN101.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn101 = ds1.ICMSSN101.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn101.orig + icmssn101.CSOSN;
                }
                else if (ds1.ICMSSN102.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn102 = ds1.ICMSSN102.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn102.orig + icmssn102.CSOSN;
                }
                else if (ds1.ICMSSN201.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn201 = ds1.ICMSSN201.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn201.orig + icmssn201.CSOSN;
                }
                else if (ds1.ICMSSN202.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn202 = ds1.ICMSSN202.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn202.orig + icmssn202.CSOSN;
                }
                else if (ds1.ICMSSN500.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn500 = ds1.ICMSSN500.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn500.orig + icmssn500.CSOSN;
                }
                else if (ds1.ICMSSN900.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn900 = ds1.ICMSSN900.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn900.orig + icmssn900.CSOSN;
                    if (!icmssn900.IsvBCNull() && icmssn900.vBC != string.Empty)
                    {
                        vBC = icmssn900.vBC;
                    }

                    if (!icmssn900.IsvICMSNull() && icmssn900.vICMS != string.Empty)
                    {
                        vIcms = icmssn900.vICMS;
                    }

                    if (!icmssn900.IspICMSNull() && icmssn900.pICMS != string.Empty)
                    {
                        pIcms = icmssn900.pICMS;
                    }
                }
                else if (ds1.ICMSPart.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmspart = ds1.ICMSPart.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmspart.orig + icmspart.CST;
                    vBC = icmspart.vBC;
                    vIcms = icmspart.vICMS;
                    pIcms = icmspart.pICMS;
                }

                // When the item has an IPITrib row, its vIPI and pIPI are used and vTotTrib is
                // read again from the imposto row that is the IPI row's parent.
                if (ds1.IPITrib.Any(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var ipi = ds1.IPITrib.FirstOrDefault(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id);
                    vIpi = ipi.vIPI;
                    pIpi = ipi.pIPI;
                    // First cannot throw here because Any above has already found a matching row.
                    vTotTrib = ds1.IPITrib.First(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id).IPIRow.impostoRow.vTotTrib;
                }

                // ds2.prod[i] is the row added earlier in this pass; each value is swapped to
                // comma form and formatted with 'Dec' before being stored.
                if (cst != null) ds2.prod[i].CST = cst;
                if (vBC != null) ds2.prod[i].vBC = StringExtensions.ToString(vBC.Replace(".", ","), "Dec");
                if (vIcms != null) ds2.prod[i].vICMS = StringExtensions.ToString(vIcms.Replace(".", ","), "Dec");
                if (pIcms != null) ds2.prod[i].pICMS = StringExtensions.ToString(pIcms.Replace(".", ","), "Dec");
                if (vIpi != null) ds2.prod[i].vIPI = StringExtensions.ToString(vIpi.Replace(".", ","), "Dec");
                if (pIpi != null) ds2.prod[i].pIPI = StringExtensions.ToString(pIpi.Replace(".", ","), "Dec");
                if (vTotTrib != null) ds2.prod[i].vTotTrib = StringExtensions.ToString(vTotTrib.Replace(".", ","), "Dec");
            }

            //Totais
            var vBCISSQN = "";
            var vISS = "";
            // The ISSQN row takes the totals' base, service value and ISS amount, in that order;
            // vISS is already comma-converted, so its second Replace changes nothing.
            if (ds1.ISSQNtot.Count > 0)
            {
                vBCISSQN = ds1.ISSQNtot[0].vBC.Replace(".", ",");
                vISS = ds1.ISSQNtot[0].vISS.Replace(".", ",");
                ds2.ISSQN.AddISSQNRow(ds2.NFe[0], vBCISSQN, ds1.ISSQNtot[0].vServ.Replace(".", ","), vISS.Replace(".", ","));
            }

            // SubTotais rows appear in the order they are added: item count, item value, discount,
            // freight, other charges and grand total.
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Qtde. total de itens", totalItens.ToString("##0"));
            // Item value is the ISSQN service total, when present, plus ICMSTot.vProd, summed as
            // doubles. Example: vServ "10.00" and vProd "25.50" give 35.5, whose text is turned
            // back to comma form and formatted with 'Dec'.
            var vProdLocal = 0.0;
            if (ds1.ISSQNtot.Count > 0)
            {
                vProdLocal = Convert.ToDouble(StringExtensions.ToString(ds1.ISSQNtot[0].vServ.Replace(".", ","), "Dec"));
            }
            vProdLocal += Convert.ToDouble(StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"));
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor itens R$", StringExtensions.ToString(vProdLocal.ToString().Replace(".", ","), "Dec"));
            if (Convert.ToDouble(ds1.ICMSTot[0].vDesc) > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Desconto R$", StringExtensions.ToString(ds1.ICMSTot[0].vDesc.Replace(".", ","), "Dec"));
            }
            // Insurance has no row of its own: it is added to other charges, so outro 2.00 and
            // seguro 3.00 print one 'Valor outros (+) R$' row of 5.00. The freight row and this
            // one each appear only when their amount is above zero.
            var outro = Convert.ToDouble(ds1.ICMSTot[0].vOutro.Replace(".", ","));
            var frete = Convert.ToDouble(ds1.ICMSTot[0].vFrete.Replace(".", ","));
            var seguro = Convert.ToDouble(ds1.ICMSTot[0].vSeg.Replace(".", ","));
            if (frete > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Frete R$", StringExtensions.ToString(frete.ToString().Replace(".", ","), "Dec"));
            }
            if (outro > 0 || seguro > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor outros (+) R$", StringExtensions.ToString((outro + seguro).ToString().Replace(".", ","), "Dec"));
            }
            // The grand total row is always added, even for zero.
            var vNF = Convert.ToDouble(ds1.ICMSTot[0].vNF.Replace(".", ","));
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor total R$", StringExtensions.ToString(vNF.ToString().Replace(".", ","), "Dec"));

            // Header row of the auxiliary payment table; the payment rows and the change row
            // follow it.
            ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], "FORMA DE PAGAMENTO", "VALOR PAGO R$");
            // Change is derived here, not read: the sum of every vPag minus ICMSTot.vNF. Example:
            // payments 50.00 and 20.00 against vNF 65.50 give 4.50, printed through '#0.00' as
            // 'Troco R$'; zero or a negative result adds no row.
            var vTroco = 0.0M;

            foreach (var pag in ds1.pag)
            {
                var description = string.Empty;
                // tPag is replaced on the source row by its description from MethodsOfPayment, or
                // by an empty string when the lookup yields null; the same text goes to both pag
                // and SubTotaisAux.
                MethodsOfPayment.TryGetValue(pag.tPag, out description);
                pag.tPag = description ?? string.Empty;
                ds2.pag.AddpagRow(ds2.NFe[0], pag.tPag, StringExtensions.ToString(pag.vPag.Replace(".", ","), "Dec"));
                ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], pag.tPag, StringExtensions.ToString(pag.vPag.Replace(".", ","), "Dec"));
                vTroco += Convert.ToDecimal(pag.vPag.Replace(".", ","));
            }

            vTroco -= Convert.ToDecimal(ds1.ICMSTot[0].vNF.Replace(".", ","));

            if (vTroco > 0)
            {
                ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], "Troco R$", StringExtensions.ToString(vTroco.ToString("#0.00").Replace(".", ","), "Dec"));
            }

            foreach (var dup in ds1.dup)
            {
                // Due dates are parsed as DateTimeOffset and printed as short dates; a dVenc that
                // does not parse fails the whole conversion.
                ds2.dup.AdddupRow(ds2.NFe[0], dup.nDup, DateTimeOffset.Parse(dup.dVenc, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortDateString(), StringExtensions.ToString(dup.vDup.Replace(".", ","), "Dec"));
            }

            foreach (var fat in ds1.fat)
            {
                // fat.vDesc is optional and prints '0,00' when absent.
                ds2.fat.AddfatRow(ds2.NFe[0], fat.nFat, StringExtensions.ToString(fat.vOrig.Replace(".", ","), "Dec"), fat.IsvDescNull() ? "0,00" : StringExtensions.ToString(fat.vDesc.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(fat.vLiq.Replace(".", ","), "Dec"));
            }

            // vII, vPIS and vCOFINS get only the comma swap, without 'Dec' formatting. The last
            // four columns, which the NfeDataSet4 converter fills from ds1.total, stay empty in
            // this shape.
            ds2.total.AddtotalRow(ds2.NFe[0], StringExtensions.ToString(ds1.ICMSTot[0].vBC.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vICMS.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vBCST.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vST.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vFrete.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vSeg.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vDesc.Replace(".", ","), "Dec"),
                                  ds1.ICMSTot[0].vII.Replace(".", ","),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vIPI.Replace(".", ","), "Dec"),
                                  ds1.ICMSTot[0].vPIS.Replace(".", ","), ds1.ICMSTot[0].vCOFINS.Replace(".", ","),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vOutro.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vNF.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vTotTrib.Replace(".", ","), "Dec"), totalItens.ToString("##0"), string.Empty,
                                  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            //Transporta
            switch (ds1.transp[0].modFrete)
            {
                // modFrete is overwritten on the source row with its printable label; any code
                // other than 0 to 4 and 9 becomes an empty string.
                case "0":
                    ds1.transp[0].modFrete = "0 - Contratação do Frete por conta do Remetente (CIF)";
                    break;
                case "1":
                    ds1.transp[0].modFrete = "1 - Contratação do Frete por conta do Destinatário (FOB)";
                    break;
                case "2":
                    ds1.transp[0].modFrete = "2 - Contratação do Frete por conta de Terceiros;";
                    break;
                case "3":
                    ds1.transp[0].modFrete = "3 - Transporte Próprio por conta do Remetente";
                    break;
                case "4":
                    ds1.transp[0].modFrete = "4 - Transporte Próprio por conta do Destinatário";
                    break;
                case "9":
                    ds1.transp[0].modFrete = "9 - Sem Ocorrência de Transporte.";
                    break;
                default:
                    ds1.transp[0].modFrete = "";
                    break;
            }

            // Only the freight mode is set when the row is created; the carrier and vehicle
            // columns start empty and are filled below when their source rows exist.
            ds2.transp.AddtranspRow(ds2.NFe[0], ds1.transp[0].modFrete, "", "", "", "", "", "", "", "", "");

            if (ds1.transporta.Count > 0)
            {
                // Each carrier field falls back to an empty string when its column is null.
                ds2.transp[0].xNome = ds1.transporta[0].IsxNomeNull() ? string.Empty : ds1.transporta[0].xNome;
                ds2.transp[0].xEnder = ds1.transporta[0].IsxEnderNull() ? string.Empty : ds1.transporta[0].xEnder?.ToString();
                ds2.transp[0].xMun = ds1.transporta[0].IsxMunNull() ? string.Empty : ds1.transporta[0].xMun;
                ds2.transp[0].UF = ds1.transporta[0].IsUFNull() ? string.Empty : ds1.transporta[0].UF;
                // A null documento marks 'no CNPJ' so that the CPF fallback below can run;
                // SetIETranspNfeDataSet is called in between and touches only IE.
                ds2.transp[0].documento = ds1.transporta[0].IsCNPJNull() ? null : StringExtensions.ToString(ds1.transporta[0].CNPJ, "CNPJ");
                SetIETranspNfeDataSet(ds1, ds2);
                if (ds2.transp[0].documento == null)
                {
                    ds2.transp[0].documento = ds1.transporta[0].IsCPFNull() ? string.Empty : StringExtensions.ToString(ds1.transporta[0].CPF, "CPF");
                }
            }

            if (ds1.veicTransp.Count > 0)
            {
                // Plate, UF and RNTC come from the first veicTransp row only.
                ds2.transp[0].veiPlaca = ds1.veicTransp[0].placa;
                ds2.transp[0].veiUF = ds1.veicTransp[0].UF;
                ds2.transp[0].veiRNTC = ds1.veicTransp[0].RNTC;
            }

            // Only the first vol row is copied; without one, a row of nulls is still added under
            // transp[0].
            if (ds1.vol.Count > 0)
            {
                ds2.vol.AddvolRow(ds2.transp[0], ds1.vol[0].qVol, ds1.vol[0].esp, ds1.vol[0].marca, ds1.vol[0].nVol, ds1.vol[0].pesoL, ds1.vol[0].pesoB);
            }
            else
            {
                ds2.vol.AddvolRow(ds2.transp[0], null, null, null, null, null, null);
            }

            //Informações Adicionais
            if (nome == "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL")
            {
                // Added when the destination name equals the fixed literal above, ahead of any
                // contingency notice.
                strInfoAdFisco.Append("(SEM VALOR FISCAL) ");
            }

            // The masked key is stripped of its spaces and the character at index 34 is compared
            // with Consts.ContingenciaEpec and "5" to choose a contingency notice; any other value
            // adds nothing. The key must yield at least 35 characters once the spaces are removed,
            // or Substring throws.
            var tipoEmissao = UtilDanfeGenerator.GetChaveMasked(ds1.infNFe[0].Id.Replace("NFe", ""));
            tipoEmissao = tipoEmissao.Replace(" ", "");
            tipoEmissao = tipoEmissao.Substring(34, 1);
            switch (tipoEmissao)
            {
                case Consts.ContingenciaEpec:
                    strInfoAdFisco.Append("DANFE IMPRESSO EM CONTINGÊNCIA - DPEC REGULARMENTE RECEBIDA PELA RECEITA FEDERAL DO BRASIL. ");
                    break;
                case "5":
                    strInfoAdFisco.Append("DANFE IMPRESSO EM CONTINGÊNCIA - FSDA REGULARMENTE RECEBIDO PELA RECEITA FEDERAL DO BRASIL. ");
                    break;
            }

            if (!ds1.ide[0].IsdhContNull())
            {
                // The contingency time is prefixed with ' - ' and formatted 'dd/MM/yyyy HH:mm'
                // from the clock time in the XML.
                dataContingencia = " - " + DateTimeOffset.Parse(ds1.ide[0].dhCont, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy HH:mm");
            }

            //Endereço de entrega
            if (ds1.entrega.Count > 0)
            {
                // The delivery summary starts on a new line and ends with ' CPF: ' and docEntrega
                // when that holds a value, otherwise ' CNPJ: ' and the formatted CNPJ.
                strInfoCpl.Append($"{Environment.NewLine} Entrega: {logradouroEntrega}, {nroEntrega} {conjEntrega}{bairroEntrega} {municEntrega} {nomeMunicEntrega} - {ufEntrega}");
                strInfoCpl.Append(string.IsNullOrWhiteSpace(docEntrega) ? " CNPJ: " + cnpjEntrega : " CPF: " + docEntrega);
            }

            // xJust is optional; the justification goes to its own infAd column.
            var motivo = ds1.ide[0].IsxJustNull() ? string.Empty : ds1.ide[0].xJust;

            if (ds1.infAdic.Count > 0)
            {
                var infCompl = string.Empty;
                var infAdFisco = string.Empty;

                if (ds1.infAdic[0].infAdFisco != null)
                {
                    infAdFisco = ds1.infAdic[0].infAdFisco;
                }

                if (!ds1.infAdic[0].IsinfCplNull() && !string.IsNullOrEmpty(ds1.infAdic[0].infCpl))
                {
                    infCompl = ds1.infAdic[0].infCpl;
                }

                // Values passed in order: fiscal text from the XML, complementary text, generated
                // fiscal notices, justification, contingency time and delivery summary.
                ds2.infAd.AddinfAdRow(ds2.NFe[0], infAdFisco, infCompl, strInfoAdFisco.ToString(),
                                      motivo, dataContingencia, strInfoCpl.ToString());
            }
            else
            {
                // Without an infAdic row the two XML text columns are empty, but the generated
                // texts are still written.
                ds2.infAd.AddinfAdRow(ds2.NFe[0], "", "", strInfoAdFisco.ToString(),
                                      motivo, dataContingencia, strInfoCpl.ToString());
            }
            return ds2;
        }

        /// <summary>
        /// Converts an NfeDataSet4 the same way as GetDanfeDataSetVersao3, with these differences:
        /// no entrega or retirada rows are added; the ICMS lookup is a single else-if chain
        /// starting at ICMS00 over fewer groups; payments come from detPag and change is read from
        /// pag[0].vTroco; the total row takes four extra values from ds1.total; the freight labels
        /// are shorter; and the delivery summary is built straight from the source row.
        /// </summary>
        private static DanfeDataSet GetDanfeDataSetVersao4(NfeDataSet4 ds1, byte[] logoBinary = null)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfoExtensions.GetCultureInfo();

            var ds2 = new DanfeDataSet();
            var strInfoAdFisco = new StringBuilder();
            var dataContingencia = string.Empty;
            var strInfoCpl = new StringBuilder();
            var infAdProd = string.Empty;
            var totalItens = 0;

            // Same nNF rewrite on the source row as in GetDanfeDataSetVersao3, done before the
            // header row reads it.
            ds1.ide[0].nNF = UtilDanfeGenerator.FormataChave(ds1.ide[0].nNF).Replace(".", "");

            // Header dates follow the version 3 rules: offset dropped, '1900-01-01' for a missing
            // dhEmi, and empty exit date and time when dhSaiEnt is empty.
            ds2.NFe.AddNFeRow("1",
                              ds1.infProt.Count > 0 ? ds1.infProt[0].cStat : string.Empty,
                              ds1.infProt.Count > 0 ? ds1.infProt[0].nProt : string.Empty,
                              ds1.infProt.Count <= 0 ? string.Empty : DateTimeOffset.Parse(ds1.infProt[0].dhRecbto, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy HH:mm:ss"),
                              ds1.ide[0].natOp,
                              ds1.ide[0].nNF,
                              ds1.ide[0].serie,
                              ds1.ide[0].tpNF,
                              ds1.ide[0].tpAmb,
                              string.Empty,
                              ds1.ide[0].tpEmis,
                              ds1.ide[0].cUF, UtilDanfeGenerator.GetChaveMasked(ds1.infNFe[0].Id.Replace("NFe", "")), null,
                              string.IsNullOrEmpty(ds1.ide[0].dhEmi) ? "1900-01-01" : DateTimeOffset.Parse(ds1.ide[0].dhEmi, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy") + " " + DateTimeOffset.Parse(ds1.ide[0].dhEmi, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("HH:mm:ss"),
                              string.IsNullOrEmpty(ds1.ide[0].dhSaiEnt) ? string.Empty : DateTimeOffset.Parse(ds1.ide[0].dhSaiEnt, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortDateString(),
                              string.IsNullOrEmpty(ds1.ide[0].dhSaiEnt) ? string.Empty : DateTimeOffset.Parse(ds1.ide[0].dhSaiEnt, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortTimeString());

            //Emitente
            string fone;
            if (ds1.enderEmit[0].fone == "" || ds1.enderEmit[0].fone == null)
            {
                fone = "";
            }
            else
            {
                fone = StringExtensions.ToString(ds1.enderEmit[0].fone, "Fone");
            }

            // Emitter row built exactly as in the version 3 converter, with IEST falling back to
            // an empty string.
            ds2.emit.AddemitRow(ds2.NFe[0],
                                StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ"),
                                ds1.emit[0].xNome, ds1.emit[0].xFant, "",
                                ds1.enderEmit[0].xLgr, ds1.enderEmit[0].nro, ds1.enderEmit[0].xCpl, ds1.enderEmit[0].xBairro,
                                ds1.enderEmit[0].xMun, ds1.enderEmit[0].UF, StringExtensions.ToString(ds1.enderEmit[0].CEP, "CEP"), ds1.enderEmit[0].xPais,
                                fone,
                                ds1.emit[0].IE, ds1.emit[0].IEST ?? "", "", logoBinary);

            // Formatted CNPJ, with the formatted CPF as fallback when that formatting yields null.
            ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CNPJ, "CNPJ");
            if (ds2.emit[0].documento == null)
            {
                ds2.emit[0].documento = StringExtensions.ToString(ds1.emit[0].CPF, "CPF");
            }

            //Destinatário
            var tipoDoc = string.Empty;
            var numeroDoc = string.Empty;

            var cpfdest = ds1.dest.Count > 0 ? ds1.dest[0].CPF : string.Empty;
            var cnpjdest = ds1.dest.Count > 0 ? ds1.dest[0].CNPJ : string.Empty;
            var iddest = ds1.dest.Count > 0 ? ds1.dest[0].idEstrangeiro : string.Empty;

            // Destination document precedence is CPF, then CNPJ, then idEstrangeiro; otherwise the
            // 'NÃO IDENTIFICADO' label with no number.
            if (!string.IsNullOrEmpty(cpfdest))
            {
                tipoDoc = "CPF - ";
                numeroDoc = StringExtensions.ToString(cpfdest, "CPF");
            }
            else if (!string.IsNullOrEmpty(cnpjdest))
            {
                tipoDoc = "CNPJ - ";
                numeroDoc = StringExtensions.ToString(cnpjdest, "CNPJ");
            }
            else if (!string.IsNullOrEmpty(iddest))
            {
                tipoDoc = "ID Estrangeiro - ";
                numeroDoc = iddest;
            }
            else
            {
                tipoDoc = "NÃO IDENTIFICADO";
            }

            var nome = string.Empty; var ie = string.Empty; var fonedest = string.Empty;

            var lgdest = string.Empty; var nrodest = string.Empty; var cpldest = string.Empty;
            var bairrodest = string.Empty; var munidest = string.Empty; var ufdest = string.Empty; var cepdest = string.Empty;

            // The destination address columns stay empty without an enderDest row.
            if (ds1.enderDest.Count > 0)
            {
                fonedest = StringExtensions.ToString(ds1.enderDest[0].fone, "Fone");
                lgdest = ds1.enderDest[0].xLgr;
                nrodest = ds1.enderDest[0].nro;
                bairrodest = ds1.enderDest[0].xBairro;
                munidest = ds1.enderDest[0].xMun;
                ufdest = ds1.enderDest[0].UF;
                cepdest = StringExtensions.ToString(ds1.enderDest[0].CEP, "CEP");
                cpldest = ds1.enderDest[0].xCpl;
            }

            if (ds1.dest.Count > 0)
            {
                nome = ds1.dest[0].xNome;
                ie = ds1.dest[0].IE;
            }

            ds2.dest.AdddestRow(ds2.NFe[0], numeroDoc, nome, tipoDoc, lgdest, nrodest, cpldest, bairrodest,
                                munidest, ufdest, cepdest, fonedest, ie);

            //Itens da NF
            for (var i = 0; i < ds1.prod.Count; i++)
            {
                // det and imposto are matched by position i, the ICMS and IPI groups by det_Id.
                if (ds1.det.Count > i)
                {
                    infAdProd = ds1.det[i].infAdProd;
                }

                var vTotTrib = "0";

                if (ds1.imposto.Count > i)
                {
                    vTotTrib = ds1.imposto[i].vTotTrib;
                }

                var prodRow = ds1.prod[i];
                var vdesc = prodRow.vDesc;
                var voutro = prodRow.vOutro;
                var vfrete = prodRow.IsvFreteNull() ? string.Empty : prodRow.vFrete;
                var vseg = prodRow.IsvSegNull() ? string.Empty : prodRow.vSeg;
                totalItens++;

                // Three decimals are used only when the third fractional digit of vUnTrib is
                // non-zero; the value must contain a '.'.
                var moreThenTwoDigits = false;
                var vUnTribSplitted = prodRow.vUnTrib.Split('.');
                if (vUnTribSplitted[1].Length > 2)
                {
                    if (vUnTribSplitted[1][2] != '0')
                    {
                        moreThenTwoDigits = true;
                    }
                }

                // Same column layout as the version 3 item row: Trib unit, quantity and price,
                // then discount, other charges, insurance and freight.
                ds2.prod.AddprodRow(ds2.NFe[0],
                                    prodRow.cProd,
                                    prodRow.xProd,
                                    prodRow.NCM,
                                    prodRow.CFOP, prodRow.uTrib,
                                    Convert.ToDouble(prodRow.qTrib.Replace(".", ",")).ToString(),
                                    StringExtensions.ToString(prodRow.vUnTrib.Replace(".", ","), moreThenTwoDigits ? "Dec3" : "Dec"),
                                    StringExtensions.ToString(prodRow.vProd.Replace(".", ","), "Dec"),
                                    "", "", "", "", "", "",
                                    infAdProd,
                                    StringExtensions.ToString(vTotTrib.Replace(".", ","), "Dec"), (i + 1).ToString("000"), "", "",
                                    StringExtensions.ToString(vdesc.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(voutro.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(vseg.Replace(".", ","), "Dec"),
                                    StringExtensions.ToString(vfrete.Replace(".", ","), "Dec"), "", "");

                // Inicializando variáveis
                var cst = "0";
                var vBC = "0";
                var vIcms = "0";
                var pIcms = "0";
                var vIpi = "0";
                var pIpi = "0";

                // Here ICMS00 heads a single else-if chain, so only the first group holding a row
                // for this det_Id sets the values; ICMS02, ICMS15, ICMS53, ICMS61 and ICMSST are
                // not looked up.
                if (ds1.ICMS00.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms00 = ds1.ICMS00.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms00.orig + icms00.CST;
                    vBC = icms00.vBC;
                    vIcms = icms00.vICMS;
                    pIcms = icms00.pICMS;
                }
                else if (ds1.ICMS10.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms10 = ds1.ICMS10.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms10.orig + icms10.CST;
                    vBC = icms10.vBC;
                    vIcms = icms10.vICMS;
                    pIcms = icms10.pICMS;
                }
                else if (ds1.ICMS20.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms20 = ds1.ICMS20.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms20.orig + icms20.CST;
                    vBC = icms20.vBC;
                    vIcms = icms20.vICMS;
                    pIcms = icms20.pICMS;
                }
                else if (ds1.ICMS30.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms30 = ds1.ICMS30.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms30.orig + icms30.CST;
                }
                else if (ds1.ICMS40.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms40 = ds1.ICMS40.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms40.orig + icms40.CST;
                    // ICMS40 forces base and rate to '0,00' in comma form; vIcms keeps '0'.
                    vBC = "0,00";
                    pIcms = "0,00";
                }
                else if (ds1.ICMS51.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms51 = ds1.ICMS51.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms51.orig + icms51.CST;
                    // Each ICMS51 amount replaces its '0' default only when it is neither null nor
                    // empty.
                    if (!string.IsNullOrEmpty(icms51.vBC))
                    {
                        vBC = icms51.vBC;
                    }

                    if (!string.IsNullOrEmpty(icms51.vICMS))
                    {
                        vIcms = icms51.vICMS;
                    }

                    if (!string.IsNullOrEmpty(icms51.pICMS))
                    {
                        pIcms = icms51.pICMS;
                    }
                }
                else if (ds1.ICMS60.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms60 = ds1.ICMS60.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms60.orig + icms60.CST;
                }
                else if (ds1.ICMS70.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms70 = ds1.ICMS70.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms70.orig + icms70.CST;
                    vBC = icms70.vBC;
                    vIcms = icms70.vICMS;
                    pIcms = icms70.pICMS;
                }
                else if (ds1.ICMS90.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icms90 = ds1.ICMS90.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icms90.orig + icms90.CST;
                    // ICMS90 values are copied as they are, with no null or empty check.
                    vBC = icms90.vBC;
                    vIcms = icms90.vICMS;
                    pIcms = icms90.pICMS;
                }
                else if (ds1.ICMSSN101.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn101 = ds1.ICMSSN101.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn101.orig + icmssn101.CSOSN;
                }
                else if (ds1.ICMSSN102.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn102 = ds1.ICMSSN102.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn102.orig + icmssn102.CSOSN;
                }
                else if (ds1.ICMSSN201.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn201 = ds1.ICMSSN201.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn201.orig + icmssn201.CSOSN;
                }
                else if (ds1.ICMSSN202.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn202 = ds1.ICMSSN202.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn202.orig + icmssn202.CSOSN;
                }
                else if (ds1.ICMSSN500.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn500 = ds1.ICMSSN500.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn500.orig + icmssn500.CSOSN;
                }
                else if (ds1.ICMSSN900.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmssn900 = ds1.ICMSSN900.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmssn900.orig + icmssn900.CSOSN;
                    // ICMSSN900 amounts are copied whenever their column is not null, empty text
                    // included.
                    if (!icmssn900.IsvBCNull())
                    {
                        vBC = icmssn900.vBC;
                    }

                    if (!icmssn900.IsvICMSNull())
                    {
                        vIcms = icmssn900.vICMS;
                    }

                    if (!icmssn900.IspICMSNull())
                    {
                        pIcms = icmssn900.pICMS;
                    }
                }
                else if (ds1.ICMSPart.Any(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var icmspart = ds1.ICMSPart.FirstOrDefault(p => p.ICMSRow.impostoRow.det_Id == prodRow.det_Id);
                    cst = icmspart.orig + icmspart.CST;
                    vBC = icmspart.vBC;
                    vIcms = icmspart.vICMS;
                    pIcms = icmspart.pICMS;
                }

                // IPITrib supplies vIPI and pIPI and replaces vTotTrib with the value on its
                // parent imposto row.
                if (ds1.IPITrib.Any(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id))
                {
                    var ipi = ds1.IPITrib.FirstOrDefault(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id);
                    vIpi = ipi.vIPI;
                    pIpi = ipi.pIPI;
                    vTotTrib = ds1.IPITrib.First(p => p.IPIRow.impostoRow.det_Id == prodRow.det_Id).IPIRow.impostoRow.vTotTrib;
                }

                // Definindo valores
                if (cst != null) ds2.prod[i].CST = cst;
                // ds2.prod[i] is the row added in this pass; each value is swapped to comma form
                // and formatted with 'Dec'.
                if (vBC != null) ds2.prod[i].vBC = StringExtensions.ToString(vBC.Replace(".", ","), "Dec");
                if (vIcms != null) ds2.prod[i].vICMS = StringExtensions.ToString(vIcms.Replace(".", ","), "Dec");
                if (pIcms != null) ds2.prod[i].pICMS = StringExtensions.ToString(pIcms.Replace(".", ","), "Dec");
                if (vIpi != null) ds2.prod[i].vIPI = StringExtensions.ToString(vIpi.Replace(".", ","), "Dec");
                if (pIpi != null) ds2.prod[i].pIPI = StringExtensions.ToString(pIpi.Replace(".", ","), "Dec");
                if (vTotTrib != null) ds2.prod[i].vTotTrib = StringExtensions.ToString(vTotTrib.Replace(".", ","), "Dec");
            }

            //Totais
            var vBCISSQN = "";
            var vISS = "";
            // Optional ISSQN row built from ISSQNtot: base, service value and ISS amount.
            if (ds1.ISSQNtot.Count > 0)
            {
                vBCISSQN = ds1.ISSQNtot[0].vBC.Replace(".", ",");
                vISS = ds1.ISSQNtot[0].vISS.Replace(".", ",");
                ds2.ISSQN.AddISSQNRow(ds2.NFe[0], vBCISSQN, ds1.ISSQNtot[0].vServ.Replace(".", ","), vISS.Replace(".", ","));
            }

            // SubTotais order matches the version 3 converter: count, item value, discount,
            // freight, other charges and total.
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Qtde. total de itens", totalItens.ToString("##0"));

            // Item value sums the ISSQN service total, when present, and ICMSTot.vProd as doubles.
            var vProdLocal = 0.0;
            if (ds1.ISSQNtot.Count > 0)
            {
                vProdLocal = Convert.ToDouble(StringExtensions.ToString(ds1.ISSQNtot[0].vServ.Replace(".", ","), "Dec"));
            }

            vProdLocal += Convert.ToDouble(StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"));
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor itens R$", StringExtensions.ToString(vProdLocal.ToString().Replace(".", ","), "Dec"));
            if (Convert.ToDouble(ds1.ICMSTot[0].vDesc) > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Desconto R$", StringExtensions.ToString(ds1.ICMSTot[0].vDesc.Replace(".", ","), "Dec"));
            }

            // Insurance is folded into 'Valor outros (+) R$' together with other charges; freight
            // has its own row.
            var outro = Convert.ToDouble(ds1.ICMSTot[0].vOutro.Replace(".", ","));
            var frete = Convert.ToDouble(ds1.ICMSTot[0].vFrete.Replace(".", ","));
            var seguro = Convert.ToDouble(ds1.ICMSTot[0].vSeg.Replace(".", ","));
            if (frete > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Frete R$", StringExtensions.ToString(frete.ToString().Replace(".", ","), "Dec"));
            }

            if (outro > 0 || seguro > 0)
            {
                ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor outros (+) R$", StringExtensions.ToString((outro + seguro).ToString().Replace(".", ","), "Dec"));
            }

            var vNF = Convert.ToDouble(ds1.ICMSTot[0].vNF.Replace(".", ","));
            ds2.SubTotais.AddSubTotaisRow(ds2.NFe[0], "Valor total R$", StringExtensions.ToString(vNF.ToString().Replace(".", ","), "Dec"));
            ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], "FORMA DE PAGAMENTO", "VALOR PAGO R$");
            // Change is read from pag[0].vTroco rather than computed, so pag must hold a row; a
            // null column means no change.
            var vTroco = ds1.pag[0].IsvTrocoNull() ? 0.0M : Convert.ToDecimal(ds1.pag[0].vTroco.Replace(".", ","));

            // Each detPag row gets its description from MethodsOfPayment, empty when the lookup
            // yields null, and is written to both pag and SubTotaisAux.
            foreach (var pag in ds1.detPag)
            {
                var description = string.Empty;
                MethodsOfPayment.TryGetValue(pag.tPag, out description);
                pag.tPag = description ?? string.Empty;
                ds2.pag.AddpagRow(ds2.NFe[0], pag.tPag, StringExtensions.ToString(pag.vPag.Replace(".", ","), "Dec"));
                ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], pag.tPag, StringExtensions.ToString(pag.vPag.Replace(".", ","), "Dec"));
            }

            // Only a positive change adds the 'Troco R$' row, formatted with '#0.00' before the
            // 'Dec' pass.
            if (vTroco > 0)
            {
                ds2.SubTotaisAux.AddSubTotaisAuxRow(ds2.NFe[0], "Troco R$", StringExtensions.ToString(vTroco.ToString("#0.00").Replace(".", ","), "Dec"));
            }

            foreach (var dup in ds1.dup)
            {
                // Due dates print as short dates after parsing as DateTimeOffset.
                ds2.dup.AdddupRow(ds2.NFe[0], dup.nDup, DateTimeOffset.Parse(dup.dVenc, CultureInfoExtensions.GetCultureInfo()).DateTime.ToShortDateString(), StringExtensions.ToString(dup.vDup.Replace(".", ","), "Dec"));
            }

            foreach (var fat in ds1.fat)
            {
                // A missing fat.vDesc prints '0,00'.
                ds2.fat.AddfatRow(ds2.NFe[0], fat.nFat, StringExtensions.ToString(fat.vOrig.Replace(".", ","), "Dec"), fat.IsvDescNull() ? "0,00" : StringExtensions.ToString(fat.vDesc.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(fat.vLiq.Replace(".", ","), "Dec"));
            }

            // Same total columns as in the version 3 converter, except that the last four take
            // vBCIBSCBS, vIBSUF, vIBSMun and vCBS from ds1.total as they are, with no formatting.
            ds2.total.AddtotalRow(ds2.NFe[0], StringExtensions.ToString(ds1.ICMSTot[0].vBC.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vICMS.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vBCST.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vST.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vProd.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vFrete.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vSeg.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vDesc.Replace(".", ","), "Dec"),
                                  ds1.ICMSTot[0].vII.Replace(".", ","),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vIPI.Replace(".", ","), "Dec"),
                                  ds1.ICMSTot[0].vPIS.Replace(".", ","), ds1.ICMSTot[0].vCOFINS.Replace(".", ","),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vOutro.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vNF.Replace(".", ","), "Dec"),
                                  StringExtensions.ToString(ds1.ICMSTot[0].vTotTrib.Replace(".", ","), "Dec"), totalItens.ToString("##0"), string.Empty,
                                  string.Empty, ds1.total.vBCIBSCBS, ds1.total.vIBSUF, ds1.total.vIBSMun, ds1.total.vCBS);

            //Transporta
            switch (ds1.transp[0].modFrete)
            {
                // Only codes 0, 1, 2 and 9 get a label here; every other code becomes an empty
                // string on the source row.
                case "0":
                    ds1.transp[0].modFrete = "0 - Emitente";
                    break;
                case "1":
                    ds1.transp[0].modFrete = "1 - Dest/Rem";
                    break;
                case "2":
                    ds1.transp[0].modFrete = "2 - Terceiros";
                    break;
                case "9":
                    ds1.transp[0].modFrete = "9 - Sem Frete";
                    break;
                default:
                    ds1.transp[0].modFrete = "";
                    break;
            }

            // Freight mode only; the carrier and vehicle columns are filled below when their rows
            // exist.
            ds2.transp.AddtranspRow(ds2.NFe[0], ds1.transp[0].modFrete, "", "", "", "", "", "", "", "", "");
            if (ds1.transporta.Count > 0)
            {
                // Carrier fields fall back to empty strings when their columns are null.
                ds2.transp[0].xNome = ds1.transporta[0].IsxNomeNull() ? string.Empty : ds1.transporta[0].xNome;
                ds2.transp[0].xEnder = ds1.transporta[0].IsxEnderNull() ? string.Empty : ds1.transporta[0].xEnder?.ToString();
                ds2.transp[0].xMun = ds1.transporta[0].IsxMunNull() ? string.Empty : ds1.transporta[0].xMun;
                ds2.transp[0].UF = ds1.transporta[0].IsUFNull() ? string.Empty : ds1.transporta[0].UF;
                // A null documento means no CNPJ and lets the CPF fallback run after the IE is
                // set.
                ds2.transp[0].documento = ds1.transporta[0].IsCNPJNull() ? null : StringExtensions.ToString(ds1.transporta[0].CNPJ, "CNPJ");
                SetIETranspNfeDataSet4(ds1, ds2);
                if (ds2.transp[0].documento == null)
                {
                    ds2.transp[0].documento = ds1.transporta[0].IsCPFNull() ? string.Empty : StringExtensions.ToString(ds1.transporta[0].CPF, "CPF");
                }
            }

            if (ds1.veicTransp.Count > 0)
            {
                ds2.transp[0].veiPlaca = ds1.veicTransp[0].placa;
                ds2.transp[0].veiUF = ds1.veicTransp[0].UF;
                ds2.transp[0].veiRNTC = ds1.veicTransp[0].RNTC;
            }

            // Only the first vol row is copied; otherwise a row of nulls is added.
            if (ds1.vol.Count > 0)
            {
                ds2.vol.AddvolRow(ds2.transp[0], ds1.vol[0].qVol, ds1.vol[0].esp, ds1.vol[0].marca, ds1.vol[0].nVol, ds1.vol[0].pesoL, ds1.vol[0].pesoB);
            }
            else
            {
                ds2.vol.AddvolRow(ds2.transp[0], null, null, null, null, null, null);
            }

            //Informações Adicionais
            if (nome == "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL")
            {
                strInfoAdFisco.Append("(SEM VALOR FISCAL) ");
            }

            // The contingency notice is chosen from the character at index 34 of the key with its
            // spaces removed, as in the version 3 converter.
            var tipoEmissao = UtilDanfeGenerator.GetChaveMasked(ds1.infNFe[0].Id.Replace("NFe", ""));
            tipoEmissao = tipoEmissao.Replace(" ", "");
            tipoEmissao = tipoEmissao.Substring(34, 1);
            switch (tipoEmissao)
            {
                case Consts.ContingenciaEpec:
                    strInfoAdFisco.Append("DANFE IMPRESSO EM CONTINGÊNCIA - DPEC REGULARMENTE RECEBIDA PELA RECEITA FEDERAL DO BRASIL. ");
                    break;
                case "5":
                    strInfoAdFisco.Append("DANFE IMPRESSO EM CONTINGÊNCIA - FSDA REGULARMENTE RECEBIDO PELA RECEITA FEDERAL DO BRASIL. ");
                    break;
            }

            if (!ds1.ide[0].IsdhContNull())
            {
                // dhCont is optional; when present it prints as ' - dd/MM/yyyy HH:mm'.
                dataContingencia = " - " + DateTimeOffset.Parse(ds1.ide[0].dhCont, CultureInfoExtensions.GetCultureInfo()).DateTime.ToString("dd/MM/yyyy HH:mm");
            }

            //Endereço de entrega
            if (ds1.entrega.Count > 0)
            {
                // The delivery summary starts with a newline and puts a space after a present
                // complement. The CNPJ, as stored in the XML and unformatted, is appended only
                // when its column is not null; a CPF is not shown.
                var infocpl = "";
                infocpl = ds1.entrega[0].IsxCplNull() ? string.Empty : ds1.entrega[0].xCpl + " ";
                strInfoCpl.Append($"{Environment.NewLine}Entrega: {ds1.entrega[0].xLgr}, {ds1.entrega[0].nro} {infocpl}{ds1.entrega[0].xBairro} {ds1.entrega[0].cMun} {ds1.entrega[0].xMun} - {ds1.entrega[0].UF}");
                if (!ds1.entrega[0].IsCNPJNull())
                {
                    strInfoCpl.Append($" CNPJ: {ds1.entrega[0].CNPJ}");
                }
            }

            var motivo = ds1.ide[0].IsxJustNull() ? string.Empty : ds1.ide[0].xJust;

            // Without an infAdic row the fiscal and complementary columns are empty; the generated
            // texts are written in both cases.
            if (ds1.infAdic.Count > 0)
            {
                var infCompl = string.Empty;
                var infAdFisco = string.Empty;

                if (ds1.infAdic[0].infAdFisco != null)
                {
                    infAdFisco = ds1.infAdic[0].infAdFisco;
                }

                if (!ds1.infAdic[0].IsinfCplNull() && !string.IsNullOrEmpty(ds1.infAdic[0].infCpl))
                {
                    infCompl = ds1.infAdic[0].infCpl;
                }

                ds2.infAd.AddinfAdRow(ds2.NFe[0], infAdFisco, infCompl, strInfoAdFisco.ToString(),
                                      motivo, dataContingencia, strInfoCpl.ToString());
            }
            else
            {
                ds2.infAd.AddinfAdRow(ds2.NFe[0], "", "", strInfoAdFisco.ToString(),
                                      motivo, dataContingencia, strInfoCpl.ToString());
            }
            return ds2;
        }

        /// <summary>
        /// Loads a CFe XML into a CfeDataSet. The Id attribute of CFe/infCFe under the root is read
        /// first, using element names without a namespace, and every occurrence of the text
        /// URI="#&lt;Id&gt; is replaced by the enveloped-signature URI before loading. A missing
        /// element or Id throws NullReferenceException, which the public caller wraps.
        /// </summary>
        private static CfeDataSet GetSourceDataSetVersao006(string xmlCompartilhamento)
        {
            var id = XDocument.Parse(xmlCompartilhamento).Root.Element("CFe").Element("infCFe").Attribute("Id").Value;
            xmlCompartilhamento = xmlCompartilhamento.Replace("URI=\"#" + id, "URI=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            // EnforceConstraints is off, so ReadXml accepts data that breaks the typed set's keys
            // or relations instead of throwing while loading.
            var ds1 = new CfeDataSet { EnforceConstraints = false };
            // The XML string is encoded as UTF-8 bytes for ReadXml; the stream is disposed as soon
            // as loading ends.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlCompartilhamento)))
            {
                ds1.ReadXml(memoryStream);
            }

            return ds1;
        }

        /// <summary>
        /// Same loading steps as for a CFe, but the Id is read from CFeCanc/infCFe.
        /// </summary>
        private static CfeCancDataSet GetSourceDataSetVersao006Canc(string xmlCompartilhamento)
        {
            var id = XDocument.Parse(xmlCompartilhamento).Root.Element("CFeCanc").Element("infCFe").Attribute("Id").Value;
            xmlCompartilhamento = xmlCompartilhamento.Replace("URI=\"#" + id, "URI=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            var ds1 = new CfeCancDataSet { EnforceConstraints = false };
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlCompartilhamento)))
            {
                ds1.ReadXml(memoryStream);
            }

            return ds1;
        }

        /// <summary>
        /// Same loading steps for an NFe document, except that NFe and infNFe are looked up in the
        /// ns namespace.
        /// </summary>
        private static NfeDataSet GetSourceDataSetVersao3(string xmlCompartilhamento)
        {
            var id = XDocument.Parse(xmlCompartilhamento).Root.Element(ns + "NFe").Element(ns + "infNFe").Attribute("Id").Value;
            xmlCompartilhamento = xmlCompartilhamento.Replace("URI=\"#" + id, "URI=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            var ds1 = new NfeDataSet { EnforceConstraints = false };
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlCompartilhamento)))
            {
                ds1.ReadXml(memoryStream);
            }

            return ds1;
        }

        /// <summary>
        /// Identical to GetSourceDataSetVersao3, but the data is loaded into NfeDataSet4.
        /// </summary>
        private static NfeDataSet4 GetSourceDataSetVersao4(string xmlCompartilhamento)
        {
            var id = XDocument.Parse(xmlCompartilhamento).Root.Element(ns + "NFe").Element(ns + "infNFe").Attribute("Id").Value;
            xmlCompartilhamento = xmlCompartilhamento.Replace("URI=\"#" + id, "URI=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            var ds1 = new NfeDataSet4 { EnforceConstraints = false };
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlCompartilhamento)))
            {
                ds1.ReadXml(memoryStream);
            }
            return ds1;
        }

        /// <summary>
        /// Namespace under which the NFe loaders look for NFe and infNFe; also handed to
        /// UtilDanfeGenerator for _util.
        /// </summary>
        private static readonly XNamespace ns = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// Copies the carrier IE to transp[0] only when it is neither null nor blank; otherwise the
        /// empty string set by AddtranspRow stays. Callers invoke it only after checking that
        /// transporta has a row and after transp[0] exists.
        /// </summary>
        private static void SetIETranspNfeDataSet(NfeDataSet nfeDataSet, DanfeDataSet danfeDataSet)
        {
            if (nfeDataSet.transporta[0].IsIENull() || string.IsNullOrWhiteSpace(nfeDataSet.transporta[0].IE))
            {
                return;
            }
            danfeDataSet.transp[0].IE = nfeDataSet.transporta[0].IE;
        }

        /// <summary>
        /// Version 4 counterpart: it skips only a null IE, so an empty or blank IE is copied.
        /// </summary>
        private static void SetIETranspNfeDataSet4(NfeDataSet4 nfeDataSet4, DanfeDataSet danfeDataSet)
        {
            if (nfeDataSet4.transporta[0].IsIENull())
            {
                return;
            }

            danfeDataSet.transp[0].IE = nfeDataSet4.transporta[0].IE;
        }

        /// <summary>
        /// Public entry point for the NfeDataSet path. The XML is first passed through VerficarXml
        /// and the returned text is what gets loaded; the nfcom flag it sets is ignored, and the
        /// data always goes through the version 3 converter.
        /// </summary>
        public DanfeDataSet GenerateDanfe(string xmlCompartilhamento, byte[] logoBinary = null)
        {
            var nfcom = false;
            var xmlCompartilhamentoLog = "";
            try
            {
                // xmlCompartilhamentoLog stays empty if VerficarXml itself throws, and the error
                // message then carries no XML.
                xmlCompartilhamentoLog = _util.VerficarXml(xmlCompartilhamento, ref nfcom);
                var nfeDataSet = GetSourceDataSetVersao3(xmlCompartilhamentoLog);
                return GetDanfeDataSetVersao3(nfeDataSet, logoBinary);
            }
            catch (Exception ex)
            {
                // Any exception, including index and parse errors deep in the converter, becomes a
                // DanfeGeneratorException whose message holds the original message and the
                // verified XML; only ex.Message is carried over.
                throw new DanfeGeneratorException("Falha no carregamento dos dados do XML. Mensagem: " + ex.Message +
                                                 " XML=" + xmlCompartilhamentoLog);
            }
        }

        /// <summary>
        /// Public entry point that chooses among the CFe sale, CFe cancellation and NfeDataSet4
        /// paths: when VerficarXml sets nfcom the XML is treated as a CFe, otherwise it goes to the
        /// version 4 converter.
        /// </summary>
        public DanfeDataSet GenerateDanfeNFC(string xmlCompartilhamento, byte[] logoBinary = null)
        {
            var nfcom = false;
            var xmlCompartilhamentoLog = "";
            try
            {
                DanfeDataSet danfeDataSet = null;

                xmlCompartilhamentoLog = _util.VerficarXml(xmlCompartilhamento, ref nfcom);

                if (nfcom)
                {
                    // The cancellation test looks for the exact text <CFeCanc> in the raw input
                    // rather than in the verified text; only a match sends the document to the
                    // cancellation converter.
                    if (xmlCompartilhamento.Contains("<CFeCanc>"))
                    {
                        danfeDataSet = GetDanfeDataSetVersao006Canc(GetSourceDataSetVersao006Canc(xmlCompartilhamentoLog), logoBinary);
                    }
                    else
                    {
                        danfeDataSet = GetDanfeDataSetVersao006(GetSourceDataSetVersao006(xmlCompartilhamentoLog), logoBinary);
                    }
                }
                else
                {
                    danfeDataSet = GetDanfeDataSetVersao4(GetSourceDataSetVersao4(xmlCompartilhamentoLog), logoBinary);
                }

                return danfeDataSet;
            }
            catch (Exception ex)
            {
                // Failures are wrapped the same way as in GenerateDanfe, with the verified XML
                // appended to the message.
                throw new DanfeGeneratorException("Falha no carregamento dos dados do XML. Mensagem: " + ex.Message +
                                                 " XML=" + xmlCompartilhamentoLog);
            }
        }
    }
}
