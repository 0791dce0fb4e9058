/*
 * Builds the total and transp elements of a note as XElements, reading the _payload, _transform
 * and _configurationXml fields that the constructors assign. GenerateTotalTag scans the items to
 * decide whether product ICMS amounts and the ISSQN total appear, formats each amount through
 * _transform and serializes the entity objects into the children of total. GenerateTranspTag fills
 * a Transp entity step by step and returns early when there is no carrier data, when the product
 * is NFC-e, or when there are no volumes. The base class renumbers and sorts items, and removes
 * the emitter's IM and CNAE when no ISSQN is found.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Xml.Linq;
using System.Linq;
using MidaZa.Domain.Models.RequestPayload;
using System.Collections.Generic;
using System;
using XmlFactory.Models.Autorizacao;

namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {
        /// <summary>
        /// Returns total with ICMSTot first, then ISSQNtot when a service item exists, then the
        /// optional retention, IS, IBS/CBS and vNFTot groups in that order.
        /// </summary>
        public XElement GenerateTotalTag()
        {
            bool bHasProduto = false;
            bool bPISCOFINSServico = false;

            // The loop only ever sets the two flags to true, so a single matching item is enough
            // to turn either one on.
            foreach (IItemNFCe itemNFCe in _payload.ItemNFCeList.Select(i => i).ToList().EmptyIfNull())
            {
                // An item that has a value in vBC_ISSQN marks the note as having services, and
                // that later adds ISSQNtot to the output.
                if (itemNFCe.vBC_ISSQN.HasValue)
                {
                    bPISCOFINSServico = true;
                }

                // bHasProduto is set when an item has no service code (empty or "0"); if no item
                // qualifies, vBC and vICMS are written as zero.
                if (string.IsNullOrEmpty(itemNFCe.cListServ) || itemNFCe.cListServ == "0")
                {
                    bHasProduto = true;
                }
            }

            // vBC and vICMS are forced to zero when no item qualifies as a product. For example,
            // if every item has a service code such as "14", both are written as zero even when
            // _payload.vBC is 100. vFrete and vSeg fall back to "0.00" when they have no value.
            // vIPI and the UFDest/UFRemet amounts keep their payload value only for vehicle
            // products with a positive amount, and each Mono quantity or value becomes null unless
            // it is positive.
            var icmsTot = new ICMSTot
            {
                vBC = !bHasProduto ? _transform.FormataValor(0) : _transform.FormataValor(_payload.vBC),
                vICMS = !bHasProduto ? _transform.FormataValor(0) : _transform.FormataValor(_payload.vICMS),
                vBCST = _transform.FormataValor(_payload.vBCST), 
                vST = _transform.FormataValor(_payload.vST), 
                vProd = _transform.FormataValor(_payload.vProd),
                vFrete = !_payload.vFrete.HasValue ? "0.00" : _transform.FormataValor(_payload.vFrete.Value),
                vSeg = !_payload.vSeg.HasValue ? "0.00" : _transform.FormataValor(_payload.vSeg.Value),
                vDesc = _transform.FormataValor(_payload.vDesc), 
                vII = _transform.FormataValor(0),
                vIPI = _payload.IdProduto == TipoProduto.eVeiculo.ToIntValue() && _payload.vIPI > 0 ? _transform.FormataValor(_payload.vIPI) : _transform.FormataValor(0),
                vPIS = _transform.FormataValor(_payload.vPIS), 
                vCOFINS = _transform.FormataValor(_payload.vCOFINS),
                vOutro = _transform.FormataValor(_payload.vOutro),
                vNF = _transform.FormataValor(_payload.vNF),
                vTotTrib = _payload.IdProduto == TipoProduto.eVeiculo.ToIntValue() && _payload.vTotTrib > 0 ? _transform.FormataValor(_payload.vTotTrib) : null,
                vFCPUFDest = _payload.IdProduto == TipoProduto.eVeiculo.ToIntValue() && _payload.vFCPUFDest > 0 ? _transform.FormataValor(_payload.vFCPUFDest) : null,
                vICMSUFDest = _payload.IdProduto == TipoProduto.eVeiculo.ToIntValue() && _payload.vICMSUFDest > 0 ? _transform.FormataValor(_payload.vICMSUFDest) : null,
                vICMSUFRemet = _payload.IdProduto == TipoProduto.eVeiculo.ToIntValue() && _payload.vICMSUFRemet > 0 ? _transform.FormataValor(_payload.vICMSUFRemet) : null,
                vICMSDeson = _transform.FormataValor(_payload.vICMSDeson),
                vFCP = _transform.FormataValor(_payload.vFCP), //v1.2
                vFCPST = _transform.FormataValor(_payload.vFCPST),
                vFCPSTRet = _transform.FormataValor(_payload.vFCPSTRet),
                qBCMono = !_payload.qBCMono.HasValue || _payload.qBCMono <= 0 ? null : _transform.FormataValor(_payload.qBCMono),
                vICMSMono = !_payload.vICMSMono.HasValue || _payload.vICMSMono <= 0 ? null : _transform.FormataValor(_payload.vICMSMono),
                qBCMonoRet = !_payload.qBCMonoRet.HasValue || _payload.qBCMonoRet <= 0 ? null : _transform.FormataValor(_payload.qBCMonoRet),
                vICMSMonoRet = !_payload.vICMSMonoRet.HasValue || _payload.vICMSMonoRet <= 0 ? null : _transform.FormataValor(_payload.vICMSMonoRet),
                qBCMonoReten = !_payload.qBCMonoReten.HasValue || _payload.qBCMonoReten <= 0 ? null : _transform.FormataValor(_payload.qBCMonoReten),
                vICMSMonoReten = !_payload.vICMSMonoReten.HasValue || _payload.vICMSMonoReten <= 0 ? null : _transform.FormataValor(_payload.vICMSMonoReten),
            };

            // This line runs for every product type, so a positive vTotTrib is written even when
            // the product is not a vehicle. Zero or less becomes null.
            icmsTot.vTotTrib = _payload.vTotTrib > 0 ? _transform.FormataValor(_payload.vTotTrib) : null;

            if (_configurationXml.UtilizaNT2023_004)
            {
                icmsTot.vICMSMonoReten = !_payload.vICMSMonoReten.HasValue || _payload.vICMSMonoReten <= 0 ? null : _transform.FormataValor(_payload.vICMSMonoReten);
            }

            #region New

            // vIPIDevol is always formatted, so a zero amount is still written as a value.
            icmsTot.vIPIDevol = _transform.FormataValor(_payload.vIPIDevol);

            #endregion

            // Serialized now, before the other groups are built, so later changes to icmsTot do
            // not reach the output.
            XElement elementIcmsTot = _transform.SerializeEntity(icmsTot);

            // vServ is always formatted, while the other amounts go through
            // FormataValorGreaterThanZero. cRegTrib is set to null when StrToDouble reads it as 0.
            var entityIssqnTot = new ISSQNTot
            {
                vServ = _transform.FormataValor(_payload.vServ),
                vBC = _transform.FormataValorGreaterThanZero(_payload.vBCServ),
                vISS = _transform.FormataValorGreaterThanZero(_payload.vISS),
                vPIS = _transform.FormataValorGreaterThanZero(_payload.vPISServ),
                vCOFINS = _transform.FormataValorGreaterThanZero(_payload.vCOFINSServ),
                //OBS: Data no formato AAAA-MM-DD
                dCompet = _payload.dCompet,
                vDeducao = _transform.FormataValorGreaterThanZero(_payload.vDeducao),
                vOutro = _transform.FormataValorGreaterThanZero(_payload.vOutroRet),
                vDescIncond = _transform.FormataValorGreaterThanZero(_payload.vDescIncond),
                vDescCond = _transform.FormataValorGreaterThanZero(_payload.vDescCond),
                vISSRet = _transform.FormataValorGreaterThanZero(_payload.vISSRet),
                cRegTrib = _transform.StrToDouble(_payload.cRegTrib) == 0 ? null : _payload.cRegTrib,
            };

            // Built on every call, but the result is used only when bPISCOFINSServico is true.
            XElement elementIssqnTot = _transform.SerializeEntity(entityIssqnTot);

            XElement elementRetencaoTributosFederais = GenerateRetencaoTributosFederaisTag();

            XElement elementTotIS = null;

            XElement elementTotIBSCBS = null;

            XElement elementVNFTot = null;

            // The NT2025_002 flag controls whether the IS total, the IBS/CBS total and vNFTot are
            // built at all. With the flag off, all three stay null.
            if (_configurationXml.UtilizaNT2025_002)
            {
                elementTotIS = GetTotalIsTot();

                elementTotIBSCBS = GetTotalIbsCbsTot();

                // vNFTot is emitted only when the payload carries a value for it. A value of zero
                // still produces the element.
                if (_payload.VNFTot.HasValue)
                {
                    var valueVNFTot = _transform.FormataValor(_payload.VNFTot);
                    elementVNFTot = new XElement(CommonConsts.NameSpaceSchemaNFCe + "vNFTot", valueVNFTot);
                }
            }

            var listElementTotal = new List<XElement> { elementIcmsTot };

            // ISSQNtot is added only when some item has an ISSQN base (vBC_ISSQN).
            if (bPISCOFINSServico)
            {
                listElementTotal.Add(elementIssqnTot);
            }

            // The optional groups are appended in a fixed order after ICMSTot and ISSQNtot, and
            // the schema order of the children of total depends on that order.
            listElementTotal.AddNotNull(elementRetencaoTributosFederais);
            listElementTotal.AddNotNull(elementTotIS);
            listElementTotal.AddNotNull(elementTotIBSCBS);
            listElementTotal.AddNotNull(elementVNFTot);

            return new XElement(CommonConsts.NameSpaceSchemaNFCe + "total",
                                        listElementTotal
                                       );
        }

        /// <summary>
        /// Builds transp. modFrete falls back to "9" when blank, and the carrier, vehicle and
        /// volume data is then added in stages with early returns.
        /// </summary>
        public XElement GenerateTranspTag()
        {
            var entityTransp = new Transp()
            {
                //9 = Sem Ocorrência de Transporte
                modFrete = string.IsNullOrWhiteSpace(_payload.modFrete) ? "9" : _payload.modFrete.ToString(),
            };
            
            // Without carrier data only modFrete is serialized, and the vehicle, trailer and
            // volume fields are skipped even if the payload has them.
            if (!PayloadTransportadoraHasValue())
            {
                return _transform.SerializeEntity(entityTransp);
            }

            //Dados Transportadora
            var transporta = new Transporta()
            {
                CNPJ = _payload.CNPJ_Transporta.TryGetValue(),
                CPF = _payload.CPF_Transporta.TryGetValue(),
                xNome = _payload.xNome_Transporta.TryGetValue(),
                IE = _payload.IE_Transporta.TryGetValue(),
                xEnder = _payload.xEnder_Transporta.TryGetValue(),
                xMun = _payload.xMun_Transporta.TryGetValue(),
                UF = _payload.UF_Transporta.TryGetValue(),
            };

            entityTransp.transporta = transporta;

            // For NFC-e products the output stops at transporta, so vagao, balsa, retTransp,
            // veicTransp, reboque and vol are never written.
            if (_payload.IdProduto == TipoProduto.eNFCe.ToIntValue())
            {
                return _transform.SerializeEntity(entityTransp);
            }

            entityTransp.vagao = _payload.vagao_Transporta.TryGetValue();
            entityTransp.balsa = _payload.balsa_Transporta.TryGetValue();

            if (_payload.DadosRetTransp is not null)
            {
                // pICMSRet is formatted with 4 as the decimal argument, while the other amounts
                // use FormataValor's default.
                entityTransp.retTransp = new RetTransp()
                {
                    vServ = _transform.FormataValor(_payload.DadosRetTransp.VServ),
                    vBCRet = _transform.FormataValor(_payload.DadosRetTransp.VBCRet),
                    pICMSRet = _transform.FormataValor(_payload.DadosRetTransp.PICMSRet, 4),
                    vICMSRet = _transform.FormataValor(_payload.DadosRetTransp.VICMSRet),
                    CFOP = _payload.DadosRetTransp.CFOP,
                    cMunFG = _payload.DadosRetTransp.CMunFG,
                };
            }

            if (_payload.DadosVeicTransp is not null)
            {
                // RNTC is also passed through FormataValor, like the numeric amounts.
                entityTransp.veicTransp = new VeicTransp()
                {
                    placa = _payload.DadosVeicTransp.Placa,
                    UF = _payload.DadosVeicTransp.UF,
                    RNTC = _transform.FormataValor(_payload.DadosVeicTransp.RNTC),
                };
            }

            // A trailer list is attached only when ReboqueList exists and has entries. Each entry
            // maps one-to-one to a Reboque.
            if (_payload.ReboqueList is not null && _payload.ReboqueList.Any())
            {
                List<Reboque> reboqueList = new();

                foreach (ReboquePayload reboquePayload in _payload.ReboqueList.EmptyIfNull())
                {
                    reboqueList.Add(new Reboque
                    {
                        placa = reboquePayload.Placa,
                        UF = reboquePayload.UF,
                        RNTC = reboquePayload.RNTC.TryGetValue()
                    });
                }

                if (reboqueList.Any())
                {
                    entityTransp.reboque = reboqueList;
                }
            }

            // With no volumes, transp is serialized as it stands, keeping whatever carrier,
            // vehicle and trailer data was set above.
            if (_payload.VolList == null || !_payload.VolList.Any())
            {
                return _transform.SerializeEntity(entityTransp);
            }

            var bVol = new List<Vol>();

            // Each VolPayload becomes one Vol, and its seals are copied from LacresList when that
            // list has entries.
            foreach (VolPayload nVol in _payload.VolList.EmptyIfNull())
            {
                var lacres = new List<XmlFactory.Models.Autorizacao.Lacres>();

                if (nVol.LacresList != null && nVol.LacresList.Any())
                {
                    foreach (MidaZa.Domain.Models.RequestPayload.Autorizacao.Lacres nLacre in nVol.LacresList)
                    {
                        lacres.Add(new()
                        {
                            nLacre = nLacre.NLacre
                        });
                    }
                }

                // A zero weight becomes null instead of a formatted zero, and a non-zero weight is
                // formatted with 3 as the decimal argument. lacres is set to null when empty, so
                // no empty seal list is attached.
                bVol.Add(new Vol
                {
                    // Quantidade de volumes transportados Opcional
                    qVol = nVol.QVol.TryGetValue(),
                    // Espécie dos volumes transportados Opcional
                    esp = _transform.FormataValor(nVol.Esp),
                    // Marca dos volumes transportados Opcional
                    marca = _transform.FormataValor(nVol.Marca),

                    //Numeração dos volumes transportados Opcional
                    nVol = nVol.NVol.TryGetValue(),

                    // Peso Líquido (em kg) Obrigatório se informada a TAG Peso ( C28 )
                    pesoL = nVol.PesoL == 0 ? null : _transform.FormataValor(nVol.PesoL, 3),
                    // Peso Bruto (em kg) Obrigatório se informada a TAG Peso ( C28 )
                    pesoB = nVol.PesoB == 0 ? null : _transform.FormataValor(nVol.PesoB, 3),

                    lacres = lacres.Any() ? lacres : null,
                });
            }

            if (bVol.Any())
            {
                entityTransp.vol = bVol;
            }

            return _transform.SerializeEntity(entityTransp);
        }

        /// <summary>
        /// Leaves every field unassigned, so the generator methods in this file have no payload or
        /// transform to read.
        /// </summary>
        public XmlSefazElementFactory()
        {
        }

        /// <summary>
        /// The only constructor shown here that assigns the payload, emitter, build version and
        /// configuration, all of which the generators above read.
        /// </summary>
        public XmlSefazElementFactory(DadosNFCe payload, 
                                      DataEmissor emissor,
                                      IMideTransform transform,
                                      string appBuildVersion,
                                      IConfigurationXml configurationXml)
        {
            _payload = payload;
            _dataEmissor = emissor;
            _appBuildVersion = appBuildVersion;
            _transform = transform;
            _configurationXml = configurationXml;
        }

        /// <summary>
        /// Sets only _transform.
        /// </summary>
        public XmlSefazElementFactory(IMideTransform transform)
        {
            _transform = transform;
        }
    }

    /// <summary>
    /// Static helpers shared by the element factory: item renumbering and removal of ISSQN-related
    /// emitter tags.
    /// </summary>
    public abstract class XmlSefazElementFactoryBase
    {
        /// <summary>
        /// Changes the payload items in place and returns them sorted by number. For example, nItem
        /// values 3, 0, 1, 0 become 3, 4, 1, 5, and the sort yields the order 1, 3, 4, 5.
        /// </summary>
        protected static List<IItemNFCe> ClassificaProdutos(DadosNFCe payload)
        {
            int iMaior_Item = 0;

            // Finds the largest positive nItem. Items with zero or a negative number do not affect
            // the maximum.
            foreach (IItemNFCe itemNFCe in payload.ItemNFCeList.EmptyIfNull().Where(p => p.nItem > 0 && p.nItem > iMaior_Item))
            {
                iMaior_Item = itemNFCe.nItem;
            }

            // Items numbered 0 receive the next numbers after the maximum, in list order, so
            // numbers that are already set are never duplicated by this step.
            foreach (IItemNFCe itemNFCe in payload.ItemNFCeList)
            {
                if (itemNFCe.nItem == 0)
                {
                    iMaior_Item = iMaior_Item + 1;

                    itemNFCe.nItem = iMaior_Item;
                }
            }

            List<IItemNFCe> listaProdutoCarrega = new List<IItemNFCe>();
            foreach (IItemNFCe itemNFCe in payload.ItemNFCeList)
            {
                // Padding to three digits keeps the string comparison in the same order as the
                // numbers, for numbers up to 999.
                itemNFCe.nItem_Classifica = itemNFCe.nItem.ToString("000");
                listaProdutoCarrega.Add(itemNFCe);
            }

            listaProdutoCarrega.Sort(delegate (IItemNFCe x, IItemNFCe y)
            {
                return string.Compare(x.nItem_Classifica, y.nItem_Classifica);
            });

            return listaProdutoCarrega;
        }

        /// <summary>
        /// When no ISSQN element is found in dets, removes the IM and CNAE children from emit.
        /// </summary>
        public static void RemoveTagToISSQN(XElement dets, XElement emit)
        {
            if (dets.GetFirstElementByName("ISSQN") == null)
            {
                // IM and CNAE children of emit are matched by local name, whatever their namespace.
                foreach (XElement child in emit.Elements().Where(e => e.Name.LocalName == "IM" || e.Name.LocalName == "CNAE").ToList())
                {
                    // The matches are copied with ToList before the loop, so removing them does
                    // not disturb enumeration of emit's children.
                    child.Remove();
                }
            }
        }
    }
}
