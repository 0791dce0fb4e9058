/*
 * Links a contingency NFC-e XML (tpEmis 9) to a pending incomplete-process record of the same
 * emitter. That record's sent XML must be a normal emission (tpEmis 1) with the same totals, items
 * and recipient. The match gets the contingency's series and number and the Ok status. The
 * constructor parses the contingency XML once, and every check reuses it through _xmlContingencia.
 * The public method first rejects non-contingency XML and series/number pairs already recorded on
 * some record. It then tries the record numbered just before the contingency, and falls back to
 * any unlinked record with a lower number.
 */
using Client.VALNENEX.Model;
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using System.Xml.Linq;

namespace Client.Infrastructure.Services
{
    public class CancelamentoPorSubstituicao
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly XDocument _xmlContingencia;
        public CancelamentoPorSubstituicao(IUnitOfWork unitOfWork, string xmlContingencia)
        {
            _unitOfWork = unitOfWork;
            _xmlContingencia = XDocumentHelper.Parse(xmlContingencia);
        }
        /// <summary>
        /// Normalises series and number by parsing and re-printing them, so leading zeros drop:
        /// serie "001" becomes "1" and nNF "000124" becomes "124". Non-numeric values make
        /// int.Parse or long.Parse throw.
        /// </summary>
        private static InformacoesNfceCancelamentoSubs? GetConteudoParaCancelamentoDoXml(XDocument xml)
        {
            if (xml is null)
            {
                return null;
            }
            return new InformacoesNfceCancelamentoSubs
            {
                SerieSubs = int.Parse(xml.GetFirstElementByName("serie").Value).ToString(),
                NumeroNotaSubs = long.Parse(xml.GetFirstElementByName("nNF").Value).ToString()
            };
        }
        /// <summary>
        /// Every comparison is on raw element text, so "10.00" and "10.0" count as different
        /// totals. The first mismatch returns false.
        /// </summary>
        private static bool ValidaSeXmlEhValidoParaOCancelamentoPorSubstituicao(XDocument xmlM0020, XDocument xmlContingencia)
        {
            #region Validar se o XML da nf original e da contingêcia da nfce a ser cancelada por substituição são válidos.

            var tpEmisParaNotaOriginal = xmlM0020.GetFirstElementByName("tpEmis").Value;
            if (tpEmisParaNotaOriginal != "1")
            {
                return false;
            }

            var tpEmisParaContingenciaNfce = xmlContingencia.GetFirstElementByName("tpEmis").Value;
            if (tpEmisParaContingenciaNfce != "9")
            {
                return false;
            }

            var icmsTotNotaOriginal = xmlM0020.GetFirstElementByName("ICMSTot");
            var icmsTotContingenciaNfce = xmlContingencia.GetFirstElementByName("ICMSTot");

            // vNF and vICMS are read only inside each ICMSTot block, not from anywhere else in the
            // document.
            var vNFParaNotaOriginal = icmsTotNotaOriginal.GetFirstElementByName("vNF").Value;
            var vNFParaContingenciaNfce = icmsTotContingenciaNfce.GetFirstElementByName("vNF").Value;
            if (vNFParaNotaOriginal != vNFParaContingenciaNfce)
            {
                return false;
            }

            var vICMSParaNotaOriginal = icmsTotNotaOriginal.GetFirstElementByName("vICMS").Value;
            var vICMSParaContingenciaNfce = icmsTotContingenciaNfce.GetFirstElementByName("vICMS").Value;
            if (vICMSParaNotaOriginal != vICMSParaContingenciaNfce)
            {
                return false;
            }

            var dets = xmlM0020.GetListElementByName("det");
            var detsContingencia = xmlContingencia.GetListElementByName("det");
            if (dets.Count != detsContingencia.Count)
            {
                return false;
            }

            // Items are compared pairwise by position, so the same items in a different order fail
            // the match.
            for (var i = 0; i < dets.Count; i++)
            {
                if (!XNode.DeepEquals(dets[i], detsContingencia[i]))
                {
                    return false;
                }
            }

            // Value joins all text under dest; when both documents lack dest, null equals null and
            // the check passes.
            var destNotaOriginal = xmlM0020.GetFirstElementByName("dest")?.Value;
            var destContingenciaNfce = xmlContingencia.GetFirstElementByName("dest")?.Value;
            if (destNotaOriginal != destContingenciaNfce)
            {
                return false;
            }

            #endregion

            return true;
        }
        /// <summary>
        /// Candidates are unlinked records (serieSubs and numeroNotaSubs null) of the given
        /// emitter. With buscarNotaAnterior, only the same series and the number one below count.
        /// Example: contingency nNF "124" allows only numeroNota "123". Without it, any series
        /// qualifies. Either way, numbers above the limit are cut off by the loop.
        /// </summary>
        private async Task<bool> AtualizaNotaProcessoIncompletoComInformacoesDaSubstituicaoEspecificaAsync(int idEmit, InformacoesNfceCancelamentoSubs informacoesNfceCancelamentoSubs, bool buscarNotaAnterior)
        {
            var query = _unitOfWork.NotaProcessoIncompletoRepository.GetQuery().Where(x => x.serieSubs == null && x.numeroNotaSubs == null && x.id_emit == idEmit);
            if (buscarNotaAnterior)
            {
                var numeroNotaAnterior = (long.Parse(informacoesNfceCancelamentoSubs.NumeroNotaSubs) - 1).ToString();
                query = query.Where(x => x.serie == informacoesNfceCancelamentoSubs.SerieSubs && x.numeroNota == numeroNotaAnterior);
            }
            // Ordered by number so the loop can stop at the first number past the limit; numeroNota
            // is a string, so it is parsed for the order.
            var notasProcessoIncompleto = query.ToList().OrderBy(x => long.Parse(x.numeroNota)).ToList();
            // The limit is one below the contingency's number, so only earlier notes can be
            // replaced; for nNF 124 it is 123.
            var numeroNotaAnteriorAoFim = long.Parse(informacoesNfceCancelamentoSubs.NumeroNotaSubs) - 1;
            foreach (var notaProcessoIncompleto in notasProcessoIncompleto)
            {
                if (long.Parse(notaProcessoIncompleto.numeroNota) > numeroNotaAnteriorAoFim)
                {
                    break;
                }
                // Records without a stored sent XML cannot be compared and are skipped.
                if (!string.IsNullOrEmpty(notaProcessoIncompleto.xmlEnviado))
                {
                    // The stored XML is decoded with DecodeToZIP before parsing, then checked
                    // against the contingency XML.
                    var xmlNotaProcessoIncompleto = XDocumentHelper.Parse(notaProcessoIncompleto.xmlEnviado.DecodeToZIP());
                    if (ValidaSeXmlEhValidoParaOCancelamentoPorSubstituicao(xmlNotaProcessoIncompleto))
                    {
                        #region Atualizar Nota Processo Incompleto

                        notaProcessoIncompleto.serieSubs = informacoesNfceCancelamentoSubs.SerieSubs;
                        notaProcessoIncompleto.numeroNotaSubs = informacoesNfceCancelamentoSubs.NumeroNotaSubs;
                        notaProcessoIncompleto.lx_status_nota = StatusNotaProcessoIncompleto.Ok.GetHashCode();

                        await _unitOfWork.NotaProcessoIncompletoRepository.AtualizarNotaProcessoIncompletoAsync(notaProcessoIncompleto);

                        #endregion

                        // Stops at the first match, so at most one record is updated per call.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Searches across all emitters for a record already carrying this series and number; a
        /// null input returns false.
        /// </summary>
        private bool ValidaSeNotaProcessoIncompletoJaFoiAtualizada(InformacoesNfceCancelamentoSubs? informacoesNfceCancelamentoSubs)
        {
            if (informacoesNfceCancelamentoSubs == null)
            {
                return false;
            }
            var existeNotaComInformacao = (from notaProcessoIncompleto in _unitOfWork.NotaProcessoIncompletoRepository.GetQuery().Where(x => x.serieSubs == informacoesNfceCancelamentoSubs.SerieSubs && x.numeroNotaSubs == informacoesNfceCancelamentoSubs.NumeroNotaSubs)
                                           select notaProcessoIncompleto.id_nota).Count();

            if (existeNotaComInformacao > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads tpEmis from the contingency XML; only "9" counts as contingency.
        /// </summary>
        private bool ValidaSeXmlEhDeContingencia()
        {
            return _xmlContingencia.GetFirstElementByName("tpEmis").Value == "9";
        }
        /// <summary>
        /// Overload that compares a candidate with the stored contingency XML and returns false
        /// when none was parsed.
        /// </summary>
        private bool ValidaSeXmlEhValidoParaOCancelamentoPorSubstituicao(XDocument xmlM0020)
        {
            if (_xmlContingencia is null)
            {
                return false;
            }
            return ValidaSeXmlEhValidoParaOCancelamentoPorSubstituicao(xmlM0020, _xmlContingencia);
        }
        /// <summary>
        /// Returns true only when one record was updated. It returns false for non-contingency XML,
        /// already-linked numbers or no matching candidate.
        /// </summary>
        public async Task<bool> AtualizaNotaProcessoIncompletoComInformacoesDaSubstituicaoAsync(int idEmit)
        {
            if (!ValidaSeXmlEhDeContingencia())
            {
                return false;
            }
            var informacoesNfceCancelamentoSubs = GetConteudoParaCancelamentoDoXml(_xmlContingencia);

            if (ValidaSeNotaProcessoIncompletoJaFoiAtualizada(informacoesNfceCancelamentoSubs))
            {
                return false;
            }

            // The narrow search for the immediately preceding number runs first; the wider search
            // over all lower numbers runs only when that fails.
            var atualizarNotaProcessoIncompletoComInformacoesDaSubstituicao = await AtualizaNotaProcessoIncompletoComInformacoesDaSubstituicaoEspecificaAsync(idEmit, informacoesNfceCancelamentoSubs!, true);
            if (!atualizarNotaProcessoIncompletoComInformacoesDaSubstituicao)
            {
                atualizarNotaProcessoIncompletoComInformacoesDaSubstituicao = await AtualizaNotaProcessoIncompletoComInformacoesDaSubstituicaoEspecificaAsync(idEmit, informacoesNfceCancelamentoSubs!, false);
            }
            return atualizarNotaProcessoIncompletoComInformacoesDaSubstituicao;
        }
    }
}
