/*
 * Partial NFCe service class that authorizes NFC-e XML through a remote web API, with a local
 * contingency (offline) fallback, and cancels documents through the same channel. AutorizaXmlGeral
 * runs the main flow in order: it reloads configuration, validates the issuer and product, checks
 * the issue date, key and duplicates, sends the XML or simulates a contingency answer, persists
 * contingency flags, and produces the DANFE. Early exits throw RetornoPadraoException, which the
 * method catches and turns into its result, and every exit passes through one completion step in
 * the finally block. Configuration is reloaded and saved through the unit of work several times
 * during a call, and the static environment and test counter are shared by all instances.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.Exceptions;
using Client.Common.External;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using Client.Tools;
using Client.Tools.Extensions;
using Client.Tools.IO;
using Microsoft.EntityFrameworkCore;
using MidaZa.Domain;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Agendamento;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using static Client.Common.Util.InfrastructureUtil;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Implementação da classe de operações para NFCe
    /// </summary>
    public partial class NFCe : AbstractProduto, IOperacoes, ICancela, IConsulta, IInutiliza, IManifesta, IManifestaXml, IRecebeNF
    {
        private const string FinallyInfNFe = "</infNFe>";
        private const string XmlPayloadInvalido = "Xml não é Nfce";
        
        /// <summary>
        /// Every code in this list, including the first and the last, is wrapped in '#' on both
        /// sides, so a search for a whole code such as "#M0005#" cannot match inside another code.
        /// </summary>
        public const string sCodigos_Contingencia = "#MC005#MC009#MC034#M0003#M0004#M0005#M0007#M0014#M0016#M0019#M0020#M0022#M0032#M0034#M0036#M0037#M0038#M0045#M9999#108#109#202#213#280#281#282#283#284#285#286#290#291#292#293#294#295#296#297#298#299#999#";

        private NFCeIntegrador _NFCeIntegrador;
        /// <summary>
        /// Replaced by a freshly loaded copy at several points in the authorization flow, so
        /// callers must not keep a reference to an older instance and expect it to stay current.
        /// </summary>
        private Configuracoes config;
        /// <summary>
        /// Filled by CheckDadosAutorizacaoAsync; it is a different member from _dadosAutorizacao,
        /// which the send path passes to Comunicacao.
        /// </summary>
        private DataAutorizacaoBll dadosAutorizacao;
        /// <summary>
        /// Static, so every instance shares the environment; SefazEnvironment.None means it has not
        /// been defined yet, and ChangeCnpjEmissorCfeHmlAsync resolves it lazily.
        /// </summary>
        private static SefazEnvironment environment;
        /// <summary>
        /// Static counter shared by all instances, changed only by CheckIfItIsAnExceptionTest when
        /// that method throws its simulated failure before a send.
        /// </summary>
        private static int iTeste_MC020;
        private NotasSolicitadas notaProcessamento;

        /// <summary>
        /// Builds a trimmed copy of the return that keeps the key, status, timestamp, protocol,
        /// message and DANFE URL, with Danfe and XmlCompactado set to null, so the serialized JSON
        /// carries no document payload.
        /// </summary>
        private static string GetRetornoPadraoParaContingencia(RetornoPadrao ret)
        {
            return JsonSerializerHelper.Serialize(new RetornoPadrao()
            {
                chNFe = ret.chNFe,
                cStat = ret.cStat,
                dhRetorno = ret.dhRetorno,
                nProt = ret.nProt,
                xMotivo = ret.xMotivo,
                xUrlDanfe = ret.xUrlDanfe,
                Danfe = null,
                XmlCompactado = null
            });
        }

        /// <summary>
        /// O cancelamento do subsequente pode ser feito separadamente, 
        /// ou seja o processo em curso foi concluído em contingencia (tpEmis 9),
        /// porém o processo de cancelamento do nfce subsequente foi desconsiderado
        /// ou cancelado e o cancelamento será feito separadamente
        /// </summary>
        private static DadosAgendamentoCancelamento PreencheObjetoDadosAgendamentoProcessoIncompletoSerieNumeroNotaSubs(string serieSubs, string numeroNotaSubs, DadosAgendamentoCancelamento dadosAgendamento)
        {
            // The object is changed in place and the same instance is returned in every case. Both
            // values must be present and must both parse, otherwise nothing is set; for example
            // "1" and "123" set SerieSubs 1 and nNFSubs 123, while "1" and "abc" leave the object
            // unchanged.
            if (String.IsNullOrEmpty(serieSubs))
                return dadosAgendamento;
            if (String.IsNullOrEmpty(numeroNotaSubs))
                return dadosAgendamento;
            int iSerieSubs;
            long lnNotaSubs;
            if (int.TryParse(serieSubs, out iSerieSubs) && long.TryParse(numeroNotaSubs, out lnNotaSubs))
            {
                dadosAgendamento.SerieSubs = iSerieSubs;
                dadosAgendamento.nNFSubs = lnNotaSubs;
            }

            return dadosAgendamento;
        }

        /// <summary>
        /// Writes the static field, so the value applies to every NFCe instance in the process.
        /// </summary>
        private static void SetEnvironment(SefazEnvironment environment)
		{
            NFCe.environment = environment;
        }

        /// <summary>
        /// Returns the final RetornoPadrao together with the authorization URL; the URL is replaced
        /// only when the remote service is called, otherwise the value passed in comes back. When
        /// blnForcaEnvio is true, the duplicate, pending and incomplete-process checks are skipped
        /// and no contingency switch is recorded. Throws that are not RetornoPadraoException, such
        /// as parse failures on missing tags, leave the method after the finally block has run.
        /// </summary>
        private async Task<(RetornoPadrao, string sURLAutorizacao)> AutorizaXmlGeral(
            DadosXml dadosXml, string sURLAutorizacao, bool blnForcaEnvio = false)
        {
            try
            {
                // Forced to true here, so everything later in the method sees DevolveXml as true.
                dadosXml.DevolveXml = true;

                _logger.LogAsInformation(IP_Origem(nameof(dadosXml)), dadosXml, passwordsValues: false);
                // Loads configuration from the database first, because the offline flags and
                // credential state read below must reflect the stored values and not a stale
                // cache.
                this.config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                // Throws RetornoPadraoException on a validation failure, which ends the method
                // through the catch block below.
                await this.CheckDadosAutorizacaoAsync(dadosXml);

                // An inactive issuer is rejected with M0002 and the stored inactivation reason as
                // the message.
                if (this.emissor.Inativo == (int)SituacaoEmissor.Inativo)
                {
                    retorno = msgErros.RetornaErro(CodigosErro.XMLFALTANDOINF);
                    retorno.cStat = "M0002";
                    retorno.xMotivo = emissor.MotivoInativacao;
                    _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                        retorno, passwordsValues: false);
                    throw new RetornoPadraoException(retorno);
                }

                // For an int-backed enum, GetHashCode yields its numeric value, so this compares
                // the stored product id with NFCe. A missing link gives M0010 and an inactive link
                // gives M0011.
                var resProduto = this.emissor.Emissor_Situacao_ProdutosList
                    .AsEnumerable().FirstOrDefault(f => f.Produto == TipoProduto.NFCe.GetHashCode());
                if (resProduto == null)
                {
                    retorno = msgErros.RetornaErro(CodigosErro.XMLFALTANDOINF);
                    retorno.cStat = "M0010";
                    retorno.xMotivo = "O produto não está vinculado para este CNPJ.";
                    throw new RetornoPadraoException(retorno);
                }
                if (resProduto.Ativo == 0)
                {
                    retorno = msgErros.RetornaErro(CodigosErro.XMLFALTANDOINF);
                    retorno.cStat = "M0011";
                    retorno.xMotivo = resProduto.MotivoInativacao;
                    throw new RetornoPadraoException(retorno);
                }

                this.CheckIfUserIsInvalid(this.config);

                // When the issuer may not use contingency but offline mode is switched on, offline
                // mode is switched off and saved before the routing decision further down reads
                // the configuration.
                if (this.emissor.Permite_Contingencia == 0 && this.config.modoOffline == (byte)ModoOffline.Sim)
                {
                    this.config.modoOffline = (byte)ModoOffline.Nao;
                    await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(this.config);
                    _logger.LogAsInformation("Estado não permite Contingência", !blnForcaEnvio);
                }

                // Snapshot of the contingency settings taken after the possible correction above;
                // it is used for logging and for the online/offline routing decision.
                var info = new InfoContingencia()
                {
                    ModoOffLine = Convert.ToBoolean(this.config.modoOffline),
                    ModoOffLineDesabilitado = Convert.ToBoolean(this.config.modoOfflineDesabilitado),
                    Contingencia_apos_M0020 = this.config.Contingencia_apos_M0020,
                    Qtde_Contingencia_Emitida = this.config.Qtde_Contingencia_Emitida,
                    Iniciar_Contingencia = this.config.Iniciar_Contingencia == 1
                };

                _logger.LogAsInformation("blnForcaEnvio=" + blnForcaEnvio.ToString(), info);

                // Kept as the raw string because the send-failure handler compares it with "9".
                string tpEmisXml = UtilTransformadores.GetConteudoTag(dadosXml.Xml, "tpEmis");
                // Takes the clock time exactly as written in dhEmi and drops the offset.
                DateTime dtEmissao = DateTimeOffset.Parse(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "dhEmi")).DateTime;
                // The allowed retroaction is turned into a negative day offset, and zero falls
                // back to 365 days. For example, 30 gives -30, so an emission dated earlier than
                // today minus 30 days is rejected.
                int dRetroacao = emissor.Dias_Retroacao_Emissao_NFCe * (-1);
                if (dRetroacao == 0)
                    dRetroacao = -365;
                if (dtEmissao < DateTime.Today.AddDays(dRetroacao))
                {
                    retorno = msgErros.RetornaErro(CodigosErro.XMLNFCeDataRetroativa,
                        dtEmissao.ToString("dd/MM/yyyy"));

                    _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                    retorno, passwordsValues: false);
                    throw new RetornoPadraoException(retorno);
                }

                // The Id attribute of infNFe with "NFe" removed becomes the access key; an empty
                // result is treated as a wrong schema.
                string chave = UtilTransformadores.GetConteudoAtributoRecursivo(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "infNFe"), "Id").Replace("NFe", "");
                if (String.IsNullOrEmpty(chave))
                {
                    retorno = msgErros.RetornaErro(CodigosErro.XMLSCHEMAERRADO);
                    _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                        retorno, passwordsValues: false);
                    throw new RetornoPadraoException(retorno);
                }

                string sCNPJ = UtilTransformadores.GetConteudoTag(dadosXml.Xml, "CNPJ");
                // int.Parse and long.Parse throw on a missing or non-numeric tag, and the catch
                // below does not handle that exception type.
                int iSerie = int.Parse(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "serie"));
                long iNF = long.Parse(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "nNF"));

                int itpAmb = int.Parse(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "tpAmb"));
                int itpEmis = int.Parse(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "tpEmis"));

                if (!blnForcaEnvio)
                {
                    // Loads the latest record (highest id_nota) with an error for the same
                    // product, number, series and CNPJ into notaProcessamento.
                    notaProcessamento = await _unitOfWork.NotasSolicitadasRepository.GetNotasSolicitadas()
                        .Where(f => f.id_produto == (int)TipoProduto.NFCe && f.numeroNota == iNF && f.serie == iSerie && f.cnpj == sCNPJ
                        && f.erro != null).OrderByDescending(f => f.id_nota).FirstOrDefaultAsync();
                }

                if (!blnForcaEnvio)
                {
                    // When an incomplete process exists for this number, the caller gets a
                    // simulated contingency answer carrying the key from the XML, unless the
                    // config flag checked here is 1, in which case the answer from
                    // RetornaNotaProcessoIncompleto is returned as is.
                    retorno = RetornaNotaProcessoIncompleto(sCNPJ, iNF.ToString(), iSerie.ToString());
                    if (retorno != null)
                    {
                        if (this.config.Indica_Boticario != 1)
                        {
                            retorno = await Simula_M0020Async(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "dhEmi"),
                                iNF, iSerie, itpEmis, itpAmb, "", "");
                            retorno.chNFe = UtilTransformadores.GetConteudoAtributo(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "infNFe"), "Id").Replace("NFe", "");
                            retorno.cStat = retorno.cStat.Replace("Simula", "");
                        }

                        _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                            retorno, passwordsValues: false);
                        throw new RetornoPadraoException(retorno);
                    }

                    // A contingency already pending for this key is returned instead of sending
                    // the document again.
                    retorno = await this.RetornaDadosContingenciaSeEstiverPendenteAsync(chave, dadosXml.GeraDanfe, dadosXml.DevolveXml,
                        dadosXml.TpDanfe, dadosXml.GeraDanfe56mm, dadosXml.ImpDestConsumidor, dadosXml.ExtensaoDanfe);

                    if (retorno != null)
                    {
                        _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                            retorno, passwordsValues: false);
                        throw new RetornoPadraoException(retorno);
                    }

                    // A cancellation or inutilization still waiting to be sent for this series and
                    // number is marked as cancelled in the pending-authorizations table before the
                    // number is authorized.
                    var retAgendamentoCancelamento = await RetornaContingencia_Cancelamento_Nao_EnviadoAsync(sCNPJ, iSerie.ToString(), iNF.ToString());

                    if (retAgendamentoCancelamento != null)
                    {
                        retAgendamentoCancelamento.Lx_status = StatusContingencia.CancelamentoCancelado.GetHashCode();
                        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(retAgendamentoCancelamento);
                        _logger.LogAsInformation("Existe Cancelamento Agendado. Foi Cancelado");
                    }

                    var retAgendamentoInutilizacao = await RetornaContingencia_Inutilizacao_Nao_EnviadaAsync(sCNPJ, iSerie.ToString(), iNF.ToString());

                    if (retAgendamentoInutilizacao != null)
                    {
                        retAgendamentoInutilizacao.Lx_status = StatusContingencia.InutilizacaoCancelada.GetHashCode();
                        await _unitOfWork.AutorizacoesPendentesRepository.AtualizarAutorizacaoAsync(retAgendamentoInutilizacao);
                        
                        _logger.LogAsInformation("Existe Inutilização Agendada. Foi Cancelada");
                    }
                }

                // Replaced before the duplicate check, the send and the save, so all three work on
                // the same XML text.
                dadosXml.Xml = UtilTransformadores.GetXmlSemEspaco(dadosXml.Xml);

                if (!blnForcaEnvio)
                {
                    // An already authorized note is answered from stored data with Cache set, and
                    // its DANFE and XML are produced and saved as for a new authorization.
                    retorno = await this.Verifica_Nota_Ja_AutorizadaAsync(TipoProcessamento.NFCe, iNF, iSerie, sCNPJ, dadosXml.Xml);
                    if (retorno != null)
                    {
                        retorno.Cache = true;
                        await this._utilRetorno.Gera_DanfeAsync(retorno, dadosXml.GeraDanfe, dadosXml.GeraDanfe56mm, dadosXml.TpDanfe, dadosXml.ImpDestConsumidor, dadosXml.ExtensaoDanfe);
                        this._utilRetorno.Salva_Danfe_XML(retorno, dadosXml.DevolveXml,
                            config.Permite_Salvar_XML_Danfe == 1 ? config.PathDanfe : "",
                            config.Permite_Salvar_XML_Danfe == 1 ? config.PathXML : "",
                            dadosXml.ExtensaoDanfe);

                        if (dadosXml.DevolveXml == false)
                            retorno.XmlCompactado = null;

                        _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                            retorno, passwordsValues: false);
                        throw new RetornoPadraoException(retorno);
                    }
                }

                bool bTenta_Gerar_Danfe = false;
                bool bProximas_Contingencia = false;
                // Holds the value DevolveXml has here, so it can be written back after the
                // external API transfer below.
                bool? bDevolveXML = dadosXml.DevolveXml;

                if (!string.IsNullOrWhiteSpace(emissor.Endereco_API_SAP))
                {
                    // Forçar devolver, pois precisaremos do Xml compactado para enviar 
                    // à API do SAP.
                    dadosXml.DevolveXml = true;
                }

                // The service is called when online, on a forced send, or when the issuer can't
                // use contingency. Otherwise the invoice is marked as forced offline and answered
                // without being sent.
                if (!info.ModoOffLine || blnForcaEnvio || emissor.Permite_Contingencia == 0)
                {
                    // A new Comunicacao is built on every call; RetornaDadosComunicacao returns an
                    // error, which ends the method, or null together with updated authorization
                    // data that replaces _dadosAutorizacao.
                    comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

                    var resultado = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
                    retorno = resultado.Item1;
                    _dadosAutorizacao = resultado.Item2;

                    if (retorno != null)
                    {
                        _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao) + erroValidacao,
                            retorno, passwordsValues: false);
                        throw new RetornoPadraoException(retorno);
                    }

                    try
                    {
                        // In homologation, when MC020.txt exists in the working directory, this
                        // call throws when the counter is even and the call after the send always
                        // throws, so the catch path below runs instead of using the response.
                        this.CheckIfItIsAnExceptionTest(checkIteracoes: true);

                        // The request object is serialized to JSON, compressed with EncodeToZIP,
                        // URL-encoded, and posted as a form body of "=" plus the value.
                        var param = HttpUtility.UrlEncode(StringExtensions.EncodeToZIP(JsonSerializerHelper.Serialize(dadosXml)));
                        retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(await comunicacao.ExecutaHttpAsync(
                            TipoHttp.POST, "api/NFCWebApi/EnviaNFCeXmlCompactado", "=" + param, "application/x-www-form-urlencoded"));

                        this.CheckIfItIsAnExceptionTest(checkIteracoes: false);

                        // M0020, M9999 and 999 switch the next emissions to contingency, and any
                        // other status leads to DANFE generation; on a forced send neither
                        // happens.
                        if (!blnForcaEnvio)
                        {
                            if ((retorno.cStat == "M0020" || retorno.cStat == "M9999"))
                                bProximas_Contingencia = true;
                            else if (retorno.cStat == "999")
                                bProximas_Contingencia = true;
                            else bTenta_Gerar_Danfe = true;
                        }

                        // Both timestamps are formatted as yyyyMMddHHmmss, which gives 14-digit
                        // numbers that sort in the same order as the times, to the second.
                        // AtualizaEmissores keeps its previous value when either timestamp is
                        // missing.
                        if (retorno.DataAlteracao.HasValue)
                            if (DataAlteracao.HasValue)
                                AtualizaEmissores = long.Parse(DataAlteracao.Value.ToString("yyyyMMddHHmmss"))
                                    < long.Parse(retorno.DataAlteracao.Value.ToString("yyyyMMddHHmmss"));

                        if (AtualizaEmissores == true)
                            RecarregarCnpj = emissor.CnpjCpf;

                        string sURL_Autenticacao = _dadosAutorizacao.UrlAutorizacao;

                        // With contingency allowed, M9999 always sets offline mode, while M0020
                        // and every other status follow the Central_Contingencia value from the
                        // service when it is present.
                        if ((retorno.cStat == "M0020" || retorno.cStat == "M9999") && emissor.Permite_Contingencia == 1)
                        {
                            if (retorno.cStat == "M9999")
                                await this.Client_Online_OfflineAsync(true);
                            else
                            {
                                if (retorno.Central_Contingencia != null)
                                    await this.Client_Online_OfflineAsync(retorno.Central_Contingencia.Value);
                            }
                        }
                        else
                        {
                            if (emissor.Permite_Contingencia == 1 && retorno.Central_Contingencia != null)
                                await this.Client_Online_OfflineAsync(retorno.Central_Contingencia.Value);
                        }

                        // Stores the service answer along with the XML and URL for this number,
                        // series and CNPJ.
                        await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFCe, TipoProcessamento.NFCe,
                            iNF, iSerie, sCNPJ, dadosXml.Xml, retorno, sURL_Autenticacao);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogAsError(ex, ex.Message);

                        // On a normal send, the error first reflects the credential state, and the
                        // configuration is reloaded to read that state again. When credentials are
                        // valid and the XML is not already tpEmis 9, contingency is armed for the
                        // next emissions. Messages matching the three connection texts keep the
                        // send-failure error, and others become a simulated contingency answer.
                        if (blnForcaEnvio == false)
                        {
                            if (this.config.UsuarioSenhaInvalidos)
                                retorno = msgErros.RetornaErro(CodigosErro.USUARIOSENHAINVALIDO, ex.Message);
                            else
                                retorno = msgErros.RetornaErro(CodigosErro.FALHAENVIOSEFAZ, ex.Message);

                            config = await _unitOfWork.ConfiguracaoRepository
                            .GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                            if (this.config.UsuarioSenhaInvalidos == false)
                            {
                                if (tpEmisXml != "9")
                                {
                                    bProximas_Contingencia = true;

                                    if (!ex.Message.Contains("Impossível conectar-se ao servidor remoto") &&
                                        !ex.Message.Contains("URI inválido:") &&
                                        !ex.Message.Contains("ERRAUT"))
                                    {
                                        if (this.config.Indica_Boticario == 1)
                                        {
                                            retorno = msgErros.RetornaErro(CodigosErro.USUARIOMIGRADOVERSAO);
                                        }
                                        else
                                        {
                                            retorno = await Simula_M0020Async(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "dhEmi"),
                                                               iNF, iSerie, itpEmis, itpAmb, ex.Message, "");
                                            retorno.chNFe = UtilTransformadores.GetConteudoAtributo(UtilTransformadores.GetConteudoTag(dadosXml.Xml,
                                                "infNFe"), "Id").Replace("NFe", "");
                                            retorno.cStat = retorno.cStat.Replace("Simula", "");
                                        }
                                    }
                                }
                            }
                        }
                        else
                            retorno = msgErros.RetornaErro(CodigosErro.FALHAENVIOSEFAZ, ex.Message);
                    }

                    // Only the path that contacts the service updates the URL returned to the
                    // caller.
                    sURLAutorizacao = _dadosAutorizacao.UrlAutorizacao;
                }
                else if (blnForcaEnvio == false)
                {
                    // Offline path: nothing is sent, and the caller receives a simulated
                    // contingency answer whose key comes from the XML, unless the config flag is
                    // 1.
                    info.ForcadoOffLine = true;
                    if (this.config.Indica_Boticario == 1)
                        retorno = msgErros.RetornaErro(CodigosErro.USUARIOMIGRADOVERSAO);
                    else
                    {
                        retorno = await Simula_M0020Async(UtilTransformadores.GetConteudoTag(dadosXml.Xml, "dhEmi"),
                            iNF, iSerie, itpEmis, itpAmb, "", "");
                        retorno.chNFe = UtilTransformadores.GetConteudoAtributo(UtilTransformadores.GetConteudoTag(dadosXml.Xml,
                            "infNFe"), "Id").Replace("NFe", "");
                        retorno.cStat = retorno.cStat.Replace("Simula", "");
                    }
                }

                if (bProximas_Contingencia)
                {
                    // The configuration is reloaded before writing, so only the contingency start
                    // flag and the counter reset change compared with the stored values.
                    config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();

                    if (bProximas_Contingencia)
                    {
                        config.Iniciar_Contingencia = 1;
                        config.Qtde_Contingencia_Emitida = 0;
                    }

                    await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(config);
                }

                if (bTenta_Gerar_Danfe)
                {
                    await this._utilRetorno.Gera_DanfeAsync(retorno, dadosXml.GeraDanfe, dadosXml.GeraDanfe56mm, dadosXml.TpDanfe, dadosXml.ImpDestConsumidor, dadosXml.ExtensaoDanfe);
                }

                // Gravando no repositório
                if (!String.IsNullOrEmpty(this.emissor.Endereco_API_SAP) 
                    && ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno.cStat))
                {
                    var atualizarNota = new DataNotaClient()
                    {
                        GravarNovoRegistro = true,
                        ForcarAtualizacao = true,
                        Xml = retorno.XmlCompactado,
                        TipoIntegracao = this.config.TipoIntegracao,
                        TipoProcessamento = TipoProcessamento.NFCe.GetHashCode(),
                        EnderecoApiSap = this.emissor.Endereco_API_SAP,
                        IdProduto = this.idProdutoC,
                        CodStatusSefaz = retorno.cStat
                    };
                
                    var transferencia = new TransferDataToRepositoryResolve(this._unitOfWork, this._logger);
                    await transferencia.TryTransferXmlToSAPRepositoryAsync(atualizarNota);
                }

                // Setando o parâmetro original de DevolveXml.
                dadosXml.DevolveXml = bDevolveXML;

                if (bTenta_Gerar_Danfe)
                {
                    this._utilRetorno.Salva_Danfe_XML(retorno, dadosXml.DevolveXml,
                        config.Permite_Salvar_XML_Danfe == 1 ? config.PathDanfe : "",
                        config.Permite_Salvar_XML_Danfe == 1 ? config.PathXML : "",
                        dadosXml.ExtensaoDanfe);
                }

                _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao),
                retorno, passwordsValues: false);

                // The status is normalized after logging, so the log keeps the raw M9999 or 999
                // while the caller sees M0020.
                if (retorno.cStat == "M9999" || retorno.cStat == "999")
                    retorno.cStat = "M0020";
            }
            catch (RetornoPadraoException errRetZ)
            {
                // Every early exit above throws its answer, and it becomes the method's result
                // here.
                retorno = errRetZ.RetornoPadrao;
            }
            finally
            {
                // Runs on every exit, including exceptions that propagate, so the returned object
                // is always completed with configuration and issuer data.
                await this._utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, this.config, this.emissor);
            }

            return (retorno, sURLAutorizacao);
        }

        /// <summary>
        /// Xml is cleared before serialization so the cancellation payload carries only the other
        /// fields. A communication-setup error is returned directly, and a failed HTTP call becomes
        /// a send-failure error; no exception leaves the method from the send.
        /// </summary>
        private async Task<RetornoPadrao> CancelaCFeAsync(DadosXml dadosXml)
        {
            dtInicio_Autorizacao = DateTime.Now;
            _logger.LogAsInformation($"DadosXml {dadosXml}");
            dadosXml.Xml = null;
            comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);

            var resultado = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
            retorno = resultado.Item1;
            _dadosAutorizacao = resultado.Item2;

            if (retorno != null)
            {
                _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
                    retorno, passwordsValues: false);
                return retorno;
            }
            try
            {
                var param = HttpUtility.UrlEncode(StringExtensions.EncodeToZIP(JsonSerializerHelper.Serialize(dadosXml)));
                retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(await comunicacao.ExecutaHttpAsync(
                    TipoHttp.POST, "api/NFCWebApi/CancelaCFeCompactado", "=" + param, "application/x-www-form-urlencoded"));

            }
            catch (Exception ex)
            {
                retorno = msgErros.RetornaErro(CodigosErro.FALHAENVIOSEFAZ, ex.Message);
            }
            _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao, comunicacao.Tempo_Autenticacao, comunicacao.Tempo_Autorizacao),
                retorno, passwordsValues: false);

            return retorno;
        }

        /// <summary>
        /// Para contornar validações da Sefaz em homologação, o CNPJ do SAT gravado no XML é alterado para o CNPJ de homologação do fabricante do modelo SAT configurado
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns></returns>
        private async Task<string> ChangeCnpjEmissorCfeHmlAsync(string cnpj, TipoProduto produto)
        {
            if (environment == SefazEnvironment.None)
            {
                await DefineEnvironmentAsync();
            }

            if (produto == TipoProduto.NFCe)
            {
                return cnpj;
            }

            if (environment == SefazEnvironment.Prod)
            {
                return cnpj;
            }

            var modelo = await this._unitOfWork.ModeloSatRepository.FirstOrDefaultAsync(o => o.Id_modeloSAT == this.config.modeloSAT);

            string homologCnpj = modelo?.CNPJ_Fabricante_Homol;
            if (String.IsNullOrEmpty(homologCnpj))
            {
                return cnpj;
            }

            return homologCnpj;
        }

        /// <summary>
        /// Builds a new validation object on each call and stores both results in fields; a
        /// non-null error is logged and thrown, which aborts the authorization.
        /// </summary>
        private async Task CheckDadosAutorizacaoAsync(object objeto)
        {
            dadosAutorizacao = new DataAutorizacaoBll();

            var resultCheckDados = await ValidateDataBeforeSendingAsync(objeto, dadosAutorizacao);
            this.retorno = resultCheckDados.Item1;
            this.dadosAutorizacao = resultCheckDados.Item2;
            if (this.retorno != null)
            {
                _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao) + " Erro na Validação",
                    retorno, passwordsValues: false);
                throw new RetornoPadraoException(retorno);
            }
        }

        private void CheckIfItIsAnExceptionTest(bool checkIteracoes)
        {
            // Active only in a homologation environment and only while the MC020.txt file exists;
            // in every other case this returns at once. Example: with the counter at 0 the
            // pre-send check throws and sets it to 1, so on the next call the send runs and the
            // post-send check throws.
            if (!ConfigurationUtil.IsHmlEnvironment(this.emissor.Ambiente_Homologacao))
                return;

            var path = PathExtensions.CombineOSPlatform(AppDirectories.WorkingDirectoryFullPath, "MC020.txt");
            if (!File.Exists(path))
                return;

            if (!checkIteracoes)
            {
                throw new InvalidOperationException("A conexão subjacente estava fechada");
            }
            if (iTeste_MC020 % 2 == 0)
            {
                iTeste_MC020++;
                throw new InvalidOperationException("A conexão subjacente estava fechada");
            }
        }
        /// <summary>
        /// Throws the invalid-credentials error when the stored configuration flags the user and
        /// password as invalid, which stops the flow before anything is sent.
        /// </summary>
        private void CheckIfUserIsInvalid(Configuracoes config)
        {
            if (config.UsuarioSenhaInvalidos == false)
                return;

            retorno = msgErros.RetornaErro(CodigosErro.USUARIOSENHAINVALIDO);
            _logger.LogAsInformation(TempoRetornoProcessamento(dtInicio_Autorizacao),
            retorno, passwordsValues: false);
            throw new RetornoPadraoException(retorno);
        }

        /// <summary>
        /// Reloads configuration before changing the offline mode, so other stored settings are not
        /// overwritten with stale values; this.config is replaced by the reloaded object, which
        /// later reads in the caller then see.
        /// </summary>
        private async Task Client_Online_OfflineAsync(bool bOffline)
        {
            this.config = await _unitOfWork.ConfiguracaoRepository
                 .GetConfiguracoesInDataBaseAndUpdateCacheAsync();

            this.config.modoOffline = bOffline ? (byte)ModoOffline.Sim : (byte)ModoOffline.Nao;

            await _unitOfWork.ConfiguracaoRepository.UpdateConfiguracoesInDatabaseAndCacheAsync(this.config);
        }
    }
}
