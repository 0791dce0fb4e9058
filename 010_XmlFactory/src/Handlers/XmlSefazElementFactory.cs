/*
 * Builds parts of an NF-e/NFC-e authorization XML from the sale payload held in _payload. It
 * covers item groups (fuel, medicine, weapons, vehicle, traceability, import declarations, export
 * detail, ICMS partition, retained ICMS ST, presumed credit), note references, invoice and
 * installment billing, federal withholding, and agricultural guide and prescription data. Some
 * helpers fill properties on a Prod or Cobranca model the caller passes in. Others turn a model
 * into an XElement through _transform.SerializeEntity, or return null when the group has nothing
 * to emit. Optional fields are gated by _configurationXml flags, and import and export data are
 * skipped when _payload.IdProduto is NFC-e. Amounts are formatted with 2 decimals and rates with
 * 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml.Linq;
using Microsoft.Extensions.Configuration;
using MidaZa.Domain.Enums;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {
        private const string _xCampo = "xCampo";
        private const string _xTexto = "xTexto";
        /// <summary>
        /// Digit set scanned by SomenteNumeros through CaracterNoArray.
        /// </summary>
        private const string NumerosInteiros = "0123456789";
        private const int TpNFSaida = 1;

        private readonly string _appBuildVersion;
        private readonly IConfigurationXml _configurationXml;
        private readonly DataEmissor _dataEmissor;
        /// <summary>
        /// Note-level input read by the billing, withholding, import/export and agricultural
        /// helpers; the item helpers read their IItemNFCe argument instead.
        /// </summary>
        private readonly DadosNFCe _payload;
        private readonly IMideTransform _transform;

        private bool HasGrupoEstornoCreditoInTheItem { get; set; }

        /// <summary>
        /// Returns a replacement FCP amount only for tiny results, and null when the caller's
        /// formatted value should stand. An actual value of exactly 0.01 is returned unchanged.
        /// Otherwise, when base and rate are both positive and perc*vBC/100 falls strictly between
        /// 0 and 0.01, it returns 0.00. Example: vBC 0.50 and perc 1.00 give 0.005, so 0.00 is
        /// returned. With vBC 100 and perc 2 the result is 2.00, which is out of range, so null is
        /// returned.
        /// </summary>
        private static double? CalculateFcpValueBelow001(double? vBC, double? perc, double? actualValue)
        {
            double? fcpValue = default;
            // Nullable CompareTo yields null when actualValue is null, so the equality test fails
            // and the code falls through to the calculation.
            if (actualValue?.CompareTo(0.01) == 0)
            {
                return actualValue;
            }

            if (vBC.HasValue && perc.HasValue && vBC.Value > 0.00 && perc.Value > 0.00)
            {
                var result = perc.Value * vBC.Value / 100.00;
                if (result > 0.00 && result < 0.01)
                {
                    fcpValue = 0.00;
                }
            }

            return fcpValue;
        }

        /// <summary>
        /// Commas are stripped first, so a list written as "1,2,3" and the plain "123" match the
        /// same characters, and a comma itself never matches.
        /// </summary>
        private static bool CaracterNoArray(string sArray, char cChar)
        {
            return sArray.Replace(",", string.Empty).Contains(cChar);
        }

        /// <summary>
        /// Concatenates the CSRT and the access key, hashes the UTF-8 bytes with SHA-1 and returns
        /// the 20-byte digest as Base64 (28 characters). Returns null when either input is null,
        /// empty or whitespace, so no hash is produced without both parts.
        /// </summary>
        private static string GenerateHashCsrt(string csrt, string chaveNota)
        {
            if (string.IsNullOrWhiteSpace(csrt) || string.IsNullOrWhiteSpace(chaveNota))
            {
                return null;
            }

            var input = csrt + chaveNota;

            byte[] btinput;

            using (var sha1 = new SHA1Managed())
            {
                btinput = sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
            }

            return Convert.ToBase64String(btinput);
        }

        /// <summary>
        /// A null ArmaList leaves prod.arma untouched, but an empty list still assigns an empty
        /// arma list.
        /// </summary>
        private static void GenerateTagArmamento(IItemNFCe p, Prod prod)
        {
            if (p.ArmaList == null)
            {
                return;
            }

            prod.arma = new List<Armamento>();

            foreach (var arma in p.ArmaList)
            {
                var armamento = new Armamento
                                {
                                    TipoArma = arma.tpArma.ToString(),
                                    NumeroSerie = arma.nSerie,
                                    NumeroCano = arma.nCano,
                                    Descricao = arma.descr
                                };

                prod.arma.Add(armamento);
            }
        }

        private static void GenerateTagVeiculoProd(IItemNFCe p, Prod prod)
        {
            if (p.veicProd == null)
            {
                return;
            }

            // Numeric and enum fields such as tpOp, tpVeic, espVeic, condVeic, cMod, cCorDENATRAN,
            // lota and tpRest are written with ToString. Zero values are therefore emitted as "0",
            // not dropped.
            var veiculo = new XmlFactory.Models.Autorizacao.veicProd
            {
                tpOp = p.veicProd.tpOp.ToString(),
                chassi = p.veicProd.chassi,
                cCor = p.veicProd.cCor,
                xCor = p.veicProd.xCor,
                pot = p.veicProd.pot,
                cilin = p.veicProd.cilin,
                pesoL = p.veicProd.pesoL,
                pesoB = p.veicProd.pesoB,
                nSerie = p.veicProd.nSerie,
                tpComb = p.veicProd.tpComb,
                nMotor = p.veicProd.nMotor,
                CMT = p.veicProd.CMT,
                dist = p.veicProd.dist,
                anoMod = p.veicProd.anoMod,
                anoFab = p.veicProd.anoFab,
                tpPint = p.veicProd.tpPint,
                tpVeic = p.veicProd.tpVeic.ToString(),
                espVeic = p.veicProd.espVeic.ToString(),
                VIN = p.veicProd.VIN,
                condVeic = p.veicProd.condVeic.ToString(),
                cMod = p.veicProd.cMod.ToString(),
                cCorDENATRAN = p.veicProd.cCorDENATRAN.ToString(),
                lota = p.veicProd.lota.ToString(),
                tpRest = p.veicProd.tpRest.ToString()
            };

            prod.veicProd = veiculo;
        }

        /// <summary>
        /// True when any of the three key strings is non-empty or any of the three reference lists
        /// has an entry. The lists must be non-null, because Any is called on them directly.
        /// </summary>
        private static bool HasAnyReference(NFref nfref, NFrefPayload item)
        {
            return !string.IsNullOrEmpty(nfref.refNFe) ||
                   !string.IsNullOrEmpty(nfref.refCTe)  ||
                   !string.IsNullOrEmpty(nfref.refNFeSig) ||
                   item.RefNFList.Any() ||
                   item.RefNFPList.Any() ||
                   item.RefECFList.Any();
        }

        /// <summary>
        /// Keeps only the characters 0–9, in their original order. For example "12.345-6/7" becomes
        /// "1234567". svalor must not be null, since its Length is read.
        /// </summary>
        private static string SomenteNumeros(string svalor)
        {
            var arrNumeros = new StringBuilder();
            {
                for (var iLoop = 0;
                     iLoop < svalor.Length;
                     iLoop++)
                {
                    var cCaracter = Convert.ToChar(svalor.Substring(iLoop, 1));
                    if (CaracterNoArray(NumerosInteiros, cCaracter))
                    {
                        arrNumeros.Append(cCaracter);
                    }
                }
            }
            return arrNumeros.ToString();
        }

        /// <summary>
        /// True when any of the four retained-ST values is present and positive; null or zero
        /// values do not count.
        /// </summary>
        private static bool ValidGrupo1(IItemNFCe item)
        {
            if (item.vBCSTRet.HasValue && item.vBCSTRet.Value > 0.00) return true;
            if (item.pST.HasValue && item.pST.Value > 0.00) return true;
            if (item.vICMSSubstituto.HasValue && item.vICMSSubstituto.Value > 0.00) return true;
            return item.vICMSSTRet.HasValue && item.vICMSSTRet.Value > 00;
        }

        private static bool ValidGrupo2(IItemNFCe item)
        {
            if (item.vBCFCPSTRet.HasValue && item.vBCFCPSTRet.Value > 0.00) return true;
            if (item.pFCPSTRet.HasValue && item.pFCPSTRet.Value > 0.00) return true;
            return item.vFCPSTRet.HasValue && item.vFCPSTRet.Value > 0.00;
        }

        /// <summary>
        /// Unlike the other two groups, presence alone counts here, so a value of 0 still makes the
        /// group valid.
        /// </summary>
        private static bool ValidGrupo3(IItemNFCe item)
        {
            if (item.pRedBCEfet.HasValue) return true;
            if (item.vBCEfet.HasValue) return true;
            if (item.pICMSEfet.HasValue) return true;
            return item.vICMSEfet.HasValue;
        }

        /// <summary>
        /// Tries the NF, producer NF and ECF reference kinds in that order and stops at the first
        /// attempt that returns true, so at most one of them is tried successfully.
        /// </summary>
        private void AddSpecificReference(XElement nfrefElement, NFref nfref, NFrefPayload item)
        {
            if (TryAddRefNF(nfrefElement, nfref, item.RefNFList))
            {
                return;
            }

            if (TryAddRefNFP(nfrefElement, nfref, item.RefNFPList))
            {
                return;
            }

            TryAddRefECF(nfrefElement, nfref, item.RefECFList);
        }

        /// <summary>
        /// Returns null when the payload carries no key and no referenced NF, producer NF or ECF
        /// entry. Otherwise the result is serialized from nfref, which AddSpecificReference also
        /// receives alongside the new nfrefElement.
        /// </summary>
        private XElement CreateNFrefElement(NFrefPayload item)
        {
            var nfref = new NFref
            {
                refNFe = item.RefNFe,
                refCTe = item.RefCTe,
                refNFeSig = item.RefNfeSig
            };

            if (!HasAnyReference(nfref, item))
            {
                return null;
            }

            var nfrefElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + nameof(NFref));

            AddSpecificReference(nfrefElement, nfref, item);

            return _transform.SerializeEntity(nfref);
        }

        /// <summary>
        /// Always returns a list, never null. A null or empty input yields an empty list, and null
        /// entries are skipped. The code is formatted without an explicit decimal count, the
        /// percentage with 4 decimals and the amount with 2.
        /// </summary>
        private List<GCred> GenerateCredPresumido(List<CreditoPresumidoPayload> CreditoPresumidoList)
        {
            var gCredList = new List<GCred>();

            if (CreditoPresumidoList == null)
            {
                return gCredList;
            }

            if (!CreditoPresumidoList.Any())
            {
                return gCredList;
            }

            CreditoPresumidoList.ForEach(creditoPresumido =>
            {
                if (creditoPresumido != null)
                {
                    gCredList.AddNotNull(new GCred()
                    {
                        cCredPresumido = _transform.FormataValor(creditoPresumido.cCredPresumido),
                        pCredPresumido = _transform.FormataValor(creditoPresumido.pCredPresumido, 4),
                        vCredPresumido = _transform.FormataValor(creditoPresumido.vCredPresumido, 2)
                    });
                }
            });

            return gCredList;
        }

        /// <summary>
        /// Returns null when the item has no ICMS partition data. Otherwise the core fields are
        /// always filled, and the FCP ST and desoneration fields are added only when their
        /// configuration flags are on.
        /// </summary>
        private XElement GenerateItemICMSPartTag(IItemNFCe itemNFCe)
        {
            if (itemNFCe.ItemICMSPart == null)
            {
                return null;
            }

            var icmsPart = itemNFCe.ItemICMSPart;

            var icms = new ICMSPart
            {
                orig = icmsPart.orig,
                CST = icmsPart.CST,
                modBC = icmsPart.modBC.ToString(),
                vBC = _transform.FormataValor(icmsPart.vBC, 2),
                pRedBC = _transform.FormataValor(icmsPart.pRedBC, 4),
                pICMS = _transform.FormataValor(icmsPart.pICMS, 4),
                vICMS = _transform.FormataValor(icmsPart.vICMS, 2),
                modBCST = icmsPart.modBCST.ToString(),
                pMVAST = _transform.FormataValor(icmsPart.pMVAST, 4),
                pRedBCST = _transform.FormataValor(icmsPart.pRedBCST, 4),
                vBCST = _transform.FormataValor(icmsPart.vBCST, 2),
                pICMSST = _transform.FormataValor(icmsPart.pICMSST, 4),
                vICMSST = _transform.FormataValor(icmsPart.vICMSST, 2),
                pBCOp = _transform.FormataValor(icmsPart.pBCOp, 4),
                UFST = icmsPart.UFST
            };

            // With the flag off, these three properties keep their defaults on the new ICMSPart.
            if (_configurationXml.UtilizaNT2021_004)
            {
                icms.vBCFCPST = _transform.FormataValor(icmsPart.vBCFCPST, 2);
                icms.pFCPST = _transform.FormataValor(icmsPart.pFCPST, 4);
                icms.vFCPST = _transform.FormataValor(icmsPart.vFCPST, 2);
            }

            if (_configurationXml.UtilizaNT2022_002_v1_30)
            {
                icms.vICMSDeson = _transform.FormataValor(icmsPart.vICMSDeson, 2);
                // Reason code and deduction indicator are formatted with 0 decimals because they
                // are integral codes, not amounts.
                icms.motDesICMS = _transform.FormataValor(icmsPart.motDesICMS, 0);
                icms.indDeduzDeson = _transform.FormataValor(icmsPart.indDeduzDeson, 0);
            }

            return _transform.SerializeEntity(icms);
        }

        /// <summary>
        /// Returns null when the item has no retained-ST data. The retained FCP ST and
        /// effective-value subgroups are added only under their own conditions.
        /// </summary>
        private XElement GenerateItemICMSSTTag(IItemNFCe itemNFCe)
        {
            if (itemNFCe.ItemICMSST == null)
            {
                return null;
            }

            var icmsSt = itemNFCe.ItemICMSST;

            var icms = new IcmsSt
            {
                Origem = icmsSt.orig,
                CST = icmsSt.CST,
                vBCSTRet = _transform.FormataValor(icmsSt.vBCSTRet, 2),
                AliquotaConsumidorFinal = _transform.FormataValor(icmsSt.pST, 4),
                ValorIcmsSubstituto = _transform.FormataValor(icmsSt.vICMSSubstituto, 2),
                vICMSSTRet = _transform.FormataValor(icmsSt.vICMSSTRet, 2),
            };

            // The retained FCP ST fields are filled only when their base is present and positive.
            // A zero or missing base leaves all three unset, even if a rate or amount was sent.
            if (icmsSt.vBCFCPSTRet.HasValue)
            {
                if (icmsSt.vBCFCPSTRet.Value > 0.00)
                {
                    icms.ValorBaseCalculoFCPSTRetido = _transform.FormataValorDefault(icmsSt.vBCFCPSTRet, 2);
                    icms.PercentualFCPSTRetido = _transform.FormataValorDefault(icmsSt.pFCPSTRet, 4);
                    icms.ValorFCPSTRetido = _transform.FormataValorDefault(icmsSt.vFCPSTRet, 2);
                    // If the computed FCP is below one cent, the formatted amount is replaced by
                    // 0.00 so the value matches the base times the rate. An amount of exactly 0.01
                    // is kept as given.
                    var fcpSTRet = CalculateFcpValueBelow001(icmsSt.vBCFCPSTRet, icmsSt.pFCPSTRet, icmsSt.vFCPSTRet);
                    if (fcpSTRet.HasValue)
                    {
                        icms.ValorFCPSTRetido = _transform.FormataValor(fcpSTRet.Value, 2);
                    }
                }
            }

            icms.vBCSTDest = _transform.FormataValor(icmsSt.vBCSTDest, 2);
            icms.vICMSSTDest = _transform.FormataValor(icmsSt.vICMSSTDest, 2);

            // Only the presence of vBCEfet decides this subgroup. When it is present, all four
            // effective fields are set even if the other three are null.
            if (icmsSt.vBCEfet.HasValue)
            {
                icms.PercentualReducaoBaseCalculoEfetivo = _transform.FormataValor(icmsSt.pRedBCEfet, 4);
                icms.ValorBaseCalculoEfetivo = _transform.FormataValor(icmsSt.vBCEfet, 2);
                icms.AliquotaIcmsEfetivo = _transform.FormataValor(icmsSt.pICMSEfet, 4);
                icms.ValorIcmsEfetivo = _transform.FormataValor(icmsSt.vICMSEfet, 2);
            }

            return _transform.SerializeEntity(icms);
        }

        /// <summary>
        /// Produced only for NF-e and only when withholding data exists; in every other case null
        /// is returned. Each amount that converts to 0 is left null rather than written as 0.00.
        /// </summary>
        private XElement GenerateRetencaoTributosFederaisTag()
        {
            if (_payload.IdProduto != TipoProduto.NFe.ToIntValue())
            {
                return null;
            }

            if (_payload.RetencaoTributos == null)
            {
                return null;
            }

            var retTrib = new retTrib();

            var value = _transform.StrToDouble(_payload.RetencaoTributos.vRetPIS);
            retTrib.vRetPIS = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vRetPIS, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vRetCOFINS);
            retTrib.vRetCOFINS = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vRetCOFINS, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vRetCSLL);
            retTrib.vRetCSLL = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vRetCSLL, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vBCIRRF);
            retTrib.vBCIRRF = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vBCIRRF, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vIRRF);
            retTrib.vIRRF = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vIRRF, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vBCRetPrev);
            retTrib.vBCRetPrev = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vBCRetPrev, 2);

            value = _transform.StrToDouble(_payload.RetencaoTributos.vRetPrev);
            retTrib.vRetPrev = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(_payload.RetencaoTributos.vRetPrev, 2);

            return _transform.SerializeEntity(retTrib);
        }

        /// <summary>
        /// Fills prod.comb only when an ANP product code is given. The optional rates and volumes
        /// go through FormataValorGreaterThanZero, while the CIDE, pump-meter and origin groups
        /// depend on their own fields.
        /// </summary>
        private void GenerateTagCombustivel(IItemNFCe p, Prod prod)
        {
            if (string.IsNullOrWhiteSpace(p.cProdANP))
            {
                return;
            }

            var combHelper = new XmlFactory.Models.Autorizacao.Comb
            {
                cProdANP = p.cProdANP,
                descANP = p.descANP,
                pGLP = _transform.FormataValorGreaterThanZero(p.pGLP, 4),
                pGNn = _transform.FormataValorGreaterThanZero(p.pGNn, 4),
                pGNi = _transform.FormataValorGreaterThanZero(p.pGNi, 4),
                vPart = _transform.FormataValorGreaterThanZero(p.vPart, 2),
                CODIF = _transform.FormataValor(p.CODIF),
                qTemp = _transform.FormataValorGreaterThanZero(p.qTemp, 4),
                UFCons = _transform.FormataValor(p.UFCons)
            };

            // CIDE is included only when a taxable quantity is sent; the rate and the CIDE amount
            // are not checked on their own.
            if (p.qBCProd != null)
            {
                combHelper.CIDE = new XmlFactory.Models.Autorizacao.Cide
                {
                    QuantidadeBCProd = _transform.FormataValor(p.qBCProd, 4),
                    ValorAliqProd = _transform.FormataValor(p.vAliqProd, 4),
                    ValorCide = _transform.FormataValor(p.vCIDE, 2)
                };
            }

            // The nozzle number decides whether the pump-meter group exists.
            if (p.nBico != null)
            {
                combHelper.encerrante = new XmlFactory.Models.Autorizacao.Encerrante
                {
                    nBico = p.nBico,
                    nBomba = p.nBomba,
                    nTanque = p.nTanque,
                    vEncIni = _transform.FormataValor(p.vEncIni, 3).Replace(".000", ""),
                    vEncFin = _transform.FormataValor(p.vEncFin, 3).Replace(".000", ""),
                };
            }

            // Same trimming with 4 decimals: 12 becomes "12", while 12.5 stays "12.5000". A null
            // pBio stays null.
            combHelper.pBio = p.pBio != null ? _transform.FormataValor(p.pBio, 4).Replace(".0000", "") : null;

            // OrigCombList is enumerated without a null check, so it must be non-null whenever
            // cProdANP is set. Each entry is added to the origComb list of the new Comb.
            foreach (var combPayload in p.OrigCombList)
            {
                combHelper.origComb.Add(new origComb
                {
                    cUFOrig = _transform.FormataValor(combPayload.cUFOrig, 0),
                    indImport = _transform.FormataValor(combPayload.indImport, 0),
                    pOrig = combPayload.pOrig != null ? _transform.FormataValor(combPayload.pOrig, 4).Replace(".0000", "") : null
                });
            }

            prod.comb = combHelper;
        }

        /// <summary>
        /// Skipped for NFC-e and for items without DI entries. A DI is added to prod.DI only when
        /// it has at least one addition, so a DI with no additions is dropped and prod.DI may end
        /// up empty.
        /// </summary>
        private void GenerateTagDeclaracaoImportacao(IItemNFCe p, Prod prod)
        {
            if (_payload.IdProduto == TipoProduto.NFCe.ToIntValue())
            {
                return;
            }

            if (p.DIList.IsNullOrEmpty())
            {
                return;
            }

            prod.DI = new List<DI>();

            foreach (var item in p.DIList)
            {
                var di = new DI
                {
                    nDI = item.nDI,
                    dDI = item.dDI,
                    xLocDesemb = item.xLocDesemb,
                    UFDesemb = item.UFDesemb,
                    dDesemb = item.dDesemb,
                    tpViaTransp = item.tpViaTransp == 0 ? null : item.tpViaTransp.ToString(),
                    vAFRMM = _transform.FormataValor(item.vAFRMM, 2),
                    tpIntermedio = item.tpIntermedio == 0 ? null : item.tpIntermedio.ToString(),
                    CNPJ = item.CNPJ,
                    UFTerceiro = item.UFTerceiro,
                    cExportador = item.cExportador
                };

                if (!item.adiList.IsNullOrEmpty())
                {
                    di.adi = new List<Adi>();
                    foreach (var adi in item.adiList)
                    {
                        var adiHelper = new Adi
                        {
                            NumeroAdicao = adi.nAdicao == 0 ? null : adi.nAdicao.ToString(),
                            NumeroSequenciaAdicao = adi.nSeqAdic == 0 ? null : adi.nSeqAdic.ToString(),
                            CodigoFabricante = adi.cFabricante
                        };

                        // A discount that converts to 0 is left null. Addition numbers and the
                        // drawback number are likewise null when they are 0.
                        var value = _transform.StrToDouble(adi.vDescDI);
                        adiHelper.ValorDescontoDeclaracaoImportacao = value.CompareTo(0.00) == 0 ? null : _transform.FormataValor(adi.vDescDI, 2);

                        var nDraw = adi.nDraw;
                        adiHelper.NumeroDrawback = nDraw == 0 ? null : nDraw.ToString();

                        di.adi.Add(adiHelper);
                    }

                    prod.DI.Add(di);
                }
            }
        }

        /// <summary>
        /// Skipped for NFC-e and for items without export details. Every detail entry is added to
        /// prod.detExport, whether or not its indirect-export subgroup is filled.
        /// </summary>
        private void GenerateTagDetalheExportacao(IItemNFCe p, Prod prod)
        {
            if (_payload.IdProduto == TipoProduto.NFCe.ToIntValue())
            {
                return;
            }

            if (p.detExportList.IsNullOrEmpty())
            {
                return;
            }

            prod.detExport = new List<DetalheExportacao>();

            foreach (var item in p.detExportList)
            {
                var detalheExportacao = new DetalheExportacao
                {
                    nDraw = item.nDraw
                };

                // The indirect-export subgroup needs the registration number, the access key and a
                // non-zero exported quantity; if any one is missing, only nDraw is kept.
                if (!item.nRE.IsNullOrEmpty() && !item.chNFe.IsNullOrEmpty())
                {
                    var value = _transform.StrToDouble(item.qExport);
                    if (value.CompareTo(0.00) != 0)
                    {
                        detalheExportacao.exportInd = new exportInd
                        {
                            nRE = item.nRE,
                            chNFe = item.chNFe,
                            qExport = _transform.FormataValor(item.qExport, 4)
                        };
                    }
                }

                prod.detExport.Add(detalheExportacao);
            }
        }

        /// <summary>
        /// Leaves cobr.Duplicata untouched when the payload has no installments. Otherwise each
        /// installment becomes one Dup, in payload order, with its amount at 2 decimals.
        /// </summary>
        private void GenerateTagDuplicata(Cobranca cobr)
        {
            if (_payload.DupList == null || !_payload.DupList.Any())
            {
                return;
            }

            var duplicata = new List<Dup>();

            foreach (var dup in _payload.DupList.EmptyIfNull())
            {
                duplicata.Add(new Dup
                              {
                                  nDup = _transform.FormataValor(dup.NDup),
                                  dVenc = _transform.FormataValor(dup.DVenc),
                                  vDup = _transform.FormataValor(dup.VDup, 2)
                              });
            }

            if (duplicata.Any())
            {
                cobr.Duplicata = duplicata;
            }
        }

        private void GenerateTagFatura(Cobranca cobr)
        {
            // The invoice group is omitted when the sale has none (an NFC-e), or when its number is
            // empty and every amount is missing or zero.
            if (_payload.DadosFat is null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_payload.DadosFat.NFat) &&
                (!_payload.DadosFat.VOrig.HasValue || _payload.DadosFat.VOrig.Value.CompareTo(0.00) == 0) &&
                (!_payload.DadosFat.VDesc.HasValue || _payload.DadosFat.VDesc.Value.CompareTo(0.00) == 0) &&
                (!_payload.DadosFat.VLiq.HasValue || _payload.DadosFat.VLiq.Value.CompareTo(0.00) == 0))
            {
                return;
            }

            // Number and due-date style text go through FormataValor unchanged. The amounts go
            // through FormataValorGreaterThanZero, so a zero amount alongside a real invoice
            // number is handled by that formatter.
            cobr.Fatura = new Fat
            {
                nFat = _transform.FormataValor(_payload.DadosFat.NFat),
                vOrig = _transform.FormataValorGreaterThanZero(_payload.DadosFat.VOrig, 2),
                vDesc = _transform.FormataValorGreaterThanZero(_payload.DadosFat.VDesc, 2),
                vLiq = _transform.FormataValorGreaterThanZero(_payload.DadosFat.VLiq, 2)
            };
        }

        /// <summary>
        /// Used to build up a flag across the agricultural subgroups. When no guide data exists,
        /// the incoming generateAgropecuario is returned unchanged; otherwise the guide is appended
        /// to tagAgropecuario and true is returned.
        /// </summary>
        private bool GenerateTagGuiaTransito(XElement tagAgropecuario, bool generateAgropecuario)
        {
            if (!PayloadGuiaTransitoHasValue())
            {
                return generateAgropecuario;
            }

            // Blank text fields and non-positive guide type or number become null, so only values
            // that were actually given are filled.
            var guiaTransito = new GuiaTransito
            {
                UfGuia = string.IsNullOrWhiteSpace(_payload.Agropecuario.UfGuia) ? null : _payload.Agropecuario.UfGuia,
                SerieGuia = string.IsNullOrWhiteSpace(_payload.Agropecuario.SerieGuia) ? null : _payload.Agropecuario.SerieGuia,
                TipoGuia = (_payload.Agropecuario.TipoGuia > 0) ? _payload.Agropecuario.TipoGuia.ToString() : null,
                NumeroGuia = (_payload.Agropecuario.NumeroGuia > 0) ? _payload.Agropecuario.NumeroGuia.ToString() : null
            };

            var guiaTransitoXml = _transform.SerializeEntity(guiaTransito);

            tagAgropecuario.Add(guiaTransitoXml);

            return true;
        }

        /// <summary>
        /// The medicine group exists only when an ANVISA product code is given. The maximum
        /// consumer price is formatted with 2 decimals.
        /// </summary>
        private void GenerateTagMedicamentos(IItemNFCe p, Prod prod)
        {
            if (string.IsNullOrWhiteSpace(p.cProdANVISA))
            {
                return;
            }

            prod.med = new Med
            {
                CodigoProdutoANVISA = p.cProdANVISA,
                MotivoIsencao = p.xMotivoIsencao,
                PrecoMaximoConsumidor = _transform.FormataValor(p.vPMC, 2)
            };
        }

        /// <summary>
        /// A null list leaves prod.RastroList untouched, and so does an empty list, because the
        /// result is assigned only when it holds at least one batch.
        /// </summary>
        private void GenerateTagRastro(IItemNFCe p, Prod prod)
        {
            if (p.RastroList == null)
            {
                return;
            }

            var rastroList = new List<Rastro>();

            foreach (var rastroPayload in p.RastroList.EmptyIfNull())
            {
                var rastro = new Rastro
                {
                    nLote = rastroPayload.nLote,
                    qLote = _transform.FormataValor(rastroPayload.qLote, 2),
                    dFab = rastroPayload.dFab,
                    dVal = rastroPayload.dVal,
                    cAgreg = string.IsNullOrWhiteSpace(rastroPayload.cAgreg) ? null : rastroPayload.cAgreg
                };

                rastroList.Add(rastro);
            }

            if (rastroList.Any())
            {
                prod.RastroList = rastroList;
            }
        }

        /// <summary>
        /// Returns false and adds nothing when no prescription is given. Otherwise it appends the
        /// pesticide group with the prescription and the technical manager's CPF to tagAgropecuario
        /// and returns true. _payload.Agropecuario must be non-null, since it is read directly.
        /// </summary>
        private bool GenerateTagReceituario(XElement tagAgropecuario)
        {
            if (string.IsNullOrWhiteSpace(_payload.Agropecuario.Receituario))
            {
                return false;
            }

            var defensivo = new Defensivo
            {
                Receituario = _payload.Agropecuario.Receituario,
                CpfResponsavelTecnico = _payload.Agropecuario.CpfResponsavelTecnico
            };

            var defensivoXml = _transform.SerializeEntity(defensivo);

            tagAgropecuario.Add(defensivoXml);

            return true;
        }
    }
}
