/*
 * Builds the IBS/CBS tax section of each NFC-e item, plus the referenced-document group, by
 * mapping item and payload data into serializable model objects. GetDetIbsCbs is the entry point
 * for an item. It returns null unless the NT2025_002 setting is on and the item carries IBSCBS
 * data, hands off to GetDetIbsCbsV1_30 when the 1.30 setting is on, and otherwise assembles the
 * IBSCBS model from the nested builders and serializes it to an XElement. Each builder returns
 * null when its source group is absent, so a missing group yields a null member. Numeric fields
 * pass through _transform.FormataValor with 4 or 2 as its second argument, and flags read from
 * _configurationXml decide which groups and fields are filled.
 */
using MidaZa.Domain.Interfaces;
using System.Xml.Linq;
using XmlFactory.Models.Autorizacao;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;

namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {

        /// <summary>
        /// Produces the referenced-document element only when the NT2025_002 setting is on and the
        /// item has a DfeReferenciado, and returns null otherwise. The item number is passed to
        /// FormataValor with 0 as its second argument, unlike the 2 and 4 used in the tax groups.
        /// The model is serialized here rather than returned as an object.
        /// </summary>
        private XElement GetDetDFeReferenciado(IItemNFCe item)
        {
            if (!_configurationXml.UtilizaNT2025_002)
                return null;

            if (item.DfeReferenciado == null)
                return null;

            var model = new DFeReferenciado
            {
                chaveAcesso = item.DfeReferenciado.ChaveAcesso,
                nItem = _transform.FormataValor(item.DfeReferenciado.nItem, 0)
            };

            return _transform.SerializeEntity(model);
        }

        /// <summary>
        /// Reads item.IBSCBS.GIBSCBS without a null check, so callers must already know that both
        /// IBSCBS and GIBSCBS exist. GetDetIbsCbs checks the first and GetDetGIBSCBS the second
        /// before this runs. The shared gDif, gDevTrib and gRed builders fill the subgroups, and
        /// each one is null when its source is null.
        /// </summary>
        private gCBS GetDetGCBS(IItemNFCe item)
        {
            var grupoCBS = item.IBSCBS.GIBSCBS.GCBS;

            if (grupoCBS == null)
                return null;

            return new gCBS
            {
                pCBS = _transform.FormataValor(grupoCBS.PCBS, 4),
                gDif = GetDetgDif(grupoCBS.GDif),
                gDevTrib = GetDetgDevTrib(grupoCBS.GDevTrib),
                gRed = GetDetgRed(grupoCBS.GRed),
                vCBS = _transform.FormataValor(grupoCBS.vCBS, 2)
            };
        }
        /// <summary>
        /// A null result comes either from a missing group or from mountTag being false.
        /// GetDetGIBSCBS passes the negation of the 1.30 setting, so the group is built only when
        /// that setting is off. cCredPres is left-padded to two characters: "5" becomes "05", "12"
        /// stays "12", and null stays null because of the null-conditional.
        /// </summary>
        private gCBSCredPres GetDetGCBSCredPres(GrupoCredPres grupoCredPres, bool mountTag)
        {
            if (grupoCredPres == null)
                return null;

            if (!mountTag)
                return null;

            return new gCBSCredPres
            {
                cCredPres = grupoCredPres.cCredPres?.PadLeft(2, '0'),
                pCredPres = _transform.FormataValor(grupoCredPres.pCredPres, 4),
                vCredPres = _transform.FormataValor(grupoCredPres.vCredPres, 2),
                vCredPresCondSus = _transform.FormataValor(grupoCredPres.vCredPresCondSus, 2)
            };
        }
        /// <summary>
        /// Reads from the request payload held in _payload rather than from an item, so its result
        /// depends on the current document and not on any one item. TpEnteGov and tpOperGov are
        /// copied without formatting.
        /// </summary>
        private GCompraGov GetDetgCompraGov()
        {
            if (_payload.GCompraGov == null)
                return null;

            return new GCompraGov
            {
                PRedutor = _transform.FormataValor(_payload.GCompraGov.PRedutor, 4),
                TpEnteGov = _payload.GCompraGov.TpEnteGov,
                tpOperGov = _payload.GCompraGov.tpOperGov
            };
        }
        /// <summary>
        /// A null group gives null; otherwise the single amount is passed to FormataValor with 2 as
        /// its second argument.
        /// </summary>
        private gDevTrib GetDetgDevTrib(GrupoInformacoesDevolucaoTributos grupoDevTrib)
        {
            if (grupoDevTrib == null)
                return null;

            return new gDevTrib
            {
                vDevTrib = _transform.FormataValor(grupoDevTrib.vDevTrib, 2)
            };
        }

        /// <summary>
        /// Shared by the UF, municipal and CBS builders for their gDif subgroup. pDif takes 4 and
        /// vDif takes 2 as the FormataValor argument.
        /// </summary>
        private gDif GetDetgDif(GrupoValoresDiferenciados grupoDif)
        {
            if (grupoDif == null)
                return null;

            return new gDif
            {
                pDif = _transform.FormataValor(grupoDif.pDif, 4),
                vDif = _transform.FormataValor(grupoDif.vDif, 2)
            };
        }
        /// <summary>
        /// Runs each nested builder inside the initializer. GetDetGIBSUF, GetDetGIBSMun,
        /// GetDetGCBS, GetDetGTribRegular and GetDetgTribCompraGov re-read item.IBSCBS.GIBSCBS
        /// themselves, so they rely on the null check above having passed. The two credit groups
        /// are built only when the 1.30 setting is off.
        /// </summary>
        private gIBSCBS GetDetGIBSCBS(IItemNFCe item)
        {
            var grupoIBSCBS = item.IBSCBS.GIBSCBS;

            if (grupoIBSCBS == null)
                return null;

            var model = new gIBSCBS
            {
                VBC = _transform.FormataValor(grupoIBSCBS.VBC, 2),
                GIBSUF = GetDetGIBSUF(item),
                GIBSMun = GetDetGIBSMun(item),
                GCBS = GetDetGCBS(item),
                GTribRegular = GetDetGTribRegular(item),
                GIBSCredPres = GetDetGIBSCredPres(grupoIBSCBS.GIBSCredPres, !_configurationXml.UtilizaNT2025_002_v1_30),
                GCBSCredPres = GetDetGCBSCredPres(grupoIBSCBS.GCBSCredPres, !_configurationXml.UtilizaNT2025_002_v1_30),
                gTribCompraGov = GetDetgTribCompraGov(item)
            };

            // vIBS is set only under the 1.20 setting; otherwise it keeps whatever default the
            // gIBSCBS model gives it.
            if (_configurationXml.UtilizaNT2025_002_v1_20)
            {
                model.vIBS = _transform.FormataValor(grupoIBSCBS.VIBS, 2);
            }

            return model;
        }
        /// <summary>
        /// GetDetIbsCbs calls this only when GIBSCBS produced nothing. Under the 1.20 setting the
        /// monophasic data is nested into the gMonoPadrao, gMonoReten, gMonoRet and gMonoDif
        /// subgroups, each null when its source is null. Otherwise every field sits flat on
        /// gIBSCBSMono.
        /// </summary>
        private gIBSCBSMono GetDetGIBSCBSMono(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBSMono == null)
                return null;

            if (_configurationXml.UtilizaNT2025_002_v1_20)
            {
                return new gIBSCBSMono
                {

                    gMonoPadrao = GetDetGIBSCBSMonoPadrao(item),
                    gMonoReten = GetDetGIBSCBSMonoReten(item),
                    gMonoRet = GetDetGIBSCBSMonoRet(item),
                    gMonoDif = GetDetGIBSCBSMonoDif(item),
                    vTotIBSMonoItem = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.vTotIBSMonoItem, 2),
                    vTotCBSMonoItem = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.vTotCBSMonoItem, 2),
                };
            }
            else
            {
                // The flat layout reaches each subgroup through ?., so a missing subgroup passes
                // null for all of its fields to FormataValor instead of throwing. The two item
                // totals are read directly in both layouts.
                return new gIBSCBSMono
                {
                    qBCMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao?.qBCMono, 4),
                    adRemIBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao?.AdRemIBS, 4),
                    adRemCBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao?.AdRemCBS, 4),
                    vIBSMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao?.vIBSMono, 2),
                    vCBSMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao?.vCBSMono, 2),
                    qBCMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten?.qBCMonoReten, 4),
                    adRemIBSReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten?.AdRemIBSReten, 4),
                    vIBSMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten?.vIBSMonoReten, 2),
                    adRemCBSReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten?.AdRemCBSReten, 4),
                    vCBSMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten?.vCBSMonoReten, 2),
                    qBCMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet?.QBCMonoRet, 4),
                    adRemIBSRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet?.AdRemIBSRet, 4),
                    vIBSMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet?.vIBSMonoRet, 2),
                    adRemCBSRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet?.AdRemCBSRet, 4),
                    vCBSMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet?.vCBSMonoRet, 2),
                    pDifIBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif?.pDifIBS, 4),
                    vIBSMonoDif = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif?.vIBSMonoDif, 2),
                    pDifCBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif?.PDifCBS, 4),
                    vCBSMonoDif = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif?.vCBSMonoDif, 2),
                    vTotIBSMonoItem = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.vTotIBSMonoItem, 2),
                    vTotCBSMonoItem = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.vTotCBSMonoItem, 2),
                };
            }

        }


        /// <summary>
        /// Like the other mono subgroup builders, this dereferences item.IBSCBS.GIBSCBSMono
        /// directly. GetDetGIBSCBSMono has already checked that value for null before calling it.
        /// </summary>
        private gMonoDif GetDetGIBSCBSMonoDif(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBSMono.gMonoDif == null)
                return null;

            return new gMonoDif
            {
                pDifIBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif.pDifIBS, 4),
                vIBSMonoDif = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif.vIBSMonoDif, 2),
                pDifCBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif.PDifCBS, 4),
                vCBSMonoDif = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoDif.vCBSMonoDif, 2)
            };
        }

        /// <summary>
        /// The qBCMono and adRem fields take 4 and the vIBSMono and vCBSMono fields take 2,
        /// matching how the flat layout formats the same values.
        /// </summary>
        private gMonoPadrao GetDetGIBSCBSMonoPadrao(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBSMono.gMonoPadrao == null)
                return null;

            return new gMonoPadrao
            {
                qBCMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao.qBCMono, 4),
                adRemIBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao.AdRemIBS, 4),
                adRemCBS = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao.AdRemCBS, 4),
                vIBSMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao.vIBSMono, 2),
                vCBSMono = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoPadrao.vCBSMono, 2)
            };
        }

        /// <summary>
        /// Uses the same 4-for-qBC-and-adRem, 2-for-value pattern as the standard subgroup, reading
        /// the gMonoRet source.
        /// </summary>
        private gMonoRet GetDetGIBSCBSMonoRet(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBSMono.gMonoRet == null)
                return null;

            return new gMonoRet
            {
                qBCMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet.QBCMonoRet, 4),
                adRemIBSRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet.AdRemIBSRet, 4),
                vIBSMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet.vIBSMonoRet, 2),
                adRemCBSRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet.AdRemCBSRet, 4),
                vCBSMonoRet = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoRet.vCBSMonoRet, 2)
            };
        }

        /// <summary>
        /// Uses the same pattern again for the gMonoReten source. It returns null when that source
        /// is missing, so under the 1.20 layout this subgroup stays empty.
        /// </summary>
        private gMonoReten GetDetGIBSCBSMonoReten(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBSMono.gMonoReten == null)
                return null;

            return new gMonoReten
            {
                qBCMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten.qBCMonoReten, 4),
                adRemIBSReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten.AdRemIBSReten, 4),
                vIBSMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten.vIBSMonoReten, 2),
                adRemCBSReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten.AdRemCBSReten, 4),
                vCBSMonoReten = _transform.FormataValor(item.IBSCBS.GIBSCBSMono.gMonoReten.vCBSMonoReten, 2)
            };
        }

        /// <summary>
        /// Follows the same rules as GetDetGCBSCredPres but produces the IBS model type. Both
        /// credit builders take the source group as a parameter instead of reading it from the
        /// item.
        /// </summary>
        private gIBSCredPres GetDetGIBSCredPres(GrupoCredPres grupoCredPres, bool mountTag)
        {
            if (grupoCredPres == null)
                return null;

            if (!mountTag)
                return null;

            return new gIBSCredPres
            {
                cCredPres = grupoCredPres.cCredPres?.PadLeft(2, '0'),
                pCredPres = _transform.FormataValor(grupoCredPres.pCredPres, 4),
                vCredPres = _transform.FormataValor(grupoCredPres.vCredPres, 2),
                vCredPresCondSus = _transform.FormataValor(grupoCredPres.vCredPresCondSus, 2)
            };
        }
        /// <summary>
        /// Depends on GIBSCBS being non-null, which GetDetGIBSCBS has already checked. The rate
        /// takes 4, the value takes 2, and the shared subgroups are built as for the UF and CBS
        /// groups.
        /// </summary>
        private gIBSMun GetDetGIBSMun(IItemNFCe item)
        {
            var grupoIBSMun = item.IBSCBS.GIBSCBS.GIBSMun;

            if (grupoIBSMun == null)
                return null;

            return new gIBSMun
            {
                pIBSMun = _transform.FormataValor(grupoIBSMun.PIBSMun, 4),
                gDif = GetDetgDif(grupoIBSMun.GDif),
                gDevTrib = GetDetgDevTrib(grupoIBSMun.GDevTrib),
                gRed = GetDetgRed(grupoIBSMun.GRed),
                vIBSMun = _transform.FormataValor(grupoIBSMun.vIBSMun, 2)
            };
        }
        /// <summary>
        /// Has the same shape as the municipal and CBS builders: rate with 4, value with 2, and the
        /// shared gDif, gDevTrib and gRed subgroups.
        /// </summary>
        private gIBSUF GetDetGIBSUF(IItemNFCe item)
        {
            var grupoIBSUF = item.IBSCBS.GIBSCBS.GIBSUF;

            if (grupoIBSUF == null)
                return null;

            return new gIBSUF
            {
                PIBSUF = _transform.FormataValor(grupoIBSUF.PIBSUF, 4),
                gDif = GetDetgDif(grupoIBSUF.GDif),
                gDevTrib = GetDetgDevTrib(grupoIBSUF.GDevTrib),
                gRed = GetDetgRed(grupoIBSUF.GRed),
                vIBSUF = _transform.FormataValor(grupoIBSUF.vIBSUF, 2)
            };
        }
        /// <summary>
        /// Like GetDetgCompraGov, this reads the document-level _payload; refNFe is copied as it
        /// is, without formatting.
        /// </summary>
        private gPagAntecipado GetDetgPagAntecipado()
        {
            if (_payload.gPagAntecipado == null)
                return null;

            return new gPagAntecipado
            {
                refNFe = _payload.gPagAntecipado.refNFe
            };
        }
        /// <summary>
        /// Used by the UF, municipal and CBS groups; both reduction fields are passed with 4 as the
        /// FormataValor argument.
        /// </summary>
        private gRed GetDetgRed(GrupoCamposReducaoAliquota grupoRed)
        {
            if (grupoRed == null)
                return null;

            return new gRed
            {
                pRedAliq = _transform.FormataValor(grupoRed.pRedAliq, 4),
                pAliqEfet = _transform.FormataValor(grupoRed.pAliqEfet, 4)
            };
        }

        /// <summary>
        /// GetDetIbsCbs reaches this only when neither GIBSCBS nor GIBSCBSMono was built. vIBS and
        /// vCBS are passed with 2.
        /// </summary>
        private gTransfCred GetDetgTransfCred(IItemNFCe item)
        {
            if (item.IBSCBS.gTransfCred == null)
                return null;

            return new gTransfCred
            {
                vIBS = _transform.FormataValor(item.IBSCBS.gTransfCred.vIBS, 2),
                vCBS = _transform.FormataValor(item.IBSCBS.gTransfCred.vCBS, 2)
            };
        }

        /// <summary>
        /// Relies on GIBSCBS being non-null. The pAliq fields take 4 and the vTrib fields take 2 as
        /// the FormataValor argument.
        /// </summary>
        private gTribCompraGov GetDetgTribCompraGov(IItemNFCe item)
        {
            if (item.IBSCBS.GIBSCBS.gTribCompraGov == null)
                return null;

            return new gTribCompraGov
            {
                pAliqIBSUF = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.pAliqIBSUF, 4),
                vTribIBSUF = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.vTribIBSUF, 2),
                pAliqIBSMun = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.pAliqIBSMun, 4),
                vTribIBSMun = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.vTribIBSMun, 2),
                pAliqCBS = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.pAliqCBS, 4),
                vTribCBS = _transform.FormataValor(item.IBSCBS.GIBSCBS.gTribCompraGov.vTribCBS, 2)
            };
        }
        /// <summary>
        /// CSTReg and cClassTribReg are copied unformatted; unlike Cst in GetDetIbsCbs, CSTReg is
        /// not padded. The three rate fields take 4 and the three value fields take 2.
        /// </summary>
        private gTribRegular GetDetGTribRegular(IItemNFCe item)
        {
            var grupoTribRegular = item.IBSCBS.GIBSCBS.GTribRegular;

            if (grupoTribRegular == null)
                return null;

            return new gTribRegular
            {
                CSTReg = grupoTribRegular.CSTReg,
                cClassTribReg = grupoTribRegular.cClassTribReg,
                pAliqEfetRegIBSUF = _transform.FormataValor(grupoTribRegular.pAliqEfetRegIBSUF, 4),
                vTribRegIBSUF = _transform.FormataValor(grupoTribRegular.vTribRegIBSUF, 2),
                pAliqEfetRegIBSMun = _transform.FormataValor(grupoTribRegular.pAliqEfetRegIBSMun, 4),
                vTribRegIBSMun = _transform.FormataValor(grupoTribRegular.vTribRegIBSMun, 2),
                pAliqEfetRegCBS = _transform.FormataValor(grupoTribRegular.pAliqEfetRegCBS, 4),
                vTribRegCBS = _transform.FormataValor(grupoTribRegular.vTribRegCBS, 2)
            };
        }
        /// <summary>
        /// The two gates return null before any of the item's tax data is touched, so callers get
        /// null both when the feature is off and when the item has no IBSCBS group.
        /// </summary>
        private XElement GetDetIbsCbs(IItemNFCe item)
        {

            if (!_configurationXml.UtilizaNT2025_002)
                return null;

            if (item.IBSCBS == null)
                return null;


            // Under the 1.30 setting the whole build is handed to GetDetIbsCbsV1_30, and nothing
            // below runs.
            if (_configurationXml.UtilizaNT2025_002_v1_30)
                return GetDetIbsCbsV1_30(item);

            #region Versões Inferiores a 1.30

            // Cst is left-padded to three characters, so "1" becomes "001" and "010" stays as it
            // is; a null Cst stays null.
            var model = new IBSCBS
            {
                Cst = item.IBSCBS.Cst?.PadLeft(3, '0'),
                cClassTrib = item.IBSCBS.cClassTrib,
                GIBSCBS = GetDetGIBSCBS(item)
            };

            // The three groups are tried in order, each only when the earlier ones are null, so at
            // most one of GIBSCBS, GIBSCBSMono and gTransfCred is set. For example, when the
            // GIBSCBS source is null and the GIBSCBSMono source is present, the mono group is
            // built and gTransfCred is skipped.
            if (model.GIBSCBS == null)
                model.GIBSCBSMono = GetDetGIBSCBSMono(item);

            if (model.GIBSCBS == null && model.GIBSCBSMono == null)
                model.gTransfCred = GetDetgTransfCred(item);

            // gCredPresIBSZFM is built by GetgCredPresIBSZFM from the item's group of the same
            // name.
            if (!_configurationXml.UtilizaNT2025_002_v1_30)
            {
                model.gCredPresIBSZFM = GetgCredPresIBSZFM(item.IBSCBS.gCredPresIBSZFM);
            }

            // _transform.SerializeEntity turns the finished model into an XElement, the same way
            // GetDetDFeReferenciado does.
            return _transform.SerializeEntity(model);

            #endregion

        }
    }
}
