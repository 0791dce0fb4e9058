/*
 * Turns the payload's items into the det elements of an NFC-e document. GenerateDetTag walks the
 * items in the order ClassificaProdutos gives and maps each one to a Prod object. From the
 * CST/CSOSN code it picks one ICMS group shape, or an ISSQN group for service items. It then
 * builds PIS, COFINS, their ST variants, the interstate destination share, return data and item
 * notes, and assembles a det with a running nItem. Everything reads the shared _payload,
 * _transform and _configurationXml fields of the class, and the configuration flags switch schema
 * groups on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {
        /// <summary>
        /// Builds one det element per item, numbered in the order ClassificaProdutos returns the
        /// items. The result goes under a single dets wrapper in the NFC-e namespace.
        /// </summary>
        public XElement GenerateDetTag(SefazEnvironment enviromentType)
        {
            // Created before the loop, so the method still returns it when there are no items.
            // Each finished det is appended to it at the end of its iteration.
            var detValue = new XElement(CommonConsts.NameSpaceSchemaNFCe + "dets");
            // This call sets the order of the det elements, and so each item's nItem. The loop
            // never reads the payload's item list directly.
            var itensOrdenados = ClassificaProdutos(_payload);
            // One counter drives both the nItem attribute and the homologation check on the first
            // item. It goes up only after the det has been added, so the first det gets 1.
            var item = 1;
            // A null item list is treated as empty, so the method then returns a dets element with
            // no children.
            foreach (var dados in itensOrdenados.EmptyIfNull())
            {
                // Empty string used only as the fallback for cEANTrib when neither the taxable nor
                // the commercial barcode is given.
                var supportedEAN = dados.cEAN ?? string.Empty;
                // indBemMovelUsado is sent only when the NT2025_002 rules are enabled; otherwise
                // it stays null even if the item carries a value.
                var supportedIndBemMovelUsado = _configurationXml.UtilizaNT2025_002 ? dados.indBemMovelUsado : null;
                // Taxable unit, quantity and unit price fall back to the commercial ones when the
                // payload leaves them empty. indTot defaults to 1 when not supplied.
                var prodValue = new Prod
                {
                    cProd = _transform.FormataValor(dados.cProd),
                    cEAN = dados.cEAN == null ? "" : dados.cEAN.Trim(),
                    xProd = _transform.FormataValor(dados.xProd),
                    NCM = dados.NCM,
                    CFOP = dados.CFOP,
                    uCom = dados.uCom,
                    qCom = _transform.FormataValor(dados.qCom, 4),
                    vUnCom = _transform.FormataValor(dados.vUnCom, 10),
                    vProd = _transform.FormataValor(dados.vProd),
                    cEANTrib = dados.cEANTrib ?? supportedEAN,
                    uTrib = dados.uTrib ?? dados.uCom,
                    qTrib = !dados.qTrib.HasValue ? _transform.FormataValor(dados.qCom, 4) : _transform.FormataValor(dados.qTrib, 4),
                    vUnTrib = !dados.vUnTrib.HasValue ? _transform.FormataValor(dados.vUnCom, 4) : _transform.FormataValor(dados.vUnTrib, 10),
                    vDesc = _transform.FormataValor(dados.vDesc),
                    vOutro = _transform.FormataValor(dados.vOutro),
                    vFrete = _transform.FormataValorGreaterThanZero(dados.vFrete),
                    vSeg = _transform.FormataValorGreaterThanZero(dados.vSeg),
                    indTot = dados.IndTot ?? (byte)1,
                    xPed = _transform.FormataValor(dados.xPed),
                    nItemPed = _transform.FormataValor(dados.nItemPed),
                    indBemMovelUsado = supportedIndBemMovelUsado,
                    nRECOPI = dados.nRECOPI
                };

                // In the test environment only the first item's description is replaced by the
                // fixed homologation text. Later items keep their own description.
                if (enviromentType == SefazEnvironment.Homologation && item == 1)
                {
                    // Replaces the description formatted in the initializer. The text is a
                    // constant, so it goes into Prod without passing through FormataValor.
                    prodValue.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }

                // tpCredPresIBSZFM is written only when the NT2025_002 v1.30 rules are on and the
                // item has a value.
                if (_configurationXml.UtilizaNT2025_002_v1_30)
                {
                    // Only a non-null value is converted. Without one, prodValue.tpCredPresIBSZFM
                    // stays unset because the initializer never assigns it.
                    if (dados.tpCredPresIBSZFM != null)
                    {
                        prodValue.tpCredPresIBSZFM = dados.tpCredPresIBSZFM.Value.ToString();
                    }                    
                }

                // cBarra, cBarraTrib and EXTIPI are set outside the initializer. This is fine as
                // long as they are set before SerializeEntity runs further down; EXTIPI is copied
                // without formatting.
                prodValue.cBarra = _transform.FormataValor(dados.cBarra);
                prodValue.cBarraTrib = _transform.FormataValor(dados.cBarraTrib);
                prodValue.EXTIPI = dados.EXTIPI;

                // Collects every NVE code from the item. An empty or null list leaves NVE unset
                // rather than setting an empty array.
                var nveValues = new List<string>();
                // EmptyIfNull lets an item with no NVE list skip this loop instead of throwing on
                // a null enumeration.
                foreach (var nveXml in dados.NVEXMLList.EmptyIfNull())
                {
                    // Each entry's NVE is copied as is, in list order, with no formatting or
                    // trimming.
                    nveValues.Add(nveXml.NVE);
                }

                if (nveValues.Any())
                {
                    // Example: two entries with NVE values "AA0001" and "AB0002" give a
                    // two-element array in that order. With no entries, NVE keeps its initial
                    // unset value.
                    prodValue.NVE = nveValues.ToArray();
                }

                // CEST is left-padded with zeros to seven characters, so "1234" becomes "0001234".
                // A null CEST stays null.
                prodValue.CEST = dados.CEST?.PadLeft(7, '0');
                // Like cBarra, these three only need to be set before serialization. Their order
                // among the other assignments does not matter.
                prodValue.indEscala = _transform.FormataValor(dados.indEscala);
                prodValue.CNPJFab = _transform.FormataValor(dados.CNPJFab);
                prodValue.cBenef = _transform.FormataValor(dados.cBenef);

                // The presumed-credit group is only considered under NT2019_001. An empty result
                // is turned into null so no empty gCred is serialized.
                if (_configurationXml.UtilizaNT2019_001)
                {
                    // The item's presumed-credit list is passed unchanged. The check on the next
                    // line alone decides whether gCred is kept or set to null.
                    var gCreds = GenerateCredPresumido(dados.CreditoPresumidoList);
                    prodValue.gCred = gCreds.IsNullOrEmpty() ? null : gCreds;
                }

                // Discount and other-charges values that parse to zero are dropped after
                // formatting, so a formatted "0.00" never reaches the XML.
                prodValue.vDesc = _transform.StrToDouble(prodValue.vDesc) == 0.00 ? null : prodValue.vDesc;
                // StrToDouble is applied to the already formatted string. Example: vOutro
                // formatted as "0.00" parses to 0.00 and becomes null, while "1.50" is kept as
                // "1.50".
                prodValue.vOutro = _transform.StrToDouble(prodValue.vOutro) == 0.00 ? null : prodValue.vOutro;

                // These helpers fill the optional specific-product groups on prodValue. They must
                // run before SerializeEntity below, or their data is lost.
                GenerateTagMedicamentos(dados, prodValue);
                // Each helper receives both the item and prodValue and writes its group into
                // prodValue. They must all run after the base fields above are set and before the
                // serialization call.
                GenerateTagDeclaracaoImportacao(dados, prodValue);
                GenerateTagDetalheExportacao(dados, prodValue);
                GenerateTagVeiculoProd(dados, prodValue);
                GenerateTagCombustivel(dados, prodValue);
                GenerateTagRastro(dados, prodValue);
                GenerateTagArmamento(dados, prodValue);

                // Serialization happens here. Any change made to prodValue after this line would
                // not reach the XML, so all Prod logic has to stay above.
                var prodSerialized = _transform.SerializeEntity(prodValue);
                // An item counts as a goods item when it has no service list code (empty or "0")
                // and has an ICMS CST/CSOSN. The two flags are exclusive, so an item never gets
                // both an ICMS and an ISSQN group.
                var notServiceProductRequirements = (string.IsNullOrWhiteSpace(dados.cListServ) || dados.cListServ == "0") && !string.IsNullOrWhiteSpace(dados.CST_CSOSN);
                // Example: cListServ "14.01" with CST_CSOSN "00" makes hasTagIssqn true and
                // notServiceProductRequirements false. cListServ "0" with an empty CST_CSOSN makes
                // both false, so that item gets neither an ICMS nor an ISSQN group.
                var hasTagIssqn = !string.IsNullOrWhiteSpace(dados.cListServ) && dados.cListServ != "0";

                // Default elements. ISSQN is only emitted when hasTagIssqn is set.
                var icmsValue = new XElement("ICMS");
                // Placeholders without a namespace. icmsValue is replaced in the goods branch and
                // issqnValue in the service branch; otherwise each keeps this empty element.
                var issqnValue = new XElement("ISSQN");
                var ipiValue = new XElement("IPI");
                // The ICMS share and ICMS ST element groups come from GenerateItemICMSPartTag and
                // GenerateItemICMSSTTag below. When either is present, it replaces the standard
                // ICMS group.
                XElement itemICMSVal = null;
                // Both stay null for service items and for items with neither flag, because their
                // generators are called only inside the goods branch.
                XElement itemICMSSTVal = null;
                // Set only for Simples Nacional CSOSN groups. It decides where the share/ST groups
                // are placed inside ICMS.
                var prodOrIPIModificador = false;

                // Entered only for goods items. CST_CSOSN is known to be non-blank here, so the
                // PadLeft calls below never run on a null string.
                if (notServiceProductRequirements)
                {
                    // One candidate object is prepared per ICMS group shape. The switch fills only
                    // the one matching the code, and the serialization block picks the same one by
                    // code.
                    var icmsSNValue = new ICMSSN
                    {
                        orig = dados.orig,
                        CSOSN = dados.CST_CSOSN.PadLeft(3, '0')
                    };

                    // Icms is the general shape. It is filled for CST 00, 20, 30, 40, 41, 50, 51
                    // and 60, and it is also the shape serialized for any code that reaches the
                    // final else further down.
                    var icmsValueAux = new Icms
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };

                    // PadLeft(1) adds no padding. This shape is only picked when the input is
                    // exactly "02", so its CST stays "02".
                    var icms02Value = new ICMS02
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(1, '0')
                    };

                    // Holds the CST 10 fields. icms70, created a few lines below, is a separate
                    // instance that is filled and serialized for CST 70.
                    var icms70Value = new ICMS70
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };

                    var icms15Value = new ICMS15
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };

                    var icms53Value = new ICMS53
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };

                    // ICMS15, ICMS53 and ICMS61 are picked only when the input is exactly "15",
                    // "53" or "61". Those strings are matched before the general case, both when
                    // choosing cst and when serializing.
                    var icms61Value = new ICMS61
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };
                    
                    var icms70 = new ICMS70
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };
                    
                    var icms90Value = new ICMS90
                    {
                        orig = dados.orig,
                        CST = dados.CST_CSOSN.PadLeft(2, '0')
                    };

                    // A CSOSN of "000" (blank or zero input padded to three digits) is never
                    // treated as a Simples Nacional code.
                    var cSTSN = !icmsSNValue.CSOSN.Equals("000");

                    // Starts as a value with no matching case, so a code that selects no branch
                    // leaves every group empty.
                    var cst = (CST)(-1);

                    // Codes of 100 and above are Simples Nacional CSOSN values. Convert.ToInt32
                    // throws on a non-numeric code, so CST_CSOSN must hold digits.
                    if (cSTSN && Convert.ToInt32(dados.CST_CSOSN) >= 100)
                    {
                        // Enum.Parse accepts numeric strings, so the CST enum values must equal
                        // the code numbers, e.g. "101" maps to the member whose value is 101. A
                        // number with no defined member parses without error and matches no case.
                        cst = (CST)Enum.Parse(typeof(CST), icmsSNValue.CSOSN);
                    }
                    else if (dados.CST_CSOSN == "02")
                    {
                        // Each exact-string branch parses the matching shape's CST, which here
                        // equals the input. Example: "02" is read as the number 2 and selects the
                        // enum member whose value is 2.
                        cst = (CST)Enum.Parse(typeof(CST), icms02Value.CST);
                    }
                    else if (dados.CST_CSOSN == "15")
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms15Value.CST);
                    }
                    else if (dados.CST_CSOSN == "53")
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms53Value.CST);
                    }
                    else if (dados.CST_CSOSN == "61")
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms61Value.CST);
                    }
                    else if (dados.CST_CSOSN == "70")
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms70.CST);
                    }
                    else if (dados.CST_CSOSN == "90")
                    {
                        cst = (CST)Enum.Parse(typeof(CST), icms90Value.CST);
                    }
                    else if (!string.IsNullOrWhiteSpace(icmsValueAux.CST))
                    {
                        // Reached for codes below 100 that no branch above matched, such as "20"
                        // or "0". "0" is padded to "00" and parses as member value 0. A code with
                        // a leading zero like "090" is not changed by the padding.
                        cst = (CST)Enum.Parse(typeof(CST), icmsValueAux.CST);
                    }

                    // Local copy because some CSOSN cases below rewrite the code used for the
                    // element name.
                    var CST_CSOSN = dados.CST_CSOSN;

                    // Only the shape chosen by the code gets its tax fields. The other shapes keep
                    // just orig and CST and are never serialized.
                    switch (cst)
                    {
                        case CST.Cst00:
                            // Mode codes are formatted with 0 decimals throughout this method,
                            // rates with 4, and amounts with FormataValor's default.
                            icmsValueAux.modBC = _transform.FormataValor(dados.modBC, 0);
                            icmsValueAux.vBC = _transform.FormataValor(dados.vBC);
                            icmsValueAux.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            icmsValueAux.vICMS = _transform.FormataValor(dados.vICMS);

                            // FCP rate and value are emitted only when positive. A null or zero
                            // value leaves them out.
                            icmsValueAux.pFCP = dados.pFCP is not (null or <= 0) ? _transform.FormataValor(dados.pFCP.Value, 4) : null;
                            icmsValueAux.vFCP = dados.vFCP is not (null or <= 0) ? _transform.FormataValor(dados.vFCP.Value) : null;

                            // When CalculateFcpValueBelow001 returns a value, it overrides the
                            // vFCP set just above. The same pattern repeats in the later cases for
                            // vFCP, vFCPST and vFCPSTRet.
                            var fcpValue = CalculateFcpValueBelow001(dados.vBC, dados.pFCP, dados.vFCP);
                            if (fcpValue.HasValue)
                            {
                                icmsValueAux.vFCP = _transform.FormataValor(fcpValue.Value);
                            }
                            break;
                        case CST.Cst02:
                            // A null quantity base stays null here instead of going through
                            // FormataValor. CST 15 and 61 use the same rule for their quantity
                            // bases.
                            icms02Value.qBCMono = dados.qBCMono == null ? null : _transform.FormataValor(dados.qBCMono.Value, 4);
                            icms02Value.vICMSMono = _transform.FormataValor(dados.vICMSMono);
                            icms02Value.adRemICMS = _transform.FormataValor(dados.adRemICMS, 4);
                            break;
                        // CST 10 shares its field layout with ICMS70, so it is filled into
                        // icms70Value and later named ICMS10.
                        case CST.Cst10:
                            // CST 10 has the same own-operation fields as CST 00 plus the ST
                            // block. pRedBCST is formatted directly, without the zero check
                            // applied to pMVAST and the FCP-ST values.
                            icms70Value.modBC = _transform.FormataValor(dados.modBC, 0);
                            icms70Value.vBC = _transform.FormataValor(dados.vBC);
                            icms70Value.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            icms70Value.vICMS = _transform.FormataValor(dados.vICMS);
                            icms70Value.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icms70Value.pRedBCST = _transform.FormataValor(dados.pRedBCST, 4);
                            icms70Value.pICMSST = _transform.FormataValor(dados.pICMSST, 4);                            
                            // MVA, FCP-ST base, rate and value are omitted when they parse to
                            // zero.
                            icms70Value.pMVAST = _transform.StrToDouble(dados.pMVAST) == 0.00 ? null : _transform.FormataValor(dados.pMVAST, 4);
                            icms70Value.vBCST = _transform.FormataValor(dados.vBCST);
                            icms70Value.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icms70Value.vBCFCPST = _transform.StrToDouble(dados.vBCFCPST) == 0.00 ? null : _transform.FormataValor(dados.vBCFCPST);
                            icms70Value.pFCPST = _transform.StrToDouble(dados.pFCPST) == 0.00 ? null : _transform.FormataValor(dados.pFCPST, 4);
                            icms70Value.vFCPST = _transform.StrToDouble(dados.vFCPST) == 0.00 ? null : _transform.FormataValor(dados.vFCPST);
                            
                            icms70Value.vBCFCP = dados.vBCFCP is not (null or <= 0) ? _transform.FormataValor(dados.vBCFCP.Value) : null;
                            icms70Value.pFCP = dados.pFCP is not (null or <= 0) ? _transform.FormataValor(dados.pFCP.Value, 4) : null;
                            icms70Value.vFCP = dados.vFCP is not (null or <= 0) ? _transform.FormataValor(dados.vFCP.Value) : null;
                            // For CST 10 the check runs on the own-operation FCP trio, vBCFCP,
                            // pFCP and vFCP, not on the ST trio. So it can only override vFCP.
                            var fcpValue10 = CalculateFcpValueBelow001(dados.vBCFCP, dados.pFCP, dados.vFCP);
                            if (fcpValue10.HasValue)
                            {
                                icms70Value.vFCP = _transform.FormataValor(fcpValue10.Value);
                            }
                            // Uses the same positive-only rule as the FCP fields: a null, zero or
                            // negative ST relief amount is left out.
                            icms70Value.vICMSSTDeson = dados.vICMSSTDeson is not(null or <= 0) ? _transform.FormataValor(dados.vICMSSTDeson.Value) : null;
                            // The ST relief reason is written only for positive reason codes.
                            icms70Value.motDesICMSST = dados.motDesICMSST == null || dados.motDesICMSST <= 0 ? null : dados.motDesICMSST.Value.ToString();
                            break;
                        case CST.Cst15:
                            icms15Value.qBCMono = dados.qBCMono == null ? null : _transform.FormataValor(dados.qBCMono.Value, 4);
                            icms15Value.vICMSMono = _transform.FormataValor(dados.vICMSMono);
                            icms15Value.vICMSMonoReten = _transform.FormataValor(dados.vICMSMonoReten);
                            icms15Value.qBCMonoReten = dados.qBCMonoReten == null ? null : _transform.FormataValor(dados.qBCMonoReten.Value, 4);
                            icms15Value.adRemICMS = _transform.FormataValor(dados.adRemICMS, 4);
                            icms15Value.adRemICMSReten = _transform.FormataValor(dados.adRemICMSReten, 4);

                            // pRedAdRem and motRedAdRem are written together or not at all. Either
                            // one alone is ignored.
                            if (dados.pRedAdRem != null)
                            {
                                if (dados.motRedAdRem != null)
                                {
                                    // Both values go through FormataValor. motRedAdRem uses 0
                                    // decimals because it is a code, and pRedAdRem uses the
                                    // default.
                                    icms15Value.pRedAdRem = _transform.FormataValor(dados.pRedAdRem);
                                    icms15Value.motRedAdRem = _transform.FormataValor(dados.motRedAdRem, 0);
                                }
                            }
                            break;
                        case CST.Cst20:
                            // Compared with CST 00, CST 20 adds the base reduction and the relief
                            // fields. It carries no ST fields.
                            icmsValueAux.modBC = _transform.FormataValor(dados.modBC, 0);
                            icmsValueAux.pRedBC = _transform.FormataValor(dados.pRedBC, 4);
                            icmsValueAux.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            // The relief reason is tied to the relief value. With no positive
                            // vICMSDeson, motDesICMS is left out even if supplied.
                            icmsValueAux.vICMSDeson = _transform.StrToDouble(dados.vICMSDeson) <= 0 ? null : _transform.FormataValor(dados.vICMSDeson);
                            icmsValueAux.motDesICMS = !string.IsNullOrWhiteSpace(icmsValueAux.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;
                            icmsValueAux.vBC = _transform.FormataValor(dados.vBC);
                            icmsValueAux.vICMS = _transform.FormataValor(dados.vICMS);

                            icmsValueAux.vBCFCP = dados.vBCFCP is not (null or <= 0) ? _transform.FormataValor(dados.vBCFCP.Value) : null;
                            icmsValueAux.pFCP = dados.pFCP is not (null or <= 0) ? _transform.FormataValor(dados.pFCP.Value, 4) : null;
                            icmsValueAux.vFCP = dados.vFCP is not (null or <= 0) ? _transform.FormataValor(dados.vFCP.Value) : null;

                            var fcpValue20 = CalculateFcpValueBelow001(dados.vBCFCP, dados.pFCP, dados.vFCP);
                            if (fcpValue20.HasValue)
                            {
                                icmsValueAux.vFCP = _transform.FormataValor(fcpValue20.Value);
                            }

                            // indDeduzDeson is only emitted under the NT2023_004 rules. The same
                            // gate appears in the other relief cases.
                            if (_configurationXml.UtilizaNT2023_004)
                            {
                                // Formatted with 0 decimals, so the flag is written as a whole
                                // number. When NT2023_004 is off the field stays unset.
                                icmsValueAux.indDeduzDeson = _transform.FormataValor(dados.indDeduzDeson, 0);
                            }
                            break;

                        case CST.Cst30:
                            // CST 30 carries only ST, FCP-ST and relief fields. The shape gets no
                            // own-operation base or ICMS value.
                            icmsValueAux.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icmsValueAux.pMVAST = _transform.StrToDouble(dados.pMVAST) == 0.00 ? null : _transform.FormataValor(dados.pMVAST, 4);
                            icmsValueAux.pRedBCST = _transform.StrToDouble(dados.pRedBCST) == 0.00 ? null : _transform.FormataValor(dados.pRedBCST, 4);
                            icmsValueAux.vBCST = _transform.FormataValor(dados.vBCST);
                            icmsValueAux.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icmsValueAux.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icmsValueAux.vBCFCPST = _transform.StrToDouble(dados.vBCFCPST) == 0.00 ? null : _transform.FormataValor(dados.vBCFCPST);
                            icmsValueAux.pFCPST = _transform.StrToDouble(dados.pFCPST) == 0.00 ? null : _transform.FormataValor(dados.pFCPST, 4);
                            icmsValueAux.vFCPST = _transform.StrToDouble(dados.vFCPST) == 0.00 ? null : _transform.FormataValor(dados.vFCPST);

                            // Here the check uses the FCP-ST trio, so it can override vFCPST
                            // rather than vFCP. The same applies to CSOSN 201, 202 and 900.
                            var fcpValueBelow001 = CalculateFcpValueBelow001(dados.vBCFCPST, dados.pFCPST, dados.vFCPST);
                            if (fcpValueBelow001.HasValue)
                            {
                                icmsValueAux.vFCPST = _transform.FormataValor(fcpValueBelow001.Value);
                            }

                            // Relief for CST 30 uses the same positive-only rule and reason
                            // coupling as CST 20.
                            icmsValueAux.vICMSDeson = _transform.StrToDouble(dados.vICMSDeson) <= 0 ? null : _transform.FormataValor(dados.vICMSDeson);
                            icmsValueAux.motDesICMS = !string.IsNullOrWhiteSpace(icmsValueAux.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;

                            if (_configurationXml.UtilizaNT2023_004)
                            {
                                icmsValueAux.indDeduzDeson = _transform.FormataValor(dados.indDeduzDeson, 0);
                            }
                            break;

                        case CST.Cst40:
                        case CST.Cst41:
                        case CST.Cst50:
                            // For CST 40, 41 and 50, a positive vICMS is reported as the relieved
                            // value. Otherwise vICMSDeson is used, and dropped if zero.
                            var vIcmsVal = _transform.StrToDouble(dados.vICMSDeson) == 0.00 ? null : _transform.FormataValor(dados.vICMSDeson);

                            // Example: vICMS "12.50" is reported as vICMSDeson even when
                            // vICMSDeson is also given. With vICMS "0" and vICMSDeson "3.00",
                            // "3.00" is used. With both at zero, the field and its reason are left
                            // out.
                            icmsValueAux.vICMSDeson = _transform.StrToDouble(dados.vICMS) <= 0 ? vIcmsVal : _transform.FormataValor(dados.vICMS);
                            // As in the other cases, the reason appears only when a relieved value
                            // was set.
                            icmsValueAux.motDesICMS = !string.IsNullOrWhiteSpace(icmsValueAux.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;

                            if (_configurationXml.UtilizaNT2023_004)
                            {
                                icmsValueAux.indDeduzDeson = _transform.FormataValor(dados.indDeduzDeson, 0);
                            }
                            break;

                        // Every amount except modBC and cBenefRBC goes through
                        // FormataValorGreaterThanZero.
                        case CST.Cst51:
                            // CST 51 is the deferral shape. On top of the base fields it carries
                            // the deferred and effective FCP values, and only modBC is formatted
                            // without the greater-than-zero rule.
                            icmsValueAux.modBC = _transform.FormataValor(dados.modBC, 0);
                            // cBenefRBC is added only under NT2019_001.
                            icmsValueAux.vBC = _transform.FormataValorGreaterThanZero(dados.vBC);
                            icmsValueAux.pRedBC = _transform.FormataValorGreaterThanZero(dados.pRedBC, 4);
                            if (_configurationXml.UtilizaNT2019_001)
                            {
                                icmsValueAux.cBenefRBC = _transform.FormataValor(dados.cBenefRBC);
                            }
                            icmsValueAux.pICMS = _transform.FormataValorGreaterThanZero(dados.pICMS, 4);
                            icmsValueAux.vICMS = _transform.FormataValorGreaterThanZero(dados.vICMS);
                            icmsValueAux.vBCFCP = _transform.FormataValorGreaterThanZero(dados.vBCFCP);
                            icmsValueAux.pFCP = _transform.FormataValorGreaterThanZero(dados.pFCP, 4);
                            icmsValueAux.vFCP = _transform.FormataValorGreaterThanZero(dados.vFCP);
                            var fcpValue51 = CalculateFcpValueBelow001(dados.vBCFCP, dados.pFCP, dados.vFCP);
                            if (fcpValue51.HasValue)
                            {
                                icmsValueAux.vFCP = _transform.FormataValor(fcpValue51.Value);
                            }
                            // The deferred and effective FCP values use the same greater-than-zero
                            // formatting as the amounts above, so each of them is suppressed on
                            // its own when zero.
                            icmsValueAux.pFCPDif = _transform.FormataValorGreaterThanZero(dados.pFCPDif, 4);
                            icmsValueAux.vFCPDif = _transform.FormataValorGreaterThanZero(dados.vFCPDif);
                            icmsValueAux.vFCPEfet = _transform.FormataValorGreaterThanZero(dados.vFCPEfet);
                            break;

                        case CST.Cst53:
                            // Unlike CST 02 and 15, qBCMono is passed to FormataValor directly
                            // here, with no null check in front.
                            icms53Value.qBCMono = _transform.FormataValor(dados.qBCMono, 4);
                            icms53Value.adRemICMS = _transform.FormataValor(dados.adRemICMS, 4);
                            icms53Value.vICMSMonoOp = _transform.FormataValor(dados.vICMSMonoOp);
                            icms53Value.pDif = _transform.FormataValor(dados.pDif, 4);
                            icms53Value.vICMSMonoDif = _transform.FormataValor(dados.vICMSMonoDif);
                            icms53Value.vICMSMono = _transform.FormataValor(dados.vICMSMono);
                            break;

                        // Each of the three retained/effective blocks is written only when its
                        // ValidGrupo check passes, so any combination of them can appear.
                        case CST.Cst60:
                            // The retained-ST block uses FormataValorDefault instead of
                            // FormataValor for all four values. The ValidGrupo checks receive the
                            // whole item.
                            if (ValidGrupo1(dados))
                            {
                                icmsValueAux.vBCSTRet = _transform.FormataValorDefault(dados.vBCSTRet);
                                icmsValueAux.pST = _transform.FormataValorDefault(dados.pST, 4);
                                icmsValueAux.ICMSSubstituto = _transform.FormataValorDefault(dados.vICMSSubstituto);
                                icmsValueAux.vICMSSTRet = _transform.FormataValorDefault(dados.vICMSSTRet);
                            }

                            if (ValidGrupo2(dados))
                            {
                                icmsValueAux.ValorBaseCalculoFcpStRetido = _transform.FormataValorDefault(dados.vBCFCPSTRet);
                                icmsValueAux.PercentualFcpStRetido = _transform.FormataValorDefault(dados.pFCPSTRet, 4);
                                icmsValueAux.ValorFcpStRetido = _transform.FormataValorDefault(dados.vFCPSTRet);

                                // In CST 60 the check runs only inside the retained FCP-ST block,
                                // so it never touches ValorFcpStRetido when ValidGrupo2 fails.
                                var fcpValueBelow001Ret = CalculateFcpValueBelow001(dados.vBCFCPSTRet, dados.pFCPSTRet, dados.vFCPSTRet);
                                if (fcpValueBelow001Ret.HasValue)
                                {
                                    icmsValueAux.ValorFcpStRetido = _transform.FormataValor(fcpValueBelow001Ret.Value);
                                }
                            }

                            if (ValidGrupo3(dados))
                            {
                                // The effective-base values go to Icms properties whose names
                                // differ from the payload's. For example, vBCEfet goes to
                                // ValorBaseCalculoEfetivo and pICMSEfet goes to
                                // AliquotaIcmsEfetivo.
                                icmsValueAux.PercentualReducaoBaseCalculoEfetivo = _transform.FormataValorDefault(dados.pRedBCEfet, 4);
                                icmsValueAux.ValorBaseCalculoEfetivo = _transform.FormataValorDefault(dados.vBCEfet);
                                icmsValueAux.AliquotaIcmsEfetivo = _transform.FormataValorDefault(dados.pICMSEfet, 4);
                                icmsValueAux.ValorIcmsEfetivo = _transform.FormataValorDefault(dados.vICMSEfet);
                            }
                            break;

                        case CST.Cst61:

                            // A null quantity base is kept null instead of being formatted.
                            var qBCMonoRetVal = dados.qBCMonoRet == null ? null : _transform.FormataValor(dados.qBCMonoRet.Value, 4);
                            icms61Value.qBCMonoRet = qBCMonoRetVal;
                            // The retained monophase value and the ad rem rate are always
                            // formatted for CST 61. Only the quantity base can be null.
                            icms61Value.vICMSMonoRet = _transform.FormataValor(dados.vICMSMonoRet);
                            icms61Value.adRemICMSRet = _transform.FormataValor(dados.adRemICMSRet, 4);
                            break;

                        case CST.Cst70:
                            // CST 70 fills icms70, the instance serialized by the "70" branch
                            // below. icms70Value is used for CST 10, so filling the wrong one here
                            // would send empty fields.
                            icms70.modBC = _transform.FormataValor(dados.modBC, 0);
                            icms70.pRedBC = _transform.FormataValor(dados.pRedBC, 4);
                            icms70.vBC = _transform.FormataValor(dados.vBC);
                            icms70.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            icms70.vICMS = _transform.FormataValor(dados.vICMS);

                            icms70.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            // Unlike CST 10, the MVA and ST reduction here use
                            // FormataValorGreaterThanZero instead of the StrToDouble zero check.
                            icms70.pMVAST = _transform.FormataValorGreaterThanZero(dados.pMVAST, 4);
                            icms70.pRedBCST = _transform.FormataValorGreaterThanZero(dados.pRedBCST, 4);
                            icms70.vBCST = _transform.FormataValor(dados.vBCST);
                            icms70.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icms70.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icms70.vBCFCPST = _transform.FormataValorGreaterThanZero(dados.vBCFCPST);
                            icms70.pFCPST = _transform.FormataValorGreaterThanZero(dados.pFCPST, 4);
                            icms70.vFCPST = _transform.FormataValorGreaterThanZero(dados.vFCPST);
                            icms70.vBCFCP = _transform.FormataValorGreaterThanZero(dados.vBCFCP);
                            icms70.pFCP = _transform.FormataValorGreaterThanZero(dados.pFCP, 4);
                            icms70.vFCP = _transform.FormataValorGreaterThanZero(dados.vFCP);

                            var fcpValue70 = CalculateFcpValueBelow001(dados.vBCFCP, dados.pFCP, dados.vFCP);
                            if (fcpValue70.HasValue)
                            {
                                icms70.vFCP = _transform.FormataValor(fcpValue70.Value);
                            }

                            // Relief amount and reason follow the same coupling as the other CSTs.
                            // The ST relief reason needs a positive code.
                            icms70.vICMSDeson = _transform.FormataValorGreaterThanZero(dados.vICMSDeson);
                            icms70.motDesICMS = !string.IsNullOrWhiteSpace(icms70.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;
                            icms70.vICMSSTDeson = _transform.FormataValorGreaterThanZero(dados.vICMSSTDeson);
                            icms70.motDesICMSST = dados.motDesICMSST == null || dados.motDesICMSST <= 0 ? null : dados.motDesICMSST.Value.ToString();

                            if (_configurationXml.UtilizaNT2023_004)
                            {
                                // Here indDeduzDeson is written with ToString instead of
                                // FormataValor, so a null flag stays null and a value keeps its
                                // default string form.
                                icms70.indDeduzDeson = dados.indDeduzDeson == null ? null : dados.indDeduzDeson.ToString();
                            }
                            break;

                        // The relief value and reason are assigned twice in this case. The second
                        // assignment uses the same inputs and gives the same result.
                        case CST.Cst90:
                            // CST 90 is the broadest shape: it can carry own-operation, ST, FCP,
                            // FCP-ST, relief and deferral fields at once.
                            icms90Value.modBC = _transform.FormataValor(dados.modBC, 0);
                            icms90Value.vBC = _transform.FormataValor(dados.vBC);
                            icms90Value.vICMSDeson = _transform.FormataValorGreaterThanZero(dados.vICMSDeson);
                            icms90Value.motDesICMS = !string.IsNullOrWhiteSpace(icms90Value.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;

                            icms90Value.pRedBC = _transform.FormataValorGreaterThanZero(dados.pRedBC, 4);
                            icms90Value.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            icms90Value.vICMS = _transform.FormataValor(dados.vICMS);

                            icms90Value.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icms90Value.pMVAST = _transform.FormataValorGreaterThanZero(dados.pMVAST, 4);
                            // pRedBCST uses plain FormataValor here, while pRedBC above uses the
                            // greater-than-zero variant.
                            icms90Value.pRedBCST = _transform.FormataValor(dados.pRedBCST, 4);
                            icms90Value.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icms90Value.vBCST = _transform.FormataValor(dados.vBCST);
                            icms90Value.vICMSST = _transform.FormataValor(dados.vICMSST);

                            icms90Value.vBCFCP = _transform.FormataValorGreaterThanZero(dados.vBCFCP);
                            icms90Value.pFCP = _transform.FormataValorGreaterThanZero(dados.pFCP, 4);
                            icms90Value.vFCP = _transform.FormataValorGreaterThanZero(dados.vFCP);
                            icms90Value.vBCFCPST = _transform.FormataValorGreaterThanZero(dados.vBCFCPST);
                            icms90Value.pFCPST = _transform.FormataValorGreaterThanZero(dados.pFCPST, 4);
                            icms90Value.vFCPST = _transform.FormataValorGreaterThanZero(dados.vFCPST);
                            // Only vFCP is rechecked in this case. vFCPST keeps the value
                            // formatted from the input.
                            var fcpValue90 = CalculateFcpValueBelow001(dados.vBCFCP, dados.pFCP, dados.vFCP);
                            if (fcpValue90.HasValue)
                            {
                                icms90Value.vFCP = _transform.FormataValor(fcpValue90.Value);
                            }

                            icms90Value.vICMSSTDeson = _transform.FormataValorGreaterThanZero(dados.vICMSSTDeson);
                            icms90Value.motDesICMSST = dados.motDesICMSST == null || dados.motDesICMSST <= 0 ? null : dados.motDesICMSST.Value.ToString();

                            icms90Value.vICMSDeson = _transform.FormataValorGreaterThanZero(dados.vICMSDeson);
                            icms90Value.motDesICMS = !string.IsNullOrWhiteSpace(icms90Value.vICMSDeson) ? _transform.FormataValor(dados.motDesICMS, 0) : null;

                            if (_configurationXml.UtilizaNT2023_004)
                            {
                                icms90Value.indDeduzDeson = _transform.FormataValor(dados.indDeduzDeson, 0);
                            }

                            // Deferral fields are only sent under NT2022_002 v1.30. The ICMS
                            // deferral trio needs vICMSOp, and the FCP deferral trio needs
                            // pFCPDif.
                            if (_configurationXml.UtilizaNT2022_002_v1_30)
                            {
                                // cBenefRBC is copied without formatting, and blank text is turned
                                // into null.
                                icms90Value.cBenefRBC = string.IsNullOrWhiteSpace(dados.cBenefRBC) ? null : dados.cBenefRBC;
                                if (dados.vICMSOp is not null)
                                {
                                    icms90Value.vICMSOp = _transform.FormataValor(dados.vICMSOp.Value);
                                    // pDif and vICMSDif go through FormataValorDefault, while
                                    // vICMSOp is formatted from its non-null value.
                                    icms90Value.pDif = _transform.FormataValorDefault(dados.pDif, 4);
                                    icms90Value.vICMSDif = _transform.FormataValorDefault(dados.vICMSDif);
                                }

                                if (dados.pFCPDif is not null)
                                {
                                    icms90Value.pFCPDif = _transform.FormataValor(dados.pFCPDif.Value, 4);
                                    icms90Value.vFCPDif = _transform.FormataValorDefault(dados.vFCPDif);
                                    icms90Value.vFCPEfet = _transform.FormataValor(dados.vFCPEfet);
                                }                                
                            }
                            break;
                        
                        case CST.Cst101:
                            // modBCST is cleared for CSOSN groups that carry no ST base mode.
                            icmsSNValue.modBCST = null;
                            // CSOSN 101 sets only the credit rate and credit value. The shape
                            // otherwise keeps the orig and CSOSN given at construction.
                            icmsSNValue.pCredSN = _transform.FormataValorDefault(dados.pCredSN, 4);
                            icmsSNValue.vCredICMSSN = _transform.FormataValorDefault(dados.vCredICMSSN);
                            break;

                        case CST.Cst102:
                        case CST.Cst103:
                        case CST.Cst300:
                        case CST.Cst400:
                            icmsSNValue.modBCST = null;
                            // Pads the code again to three digits, the same value set at
                            // construction, before the element name is switched to 102.
                            icmsSNValue.CSOSN = dados.CST_CSOSN.PadLeft(3, '0');
                            // CSOSN 103, 300 and 400 share the 102 layout, so the element is named
                            // ICMSSN102 for all four.
                            CST_CSOSN = "102";
                            break;

                        case CST.Cst201:
                            // CSOSN 201 combines the credit pair of 101 with the full ST block.
                            // The FCP-ST check below may override vFCPST.
                            icmsSNValue.vCredICMSSN = _transform.FormataValor(dados.vCredICMSSN);
                            icmsSNValue.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icmsSNValue.pCredSN = _transform.FormataValor(dados.pCredSN, 4);
                            icmsSNValue.pRedBCST = _transform.FormataValor(dados.pRedBCST, 4);
                            icmsSNValue.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icmsSNValue.pMVAST = _transform.FormataValorGreaterThanZero(dados.pMVAST, 4);
                            icmsSNValue.vBCST = _transform.FormataValor(dados.vBCST);
                            icmsSNValue.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icmsSNValue.vBCFCPST = _transform.FormataValorGreaterThanZero(dados.vBCFCPST);
                            icmsSNValue.pFCPST = _transform.FormataValorGreaterThanZero(dados.pFCPST, 4);
                            icmsSNValue.vFCPST = _transform.FormataValorGreaterThanZero(dados.vFCPST);
                            var fcpValueBelow201 = CalculateFcpValueBelow001(dados.vBCFCPST, dados.pFCPST, dados.vFCPST);
                            if (fcpValueBelow201.HasValue)
                            {
                                icmsSNValue.vFCPST = _transform.FormataValor(fcpValueBelow201.Value);
                            }
                            break;

                        case CST.Cst202:
                        case CST.Cst203:
                            // CSOSN 203 uses the 202 layout and is emitted as ICMSSN202.
                            CST_CSOSN = "202";
                            // Same ST block as 201 without the credit rate and value. Because
                            // CST_CSOSN is rewritten first, input "203" is serialized as
                            // ICMSSN202.
                            icmsSNValue.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icmsSNValue.pRedBCST = _transform.FormataValor(dados.pRedBCST, 4);
                            icmsSNValue.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icmsSNValue.pMVAST = _transform.FormataValorGreaterThanZero(dados.pMVAST, 4);
                            icmsSNValue.vBCST = _transform.FormataValor(dados.vBCST);
                            icmsSNValue.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icmsSNValue.vBCFCPST = _transform.FormataValorGreaterThanZero(dados.vBCFCPST);
                            icmsSNValue.pFCPST = _transform.FormataValorGreaterThanZero(dados.pFCPST, 4);
                            icmsSNValue.vFCPST = _transform.FormataValorGreaterThanZero(dados.vFCPST);
                            var fcpValue202 = CalculateFcpValueBelow001(dados.vBCFCPST, dados.pFCPST, dados.vFCPST);
                            if (fcpValue202.HasValue)
                            {
                                icmsSNValue.vFCPST = _transform.FormataValor(fcpValue202.Value);
                            }
                            break;

                        case CST.Cst500:
                            // Retained-ST fields are written only when vBCSTRet is present.
                            // Retained FCP-ST needs a positive base, and effective values need
                            // vBCEfet.
                            if (dados.vBCSTRet is not null)
                            {
                                icmsSNValue.modBCST = null;
                                icmsSNValue.vBCSTRet = _transform.FormataValorGreaterThanZero(dados.vBCSTRet);
                                icmsSNValue.pST = _transform.FormataValorGreaterThanZero(dados.pST, 4);
                                icmsSNValue.ValorIcmsSubstituto = _transform.FormataValorGreaterThanZero(dados.vICMSSubstituto);
                                icmsSNValue.vICMSSTRet = _transform.FormataValorGreaterThanZero(dados.vICMSSTRet);
                            }

                            // Example: vBCFCPSTRet of 0 fails the greater-than-zero test, so the
                            // retained FCP-ST fields are skipped even though the value is not
                            // null.
                            if (dados.vBCFCPSTRet is not null && dados.vBCFCPSTRet > 0)
                            {
                                icmsSNValue.vBCFCPSTRet = _transform.FormataValorDefault(dados.vBCFCPSTRet.Value);
                                icmsSNValue.pFCPSTRet = _transform.FormataValorDefault(dados.pFCPSTRet, 4);
                                icmsSNValue.vFCPSTRet = _transform.FormataValorDefault(dados.vFCPSTRet);

                                var fcpValueBelow500 = CalculateFcpValueBelow001(dados.vBCFCPSTRet, dados.pFCPSTRet, dados.vFCPSTRet);
                                if (fcpValueBelow500.HasValue)
                                {
                                    icmsSNValue.vFCPSTRet = _transform.FormataValor(fcpValueBelow500.Value);
                                }
                            }

                            if (dados.vBCEfet is not null)
                            {
                                // Once vBCEfet is present, all four effective values are written
                                // with plain FormataValor. The other three are not checked
                                // separately.
                                icmsSNValue.pRedBCEfet = _transform.FormataValor(dados.pRedBCEfet, 4);
                                icmsSNValue.vBCEfet = _transform.FormataValor(dados.vBCEfet);
                                icmsSNValue.pICMSEfet = _transform.FormataValor(dados.pICMSEfet, 4);
                                icmsSNValue.vICMSEfet = _transform.FormataValor(dados.vICMSEfet);
                            }
                            break;

                        // CSOSN 900 sets every Simples field. Zero-only values are suppressed only
                        // where FormataValorGreaterThanZero is used.
                        case CST.Cst900:
                            // Mode codes use 0 decimals again. The credit pair and the
                            // own-operation values are always formatted for CSOSN 900.
                            icmsSNValue.modBC = _transform.FormataValor(dados.modBC, 0);
                            icmsSNValue.vBC = _transform.FormataValor(dados.vBC);
                            icmsSNValue.vBCST = _transform.FormataValorGreaterThanZero(dados.vBCST);
                            icmsSNValue.pRedBC = _transform.FormataValorGreaterThanZero(dados.pRedBC, 4);
                            icmsSNValue.pICMS = _transform.FormataValor(dados.pICMS, 4);
                            icmsSNValue.pCredSN = _transform.FormataValor(dados.pCredSN, 4);
                            icmsSNValue.pMVAST = _transform.FormataValor(dados.pMVAST, 4);
                            icmsSNValue.pRedBCST = _transform.FormataValorGreaterThanZero(dados.pRedBCST, 4);
                            icmsSNValue.pICMSST = _transform.FormataValor(dados.pICMSST, 4);
                            icmsSNValue.vICMS = _transform.FormataValor(dados.vICMS);
                            icmsSNValue.vICMSST = _transform.FormataValor(dados.vICMSST);
                            icmsSNValue.vCredICMSSN = _transform.FormataValor(dados.vCredICMSSN);
                            icmsSNValue.modBCST = _transform.FormataValor(dados.modBCST, 0);
                            icmsSNValue.vBCFCPST = _transform.FormataValorGreaterThanZero(dados.vBCFCPST);
                            icmsSNValue.pFCPST = _transform.FormataValorGreaterThanZero(dados.pFCPST, 4);
                            icmsSNValue.vFCPST = _transform.FormataValorGreaterThanZero(dados.vFCPST);
                            var fcpValue900 = CalculateFcpValueBelow001(dados.vBCFCPST, dados.pFCPST, dados.vFCPST);
                            if (fcpValue900.HasValue)
                            {
                                icmsSNValue.vFCPST = _transform.FormataValor(fcpValue900.Value);
                            }
                            break;
                    }

                    // The share and ST element groups are generated for every goods item, whatever
                    // the CST. If either is non-null, it later replaces the standard group.
                    itemICMSVal = GenerateItemICMSPartTag(dados);
                    itemICMSSTVal = GenerateItemICMSSTTag(dados);
                    // Set to false again here, so only the Simples branch below can turn it on for
                    // this item.
                    prodOrIPIModificador = false;

                    // Uses the possibly rewritten CST_CSOSN, e.g. input "300" produces ICMSSN102.
                    // This branch sets prodOrIPIModificador.
                    if (cSTSN && Convert.ToInt32(CST_CSOSN) >= 100)
                    {
                        // For CSOSN codes the serialized object is always icmsSNValue, whichever
                        // case filled it.
                        icmsValue = _transform.SerializeEntity(icmsSNValue);
                        // The serialized object is renamed to the schema group name built from the
                        // padded code, e.g. ICMSSN101.
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMSSN{CST_CSOSN.PadLeft(3, '0')}";
                        prodOrIPIModificador = true;
                    }
                    else if (dados.CST_CSOSN == "02")
                    {
                        icmsValue = _transform.SerializeEntity(icms02Value);
                        // Each exact-code branch serializes the matching shape and renames it.
                        // PadLeft(2) leaves these two-character codes unchanged, so "02" gives
                        // ICMS02 and "15" gives ICMS15.
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "10")
                    {
                        // CST 10 serializes icms70Value, the instance filled by case Cst10, under
                        // the name ICMS10.
                        icmsValue = _transform.SerializeEntity(icms70Value);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "15")
                    {
                        icmsValue = _transform.SerializeEntity(icms15Value);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "53")
                    {
                        icmsValue = _transform.SerializeEntity(icms53Value);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "61")
                    {
                        icmsValue = _transform.SerializeEntity(icms61Value);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "70")
                    {
                        // CST 70 serializes icms70, the instance filled by case Cst70, not
                        // icms70Value.
                        icmsValue = _transform.SerializeEntity(icms70);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else if (dados.CST_CSOSN == "90")
                    {
                        icmsValue = _transform.SerializeEntity(icms90Value);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }
                    else
                    {
                        // The general Icms object is named from the two-digit code, e.g. "0"
                        // becomes ICMS00.
                        icmsValue = _transform.SerializeEntity(icmsValueAux);
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + $"ICMS{dados.CST_CSOSN.PadLeft(2, '0')}";
                    }

                    // CST 41 and 50 share the ICMS40 group in the schema, so only the name
                    // changes.
                    if (dados.CST_CSOSN == "41" || dados.CST_CSOSN == "50")
                    {
                        // Example: input "41" is filled into the general shape, named ICMS41 by
                        // the else branch, and then renamed here to ICMS40.
                        icmsValue.Name = CommonConsts.NameSpaceSchemaNFCe + "ICMS40";
                    }
                }
                else if (hasTagIssqn)
                {
                    // Service items get an ISSQN group instead of ICMS. A municipality code of 0
                    // is treated as absent.
                    var issqn = new ISSQN
                    {
                        vBC = _transform.FormataValor(dados.vBC_ISSQN, 2),
                        vISSQN = _transform.FormataValor(dados.vISSQN, 2),
                        cMunFG = dados.cMunFG,
                        cListServ = dados.cListServ,
                        vAliq = _transform.FormataValor(dados.vAliq_ISSQN, 4),
                        vDeducao = _transform.FormataValor(dados.vDeducao_ISSQN, 2),
                        vOutro = _transform.FormataValor(dados.vOutro_ISSQN, 2),
                        vDescIncond = _transform.FormataValor(dados.vDescIncond_ISSQN, 2),
                        vDescCond = _transform.FormataValor(dados.vDescCond_ISSQN, 2),
                        vISSRet = _transform.FormataValor(dados.vISSRet_ISSQN, 2),
                        indISS = dados.indISS_ISSQN,
                        cServico = dados.cServico_ISSQN,
                        cMun = dados.cMun_ISSQN == 0 ? null : dados.cMun_ISSQN.ToString(),
                        cPais = dados.cPais_ISSQN,
                        nProcesso = dados.nProcesso_ISSQN,
                        indIncentivo = dados.indIncentivo_ISSQN
                    };

                    // Stored here and copied into the det below, only when hasTagIssqn is set.
                    issqnValue = _transform.SerializeEntity(issqn);
                }
                // These stay null unless the matching group is built below. A null child is left
                // out when imposto is assembled.
                XElement pisValue = null;
                XElement pisstValue = null;
                XElement cofinsValue = null;
                XElement cofinsstValue = null;

                // PIS is built only when a CST is given. The two-digit code is parsed numerically
                // into CSTPIS.
                if (!string.IsNullOrWhiteSpace(dados.CST_PIS))
                {
                    // Enum.Parse throws on text that is neither a number nor a CSTPIS member name.
                    // A number with no member parses without error and matches no case.
                    var cstPis = (CSTPIS)Enum.Parse(typeof(CSTPIS), dados.CST_PIS.PadLeft(2, '0'));

                    // One object is created per subgroup, and only the one matching the CST is
                    // attached to PIS.
                    var PIS = new PIS();
                    var PISAliq = new PISAliq();
                    var PISQtde = new PISQtde();
                    var PISNT = new PISNT();
                    var PISOutr = new PISOutr();

                    // A CST with no matching case leaves PIS with no subgroup, and an empty PIS is
                    // then serialized.
                    switch (cstPis)
                    {
                        case CSTPIS.Pis01:
                        case CSTPIS.Pis02:
                            PISAliq.CST = dados.CST_PIS.PadLeft(2, '0');
                            PISAliq.vBC = _transform.FormataValor(dados.vBC_PIS);
                            PISAliq.pPIS = _transform.FormataValor(dados.pPIS, 4);
                            PISAliq.vPIS = _transform.FormataValor(dados.vPIS);

                            // PISAliq covers CST 01 and 02, with base, rate and value all
                            // formatted.
                            PIS.PISAliq = PISAliq;
                            break;
                        case CSTPIS.Pis03:
                            PISQtde.CST = dados.CST_PIS.PadLeft(2, '0');
                            PISQtde.qBCProd = _transform.FormataValor(dados.qBCProd_PIS, 4);
                            PISQtde.vAliqProd = _transform.FormataValor(dados.vAliqProd_PIS);
                            PISQtde.vPIS = _transform.FormataValor(dados.vPIS);

                            PIS.PISQtde = PISQtde;
                            break;
                        case CSTPIS.Pis04:
                        case CSTPIS.Pis05:
                        case CSTPIS.Pis06:
                        case CSTPIS.Pis07:
                        case CSTPIS.Pis08:
                        case CSTPIS.Pis09:
                            PISNT.CST = dados.CST_PIS.PadLeft(2, '0');
                            // Non-taxed codes carry only the CST, with no base or value.
                            PIS.PISNT = PISNT;
                            break;
                        case CSTPIS.Pis49:
                        case CSTPIS.Pis50:
                        case CSTPIS.Pis51:
                        case CSTPIS.Pis52:
                        case CSTPIS.Pis53:
                        case CSTPIS.Pis54:
                        case CSTPIS.Pis55:
                        case CSTPIS.Pis56:
                        case CSTPIS.Pis60:
                        case CSTPIS.Pis61:
                        case CSTPIS.Pis62:
                        case CSTPIS.Pis63:
                        case CSTPIS.Pis64:
                        case CSTPIS.Pis65:
                        case CSTPIS.Pis66:
                        case CSTPIS.Pis67:
                        case CSTPIS.Pis70:
                        case CSTPIS.Pis71:
                        case CSTPIS.Pis72:
                        case CSTPIS.Pis73:
                        case CSTPIS.Pis74:
                        case CSTPIS.Pis75:
                        case CSTPIS.Pis98:
                        case CSTPIS.Pis99:
                            PISOutr.CST = dados.CST_PIS.PadLeft(2, '0');
                            // vPIS is written for every code in this group, whichever form
                            // follows.
                            PISOutr.vPIS = _transform.FormataValor(dados.vPIS);

                            // The value-based form needs both base and rate. Otherwise the
                            // quantity-based fields are written, even if they are null.
                            if (dados.vBC_PIS != null && dados.pPIS != null)
                            {
                                PISOutr.vBC = _transform.FormataValor(dados.vBC_PIS);
                                PISOutr.pPIS = _transform.FormataValor(dados.pPIS, 4);
                            }
                            else
                            {
                                PISOutr.qBCProd = _transform.FormataValor(dados.qBCProd_PIS, 4);
                                PISOutr.vAliqProd = _transform.FormataValor(dados.vAliqProd_PIS);
                            }

                            PIS.PISOutr = PISOutr;
                            break;
                    }

                    pisValue = _transform.SerializeEntity(PIS);
                }

                // Value-based PIS-ST takes priority over quantity-based. If neither pair is
                // complete, only vPIS is sent.
                if (dados.PISST)
                {
                    // Created only when the PISST flag is set. vPIS is always included.
                    var PISST = new PISST
                    {
                        vPIS = _transform.FormataValor(dados.vPISST)
                    };

                    if (dados.vBC_PISST != null && dados.pPISST != null)
                    {
                        PISST.vBC = _transform.FormataValor(dados.vBC_PISST);
                        PISST.pPIS = _transform.FormataValor(dados.pPISST, 4);
                    }
                    else if (dados.qBCProdPISST != null && dados.vAliqProdPISST != null)
                    {
                        // The quantity rate here uses 4 decimals, while PISOutr's quantity rate
                        // above uses the default precision.
                        PISST.qBCProd = _transform.FormataValor(dados.qBCProdPISST, 4);
                        PISST.vAliqProd = _transform.FormataValor(dados.vAliqProdPISST, 4);
                    }

                    // indSomaPISST is written only when provided.
                    PISST.indSomaPISST = dados.indSomaPISST != null ? dados.indSomaPISST.ToString() : null;

                    pisstValue = _transform.SerializeEntity(PISST);
                }

                // Same rules as PIS: numeric parse of the padded CST, and no subgroup for unlisted
                // codes.
                if (!string.IsNullOrWhiteSpace(dados.CST_COF))
                {
                    // As with PIS, a code that is neither a number nor a CSTCOFINS member name
                    // throws here, and a number with no member leaves COFINS empty.
                    var cstCofins = (CSTCOFINS)Enum.Parse(typeof(CSTCOFINS), dados.CST_COF.PadLeft(2, '0'));
                    var COFINS = new COFINS();
                    var COFINSAliq = new COFINSAliq();
                    var COFINSQtde = new COFINSQtde();
                    var COFINSNT = new COFINSNT();
                    var COFINSOutr = new COFINSOutr();

                    switch (cstCofins)
                    {
                        case CSTCOFINS.Cofins01:
                        case CSTCOFINS.Cofins02:
                            COFINSAliq.CST = dados.CST_COF.PadLeft(2, '0');
                            COFINSAliq.vBC = _transform.FormataValor(dados.vBC_COF);
                            COFINSAliq.pCOFINS = _transform.FormataValor(dados.pCOFINS, 4);
                            COFINSAliq.vCOFINS = _transform.FormataValor(dados.vCOFINS);
                            // COFINSAliq covers CST 01 and 02 with base, rate and value, like
                            // PISAliq.
                            COFINS.COFINSAliq = COFINSAliq;
                            break;
                        case CSTCOFINS.Cofins03:
                            COFINSQtde.CST = dados.CST_COF.PadLeft(2, '0');
                            COFINSQtde.qBCProd = _transform.FormataValor(dados.qBCProd_COF, 4);
                            COFINSQtde.vAliqProd = _transform.FormataValor(dados.vAliqProd_COF);
                            COFINSQtde.vCOFINS = _transform.FormataValor(dados.vCOFINS);

                            COFINS.COFINSQtde = COFINSQtde;
                            break;
                        case CSTCOFINS.Cofins04:
                        case CSTCOFINS.Cofins05:
                        case CSTCOFINS.Cofins06:
                        case CSTCOFINS.Cofins07:
                        case CSTCOFINS.Cofins08:
                        case CSTCOFINS.Cofins09:
                            COFINSNT.CST = dados.CST_COF.PadLeft(2, '0');
                            // Non-taxed COFINS codes carry only the CST.
                            COFINS.COFINSNT = COFINSNT;
                            break;
                        case CSTCOFINS.Cofins49:
                        case CSTCOFINS.Cofins50:
                        case CSTCOFINS.Cofins51:
                        case CSTCOFINS.Cofins52:
                        case CSTCOFINS.Cofins53:
                        case CSTCOFINS.Cofins54:
                        case CSTCOFINS.Cofins55:
                        case CSTCOFINS.Cofins56:
                        case CSTCOFINS.Cofins60:
                        case CSTCOFINS.Cofins61:
                        case CSTCOFINS.Cofins62:
                        case CSTCOFINS.Cofins63:
                        case CSTCOFINS.Cofins64:
                        case CSTCOFINS.Cofins65:
                        case CSTCOFINS.Cofins66:
                        case CSTCOFINS.Cofins67:
                        case CSTCOFINS.Cofins70:
                        case CSTCOFINS.Cofins71:
                        case CSTCOFINS.Cofins72:
                        case CSTCOFINS.Cofins73:
                        case CSTCOFINS.Cofins74:
                        case CSTCOFINS.Cofins75:
                        case CSTCOFINS.Cofins98:
                        case CSTCOFINS.Cofins99:
                            COFINSOutr.CST = dados.CST_COF.PadLeft(2, '0');
                            // vCOFINS is written for every code in this group, whichever form
                            // follows.
                            COFINSOutr.vCOFINS = _transform.FormataValor(dados.vCOFINS);
                            // Value-based form only when both base and rate exist. Otherwise
                            // quantity-based fields are written.
                            if (dados.vBC_COF != null && dados.pCOFINS != null)
                            {
                                COFINSOutr.vBC = _transform.FormataValor(dados.vBC_COF);
                                COFINSOutr.pCOFINS = _transform.FormataValor(dados.pCOFINS, 4);
                            }
                            else
                            {
                                COFINSOutr.qBCProd = _transform.FormataValor(dados.qBCProd_COF, 4);
                                COFINSOutr.vAliqProd = _transform.FormataValor(dados.vAliqProd_COF);
                            }

                            COFINS.COFINSOutr = COFINSOutr;
                            break;
                    }
                    // When CST_COF is whitespace only, this block is skipped and cofinsValue stays
                    // null, so the placement check below adds nothing.
                    cofinsValue = _transform.SerializeEntity(COFINS);
                }

                // Same priority as PIS-ST: value pair first, then quantity pair, else only
                // vCOFINS.
                if (dados.COFINSST)
                {
                    // Built only when the COFINSST flag is set. vCOFINS is always included, as
                    // with PIS-ST.
                    var COFINSST = new COFINSST
                    {
                        vCOFINS = _transform.FormataValor(dados.vCOFINSST)
                    };

                    if (dados.vBC_COFINSST != null && dados.pCOFINSST != null)
                    {
                        COFINSST.vBC = _transform.FormataValor(dados.vBC_COFINSST);
                        COFINSST.pCOFINS = _transform.FormataValor(dados.pCOFINSST, 4);
                    }
                    else if (dados.qBCProdCOFINSST != null && dados.vAliqProdCOFINSST != null)
                    {
                        COFINSST.qBCProd = _transform.FormataValor(dados.qBCProdCOFINSST, 4);
                        COFINSST.vAliqProd = _transform.FormataValor(dados.vAliqProdCOFINSST, 4);
                    }
                    // Written only when indSomaCOFINSST is provided, using its default string
                    // form.
                    COFINSST.indSomaCOFINSST = dados.indSomaCOFINSST != null ? dados.indSomaCOFINSST.ToString() : null;

                    cofinsstValue = _transform.SerializeEntity(COFINSST);
                }

                // Placeholder without a namespace. It is replaced only when the sale condition
                // below holds, and the same condition decides whether it is placed.
                var icmsuFDest = new XElement("ICMSUFDest");
                // The interstate destination share is built only for sales with a positive
                // destination base. The same condition gates its placement in imposto.
                if (_payload.IdProduto == TipoProduto.Venda.ToIntValue() && dados.vBCUFDest > 0)
                {
                    // The FCP destination rate and value are optional: a null pFCPUFDest or
                    // vFCPUFDest leaves them out. The other amounts and rates are always formatted
                    // with two decimals.
                    var ICMSUFDest = new ICMSUFDest
                    {
                        vBCUFDest = _transform.FormataValor(dados.vBCUFDest),
                        vBCFCPUFDest = _transform.StrToDouble(dados.vBCFCPUFDest) == 0.00 ? null : _transform.FormataValor(dados.vBCFCPUFDest),
                        pFCPUFDest = dados.pFCPUFDest == null ? null : _transform.FormataValor(dados.pFCPUFDest, 2),
                        pICMSUFDest = _transform.FormataValor(dados.pICMSUFDest, 2),
                        pICMSInter = _transform.FormataValor(dados.pICMSInter, 2),
                        pICMSInterPart = _transform.FormataValor(dados.pICMSInterPart, 2),
                        vFCPUFDest = dados.vFCPUFDest == null ? null : _transform.FormataValor(dados.vFCPUFDest, 2),
                        vICMSUFDest = _transform.FormataValor(dados.vICMSUFDest, 2),
                        vICMSUFRemet = _transform.FormataValor(dados.vICMSUFRemet, 2)
                    };

                    icmsuFDest = _transform.SerializeEntity(ICMSUFDest);
                }

                XElement impostoDevolSerializer = null;
                // The return group is added only when both the returned percentage and the
                // returned IPI are positive.
                if (dados.ItemImpostoDevol is { pDevol: > 0, vIPIDevol: > 0 })
                {
                    // The returned percentage and the returned IPI value both use two decimals.
                    var impostoDevol = new ImpostoDevol
                    {
                        pDevol = _transform.FormataValor(dados.ItemImpostoDevol.pDevol, 2),
                        IPI = new IpiImpostoDevol { vIPIDevol = _transform.FormataValor(dados.ItemImpostoDevol.vIPIDevol, 2) }
                    };
                    impostoDevolSerializer = _transform.SerializeEntity(impostoDevol);
                }

                // infAdProd is taken from the item as is, with no formatting or trimming.
                var infProdValue = new InfAdicProd
                {
                    InfAdProd = dados.infAdProd
                };

                // Always built, but added to det only when infAdProd is not null.
                var infProdSerialize = new XElement(CommonConsts.NameSpaceSchemaNFCe + "infAdProd", infProdValue.InfAdProd);
                // Stays null unless at least one note is written, so no empty obsItem element is
                // produced.
                XElement obsItemValue = null;

                // Item notes exist only under NT2021_004. obsCont is written before obsFisco, and
                // the obsItem element is created by whichever note is present first.
                if (_configurationXml.UtilizaNT2021_004)
                {
                    if (dados.obsItem is not null)
                    {
                        if (dados.obsItem.obsCont is not null)
                        {
                            // obsItem is created here for obsCont. The obsFisco branch below
                            // reuses it when it already exists, so both notes end up under one
                            // obsItem.
                            obsItemValue = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsItem");
                            // Each note holds the field name as an attribute named by _xCampo and
                            // the text as a child element named by _xTexto.
                            var obsContValue = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsCont",
                                new XAttribute(_xCampo, dados.obsItem.obsCont.XCampo),
                                new XElement(CommonConsts.NameSpaceSchemaNFCe + _xTexto, dados.obsItem.obsCont.XTexto));
                            obsItemValue.Add(obsContValue);
                        }

                        if (dados.obsItem.obsFisco is not null)
                        {
                            if (obsItemValue is null)
                                obsItemValue = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsItem");

                            var obsFiscoValue = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsFisco",
                                new XAttribute(_xCampo, dados.obsItem.obsFisco.XCampo),
                                new XElement(CommonConsts.NameSpaceSchemaNFCe + _xTexto, dados.obsItem.obsFisco.XTexto));
                            obsItemValue.Add(obsFiscoValue);
                        }
                    }
                }

                // When a share or ST group exists, the standard ICMS group is dropped, so ICMS
                // holds either the standard group or those groups, never both.
                if (itemICMSSTVal is not null || itemICMSVal is not null)
                {
                    icmsValue = null;
                }

                // The IS, IBS/CBS and referenced-document parts come from item-level helpers and
                // are placed as returned. A null result is left out.
                var serializerDetIs = GetDetIs(dados);
                var serializeDetIbsCbs = GetDetIbsCbs(dados);
                var serializeDetDFeReferenciado = GetDetDFeReferenciado(dados);

                XElement vItem = null;
                // vItem is sent only under NT2025_002 and only when formatting yields a value.
                if (_configurationXml.UtilizaNT2025_002)
                {
                    // Two decimals. A null result from FormataValor leaves vItem out even when the
                    // flag is on.
                    var vItemValue = _transform.FormataValor(dados.vItem, 2);
                    if (vItemValue is not null)
                        vItem = new XElement(CommonConsts.NameSpaceSchemaNFCe + "vItem", vItemValue);
                }

                // The share and ST groups land before or after the standard group depending on
                // prodOrIPIModificador. Since icmsValue is null whenever either exists, the
                // resulting child order is the same in both cases.
                var icmsPartValue = prodOrIPIModificador ? itemICMSVal : null;
                var itemICMSSTValue = prodOrIPIModificador ? itemICMSSTVal : null;

                var icmsPartValue1 = !prodOrIPIModificador ? itemICMSVal : null;
                var icmsstValue1 = !prodOrIPIModificador ? itemICMSSTVal : null;

                // Child order follows the schema sequence: prod, imposto (total tax, ICMS or
                // ISSQN, IPI, PIS, PIS-ST, COFINS, COFINS-ST, interstate share, IS, IBS/CBS), then
                // impostoDevol, infAdProd, obsItem, vItem and the referenced document. Null
                // children are skipped by LINQ to XML.
                var detValue1 = new XElement(CommonConsts.NameSpaceSchemaNFCe + "det",
                    new XAttribute("nItem", item),
                    prodSerialized,
                    new XElement(CommonConsts.NameSpaceSchemaNFCe + "imposto",
                        dados.vTotTrib > 0 ? new XElement(CommonConsts.NameSpaceSchemaNFCe + "vTotTrib", _transform.FormataValor(dados.vTotTrib)) : null,
                        (notServiceProductRequirements || itemICMSSTVal is not null || itemICMSVal is not null) ? new XElement(CommonConsts.NameSpaceSchemaNFCe + "ICMS",
                            icmsPartValue,
                            itemICMSSTValue,
                            icmsValue,
                            icmsPartValue1,
                            icmsstValue1) : null,
                        hasTagIssqn ? new XElement(issqnValue) : null,
                        (_payload.IdProduto == TipoProduto.Venda.ToIntValue() && !string.IsNullOrEmpty(dados.CST_IPI)) ? ipiValue : null,
                        dados.CST_PIS != null ? pisValue : null,
                        dados.PISST ? pisstValue : null,
                        dados.CST_COF != null ? cofinsValue : null,
                        dados.COFINSST ? cofinsstValue : null,
                        (_payload.IdProduto == TipoProduto.Venda.ToIntValue() && dados.vBCUFDest > 0) ? icmsuFDest : null,
                        serializerDetIs,
                        serializeDetIbsCbs),
                    impostoDevolSerializer,
                    infProdValue.InfAdProd is not null ? infProdSerialize : null,
                    obsItemValue,
                    vItem,
                    serializeDetDFeReferenciado);

                // Appended in loop order, so det elements appear with increasing nItem.
                detValue.Add(detValue1);
                // nItem starts at 1 and increases by one per item, with no gaps.
                item++;
            }
            // The wrapper is returned whether or not any det was added.
            return detValue;
        }
    }
}
