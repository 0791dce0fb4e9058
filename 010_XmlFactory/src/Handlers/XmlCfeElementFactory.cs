/*
 * Builds the XElement fragments of a CF-e sale document from a DadosCfe payload and the issuer's
 * DataEmissor. Each Generate method fills a model object, formats its values through
 * IMideTransform and serializes it with SerializeEntityCfe. The methods share the payload and the
 * versaoCfe field, and GenerateInfCFeTag must run before GenerateDetTag and
 * GenerateMeioPagamentoTag because it is the only place versaoCfe is set. Until then versaoCfe is
 * 0, so every version-gated field is left out. GenerateDetTag and GenerateInfAdicTag also write
 * back into the payload, so calling them changes the data later calls see.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    /// <summary>
    /// Each public Generate method returns one finished fragment, or null for optional sections
    /// with no data, and the caller assembles them.
    /// </summary>
    public class XmlCfeElementFactory : XmlSefazElementFactoryBase
    {
        private readonly DataEmissor _dataEmissor;
        /// <summary>
        /// Shared input for every method; GenerateInfAdicTag replaces infCpl and GenerateDetTag can
        /// rewrite an item's CST_CSOSN, so it is not read-only in practice.
        /// </summary>
        private readonly DadosCfe _payload;
        private readonly IMideTransform _transform;
        /// <summary>
        /// Layout version with the dots removed, so "0.08" gives 8 and "0.10" gives 10; set only by
        /// GenerateInfCFeTag and compared against 8, 9 and 10 to include newer fields.
        /// </summary>
        private int versaoCfe;


        /// <summary>
        /// Fills the buyer block; the type code chooses where IDCONS goes, and the name is set only
        /// when that code is recognised.
        /// </summary>
        public XElement GenerateDestTag()
        {
            // Both documents start null so the unused one stays null and only one of CPF or CNPJ
            // is filled.
            DestCfe dest = new DestCfe()
            {
                Cnpj = null,
                Cpf = null
            };

            string xNome = _transform.FormataValor(_payload.xNome);

            switch (_payload.TIPOIDCONS)
            {
                case "1":
                    dest.Cpf = _payload.IDCONS;
                    dest.Nome = xNome;
                    break;
                case "2":
                    dest.Cnpj = _payload.IDCONS;
                    dest.Nome = xNome;
                    break;
                // Any other TIPOIDCONS, including null, leaves CPF, CNPJ and Nome all unset,
                // giving a buyer block with no identification.
                default:
                    break;
            }

            return _transform.SerializeEntityCfe(dest);
        }

        /// <summary>
        /// Builds one det element per item, numbered from 1, each holding the product data, taxes
        /// and optional extra info. Reads versaoCfe, so GenerateInfCFeTag must have run first.
        /// </summary>
        public XElement GenerateDetTag()
        {
            XElement eDets = new XElement("dets");

            IEnumerable<IItemNFCe> listProd = ClassificaProdutos(_payload);

            int ctProd = 1;

            foreach (var item in listProd.EmptyIfNull())
            {
                // Items with fiscal observations or an ANP code get the unit value formatted with
                // 3 places instead of 2.
                bool useTresCasas = (item.ObsFiscoDetList != null && item.ObsFiscoDetList.Any() || !string.IsNullOrWhiteSpace(item.cProdANP));

                ProdCfe prod = new ProdCfe()
                {
                    CodigoProduto = _transform.FormataValor(item.cProd),
                    EAN = _transform.FormataValor(item.cEAN),
                    Produto = _transform.FormataValor(item.xProd),
                    NCM = item.NCM,
                    CFOP = item.CFOP,
                    UnidadeComercial = item.uCom,
                    QuantidadeComercial = _transform.FormataValor(item.qCom, 4),
                    ValorUnidadeComercial = _transform.FormataValor(item.vUnCom, useTresCasas ? 3 : 2),
                    ValorDesconto = _transform.FormataValor(item.vDesc),
                    ValorOutro = _transform.FormataValor(item.vOutro),
                    IndicadorRegra = item.indRegra,

                };

                // An item is a product when it has no service list code (blank or "0") and has a
                // CST/CSOSN, and a service when it has a non-zero service code; an item with
                // neither gets no ICMS or ISSQN block.
                bool isProduto = (string.IsNullOrWhiteSpace(item.cListServ) || item.cListServ == "0") && !string.IsNullOrWhiteSpace(item.CST_CSOSN);
                bool isServico = !string.IsNullOrWhiteSpace(item.cListServ) && item.cListServ != "0";

                // From version 10 on, a blank NCM on a service becomes "00" and a blank EAN
                // becomes "SEM GTIN".
                if (versaoCfe >= 10)
                {
                    if (string.IsNullOrWhiteSpace(item.NCM) & isServico)
                    {
                        prod.NCM = "00";
                    }

                    if (string.IsNullOrWhiteSpace(prod.EAN))
                    {
                        prod.EAN = "SEM GTIN";
                    }

                }

                // CEST is sent only from version 8, left-padded to 7 digits, so "12345" becomes
                // "0012345".
                if (versaoCfe >= 8)
                    prod.CEST = string.IsNullOrWhiteSpace(item.CEST) ? null : item.CEST.Trim().PadLeft(7, '0');

                // Discount and other-value amounts that parse to zero are set to null instead of
                // being kept as formatted zeros.
                prod.ValorDesconto = _transform.StrToDouble(prod.ValorDesconto).CompareTo(0) == 0 ? null : _transform.FormataValor(prod.ValorDesconto);
                prod.ValorOutro = _transform.StrToDouble(prod.ValorOutro).CompareTo(0) == 0 ? null : _transform.FormataValor(prod.ValorOutro);

                // Serialized before the obsFiscoDet and cANP children are appended to it further
                // down.
                XElement eProd = _transform.SerializeEntityCfe(prod);

                // Empty placeholders; if no branch below replaces them, the empty elements are
                // what the imposto block receives.
                XElement eICMS = new XElement("ICMS");
                XElement eISSQN = new XElement("ISSQN");

                if (isProduto)
                {
                    // Both ICMS models are built from the same code: CSOSN padded to 3 digits and
                    // CST padded to 2. Which one is used depends on the value.
                    IcmsSnCfe icmssn = new IcmsSnCfe()
                    {
                        Orig = item.orig,
                        CSOSN = item.CST_CSOSN.ToString().PadLeft(3, '0')
                    };

                    IcmsCfe icms = new IcmsCfe()
                    {
                        Orig = item.orig,
                        CST = item.CST_CSOSN.ToString().PadLeft(2, '0')
                    };

                    // Only "0" (padded to "000") counts as not Simples here; a CST such as "20"
                    // still gives isSimples true but fails the >= 100 test below.
                    bool isSimples = icmssn.CSOSN != "000";

                    // Value kept when neither branch parses a code, for example a CST that pads to
                    // whitespace.
                    CST cst = unchecked((CST)(-1));
                    // Codes of 100 or more are read as CSOSN; lower codes go through the two-digit
                    // CST. For example "20" pads to "20" and follows the CST path.
                    if (isSimples && Convert.ToInt32(item.CST_CSOSN) >= 100)
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icmssn.CSOSN);
                    }
                    else if (!string.IsNullOrWhiteSpace(icms.CST))
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms.CST);
                    }

                    switch (cst)
                    {
                        case CST._00:
                        case CST._20:
                        case CST._90:
                            icms.PercentualIcms = _transform.FormataValor(item.pICMS_SAT ?? item.pICMS, 2);
                            break;
                        // This group rewrites the item's own CST_CSOSN to "102", so the element
                        // name built below becomes ICMSSN102 for every code in it.
                        case CST._102:
                        case CST._300:
                        case CST._400:
                        case CST._500:
                            item.CST_CSOSN = "102";
                            break;
                        case CST._900:
                            icmssn.PercentualIcms = _transform.FormataValor(item.pICMS_SAT ?? item.pICMS, 2);
                            break;
                        case CST._40:
                        case CST._41:
                            break;
                        case CST._50:
                            break;
                        case CST._60:
                            break;
                        default:
                            break;
                    }

                    // The same test as above, now using the possibly rewritten code, decides
                    // between an ICMSSN element and a CST-based one.
                    if (isSimples && Convert.ToInt32(item.CST_CSOSN) >= 100)
                    {
                        eICMS = _transform.SerializeEntityCfe(icmssn);
                        // The element is renamed after serialization so its name carries the
                        // 3-digit CSOSN, for example "ICMSSN900".
                        eICMS.Name = "ICMSSN" + item.CST_CSOSN.ToString().PadLeft(3, '0');
                    }
                    else
                    {
                        // Only these exact strings are matched, so a CST such as "10" leaves eICMS
                        // as the empty ICMS element created above.
                        if (item.CST_CSOSN == "0" || item.CST_CSOSN == "00" || item.CST_CSOSN == "20" || item.CST_CSOSN == "90")
                        {
                            eICMS = _transform.SerializeEntityCfe(icms);
                            eICMS.Name = "ICMS00";
                        }
                        else if (item.CST_CSOSN == "40" || item.CST_CSOSN == "41" || item.CST_CSOSN == "50" || item.CST_CSOSN == "60" || item.CST_CSOSN == "61")
                        {
                            eICMS = _transform.SerializeEntityCfe(icms);
                            // CSTs 40, 41, 50, 60 and 61 all share the ICMS40 element name.
                            eICMS.Name = "ICMS40";
                        }
                    }
                }
                else if (isServico)
                {
                    // Service tax block; the rate is left-padded to 6 characters and the operation
                    // nature to 2, and NatOp is omitted when blank.
                    IssqnCfe issqn = new IssqnCfe()
                    {
                        ValorDeducISSQN = _transform.FormataValor(item.vDeducao_ISSQN),
                        ValorAliq = _transform.FormataValor(item.vAliq_ISSQN).PadLeft(6, '0'),
                        MunFG = item.cMunFG,
                        ListServ = _transform.FormataValor(item.cListServ),
                        ServTribMun = _transform.FormataValor(item.cServico_ISSQN),
                        NatOp = string.IsNullOrWhiteSpace(item.cNatOp_ISSQN) ? null : item.cNatOp_ISSQN.PadLeft(2, '0'),
                        IndIncFisc = _transform.FormataValor(item.indIncentivo_ISSQN)
                    };

                    eISSQN = _transform.SerializeEntityCfe(issqn);
                }

                // Stays null unless a COFINS CST is present, because isCofins controls whether it
                // is added to the output.
                XElement eCOFINS = null;
                PIS pis = new PIS();

                // PIS is filled only when a CST is given, but the PIS element is serialized and
                // added to imposto either way, even with no group set.
                if (!string.IsNullOrWhiteSpace(item.CST_PIS))
                {
                    // Padding before parsing lets "1" and "01" resolve to the same enum value.
                    CSTPIS cstPis = (CSTPIS)Enum.Parse(typeof(CSTPIS), item.CST_PIS.ToString().PadLeft(2, '0'));

                    PISAliq pisAliq = new PISAliq();
                    PISQtde pisQtde = new PISQtde();
                    PISNT pisNT = new PISNT();
                    PISSN pisSN = new PISSN();
                    PISOutr pisOutr = new PISOutr();

                    switch (cstPis)
                    {
                        case CSTPIS._01:
                        case CSTPIS._02:
                        case CSTPIS._05:

                            pisAliq.CST = item.CST_PIS.ToString().PadLeft(2, '0');
                            pisAliq.vBC = _transform.FormataValor(item.vBC_PIS);
                            // The stored percentage is divided by 100 before formatting with 4
                            // places, so 1.65 becomes 0.0165, then padded to 6 characters.
                            pisAliq.pPIS = item.pPIS.HasValue ? _transform.FormataValor(item.pPIS / 100, 4).PadLeft(6, '0') : null;

                            pis.PISAliq = pisAliq;

                            break;
                        case CSTPIS._03:

                            pisQtde.CST = item.CST_PIS.ToString().PadLeft(2, '0');
                            pisQtde.qBCProd = _transform.FormataValor(item.qBCProd_PIS, 4);
                            pisQtde.vAliqProd = _transform.FormataValor(item.vAliqProd_PIS, 4);

                            pis.PISQtde = pisQtde;

                            break;
                        case CSTPIS._04:
                        case CSTPIS._06:
                        case CSTPIS._07:
                        case CSTPIS._08:
                        case CSTPIS._09:

                            pisNT.CST = item.CST_PIS.ToString().PadLeft(2, '0');
                            pis.PISNT = pisNT;

                            break;
                        case CSTPIS._49:
                            pisSN.CST = item.CST_PIS.ToString().PadLeft(2, '0');
                            pis.PISSN = pisSN;

                            break;
                        case CSTPIS._99:
                            pisOutr.CST = item.CST_PIS.ToString().PadLeft(2, '0');
                            pisOutr.vBC = _transform.FormataValor(item.vBC_PIS);
                            // CST 99 fills both the rate-based and the quantity-based fields from
                            // whatever values the item carries.
                            pisOutr.pPIS = item.pPIS.HasValue ? _transform.FormataValor(item.pPIS / 100, 4).PadLeft(6, '0') : null;
                            pisOutr.qBCProd = _transform.FormataValor(item.qBCProd_PIS, 4);
                            pisOutr.vAliqProd = _transform.FormataValor(item.vAliqProd_PIS, 4);
                            pis.PISOutr = pisOutr;

                            break;
                        default:
                            break;
                    }
                }

                XElement ePis = _transform.SerializeEntityCfe(pis);

                bool isCofins = false;

                COFINS cofins = new COFINS();

                // Unlike PIS, COFINS is added to imposto only when this CST is present.
                if (!string.IsNullOrWhiteSpace(item.CST_COF))
                {
                    isCofins = true;
                    CSTCOFINS cstCofins = (CSTCOFINS)Enum.Parse(typeof(CSTCOFINS), item.CST_COF.ToString().PadLeft(2, '0'));

                    COFINSAliq cofinsAliq = new COFINSAliq();
                    COFINSQtde cofinsQtde = new COFINSQtde();
                    COFINSNT cofinsNT = new COFINSNT();
                    COFINSSN cofinsSN = new COFINSSN();
                    COFINSOutr cofinsOutr = new COFINSOutr();

                    switch (cstCofins)
                    {
                        case CSTCOFINS._01:
                        case CSTCOFINS._02:
                        case CSTCOFINS._05:
                            cofinsAliq.CST = item.CST_COF.ToString().PadLeft(2, '0');
                            cofinsAliq.vBC = _transform.FormataValor(item.vBC_COF);
                            // Same percent-to-fraction conversion as PIS: 7.6 becomes 0.076 before
                            // formatting and padding.
                            cofinsAliq.pCOFINS = item.pCOFINS.HasValue ? _transform.FormataValor(item.pCOFINS / 100, 4).PadLeft(6, '0') : null;
                            cofins.COFINSAliq = cofinsAliq;
                            break;
                        case CSTCOFINS._03:
                            cofinsQtde.CST = item.CST_COF.ToString().PadLeft(2, '0');
                            cofinsQtde.qBCProd = _transform.FormataValor(item.qBCProd_COF, 4);
                            cofinsQtde.vAliqProd = _transform.FormataValor(item.vAliqProd_COF, 4);
                            cofins.COFINSQtde = cofinsQtde;
                            break;
                        case CSTCOFINS._04:
                        case CSTCOFINS._06:
                        case CSTCOFINS._07:
                        case CSTCOFINS._08:
                        case CSTCOFINS._09:
                            cofinsNT.CST = item.CST_COF.ToString().PadLeft(2, '0');
                            cofins.COFINSNT = cofinsNT;
                            break;
                        case CSTCOFINS._49:
                            cofinsSN.CST = item.CST_COF.ToString().PadLeft(2, '0');
                            cofins.COFINSSN = cofinsSN;
                            break;
                        case CSTCOFINS._99:
                            cofinsOutr.CST = item.CST_COF.ToString().PadLeft(2, '0');

                            // For CST 99, a base value takes priority; the quantity fields are
                            // used only when there is no base, quantity is above zero and a unit
                            // rate exists. Otherwise only the CST is sent.
                            if (item.vBC_COF != null)
                            {
                                cofinsOutr.vBC = _transform.FormataValor(item.vBC_COF);
                                cofinsOutr.pCOFINS = item.pCOFINS.HasValue ? _transform.FormataValor(item.pCOFINS / 100, 4).PadLeft(6, '0') : null;
                            }
                            else if (item.qBCProd_COF > 0 && item.vAliqProd_COF != null)
                            {
                                cofinsOutr.qBCProd = _transform.FormataValor(item.qBCProd_COF, 4);
                                cofinsOutr.vAliqProd = _transform.FormataValor(item.vAliqProd_COF, 4);
                            }
                            cofins.COFINSOutr = cofinsOutr;
                            break;
                        default:
                            break;
                    }
                }

                eCOFINS = _transform.SerializeEntityCfe(cofins);

                InfAdicProd infAdicProd = new InfAdicProd()
                {
                    InfAdProd = item.infAdProd
                };

                // Built up front but added to det only when InfAdProd is non-null.
                XElement eInfAdProd = new XElement("infAdProd", infAdicProd.InfAdProd);

                if (item.ObsFiscoDetList != null)
                {
                    foreach (var obs in item.ObsFiscoDetList)
                    {
                        // Observations missing either the field name or the text are skipped
                        // instead of writing half-filled tags.
                        if (string.IsNullOrWhiteSpace(obs.xCampoDet) || string.IsNullOrWhiteSpace(obs.xTextoDet))
                            continue;

                        XElement obsTag = new XElement("obsFiscoDet",
                                              new XAttribute("xCampoDet", obs.xCampoDet),
                                              new XElement("xTextoDet", obs.xTextoDet));

                        eProd.Add(obsTag);
                    }
                }

                // The ANP code goes after any observations and only from version 10 on, even
                // though it still switches the unit value to 3 places in earlier versions.
                if (!string.IsNullOrWhiteSpace(item.cProdANP) && versaoCfe >= 10)
                {
                    XElement cProdAnp = new XElement("cANP", item.cProdANP);
                    eProd.Add(cProdAnp);
                }

                // nItem comes from the running counter. The ICMS fragment is wrapped in a new ICMS
                // parent, so output looks like ICMS/ICMS00, while the service block is copied in
                // as is. vItem12741 appears only for a positive tax total.
                XElement eDet = new XElement("det",
                                    new XAttribute("nItem", ctProd),
                                    eProd,
                                    new XElement("imposto",
                                        item.vTotTrib > 0 ? new XElement("vItem12741", _transform.FormataValor(item.vTotTrib)) : null,
                                        isProduto ? new XElement("ICMS", eICMS) : isServico ? new XElement(eISSQN) : null,
                                        ePis,
                                        isCofins ? eCOFINS : null
                                    ),
                                    infAdicProd.InfAdProd != null ? eInfAdProd : null
                                );
                eDets.Add(eDet);
                ctProd++;
            }

            return eDets;
        }

        /// <summary>
        /// Builds the issuer block from the issuer record; the ISSQN apportionment flag defaults to
        /// "S" when the payload has none.
        /// </summary>
        public XElement GenerateEmitTag()
        {
            EmitCfe emit = new EmitCfe()
            {
                Cnpj = _dataEmissor.Pessoa.CNPJCPF,
                IE = _transform.FormataValor(_dataEmissor.Pessoa.InscricaoEstadual),
                IndicadorRateioIssqn = string.IsNullOrWhiteSpace(_payload.IndRatISSQN) ? "S" : _payload.IndRatISSQN.Trim()
            };

            // The municipal registration is included only when at least one item is a service and
            // the issuer has one. A product-only sale never sends it.
            if ((_payload.ItemNFCeList.Where((item) => !string.IsNullOrWhiteSpace(item.cListServ) && item.cListServ != "0").Any() &&
                    !string.IsNullOrWhiteSpace(_dataEmissor.Pessoa.InscricaoMunicipal)))
            {
                emit.IM = _dataEmissor.Pessoa.InscricaoMunicipal.Trim();
            }
            return _transform.SerializeEntityCfe(emit);
        }

        /// <summary>
        /// Returns null when there is no delivery street, so the caller can skip the delivery
        /// section entirely.
        /// </summary>
        public XElement GenerateEntregaTag()
        {
            if (string.IsNullOrWhiteSpace(_payload.xLgrEntrega))
                return null;

            Entrega entrega = new Entrega()
            {
                Logradouro = _transform.FormataValor(_payload.xLgrEntrega),
                Numero = _payload.nroEntrega,
                Complemento = _transform.FormataValor(_payload.xCplEntrega),
                Bairro = _transform.FormataValor(_payload.xBairroEntrega),
                Municipio = _transform.FormataValor(_payload.xMunEntrega),
                Uf = _payload.xUFEntrega
            };

            return _transform.SerializeEntityCfe(entrega);
        }

        /// <summary>
        /// The register number is padded to 3 digits, so 5 becomes "005".
        /// </summary>
        public XElement GenerateIdeTag()
        {
            IdeCfe ide = new IdeCfe
            {
                Cnpj = _payload.CNPJ_Software_House,
                SignAC = _payload.SignAC,
                NumeroCaixa = _payload.NumeroCaixa.ToString().PadLeft(3, '0')
            };

            return _transform.SerializeEntityCfe(ide);
        }

        /// <summary>
        /// Returns null for a null or empty note. Whitespace-only text passes this check and ends
        /// up as an empty infCpl element after trimming.
        /// </summary>
        public XElement GenerateInfAdicTag()
        {
            if (String.IsNullOrEmpty(_payload.infCpl))
                return null;

            string infCpl = _payload.infCpl.Trim();
            // The trimmed, accent-stripped text overwrites the payload's infCpl, so later readers
            // see the cleaned value.
            _payload.infCpl = infCpl.RemoveAccents();

            XElement eInfAdic = new XElement("infAdic");

            eInfAdic.Add(
                new XElement("infCpl", _payload.infCpl.Trim())
            );

            return eInfAdic;
        }

        /// <summary>
        /// Must run before GenerateDetTag and GenerateMeioPagamentoTag, since it sets versaoCfe as
        /// a side effect.
        /// </summary>
        public XElement GenerateInfCFeTag()
        {
            XElement eInfCFe = new XElement("infCFe");

            eInfCFe.Add(
                new XAttribute("versaoDadosEnt", _payload.VersaoLayout)
            );

            // Removes the dots and parses, for example "0.09" to 9; if parsing fails, TryParse
            // leaves versaoCfe at 0 and all version-gated fields are dropped.
            int.TryParse(_payload.VersaoLayout.Replace(".", ""), out versaoCfe);

            return eInfCFe;
        }

        /// <summary>
        /// One payment element per payment entry, in payload order; the payment code is padded to 2
        /// digits and the card administrator code to 3.
        /// </summary>
        public XElement GenerateMeioPagamentoTag()
        {
            XElement ePag = new XElement("pgto");

            foreach (PagNFCePayload pag in _payload.PagNFCeList)
            {
                MeioPagamento pagamento = new MeioPagamento()
                {
                    CodigoMP = pag.TPag.ToString().PadLeft(2, '0'),
                    ValorMP = _transform.FormataValor(pag.VPag),
                    CodigoAdmC = string.IsNullOrWhiteSpace(pag.CAdmC) ? null : pag.CAdmC.PadLeft(3, '0'),
                };

                // From version 9 on, the authorization code comes from the first card whose CAut
                // is non-null. A null card list is tolerated, and if that first code is blank no
                // code is sent.
                if (versaoCfe >= 9)
                {
                    var cAut = pag.CardNFCeList?.FirstOrDefault(x => x.CAut != null)?.CAut;
                    if (!string.IsNullOrWhiteSpace(cAut))
                    {
                        pagamento.CodigoAut = cAut;
                    }
                }

                XElement eMeioPag = _transform.SerializeEntityCfe(pagamento);

                ePag.Add(eMeioPag);

            }

            return ePag;
        }

        /// <summary>
        /// Subtotal discount and surcharge each prefer their subtotal field and fall back to the
        /// general vDesc or vOutro. The DescAcrEntr element is included only if either one was
        /// positive.
        /// </summary>
        public XElement GenerateTotalTag()
        {
            DescAcrEntr dae = new DescAcrEntr();
            bool descDefined = false;
            if (_payload.vDescSubtot > 0)
            {
                dae.ValorDescSubtot = _transform.FormataValor(_payload.vDescSubtot);
                descDefined = true;
            }
            else if (_payload.vDesc > 0)
            {
                dae.ValorDescSubtot = _transform.FormataValor(_payload.vDesc);
                descDefined = true;
            }

            if (_payload.vAcresSubtot > 0)
            {
                dae.ValorAcresSubtot = _transform.FormataValor(_payload.vAcresSubtot);
                descDefined = true;
            }
            else if (_payload.vOutro > 0)
            {
                dae.ValorAcresSubtot = _transform.FormataValor(_payload.vOutro);
                descDefined = true;
            }

            XElement desc = _transform.SerializeEntityCfe(dae);

            // The total element may end up empty when there are no adjustments and no positive tax
            // total.
            return new XElement("total",
                descDefined ? desc : null,
                _payload.vTotTrib > 0 ? new XElement("vCFeLei12741", _transform.FormataValor(_payload.vTotTrib)) : null
            );
        }

        /// <summary>
        /// Only stores the dependencies; versaoCfe stays 0 until GenerateInfCFeTag is called.
        /// </summary>
        public XmlCfeElementFactory(DadosCfe payload, DataEmissor emissor, IMideTransform transform)
        {
            _payload = payload;
            _dataEmissor = emissor;
            _transform = transform;
        }
    }
}
