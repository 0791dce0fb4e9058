/*
 * Builds request XML for the NFCE component of the fiscal integrator, exchanges it through files,
 * and runs two background jobs over the local database. Each public operation serializes an
 * IntegradorFiscal payload whose method name depends on the homologation flag, then passes it to
 * EnviaParaIntegrador. EnviaParaIntegrador writes the request, reads the reply and removes the
 * files. CorrecaoCancelamentosAsync turns pending cancellations into stored authorization and
 * event XML marked with sync status 1. GuardaNFCeIntegradorAsync later posts those records to the
 * web API and marks them with status 2 on success.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.External;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Models.IntegradorFiscal;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using DanfeGenerator.Interfaces;
using Microsoft.EntityFrameworkCore;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Client.Infrastructure.Services
{
    public class NFCeIntegrador : AbstractIntegradorFiscal, INFCeIntegrador
    {
        /// <summary>
        /// Component name set in all four payloads built here.
        /// </summary>
        private const string _COMPONENTE = "NFCE";
        /// <summary>
        /// Each operation has a production method name and a homologation name with an H prefix,
        /// and the GetMetodo helpers below choose between them.
        /// </summary>
        private const string _METODO_AUTORIZA_NFC = "NfeAutorizacaoLote12";
        private const string _METODO_AUTORIZA_NFC_HML = "HNfeAutorizacaoLote12";
        private const string _METODO_CANCELA_NFC = "RecepcaoEvento";
        private const string _METODO_CANCELA_NFC_HML = "HRecepcaoEvento";
        private const string _METODO_CONSULTA_NFC = "NfeConsulta2Soap12";
        private const string _METODO_CONSULTA_NFC_HML = "HNfeConsulta2Soap12";
        private const string _METODO_INUTILIZA_NFC = "NfeInutilizacao2Soap12";
        private const string _METODO_INUTILIZA_NFC_HML = "HNfeInutilizacao2Soap12";

        /// <summary>
        /// Passed to each NFCe instance that CorrecaoCancelamentosAsync creates for status queries.
        /// </summary>
        private readonly string _ipAdress;

        public NFCeIntegrador(IUnitOfWork unitOfWork, Configuracoes configuracoes, string? ipAdress, ILoggerAdapter loggerDelegate) : base(configuracoes: configuracoes, unitOfWork: unitOfWork, loggerDelegate: loggerDelegate)
        {
            _ipAdress = ipAdress;
            // Assigns the inherited _logger field, which all logging in this class goes through.
            _logger = loggerDelegate;
        }

        /// <summary>
        /// Uses the session number as the payload identifier and builds no Construtor. Dados is
        /// decoded from Base64 before it is embedded, and ValorNFCe is always the string "0". The
        /// result is the serialized XML text.
        /// </summary>
        private static string GeraXMLInutilizacao(InutilizaNFCeIntegrador inutilizaNFCeIntegrador)
        {
            var payloadIntegrador = new IntegradorFiscal
            {
                Identificador = { Valor = inutilizaNFCeIntegrador.NumeroSessao },
                Componente =
                {
                    Nome = _COMPONENTE,
                    Metodo =
                    {
                        Nome = GetMetodoInutilizacao(inutilizaNFCeIntegrador.IndicaHomologacao),
                        Parametros =
                        {
                            Parametros =
                            {
                                new(){ Nome = "numeroSessao", Valor = inutilizaNFCeIntegrador.NumeroSessao },
                                new(){ Nome = "versaoDados", Valor = inutilizaNFCeIntegrador.versaoDados },
                                new(){ Nome = "cUF", Valor = inutilizaNFCeIntegrador.UF },
                                new(){ Nome = "dados", Valor = inutilizaNFCeIntegrador.Dados.ToBase64Decode() },
                                new(){ Nome = "NumeroNFCe", Valor = inutilizaNFCeIntegrador.NumeroNFCe },
                                new(){ Nome = "ValorNFCe", Valor = "0" }
                            }
                        }
                    }
                }
            };

            return UtilCommon.ObjectToStringXML(payloadIntegrador);
        }
        #region XMLs
        /// <summary>
        /// false gives the production name and true the homologation one, so true gives
        /// HNfeAutorizacaoLote12. The other three helpers follow the same rule.
        /// </summary>
        private static string GetMetodoAutoriza(bool indicaHomologacao)
        {
            return !indicaHomologacao ? _METODO_AUTORIZA_NFC : _METODO_AUTORIZA_NFC_HML;
        }
        private static string GetMetodoCancela(bool indicaHomologacao)
        {
            return !indicaHomologacao ? _METODO_CANCELA_NFC : _METODO_CANCELA_NFC_HML;
        }

        private static string GetMetodoConsulta(bool indicaHomologacao)
        {
            return !indicaHomologacao ? _METODO_CONSULTA_NFC : _METODO_CONSULTA_NFC_HML;
        }

        private static string GetMetodoInutilizacao(bool indicaHomologacao)
        {
            return !indicaHomologacao ? _METODO_INUTILIZA_NFC : _METODO_INUTILIZA_NFC_HML;
        }

        /// <summary>
        /// Writes the request file under identificador, reads the reply under the same identifier
        /// and parses it into a RetornoIntegrador, then removes the reply file. An empty reply, or
        /// one containing an &lt;InnerException&gt; element, takes the failure path. That path
        /// logs, removes the request file, and then either throws or returns an "EE" reply,
        /// depending on the method and on what was read.
        /// </summary>
        private RetornoIntegrador EnviaParaIntegrador(string identificador, string xml, DateTime dtInicio, string sMetodo)
        {
            // The write must come before the read, because LerArquivo looks for the reply keyed by
            // the identifier just written.
            GravaArquivo(identificador, xml);
            string XMLRetornoIntegrador = LerArquivo(identificador);
            if (string.IsNullOrWhiteSpace(XMLRetornoIntegrador) || XMLRetornoIntegrador.Contains("<InnerException>"))
            {
                // Only the log text differs here: a formatting-error message when the reply has
                // content, and the communication-failure message when it is empty.
                if (!string.IsNullOrWhiteSpace(XMLRetornoIntegrador) && XMLRetornoIntegrador.Contains("<InnerException>"))
                {
                    _logger.LogAsInformation($"{dtInicio.TempoRetornoProcessamento()}Xml retornou com erro de formatação! Veja o log do client para visualizar o xml.", nameof(EnviaParaIntegrador));
                }
                else
                {
                    _logger.LogAsInformation($"{dtInicio.TempoRetornoProcessamento()}{FALHA_COMUNICACAO_INTEGRADOR}", nameof(EnviaParaIntegrador));
                }
                // The request file is removed on every failure path. For any sMetodo other than
                // "Consulta", a removal that fails ends in an exception rather than an error
                // reply.
                bool bExcluiu = ExcluirArquivo(IntegradorInput, identificador);
                if (sMetodo != "Consulta" && !bExcluiu)
                {
                    throw new Exception("O Integrador não gerou uma resposta para a requisição.");
                }
                // A formatting error is always thrown once the request file has been removed,
                // whatever the method.
                if (!string.IsNullOrWhiteSpace(XMLRetornoIntegrador) && XMLRetornoIntegrador.Contains("<InnerException>"))
                {
                    throw new Exception("Xml retornou com erro de formatação! Veja o log do client para visualizar o xml.");
                }

                // An empty reply whose request file was removed, or any empty reply for
                // "Consulta", returns code "EE" with the text for
                // MSG_IntegradorNaoRetornouRequisicao instead of throwing.
                var retorno = msgErros.RetornaErro(CodigosErro.MSG_IntegradorNaoRetornouRequisicao, "");
                return new RetornoIntegrador()
                {
                    CodigoResposta = "EE",
                    ValorReposta = retorno.xMotivo
                };
            }

            var retornoIntegrador = GeraRetornoIntegrador(XMLRetornoIntegrador);

            // The reply file is removed only after parsing, so if GeraRetornoIntegrador throws,
            // the file stays in place.
            ExcluirArquivo(IntegradorOutput, identificador);

            return retornoIntegrador;
        }

        /// <summary>
        /// Unlike the inutilização payload, this one carries a Construtor built from
        /// ChaveAcessoValidador and adds the generation time and the value of the note.
        /// </summary>
        private string GeraXMLAutorizacao(AutorizaNFCeIntegrador autorizaNFCeIntegrador)
        {
            // DataHoraNFCeGerado is sent as fourteen yyyyMMddHHmmss digits. Any comma in ValorNFCe
            // is replaced by a point, so a value printed as 12,50 under a comma culture is sent as
            // 12.50.
            var payloadIntegrador = new IntegradorFiscal
            {
                Identificador = { Valor = autorizaNFCeIntegrador.Identificador },
                Componente =
                {
                    Nome = _COMPONENTE,
                    Metodo =
                    {
                        Nome = GetMetodoAutoriza(autorizaNFCeIntegrador.IndicaHomologacao),
                        Construtor = CriaConstrutorIntegrador(autorizaNFCeIntegrador.ChaveAcessoValidador),
                        Parametros =
                        {
                            Parametros =
                            {
                                new(){ Nome = "numeroSessao", Valor = autorizaNFCeIntegrador.NumeroSessao },
                                new(){ Nome = "versaoDados", Valor = autorizaNFCeIntegrador.VersaoDados },
                                new(){ Nome = "cUF", Valor = autorizaNFCeIntegrador.UF },
                                new(){ Nome = "dados", Valor = autorizaNFCeIntegrador.Dados.ToBase64Decode() },
                                new(){ Nome = "NumeroNFCe", Valor = autorizaNFCeIntegrador.NumeroNFCe },
                                new(){ Nome = "DataHoraNFCeGerado", Valor = autorizaNFCeIntegrador.DataHoraNFCeGerado.ToString("yyyyMMddHHmmss") },
                                new(){ Nome = "ValorNFCe", Valor = autorizaNFCeIntegrador.ValorNFCe.ToString().Replace(",", ".") }
                            }
                        }
                    }
                }
            };

            string xml = UtilCommon.ObjectToStringXML(payloadIntegrador);

            return xml;
        }
        /// <summary>
        /// Sends only the session number, cUF and the Base64-decoded Dados, without the version,
        /// number or value parameters.
        /// </summary>
        private string GeraXMLCancelamento(CancelaNFCeIntegrador cancelaNFCeIntegrador)
        {
            var payloadIntegrador = new IntegradorFiscal
            {
                Identificador = { Valor = cancelaNFCeIntegrador.Identificador },
                Componente =
                {
                    Nome = _COMPONENTE,
                    Metodo =
                    {
                        Nome = GetMetodoCancela(cancelaNFCeIntegrador.IndicaHomologacao),
                        Construtor = CriaConstrutorIntegrador(cancelaNFCeIntegrador.ChaveAcessoValidador),
                        Parametros =
                        {
                            Parametros =
                            {
                                new(){ Nome = "numeroSessao", Valor = cancelaNFCeIntegrador.NumeroSessao },
                                new(){ Nome = "cUF", Valor = cancelaNFCeIntegrador.UF },
                                new(){ Nome = "dados", Valor = cancelaNFCeIntegrador.Dados.ToBase64Decode() }
                            }
                        }
                    }
                }
            };

            string xml = UtilCommon.ObjectToStringXML(payloadIntegrador);

            return xml;
        }
        /// <summary>
        /// Uses the same parameter set as the cancellation payload; only the method name differs.
        /// </summary>
        private string GeraXMLConsulta(ConsultaNFCeIntegrador consultaNFCeIntegrador)
        {
            var payloadIntegrador = new IntegradorFiscal
            {
                Identificador = { Valor = consultaNFCeIntegrador.Identificador },
                Componente =
                {
                    Nome = _COMPONENTE,
                    Metodo =
                    {
                        Nome = GetMetodoConsulta(consultaNFCeIntegrador.IndicaHomologacao),
                        Construtor = CriaConstrutorIntegrador(consultaNFCeIntegrador.ChaveAcessoValidador),
                        Parametros =
                        {
                            Parametros =
                            {
                                new(){ Nome = "numeroSessao", Valor = consultaNFCeIntegrador.NumeroSessao },
                                new(){ Nome = "cUF", Valor = consultaNFCeIntegrador.UF },
                                new(){ Nome = "dados", Valor = consultaNFCeIntegrador.Dados.ToBase64Decode() }
                            }
                        }
                    }
                }
            };

            return UtilCommon.ObjectToStringXML(payloadIntegrador);
        }
        #endregion
        /// <summary>
        /// Assigns a new identifier to the request object in place before building the XML, because
        /// both the payload and the file exchange use it.
        /// </summary>
        public RetornoIntegrador Autoriza(AutorizaNFCeIntegrador autorizaNFCeIntegrador)
        {
            DateTime dtInicio = DateTime.Now;

            autorizaNFCeIntegrador.Identificador = GetIdentificador();

            string sXML = GeraXMLAutorizacao(autorizaNFCeIntegrador);

            var retornoIntegrador = EnviaParaIntegrador(autorizaNFCeIntegrador.Identificador, sXML, dtInicio, "Autoriza");

            return retornoIntegrador;
        }

        /// <summary>
        /// Follows the same sequence as Autoriza: new identifier first, then the cancellation XML
        /// and the file exchange.
        /// </summary>
        public RetornoIntegrador Cancelar(CancelaNFCeIntegrador cancelaNFCeIntegrador)
        {
            DateTime dtInicio = DateTime.Now;

            cancelaNFCeIntegrador.Identificador = GetIdentificador();

            string sXML = GeraXMLCancelamento(cancelaNFCeIntegrador);

            var retornoIntegrador = EnviaParaIntegrador(cancelaNFCeIntegrador.Identificador, sXML, dtInicio, "Cancelar");

            return retornoIntegrador;
        }

        public RetornoIntegrador Consulta(ConsultaNFCeIntegrador consultaNFCeIntegrador)
        {
            DateTime dtInicio = DateTime.Now;

            consultaNFCeIntegrador.Identificador = GetIdentificador();

            string sXML = GeraXMLConsulta(consultaNFCeIntegrador);

            // Passing "Consulta" makes EnviaParaIntegrador return an "EE" reply rather than throw
            // when the request file cannot be removed.
            var retornoIntegrador = EnviaParaIntegrador(consultaNFCeIntegrador.Identificador, sXML, dtInicio, "Consulta");

            return retornoIntegrador;
        }

        /// <summary>
        /// Works through lots whose cancellation is pending. It clears the flag where there is
        /// nothing to do. Otherwise it builds the authorization and cancellation-event XML and
        /// stores them in RetornoAutorizacoes with sync status 1, so GuardaNFCeIntegradorAsync can
        /// send them. Lots that are skipped without clearing the flag are tried again on a later
        /// run. The method returns false if Executar_Servicos stops it, and otherwise whether any
        /// pending lot was found.
        /// </summary>
        public async Task<bool> CorrecaoCancelamentosAsync()
        {
            UtilCommon utilRetorno = new(_unitOfWork, _logger);
            bool bHouveProcessamento = false;

            DateTime dtInicio = DateTime.Now;
            _logger.LogAsDebug($"Início da execução de Correção de Cancelamentos.", nameof(CorrecaoCancelamentosAsync));

            // Takes only one lot per run when ValidaPastaBDCorrompido reports true, and otherwise
            // up to 100.
            int iQTDE = utilRetorno.ValidaPastaBDCorrompido() ? 1 : 100;
            var listaCanceladas = await _unitOfWork
                    .LoteRepository.GetLote().Where(f => f.CancelamentoPendente)
                    .Take(iQTDE).ToListAsync();

            if (listaCanceladas.Count != 0)
            {
                // Set as soon as any pending lot is found, even if every one of them is skipped
                // below.
                bHouveProcessamento = true;
                foreach (var notaCancelada in listaCanceladas)
                {
                    // Ends the whole run with false when Executar_Servicos rejects the current
                    // time, and lots not yet reached stay pending.
                    if (!utilRetorno.Executar_Servicos(DateTime.Now)) { return false; }
                    try
                    {
                        _logger.LogAsInformation("Nota Cancelada", notaCancelada, metodo: nameof(CorrecaoCancelamentosAsync));
                        // A lot with no stored reply cannot be checked, so its pending flag is
                        // simply cleared.
                        if (string.IsNullOrEmpty(notaCancelada.xmlRetorno))
                        {
                            notaCancelada.CancelamentoPendente = false;
                            await _unitOfWork.LoteRepository.AtualizarLoteAsync(notaCancelada);
                            continue;
                        }
                        string sXml = "";
                        string XMLRetornoIntegrador = notaCancelada.xmlRetorno.DecodeToZIP();
                        // The last cStat in the decoded reply decides what happens next. A value
                        // other than 135 or 155, such as 100, clears the flag without further
                        // work.
                        string? sStatus = UtilTransformadores.GetConteudoTagToList(XMLRetornoIntegrador, "cStat").LastOrDefault();
                        if (string.IsNullOrEmpty(sStatus) || (sStatus != "135" && sStatus != "155"))
                        {
                            notaCancelada.CancelamentoPendente = false;
                            await _unitOfWork.LoteRepository.AtualizarLoteAsync(notaCancelada);
                            continue;
                        }

                        var notasParaGuarda = await _unitOfWork.RetornoAutorizacoesRepository
                                                .FirstOrDefaultAsync(o => o.id_nota == notaCancelada.id_nota);

                        bool bAjustarCancelada = false;
                        string xmlAutorizacao = "";
                        if (!string.IsNullOrEmpty(notasParaGuarda?.xml_enviado))
                        {
                            // A record requested within the last 60 minutes and not yet at sync
                            // status 2 is left for a later run, with its flag still set. For
                            // example, a record requested 30 minutes ago with status 1 is skipped.
                            if (notasParaGuarda.data_solicitacao >= DateTime.Now.AddMinutes(-60) && notasParaGuarda.StatusSincronizacaoMID != 2)
                            {
                                continue;
                            }

                            xmlAutorizacao = notasParaGuarda.xml_enviado.DecodeToZIP();
                            // If the stored authorization XML itself ends in cStat 135 or 155 and
                            // an event XML is already stored, the record counts as already
                            // adjusted, and only the flag is cleared.
                            sStatus = UtilTransformadores.GetConteudoTagToList(xmlAutorizacao, "cStat").LastOrDefault();
                            if (!string.IsNullOrEmpty(sStatus))
                            {
                                if (sStatus == "135" || sStatus == "155")
                                {
                                    if (!string.IsNullOrEmpty(notasParaGuarda.XmlEventoDistribuicao))
                                    {
                                        bAjustarCancelada = true;
                                    }
                                }
                            }
                        }

                        if (bAjustarCancelada)
                        {
                            notaCancelada.CancelamentoPendente = false;
                            await _unitOfWork.LoteRepository.AtualizarLoteAsync(notaCancelada);
                            continue;
                        }

                        // The CNPJ, number and series come from the chNFe in the decoded request.
                        // A value that does not parse throws, is logged by the catch below, and
                        // leaves the lot pending.
                        sXml = notaCancelada.xmlEnvio.DecodeToZIP();
                        string chNFe = UtilTransformadores.GetConteudoTag(sXml, "chNFe");

                        // A new NFCe is created and initialized for each lot that reaches this
                        // point. It is used only when no authorization XML is stored.
                        NFCe _nfce = new(_unitOfWork, _ipAdress, _logger);
                        await _nfce.InitAsync();

                        string cnpj = UtilCommon.GetCNPJByChave(chNFe);
                        long nfnumero = long.Parse(UtilCommon.GetnfNumeroByChave(chNFe));
                        int serie = int.Parse(UtilCommon.GetSerieByChave(chNFe));

                        // Without stored authorization XML, a status query fetches it. A status of
                        // 135 or 155 clears the flag. An empty status, a status other than 100 or
                        // 150, or no compressed XML leaves the lot pending.
                        if (string.IsNullOrEmpty(notasParaGuarda?.xml_enviado))
                        {
                            var dadosConsulta = new DadosConsulta()
                            {
                                Cnpj = cnpj,
                                NNF = nfnumero,
                                Serie = serie,
                                GeraDanfe = false,
                                DevolveXml = true
                            };
                            var retConsulta = await _nfce.ConsultaAsync(dadosConsulta, false, true, true, false, false);
                            if (string.IsNullOrEmpty(retConsulta?.cStat)) { continue; }
                            if (retConsulta.cStat == "135" || retConsulta.cStat == "155")
                            {
                                notaCancelada.CancelamentoPendente = false;
                                await _unitOfWork.LoteRepository.AtualizarLoteAsync(notaCancelada);
                                continue;
                            }
                            if (retConsulta.cStat != "100" && retConsulta.cStat != "150") { continue; }
                            if (string.IsNullOrEmpty(retConsulta.XmlCompactado)) { continue; }
                            xmlAutorizacao = retConsulta.XmlCompactado.DecodeToZIP();
                        }

                        // Combines the authorization XML with the cancellation reply and passes
                        // the version read from the authorization XML. The event XML is built from
                        // the original request and the same reply.
                        string xmlAjustadoAutorizado = XmlSefaz.TransformarXmlDistribuicaoAutorizacaoECancelamento(xmlAutorizacao, XMLRetornoIntegrador, UtilTransformadores.GetConteudoTag(xmlAutorizacao, "versao"), null);

                        string xmlAjustadoCancelada = XmlSefaz.TransformarXmlDistribuicaoEvento(notaCancelada.xmlEnvio.DecodeToZIP(), XMLRetornoIntegrador);

                        // When no record exists, a new one is created as an NFCe authorized
                        // through the integrator, the flag that the sync query below filters on.
                        var bInserir = notasParaGuarda == null;
                        if (bInserir)
                        {
                            notasParaGuarda = new()
                            {
                                id_produto = (int)TipoProduto.nfce,
                                cnpj = cnpj,
                                numeroNota = nfnumero,
                                serie = serie,
                                data_solicitacao = DateTime.Now,
                                AutorizadaIntegrador = true
                            };
                        }

                        // Status 1 queues the record for GuardaNFCeIntegradorAsync. Both XMLs are
                        // stored compressed, and the situation is set to cancelled.
                        notasParaGuarda!.StatusSincronizacaoMID = 1;
                        notasParaGuarda.xml_enviado = xmlAjustadoAutorizado.EncodeToZIP();
                        notasParaGuarda.XmlEventoDistribuicao = xmlAjustadoCancelada.EncodeToZIP();
                        notasParaGuarda.situacao = (int)SituacaoNota.cancelada;
                        notasParaGuarda.data_alteracao = DateTime.Now;
                        if (bInserir)
                        {
                            await _unitOfWork.RetornoAutorizacoesRepository.SalvarAsync(notasParaGuarda);
                        }
                        else
                        {
                            await _unitOfWork.RetornoAutorizacoesRepository.AtualizarRetornoAutorizacoesAsync(notasParaGuarda);
                        }

                        // The flag is cleared only after the record has been saved, so an
                        // exception while saving leaves the lot for a retry.
                        notaCancelada.CancelamentoPendente = false;
                        await _unitOfWork.LoteRepository.AtualizarLoteAsync(notaCancelada);
                    }
                    catch (Exception ie)
                    {
                        // Errors are logged for each lot, and the loop moves on to the next one.
                        _logger.LogAsError(ie, dtInicio.TempoRetornoProcessamento(), notaCancelada, metodo: nameof(CorrecaoCancelamentosAsync));
                    }
                }
            }

            return bHouveProcessamento;
        }
        /// <summary>
        /// Selects up to 100 records, or 1 when ValidaPastaBDCorrompido reports true, that were
        /// authorized through the integrator and have sync status 1. These go to the overload
        /// below. Any exception is logged, and the result tells whether records were found.
        /// </summary>
        public async Task<bool> GuardaNFCeIntegradorAsync()
        {
            bool bHouveProcessamento = false;
            DateTime dtInicio = DateTime.Now;

            _logger.LogAsDebug($"Início da execução de guarda de NFCe com a Nuvem.", nameof(GuardaNFCeIntegradorAsync));

            try
            {
                bool bBaseCorrompida = _utilRetorno.ValidaPastaBDCorrompido();
                int iQTDE = bBaseCorrompida ? 1 : 100;

                // The cut-off at the start time skips records whose data_alteracao a failed send
                // moved 20 minutes ahead. Such a record stays out of the selection until that time
                // has passed.
                DateTime dtBase = DateTime.Now;

                var notasParaGuarda = (await _unitOfWork
                                .RetornoAutorizacoesRepository.SearchListAsync(o => o.AutorizadaIntegrador && o.StatusSincronizacaoMID == 1))
                                .Where(o => o.data_alteracao < dtBase)
                                .Take(iQTDE).ToList();

                if (notasParaGuarda.Count != 0)
                {
                    bHouveProcessamento = true;
                    await GuardaNFCeIntegradorAsync(dtInicio, notasParaGuarda);
                }
            }
            catch (Exception ie)
            {
                _logger.LogAsError(ie, dtInicio.TempoRetornoProcessamento(), metodo: nameof(GuardaNFCeIntegradorAsync));
            }

            return bHouveProcessamento;
        }
        /// <summary>
        /// Posts the stored XMLs of each record to the web API and records the outcome. Outside PDV
        /// integration, success sets sync status 2 and failure delays the next attempt; in PDV mode
        /// nothing is persisted. Returns the last reply that was deserialized, or null when the
        /// list is empty or Executar_Servicos stops the run.
        /// </summary>
        public async Task<RetornoPadrao?> GuardaNFCeIntegradorAsync(DateTime dtInicio, List<RetornoAutorizacoes> notasParaGuarda, bool bIntegracaoPDV = false)
        {
            UtilCommon utilRetorno = new(_unitOfWork, _logger);
            RetornoPadrao? oRetorno = null;
            if (notasParaGuarda.Count != 0)
            {
                // Throws ApplicationException when no communication configuration is stored,
                // before any record is touched.
                var comunicacaoAtual = await _unitOfWork.ComunicacaoRepository.GetLastComunicacaoAsync();
                if (comunicacaoAtual == null)
                {
                    throw new ApplicationException(new Erros().RetornaDescErro(CodigosErro.MSG_NaoHaConfiguracaoComunicacao));
                }

                // Sets the shared comunicacao, retorno and _dadosAutorizacao fields, which the
                // HTTP calls below rely on.
                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);

                foreach (var notaParaGuarda in notasParaGuarda)
                {
                    // Outside PDV integration, returns null when Executar_Servicos rejects the
                    // current time. In PDV mode this check is skipped.
                    if (!bIntegracaoPDV && !utilRetorno.Executar_Servicos(DateTime.Now)) { return null; }
                    try
                    {
                        // Records with neither XML are skipped, and oRetorno keeps the reply from
                        // the previous record.
                        if (string.IsNullOrEmpty(notaParaGuarda.xml_enviado) && string.IsNullOrEmpty(notaParaGuarda.XmlEventoDistribuicao))
                        { continue; }

                        dtInicio = DateTime.Now;
                        if (!bIntegracaoPDV)
                        {
                            _logger.LogAsInformation("Nota", notaParaGuarda, metodo: nameof(GuardaNFCeIntegradorAsync));
                        }
                        // The authorization XML is posted first and the event XML second, each as
                        // it is stored on the record.
                        List<string> xmlsParaCompactar = [];
                        if (!string.IsNullOrEmpty(notaParaGuarda.xml_enviado))
                        {
                            xmlsParaCompactar.Add(notaParaGuarda.xml_enviado);
                        }
                        if (!string.IsNullOrEmpty(notaParaGuarda.XmlEventoDistribuicao))
                        {
                            xmlsParaCompactar.Add(notaParaGuarda.XmlEventoDistribuicao);
                        }
                        bool bSincronizado = true;
                        foreach (string sConteudo in xmlsParaCompactar)
                        {
                            // The body is a form value with an empty key, made of "=" followed by
                            // the URL-encoded XML.
                            var ret = await comunicacao.ExecutaHttpAsync(TipoHttp.POST, "api/NFCWebApi/GuardaNFCeIntegrador", $"={HttpUtility.UrlEncode(sConteudo)}");
                            oRetorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(ret);
                            // Any cStat other than M0075 marks the record unsynchronized and skips
                            // its remaining XML.
                            if (!oRetorno.cStat.Equals("M0075"))
                            {
                                _logger.LogAsInformation(dtInicio.TempoRetornoProcessamento(), oRetorno, metodo: nameof(GuardaNFCeIntegradorAsync));
                                bSincronizado = false;
                                break;
                            }
                        }
                        // The last reply is written to the record in every mode, but only runs
                        // outside PDV mode save it.
                        notaParaGuarda.retorno = JsonSerializerHelper.Serialize(oRetorno);
                        if (!bIntegracaoPDV)
                        {
                            if (bSincronizado)
                            {
                                notaParaGuarda.StatusSincronizacaoMID = 2;
                            }
                            else
                            {
                                // Failure keeps status 1 and moves data_alteracao 20 minutes
                                // ahead, which the parameterless overload uses to delay the retry.
                                notaParaGuarda.data_alteracao = DateTime.Now.AddMinutes(20);
                            }
                            await _unitOfWork.RetornoAutorizacoesRepository.AtualizarRetornoAutorizacoesAsync(notaParaGuarda);
                        }
                    }
                    catch (Exception ie)
                    {
                        _logger.LogAsError(ie, dtInicio.TempoRetornoProcessamento(), notaParaGuarda, metodo: nameof(GuardaNFCeIntegradorAsync));
                    }
                }
            }
            return oRetorno;
        }
        /// <summary>
        /// The file exchange is keyed by NumeroSessao, the same value GeraXMLInutilizacao puts in
        /// the payload identifier.
        /// </summary>
        public RetornoIntegrador Inutilizar(InutilizaNFCeIntegrador inutilizaNFCeIntegrador)
        {
            DateTime dtInicio = DateTime.Now;

            inutilizaNFCeIntegrador.Identificador = GetIdentificador();

            string sXML = GeraXMLInutilizacao(inutilizaNFCeIntegrador);

            var retornoIntegrador = EnviaParaIntegrador(inutilizaNFCeIntegrador.NumeroSessao, sXML, dtInicio, "Inutilizar");

            return retornoIntegrador;
        }
    }
}
