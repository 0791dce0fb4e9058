/*
 * Builds NFC-e XML fragments from the request payload and the configuration flags: per-item
 * IBS/CBS and IS groups, their invoice-level totals, the infNFe root, and the agropecuario,
 * authorised-parties, billing, payment, purchase and recipient tags. Most builders fill a model
 * object, format money to 2 decimals and rates or quantities to 4, and turn the object into an
 * XElement through _transform.SerializeEntity. A builder returns null when its source data or its
 * enabling flag is missing, so the caller can leave that tag out. GetgEstornoCred sets
 * HasGrupoEstornoCreditoInTheItem while items are built, and GetTotalIbsCbsTot reads that flag, so
 * items must be built before the totals.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {
        /// <summary>
        /// Assumes item.IBSCBS is non-null. The value groups are exclusive and tried in order:
        /// GIBSCBS first, GIBSCBSMono only when that is null, and gTransfCred only when both are
        /// null. A Cst of "1" is padded to "001"; longer codes stay as they are.
        /// </summary>
        private XElement GetDetIbsCbsV1_30(MidaZa.Domain.Interfaces.IItemNFCe item)
        {
            IBSCBSV1_30 iBSCBS = new IBSCBSV1_30
            {
                Cst = item.IBSCBS.Cst?.PadLeft(3, '0'),
                cClassTrib = item.IBSCBS.cClassTrib,
                IndicadorDoacao = item.IBSCBS.IndDoacao,
                GIBSCBS = GetDetGIBSCBS(item)
            };
            if (iBSCBS.GIBSCBS is null)
            {
                iBSCBS.GIBSCBSMono = GetDetGIBSCBSMono(item);
            }

            if (iBSCBS.GIBSCBS is null && iBSCBS.GIBSCBSMono is null)
            {
                iBSCBS.gTransfCred = GetDetgTransfCred(item);
            }

            // These three are attached whenever their source groups exist. Building gEstornoCred
            // also sets the shared flag that GetTotalIbsCbsTot checks later.
            iBSCBS.gAjusteCompet = GetgAjusteCompet(item);
            iBSCBS.gEstornoCred = GetgEstornoCred(item.IBSCBS.gEstornoCred);
            iBSCBS.gCredPresOper = GetgCredPresOper(item);
            // The Zona Franca presumed credit group is used only when no operation presumed credit
            // group was produced, so an item never carries both.
            if (iBSCBS.gCredPresOper is null)
            {
                iBSCBS.GrupoCreditoPresumidoIBSZFM = GetgCredPresIBSZFM(item.IBSCBS.gCredPresIBSZFM);
            }

            return _transform.SerializeEntity(iBSCBS);
        }

        private XElement GetDetIs(MidaZa.Domain.Interfaces.IItemNFCe item)
        {
            // Both the NT2025_002 flag and an IS group on the item are required. Otherwise null is
            // returned and the item gets no IS element.
            if (!_configurationXml.UtilizaNT2025_002)
            {
                return null;
            }

            if (item.IS is null)
            {
                return null;
            }

            // Base and tax value use 2 decimals; both rates and the taxable quantity use 4. CSTIS
            // is padded to three digits, for example "2" becomes "002".
            IS iS = new IS
            {
                CSTIS = item.IS.CSTIS?.PadLeft(3, '0'),
                cClassTribIS = item.IS.cClassTribIS,
                vBCIS = _transform.FormataValor(item.IS.vBCIS, 2),
                pIS = _transform.FormataValor(item.IS.pIS, 4),
                pISEspec = _transform.FormataValor(item.IS.pISEspec, 4),
                uTrib = item.IS.uTrib,
                qTrib = _transform.FormataValor(item.IS.qTrib, 4),
                vIS = _transform.FormataValor(item.IS.vIS, 2)
            };
            return _transform.SerializeEntity(iS);
        }

        /// <summary>
        /// Returns null when the item has no competence adjustment group. Otherwise it copies the
        /// period unchanged and formats the IBS and CBS amounts to 2 decimals.
        /// </summary>
        private gAjusteCompet GetgAjusteCompet(MidaZa.Domain.Interfaces.IItemNFCe item)
        {
            if (item.IBSCBS.gAjusteCompet is null)
            {
                return null;
            }

            return new gAjusteCompet
            {
                competApur = item.IBSCBS.gAjusteCompet.competApur,
                vIBS = _transform.FormataValor(item.IBSCBS.gAjusteCompet.vIbs, 2),
                vCBS = _transform.FormataValor(item.IBSCBS.gAjusteCompet.vCbs, 2)
            };
        }

        /// <summary>
        /// Invoice-level CBS totals. Assumes _payload.IBSCBSTot is non-null, which holds when it is
        /// called from GetTotalIbsCbsTot after that method's own null check.
        /// </summary>
        private gCBSTot GetgCBSTot()
        {
            if (_payload.IBSCBSTot.GCBS is null)
            {
                return null;
            }

            return new gCBSTot
            {
                vCBS = _transform.FormataValor(_payload.IBSCBSTot.GCBS.vCBS, 2),
                vCredPres = _transform.FormataValor(_payload.IBSCBSTot.GCBS.vCredPres, 2),
                vCredPresCondSus = _transform.FormataValor(_payload.IBSCBSTot.GCBS.vCredPresCondSus, 2),
                vDevTrib = _transform.FormataValor(_payload.IBSCBSTot.GCBS.vDevTrib, 2),
                vDif = _transform.FormataValor(_payload.IBSCBSTot.GCBS.vDif, 2)
            };
        }

        /// <summary>
        /// The competApur field is filled only under the NT2025_002 v1_30 flag. Without that flag
        /// the group carries just the type and the 2-decimal value.
        /// </summary>
        private gCredPresIBSZFM GetgCredPresIBSZFM(GrupoCreditoPresumidoIBSZFM grupoCreditoPresumidoIBSZFM)
        {
            if (grupoCreditoPresumidoIBSZFM is null)
            {
                return null;
            }

            gCredPresIBSZFM _gCredPresIBSZFM = new gCredPresIBSZFM
            {
                tpCredPresIBSZFM = grupoCreditoPresumidoIBSZFM.tpCredPresIBSZFM,
                vCredPresIBSZFM = _transform.FormataValor(grupoCreditoPresumidoIBSZFM.vCredPresIBSZFM, 2)
            };
            if (_configurationXml.UtilizaNT2025_002_v1_30)
            {
                _gCredPresIBSZFM.competApur = grupoCreditoPresumidoIBSZFM.CompetApur;
            }

            return _gCredPresIBSZFM;
        }

        /// <summary>
        /// cCredPres is padded to two digits, for example "5" becomes "05". The v1_30 flag is
        /// passed down so the IBS and CBS sub-group builders can decide which fields to emit.
        /// </summary>
        private gCredPresOper GetgCredPresOper(MidaZa.Domain.Interfaces.IItemNFCe item)
        {
            if (item.IBSCBS.gCredPresOper is null)
            {
                return null;
            }

            return new gCredPresOper
            {
                vBCCredPres = _transform.FormataValor(item.IBSCBS.gCredPresOper.vBCCredPres, 2),
                cCredPres = item.IBSCBS.gCredPresOper.cCredPres?.PadLeft(2, '0'),
                GrupoIBSCredPres = GetDetGIBSCredPres(item.IBSCBS.gCredPresOper.gIBSCredPres,
                    _configurationXml.UtilizaNT2025_002_v1_30),
                GrupoCBSCredPres = GetDetGCBSCredPres(item.IBSCBS.gCredPresOper.gCBSCredPres,
                    _configurationXml.UtilizaNT2025_002_v1_30)
            };
        }


        /// <summary>
        /// Used for both the item group and the total group. Any non-null input sets
        /// HasGrupoEstornoCreditoInTheItem to true, and nothing in this file sets it back to false.
        /// </summary>
        private gEstornoCred GetgEstornoCred(GrupoEstornoCredito grupoEstornoCredito)
        {
            if (grupoEstornoCredito is null)
            {
                return null;
            }

            HasGrupoEstornoCreditoInTheItem = true;

            return new gEstornoCred
            {
                vIBSEstCred = _transform.FormataValor(grupoEstornoCredito.vIBSEstCred, 2),
                vCBSEstCred = _transform.FormataValor(grupoEstornoCredito.vCBSEstCred, 2)
            };
        }

        /// <summary>
        /// Reads _payload.IBSCBSTot.GIBS without checking it for null. It is safe only when called
        /// from GetgIBSTot, which checks that first; GetgIBSUFTot depends on the same check.
        /// </summary>
        private gIBSMunTot GetgIBSMunTot()
        {
            if (_payload.IBSCBSTot.GIBS.GIBSMun is null)
            {
                return null;
            }

            return new gIBSMunTot
            {
                vDif = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSMun.vDif, 2),
                vDevTrib = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSMun.vDevTrib, 2),
                vIBSMun = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSMun.vIBSMun, 2)
            };
        }

        private gIBS GetgIBSTot()
        {
            if (_payload.IBSCBSTot.GIBS is null)
            {
                return null;
            }

            // The state and municipal sub-totals are built here, after the GIBS null check, and
            // each returns null when its own part of the payload is absent.
            return new gIBS
            {
                gIBSUF = GetgIBSUFTot(),
                gIBSMun = GetgIBSMunTot(),
                vIBS = _transform.FormataValor(_payload.IBSCBSTot.GIBS.vIBS, 2),
                vCredPres = _transform.FormataValor(_payload.IBSCBSTot.GIBS.vCredPres, 2),
                vCredPresCondSus = _transform.FormataValor(_payload.IBSCBSTot.GIBS.vCredPresCondSus, 2)
            };
        }

        private gIBSUFTot GetgIBSUFTot()
        {
            if (_payload.IBSCBSTot.GIBS.GIBSUF is null)
            {
                return null;
            }

            return new gIBSUFTot
            {
                vDevTrib = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSUF.vDevTrib, 2),
                vDif = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSUF.vDif, 2),
                vIBSUF = _transform.FormataValor(_payload.IBSCBSTot.GIBS.GIBSUF.vIBSUF, 2)
            };
        }

        /// <summary>
        /// Monophasic totals. All six amounts are formatted to 2 decimals whenever the GMono group
        /// is present.
        /// </summary>
        private gMono GetgMonoTot()
        {
            if (_payload.IBSCBSTot.GMono is null)
            {
                return null;
            }

            return new gMono
            {
                vCBSMono = _transform.FormataValor(_payload.IBSCBSTot.GMono.vCBSMono, 2),
                vCBSMonoRet = _transform.FormataValor(_payload.IBSCBSTot.GMono.vCBSMonoRet, 2),
                vCBSMonoReten = _transform.FormataValor(_payload.IBSCBSTot.GMono.vCBSMonoReten, 2),
                vIBSMono = _transform.FormataValor(_payload.IBSCBSTot.GMono.vIBSMono, 2),
                vIBSMonoRet = _transform.FormataValor(_payload.IBSCBSTot.GMono.vIBSMonoRet, 2),
                vIBSMonoReten = _transform.FormataValor(_payload.IBSCBSTot.GMono.vIBSMonoReten, 2)
            };
        }

        /// <summary>
        /// Returns null when the payload has no IBS/CBS totals. The credit-reversal total is added
        /// only when the v1_30 flag is on and at least one earlier GetgEstornoCred call received a
        /// group. Totals built before the items therefore lack it.
        /// </summary>
        private XElement GetTotalIbsCbsTot()
        {
            if (_payload.IBSCBSTot is null)
            {
                return null;
            }

            IBSCBSTot iBSCBSTot = new IBSCBSTot
            {
                vBCIBSCBS = _transform.FormataValor(_payload.IBSCBSTot.vBCIBSCBS, 2),
                gIBS = GetgIBSTot(),
                gCBS = GetgCBSTot(),
                gMono = GetgMonoTot()
            };
            if (_configurationXml.UtilizaNT2025_002_v1_30 && HasGrupoEstornoCreditoInTheItem)
            {
                iBSCBSTot.gEstornoCred = GetgEstornoCred(_payload.IBSCBSTot.GEstornoCred);
            }

            return _transform.SerializeEntity(iBSCBSTot);
        }

        /// <summary>
        /// Emits only vIS at 2 decimals, and returns null when the payload has no IS totals.
        /// </summary>
        private XElement GetTotalIsTot()
        {
            if (_payload.ISTot is null)
            {
                return null;
            }

            ISTot iSTot = new ISTot
            {
                vIS = _transform.FormataValor(_payload.ISTot.vIS, 2)
            };
            return _transform.SerializeEntity(iSTot);
        }

        /// <summary>
        /// Reports true when any one transit-guide field is set. A TipoGuia or NumeroGuia of 0 and
        /// blank strings count as unset. Assumes _payload.Agropecuario is non-null.
        /// </summary>
        private bool PayloadGuiaTransitoHasValue()
        {
            return !string.IsNullOrWhiteSpace(_payload.Agropecuario.UfGuia)
                   || _payload.Agropecuario.TipoGuia > 0
                   || !string.IsNullOrWhiteSpace(_payload.Agropecuario.SerieGuia)
                   || _payload.Agropecuario.NumeroGuia > 0;
        }

        /// <summary>
        /// Reports true as soon as any carrier field holds non-whitespace text. Whitespace-only
        /// values count as empty.
        /// </summary>
        private bool PayloadTransportadoraHasValue()
        {
            return !string.IsNullOrWhiteSpace(_payload.CNPJ_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.CPF_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.xNome_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.IE_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.xEnder_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.xMun_Transporta)
                   || !string.IsNullOrWhiteSpace(_payload.UF_Transporta);
        }

        /// <summary>
        /// Unlike the other TryAdd methods this one returns nothing. Only the first list entry is
        /// used and the rest are ignored. The group is stored on nfref and also serialized into
        /// nfrefElement, so the model and the element both hold it.
        /// </summary>
        private void TryAddRefECF(XElement nfrefElement, NFref nfref,
            IEnumerable<RefEcfPayload> refECFList)
        {
            if (refECFList is null || refECFList.Any() is false)
            {
                return;
            }

            RefEcfPayload refEcfPayload = refECFList.First();
            nfref.refECF = new refECF
            {
                mod = refEcfPayload.Mod,
                nECF = refEcfPayload.NECF,
                nCOO = refEcfPayload.NCOO
            };

            XElement refECFElement = _transform.SerializeEntity(nfref.refECF);
            nfrefElement.Add(refECFElement);
        }

        /// <summary>
        /// Returns false and adds nothing when the list is null or empty. int.Parse throws on a CUF
        /// that is null or not numeric, so a bad state code stops the whole tag instead of being
        /// skipped.
        /// </summary>
        private bool TryAddRefNF(XElement nfrefElement, NFref nfref, IEnumerable<RefNfPayload> refNFList)
        {
            if (refNFList is null || refNFList.Any() is false)
            {
                return false;
            }

            RefNfPayload refNfPayload = refNFList.First();
            nfref.refNF = new refNF
            {
                cUF = int.Parse(refNfPayload.CUF),
                AAMM = refNfPayload.AAMM,
                CNPJ = refNfPayload.CNPJ,
                mod = refNfPayload.Mod,
                serie = refNfPayload.Serie,
                nNF = refNfPayload.NNF
            };

            XElement refNFElement = _transform.SerializeEntity(nfref.refNF);
            nfrefElement.Add(refNFElement);

            return true;
        }

        /// <summary>
        /// Same pattern as TryAddRefNF for producer invoices, with CPF and IE added. Only the first
        /// entry is used, and CUF must parse as an integer.
        /// </summary>
        private bool TryAddRefNFP(XElement nfrefElement, NFref nfref, IEnumerable<RefNfPPayload> refNFPList)
        {
            if (refNFPList is null || refNFPList.Any() is false)
            {
                return false;
            }

            RefNfPPayload refNfppayload = refNFPList.First();
            nfref.refNFP = new refNFP
            {
                cUF = int.Parse(refNfppayload.CUF),
                AAMM = refNfppayload.AAMM,
                CNPJ = refNfppayload.CNPJ,
                CPF = refNfppayload.CPF,
                IE = refNfppayload.IE,
                mod = refNfppayload.Mod,
                serie = refNfppayload.Serie,
                nNF = refNfppayload.NF
            };

            XElement refNFPElement = _transform.SerializeEntity(nfref.refNFP);
            nfrefElement.Add(refNFPElement);

            return true;
        }

        /// <summary>
        /// Static and independent of the payload. The Id attribute is the key prefixed with "NFe",
        /// so key "123" gives Id "NFe123", and versao is copied as given.
        /// </summary>
        public static XElement GenerateInfNFeTag(string keyNF, string version)
        {
            XElement infNFeElement =
                new XElement(CommonConsts.NameSpaceSchemaNFCe + "infNFe");
            infNFeElement.Add(new XAttribute("Id", "NFe" + keyNF));
            infNFeElement.Add(new XAttribute("versao", version));

            return infNFeElement;
        }

        public XElement GenerateAgropecuarioTag()
        {
            // Requires both the NT2024_003 flag and an Agropecuario section; without either, no
            // element is produced.
            if (!_configurationXml.UtilizaNT2024_003)
            {
                return null;
            }

            if (_payload.Agropecuario is null)
            {
                return null;
            }

            XElement agropecuarioElement =
                new XElement(CommonConsts.NameSpaceSchemaNFCe + "agropecuario");

            // The receituario result is passed to the guide builder. The element is returned only
            // when GenerateTagGuiaTransito reports true, so a false result discards whatever the
            // receituario step added.
            bool hasReceituario = GenerateTagReceituario(agropecuarioElement);
            bool hasGuiaTransito = GenerateTagGuiaTransito(agropecuarioElement, hasReceituario);

            if (hasGuiaTransito is false)
            {
                return null;
            }

            return agropecuarioElement;
        }

        public XElement GenerateAutTag()
        {
            XElement autElement =
                new XElement(CommonConsts.NameSpaceSchemaNFCe + "autssss");

            AutoricadasXml aut = new AutoricadasXml();

            // A single AutoricadasXml instance is reused, and each pass overwrites both fields. An
            // entry is written only when its formatted CNPJ or CPF is non-blank. A null list is
            // treated as empty, and the container element is returned even when it has no
            // children.
            foreach (AutXML autorizacao in _payload.AutXMLList.EmptyIfNull())
            {
                aut.Cnpj = _transform.FormataValor(autorizacao.CNPJ);
                aut.Cpf = _transform.FormataValor(autorizacao.CPF);

                if (!string.IsNullOrWhiteSpace(aut.Cnpj) || !string.IsNullOrWhiteSpace(aut.Cpf))
                {
                    // The XElement copy constructor adds a separate copy of the serialized element
                    // to the container.
                    XElement autXMLElement = new XElement(_transform.SerializeEntity(aut));
                    autElement.Add(autXMLElement);
                }
            }

            return autElement;
        }

        public XElement GenerateCobrFatDupTag()
        {
            // The two helpers fill the Cobranca object in place. If none of Fatura, Duplicata or
            // Pagamento ends up set, null is returned and no billing tag is emitted.
            Cobranca cobranca = new Cobranca();

            GenerateTagFatura(cobranca);
            GenerateTagDuplicata(cobranca);

            if (cobranca.Fatura is null &&
                cobranca.Duplicata is null &&
                cobranca.Pagamento is null)
            {
                return null;
            }


            return _transform.SerializeEntity(cobranca);
        }

        public XElement GenerateCobrTag()
        {
            XElement cobrElement =
                new XElement(CommonConsts.NameSpaceSchemaNFCe + "cobr");

            List<DetPag> detPagList = new List<DetPag>();
            // Each payment becomes one DetPag. tPag is padded to two digits, for example 3 becomes
            // "03", and a null IndPag stays null.
            foreach (PagNFCePayload pagNFCe in _payload.PagNFCeList.EmptyIfNull())
            {
                DetPag detPag = new DetPag
                {
                    indPag = pagNFCe.IndPag?.ToString(),
                    tPag = pagNFCe.TPag.ToString().PadLeft(2, '0'),
                    vPag = _transform.FormataValor(pagNFCe.VPag, 2),
                    xPag = _transform.FormataValor(pagNFCe.XPag)
                };

                List<Card> cardList = new List<Card>();
                foreach (CardNFCe card in pagNFCe.CardNFCeList.EmptyIfNull())
                {
                    // A TBand of 0 or less gives a null Bandeira; a positive value is padded, for
                    // example 2 becomes "02". The receiver CNPJ and terminal id are set only under
                    // the NT2023_004 flag.
                    Card c = new Card
                    {
                        Cnpj = _transform.FormataValor(card.CNPJ),
                        Bandeira = card.TBand > 0
                                   ? card.TBand.ToString().PadLeft(2, '0')
                                   : null,
                        CodigoAutenticacao = _transform.FormataValor(card.CAut),
                        TipoIntegra = card.TpIntegra
                    };

                    if (_configurationXml.UtilizaNT2023_004)
                    {
                        c.CnpjRecebedor = _transform.FormataValor(card.CNPJReceb);
                        c.IdTermPag = _transform.FormataValor(card.IdTermPag);
                    }

                    cardList.Add(c);
                }

                if (cardList.Any() && cardList.Count >= 1)
                {
                    detPag.card = cardList;
                }

                // The payment date, payer CNPJ and payer state are set only when the NT2023_004
                // flag is on.
                if (_configurationXml.UtilizaNT2023_004)
                {
                    detPag.dPag = _transform.FormataValor(pagNFCe.DPag);
                    detPag.CNPJPag = _transform.FormataValor(pagNFCe.CNPJPag);
                    detPag.UFPag = _transform.FormataValor(pagNFCe.UFPag);
                }

                detPagList.Add(detPag);
            }

            // The payment group is added only when at least one payment exists; otherwise the
            // returned cobr element is empty.
            if (detPagList.Any() && detPagList.Count >= 1)
            {
                Pag400 pag400 = new Pag400();
                pag400.detPag = detPagList;

                // Change is written only when it is present and positive. Zero or null leaves
                // vTroco null.
                if (_payload.vTroco is not null && _payload.vTroco.Value > 0)
                {
                    pag400.vTroco = _transform.FormataValor(_payload.vTroco.Value, 2);
                }
                else
                {
                    pag400.vTroco = null;
                }

                XElement pag400Element = _transform.SerializeEntity(pag400);
                cobrElement.Add(pag400Element);
            }

            return cobrElement;
        }

        public XElement GenerateCompraTag()
        {
            // Applies only to the NFC-e product type and only when a purchase section exists.
            // Empty strings are mapped to null so they are not written as empty values.
            if (_payload.IdProduto != TipoProduto.NFCe.ToIntValue())
            {
                return null;
            }

            if (_payload.compra is null)
            {
                return null;
            }

            var compra =
                new compra
                {
                    xNEmp = _payload.compra.xNEmp.IsNullOrEmpty() ? null : _payload.compra.xNEmp,
                    xPed = _payload.compra.xPed.IsNullOrEmpty() ? null : _payload.compra.xPed,
                    xCont = _payload.compra.xCont.IsNullOrEmpty() ? null : _payload.compra.xCont,
                };

            return _transform.SerializeEntity(compra);
        }

        public XElement GenerateDestTag(SefazEnvironment enviromentType)
        {
            // No recipient element is built without a consumer identifier.
            if (string.IsNullOrEmpty(_payload.IDCONS))
            {
                return null;
            }

            dest d = new dest
            {
                CNPJ = null,
                CPF = null,
                idEstrangeiro = null
            };

            // The type code chooses where the identifier goes: "1" CPF, "2" CNPJ, "3" foreign id.
            // Any other code returns null even when an identifier is present.
            switch (_payload.TIPOIDCONS)
            {
                case "1":
                    d.CPF = _payload.IDCONS;
                    break;
                case "2":
                    d.CNPJ = _payload.IDCONS;
                    break;
                case "3":
                    d.idEstrangeiro = _payload.IDCONS;
                    break;
                default:
                    return null;
            }

            // Outside production the recipient name is replaced by the fixed homologation text,
            // whatever the payload holds.
            string valorxNome = enviromentType == SefazEnvironment.Production
                                    ? _payload.xNome?.Trim()
                                    : "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";

            d.email = _transform.FormataValor(_payload.email);
            d.xNome = _transform.FormataValor(valorxNome);
            d.indIEDest = _payload.indIEDest;
            d.IM = _transform.FormataValor(_payload.IM);
            d.IE = _transform.FormataValor(_payload.IE);

            // Without a street, the recipient is serialized with no address group.
            if (string.IsNullOrEmpty(_payload.xLgr))
            {
                return _transform.SerializeEntity(d);
            }

            enderDest e = new enderDest
            {
                xLgr = _transform.FormataValor(_payload.xLgr),
                nro = _payload.nro,
                xCpl = _transform.FormataValor(_payload.xCpl),
                xBairro = _transform.FormataValor(_payload.xBairro),
                cMun = Convert.ToString(_payload.cMun)
            };

            // The cleaned CEP and phone are written back into _payload, so later reads of these
            // fields, including a second call, see the rewritten values.
            if (!string.IsNullOrWhiteSpace(_payload.CEP))
            {
                _payload.CEP = SomenteNumeros(_payload.CEP);
            }

            if (!string.IsNullOrWhiteSpace(_payload.fone))
            {
                _payload.fone = SomenteNumeros(_payload.fone);
            }

            e.xMun = _transform.FormataValor(_payload.xMun);
            e.UF = _payload.UF;
            e.CEP = _transform.FormataValor(_payload.CEP);

            // The country code is set only when positive, and the country name only when
            // non-blank; otherwise both stay unset.
            if (_payload.cPais > 0)
            {
                e.cPais = Convert.ToString(_payload.cPais);
            }

            if (!string.IsNullOrWhiteSpace(_payload.xPais))
            {
                e.xPais = _payload.xPais;
            }

            e.fone = _transform.FormataValor(_payload.fone);

            d.enderDest = e;

            return _transform.SerializeEntity(d);
        }
    }
}
