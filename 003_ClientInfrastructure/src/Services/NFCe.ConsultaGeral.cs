/*
 * Answers a status query for one NFC-e, identified by CNPJ, number and series, by trying local
 * sources before the remote web API. A request is first checked for SAT handling and validated. It
 * is then checked against, in order: requests made in the last two minutes, records of incomplete
 * processes, pending contingency data and notes already authorized. Only when none of these gives
 * an answer does it post the query to the web API, reading the EXPIRES header to decide when the
 * next query may run. Every path ends by completing the RetornoPadrao with configuration and
 * issuer data and logging the elapsed time. The instance fields config, emissor, retorno,
 * comunicacao and notaProcessamento carry state between the helper calls.
 */
using DanfeGenerator.Helpers;
using Microsoft.EntityFrameworkCore;
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common;
using Client.Common.Helpers;
using Client.Common.Models;
using Client.Common.Util;
using Client.Infrastructure.Interfaces.Services;
using Client.Infrastructure.Services.Core;
using MidaZa.Common.Extensions;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using MidaZa.Domain.Models.RequestPayload.Inutilizacao;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Classe de Requisições de NFC-e`s
    /// </summary>
    public partial class NFCe : AbstractProduto, IOperacoes, ICancela, IConsulta, IInutiliza, IManifesta, IManifestaXml, IRecebeNF
    {
        /// <summary>
        /// Consulta Geral de NFCe
        /// </summary>
        public async Task<(RetornoPadrao retorno, string? sURLConsultaEspecifica)> ConsultaGeralAsync(DadosConsulta dadosConsulta, string? sURLConsultaEspecifica = null, bool verificaProcessoIncompleto = true, bool consultaGeral = false, bool bSomente_Consulta = false, bool bConsultaSAP = false, bool bConsulta_PDV = false)
        {
            // The incoming query is logged only for calls made from the PDV; other callers skip
            // this entry log.
            if (bConsulta_PDV)
                _logger.LogAsInformation(IP_Origem("DadosConsulta"), dadosConsulta, false, nameof(ConsultaGeralAsync));
            
            // Configuration is read from the database (and the cache refreshed) first, because the
            // SAT test just below and most later branches depend on it.
            config = await _unitOfWork!.ConfiguracaoRepository!.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            
            // The SAT query runs only when the configuration selects SAT and a protocol was given;
            // a null result falls through to the normal NFC-e flow instead of ending the call.
            if (config.utilizaSAT == (Byte)TipoSolicitacaoVenda.SAT && !string.IsNullOrWhiteSpace(dadosConsulta.Protocolo))
            {
                var retorno = await ConsultaGeralSatAsync(dadosConsulta);
                if (retorno != null)
                {
                    return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                }
            }
            
            dadosAutorizacao = new DataAutorizacaoBll();
            (retorno, dadosAutorizacao ) = await ValidateDataBeforeSendingAsync(dadosConsulta, dadosAutorizacao);
            if (retorno != null)
            {
                return (RetornoPadrao: await CreateRetornoValidationAsync(retorno, config, emissor, dtInicio_Autorizacao, "Erro na Validação"), sURLConsultaEspecifica);
            }
            // A non-zero SerieSat takes a separate path that always returns at its end and never
            // reaches the NFC-e checks below.
            if (dadosConsulta.SerieSat != 0)
            {
                // bPassouSat stays true when local SAT data was found; it becomes false when the
                // API must be asked, and true again only for the two accepted remote codes.
                bool bPassouSat = true;
                retorno = await RetornaDadosNotaSATAsync(dadosConsulta.Cnpj,
                           dadosConsulta.NNF.ToString(),
                           dadosConsulta.SerieSat.ToString(), dadosConsulta.GeraDanfe, dadosConsulta.DevolveXml);
                if (retorno == null)
                {
                    bPassouSat = false;
                    // Communication data must be resolved before the HTTP call; a non-null retorno
                    // is an error and ends the query here.
                    comunicacao =  new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                    (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
                    if (retorno != null)
                    {
                        await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
                        
                        return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                    }
                    
                    string uri;
                    try {
                        uri = JsonSerializerHelper.Serialize(dadosConsulta);
                        string restext = await comunicacao.ExecutaHttpAsync(TipoHttp.Post, "api/NFCWebApi/ConsultaCFe", uri, "application/json; charset=utf-8", 0);
                        retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(restext);
                        // Only "06000" and "07000" from the remote CF-e query enable DANFE
                        // generation and file saving below; any other status is returned without
                        // them.
                        if(retorno.cStat == "06000" || retorno.cStat == "07000")
                            bPassouSat = true;
                    } catch (Exception ex) {
                        // The configuration is read again inside the failure handler, so the
                        // UsuarioSenhaInvalidos flag tested next comes from the database at this
                        // point rather than from the value read at the start of the method.
                        config = await _unitOfWork!.ConfiguracaoRepository!.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                        if(config.UsuarioSenhaInvalidos)
                            retorno = msgErros.RetornaErro(CodigosErro.UsuarioSenhaInvalido, new string[] { ex.Message });
                        else
                            retorno =  msgErros.RetornaErro(CodigosErro.ErroRetorno, new string[] { ex.Message });
                        
                        await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
                    }
                }

                if (bPassouSat)
                {
                    // "06000" always produces the normal DANFE. "07000" decompresses XmlCompactado
                    // and produces the normal DANFE when the XML contains "<CFe>", otherwise the
                    // cancellation DANFE. An empty XmlCompactado or any other code produces no
                    // DANFE.
                    switch (retorno.cStat)
                    {
                        case "06000":
                            await _utilRetorno.Gera_DanfeAsync(retorno, dadosConsulta.GeraDanfe, dadosConsulta.GeraDanfe56mm, dadosConsulta.TpDanfe, dadosConsulta.ImpDestConsumidor, dadosConsulta.ExtensaoDanfe);
                            break;
                        case "07000":
                            if (!string.IsNullOrEmpty(retorno.XmlCompactado))
                                if(retorno.XmlCompactado.DecodeToZIP().Contains("<CFe>"))
                                    await _utilRetorno.Gera_DanfeAsync(retorno, dadosConsulta.GeraDanfe, dadosConsulta.GeraDanfe56mm, dadosConsulta.TpDanfe, dadosConsulta.ImpDestConsumidor, dadosConsulta.ExtensaoDanfe);
                                else
                                    await _utilRetorno.Gera_Danfe_CancelamentoAsync(retorno, dadosConsulta.GeraDanfe, dadosConsulta.GeraDanfe56mm, dadosConsulta.ExtensaoDanfe);
                            break;
                        default:
                            break;
                    }
                    // The DANFE and XML paths are passed only when Permite_Salvar_XML_Danfe is 1;
                    // otherwise empty strings are given to Salva_Danfe_XML.
                    _utilRetorno.Salva_Danfe_XML(retorno, dadosConsulta.DevolveXml, config.Permite_Salvar_XML_Danfe == 1 ? config.PathDanfe : "", config.Permite_Salvar_XML_Danfe == 1 ? config.PathXML : "", dadosConsulta.ExtensaoDanfe);
                }

                config = await _unitOfWork!.ConfiguracaoRepository!.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
                await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
                return (RetornoPadrao: retorno, sURLConsultaEspecifica);
            }

            if (string.IsNullOrEmpty(sURLConsultaEspecifica))
            {
                // Window of 120 seconds: a request for the same product, number, series and CNPJ
                // made after this moment is treated as still recent.
                var dtAtual = DateTime.Now.AddSeconds(-120);
                // The newest matching request is taken (highest id_nota). This check is skipped
                // when a specific query URL was supplied.
                notaProcessamento = await _unitOfWork.NotasSolicitadasRepository.GetNotasSolicitadas()
                                           .Where(f => f.id_produto == (Int32)TipoProduto.NFCE && f.numeroNota == dadosConsulta.NNF && f.serie == dadosConsulta.Serie && f.data_solicitacao > dtAtual && f.cnpj == dadosConsulta.Cnpj)
                                           .OrderByDescending(f => f.id_nota).FirstOrDefaultAsync();

                if(notaProcessamento != null)
                {
                    // A recent request with no data_finalizacao is still running, so the caller
                    // gets a wait message carrying the request time as HH:mm:ss instead of a
                    // second query.
                    if(notaProcessamento.data_finalizacao == null)
                    {
                        retorno = msgErros.RetornaErro(CodigosErro.AguardeNotaEmProcessamento,new string[] { notaProcessamento.data_solicitacao.ToString("HH:mm:ss")  });
                        await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                        _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
                        return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                    }
                }
            }

            //Consulta se há "Processo Incompleto" na Database e se o mesmo já foi processado
            RetornoPadrao? retornoProcessoIncompleto = null;
            var bPassouProcessamentoIncompleto = false;
            if (verificaProcessoIncompleto)
            {
                bPassouProcessamentoIncompleto = true;
                // The incomplete-process record is kept in retornoProcessoIncompleto so that the
                // M0018 and MC005 rewrites near the end can tell whether one existed.
                retorno = RetornaNotaProcessoIncompleto(dadosConsulta.Cnpj, dadosConsulta.NNF.ToString(), dadosConsulta.Serie.ToString());
                retornoProcessoIncompleto = retorno;

                if (retorno != null)
                {
                    //Informar como CONTINGENCIA PLUS
                    if (config.Indica_Zalvirel != ConstsCommon.IsOnRenrilix)
                    {
                        // Unlike the two-minute check, this lookup has no time limit. With no
                        // request on record, bPassouProcessamentoIncompleto turns false and the
                        // pending checks below are skipped.
                        notaProcessamento = await _unitOfWork.NotasSolicitadasRepository.GetNotasSolicitadas().Where(f => f.id_produto == (Int32)TipoProduto.NFCE && f.numeroNota == dadosConsulta.NNF &&
                                                                                                   f.serie == dadosConsulta.Serie && f.cnpj == dadosConsulta.Cnpj)
                                                                                                 .OrderByDescending(f => f.id_nota).FirstOrDefaultAsync();
                        if (notaProcessamento == null)
                        {
                            bPassouProcessamentoIncompleto = false;
                        }
                        else
                        {
                            // A simulated M0020 result is built, the "Simula" text is stripped
                            // from its cStat, and the motive and current time are replaced so that
                            // it reads as a real answer.
                            retorno =   await Simula_M0020Async("", dadosConsulta.NNF, dadosConsulta.Serie);
                            //Troca mensagem de Simulação por Mensagem real
                            retorno.cStat = retorno.cStat.Replace("Simula", "");
                            retorno.xMotivo = GenerateRetornoPadraoHelper.DefineDescrStatus(CodigosErro.ContingenciaPlusChaveOriginal);
                            retorno.dhRetorno = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        }
                    }

                    // The three pending checks run in order: incomplete process still pending,
                    // then scheduled cancellation not sent, then scheduled inutilization not sent.
                    // The first that finds something returns the current retorno; if none does,
                    // the query continues.
                    if (bPassouProcessamentoIncompleto)
                    {
                        //Existe Processo Incompleto pendente para ser solucionado
                        if (RetornaNotaProcessoIncompletoPendente(dadosConsulta.Cnpj, dadosConsulta.NNF.ToString(), dadosConsulta.Serie.ToString()) != null)
                        {
                            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao)+
                                                      "Nota em processo incompleto", nameof(ConsultaGeralAsync));
                            
                            return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                        }
                        else if (await RetornaContingencia_Cancelamento_Nao_EnviadoAsync(dadosConsulta.Cnpj, dadosConsulta.Serie.ToString(), dadosConsulta.NNF.ToString()) != null)
                        {
                            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao)+
                                                      "Existe Cancelamento Agendado", nameof(ConsultaGeralAsync));
                            
                            return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                        }
                        else if (await RetornaContingencia_Inutilizacao_Nao_EnviadaAsync(dadosConsulta.Cnpj, dadosConsulta.Serie.ToString(), dadosConsulta.NNF.ToString()) != null)
                        {
                            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao)+
                                                      "Existe Inutilização Agendada", nameof(ConsultaGeralAsync));
                            
                            return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                        }
                    }
                }
            }
            
            if (string.IsNullOrEmpty(sURLConsultaEspecifica))
            {
                //Consulta se há Status de Contingência na Database
                retorno = await RetornaDadosContingenciaSeEstiverPendenteAsync(dadosConsulta.Cnpj, dadosConsulta.NNF.ToString(), dadosConsulta.Serie.ToString(), dadosConsulta.GeraDanfe, dadosConsulta.DevolveXml, dadosConsulta.TpDanfe, dadosConsulta.GeraDanfe56mm, dadosConsulta.ImpDestConsumidor, dadosConsulta.ExtensaoDanfe);
                if (retorno != null)
                {
                    await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
                    
                    return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                }
            }

            //Consulta se já foi autorizado e retorna próxima consulta automaticamente
            retorno = await Verifica_Nota_Ja_AutorizadaAsync(TipoProcessamento.Normal, dadosConsulta.NNF, dadosConsulta.Serie, dadosConsulta.Cnpj);
            if (retorno != null)
                retorno.Cache = true;

            //Consulta se realmente não foi autorizado e realiza req na sefaz
            if (retorno == null)
            {
                if(bConsulta_PDV)
                    await RetornaUlitmaContingencia_GeradaAsync(dadosConsulta.Cnpj, dadosConsulta.Serie.ToString(), dadosConsulta.NNF.ToString());

                // The request body is the serialized query; dataProximaConsulta stays null unless
                // the response headers let it be computed.
                var uri = JsonSerializerHelper.Serialize(dadosConsulta);
                DateTime? dataProximaConsulta = null;

                comunicacao = new Comunicacao(_unitOfWork, _dadosAutorizacao, _logger);
                (retorno, _dadosAutorizacao) = await comunicacao.RetornaDadosComunicacao(_dadosAutorizacao);
                if (retorno != null)
                {
                    await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
                    _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));

                    return (RetornoPadrao: retorno, sURLConsultaEspecifica);
                }


                string restext;
                try
                {
                    var strConsultaEspecifica = "";
                    if (consultaGeral) strConsultaEspecifica = "Geral";

                    // Endpoint choice: bSomente_Consulta true uses ConsultaNFCeNumero, false uses
                    // ConsultaNFCe, and consultaGeral appends "Geral". For example,
                    // bSomente_Consulta false with consultaGeral true gives
                    // "api/NFCWebApi/ConsultaNFCeGeral".
                    var strURL = "api/NFCWebApi/ConsultaNFCeNumero";
                    if (!bSomente_Consulta) strURL = "api/NFCWebApi/ConsultaNFCe";

                    strURL = strURL + strConsultaEspecifica;

                    restext = await comunicacao.ExecutaHttpAsync(TipoHttp.Post, strURL, uri);

                    retorno = JsonSerializerHelper.Deserialize<RetornoPadrao>(restext);

                    var _webHeaderCollection = comunicacao.MyWebHeaderCollection;
                    if (_webHeaderCollection != null)
                    {
                        var header = "";
                        try
                        {
                            // Only the first header whose name matches EXPIRES, ignoring case, is
                            // read; a value shorter than 26 characters is set to null and handled
                            // as if absent.
                            for (int i = 0; i < _webHeaderCollection.Count; ++i)
                            {
                                if (_webHeaderCollection.GetKey(i).Equals("EXPIRES", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    header = _webHeaderCollection.Get(i);
                                    if (header.Length < 26) header = null;
                                    break;
                                }
                            }

                            if (!string.IsNullOrEmpty(header))
                            {
                                // The header is read by position: characters 0-1 month, 3-4 day,
                                // 6-9 year, 11-18 time and 20-22 the hour offset. The local time
                                // formatted as "dd/MM/yyyy HH:mm:sszzz" has its hour offset at
                                // 19-22 (the first 19 characters are date and time).
                                var tempoSEFAZ = int.Parse(header.Substring(20, 3));
                                var tempoServidor = int.Parse(DateTime.Now.ToString("dd/MM/yyyy HH:mm:sszzz").Substring(19, 3));

                                // Switching the thread culture to pt-BR makes DateTime.Parse read
                                // the rebuilt string as day/month/year. This setting stays on the
                                // current thread after the call.
                                Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR", false);
                                dataProximaConsulta = DateTime.Parse(header.Substring(3, 2) + "/" + header.Substring(0, 2) + "/" + header.Substring(6, 4) + " " + header.Substring(11, 8));

                                // Offset difference in hours, negated and turned into minutes.
                                // Example: header offset -02 and server offset -03 give (-2 - -3)
                                // * -1 = -1, then -60, so the header time is moved back by 60
                                // minutes.
                                var dif = (tempoSEFAZ - tempoServidor) * -1;

                                //Tempo para converter em MINUTOS
                                dif = dif * 60;

                                dataProximaConsulta = dataProximaConsulta.Value.AddMinutes(dif);
                            }
                            else
                            {
                                // With no usable EXPIRES header, the next query is set to now plus
                                // the issuer's Tempo_Nova_Consulta minutes. Any parsing error is
                                // only logged, leaving dataProximaConsulta as it was.
                                dataProximaConsulta = DateTime.Now.AddMinutes(emissor.Tempo_Nova_Consulta);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogAsError(ex, "DataProximaConsulta=" + header + " Exception=" + ex.Message, _webHeaderCollection, false, nameof(ConsultaGeralAsync));
                        }
                    }

                    if (bConsulta_PDV)
                    {
                        if (retorno.DataAlteracao != null)
                            if (DataAlteracao != null)
                            {
                                // Both timestamps are formatted as yyyyMMddHHmmss and parsed to
                                // 14-digit numbers, so a later moment is a larger number.
                                // AtualizaEmissores becomes true when the server's DataAlteracao
                                // is newer than the local one.
                                AtualizaEmissores = long.Parse(DataAlteracao.Value.ToString("yyyyMMddHHmmss")) < long.Parse(retorno.DataAlteracao.Value.ToString("yyyyMMddHHmmss"));
                            }

                        if (AtualizaEmissores)
                            RecarregarCnpj = emissor.CnpjCpf;

                        // The online/offline state is updated from Central_Contingencia only when
                        // the status is not M9999, the issuer allows contingency and the server
                        // sent a value.
                        if (retorno.cStat != "M9999" && emissor.Permite_Contingencia == 1)
                            if (retorno.Central_Contingencia != null)
                                await Client_Online_OfflineAsync((Boolean)retorno.Central_Contingencia);
                    }

                    // The result is saved as an authorization record unless it is M0018 with no
                    // next-query date.
                    if (retorno.cStat != "M0018" || dataProximaConsulta != null)
                    {
                        await _utilRetorno.Salva_Retorno_AutorizacaoAsync(TipoProduto.NFCE, TipoProcessamento.Normal, dadosConsulta.NNF, dadosConsulta.Serie, dadosConsulta.Cnpj, "", retorno, _dadosAutorizacao.UrlAutorizacao, "", dataProximaConsulta);
                    }
                }
                catch (Exception ex)
                {
                    retorno = new RetornoPadrao();
                    _logger.LogAsError(ex, ex.Message, nameof(ConsultaGeralAsync));
                    // An exception whose message contains "ERRAUT008" becomes the
                    // invalid-user-or-password error and sets Usuario_Senha_Invalido; any other
                    // exception becomes the generic return error.
                    if (ex.Message.Contains("ERRAUT008"))
                        retorno = msgErros.RetornaErro(CodigosErro.UsuarioSenhaInvalido, new string[] { ex.Message });
                    else
                        retorno = msgErros.RetornaErro(CodigosErro.ErroRetorno, new string[] { ex.Message });

                    retorno.Usuario_Senha_Invalido = ex.Message.Contains("ERRAUT008");
                }
            }


            //Se o Status é de Autorizada ou Cancelada ou Denegada redireciona para gerar o DANFE caso esteja permitido na configuração.
            if (!bConsultaSAP)
            {
                // For calls not marked as SAP, a DANFE is generated for any status in
                // CodStatusFinalAutorizacao or M0015. Salva_Danfe_XML is called for every status,
                // with the same path rule as in the SAT branch.
                if (ConstsCommon.CodStatusFinalAutorizacao.Contains(retorno?.cStat) || retorno?.cStat == "M0015")
                    await _utilRetorno.Gera_DanfeAsync(retorno, dadosConsulta.GeraDanfe, dadosConsulta.GeraDanfe56mm, dadosConsulta.TpDanfe, dadosConsulta.ImpDestConsumidor, dadosConsulta.ExtensaoDanfe);
                _utilRetorno.Salva_Danfe_XML(retorno, dadosConsulta.DevolveXml, config.Permite_Salvar_XML_Danfe == 1 ? config.PathDanfe : "", config.Permite_Salvar_XML_Danfe == 1 ? config.PathXML : "", dadosConsulta.ExtensaoDanfe);
            }
                

            //Verifica se exite Processo INCOMPLETO e se o mesmo já foi realizado a 30 MIN 
            if (retorno?.cStat == "M0018" && retornoProcessoIncompleto != null)
            {
                var solucionado = false;

                // An M0018 after an incomplete process counts as solved when it came from the
                // local authorized record, or when the incomplete-process record's data is within
                // the last 30 minutes. In both cases the status and motive are replaced with the
                // FalhaEmissaoRetorno error.
                if (retorno.Cache is bool valor && valor)
                {
                    solucionado = true;
                }
                else
                {
                    //Verifica se Foi Atualizado nos últimos 30 minutos
                    var filtros = new FiltrosNota { Cnpj = dadosConsulta.Cnpj, Serie = dadosConsulta.Serie.ToString(), Nota = dadosConsulta.NNF.ToString() };
                    var ctx = _unitOfWork.NotaProcessoIncompletoRepository.GetNotaProcessoIncompletoFiltrosAsync(filtros, (Int32)TipoProduto.NFCE, false);

                    if (ctx.FirstOrDefault().data > DateTime.Now.AddMinutes(-30)) solucionado = true;
                }

                if (solucionado)
                {
                    var novo = msgErros.RetornaErro(CodigosErro.FalhaEmissaoRetorno);
                    retorno.cStat = novo.cStat;
                    retorno.xMotivo = novo.xMotivo;
                }
            }


            // Final status rewrites: M0053 and M9999 always become M0020, and MC005 becomes M0020
            // only when an incomplete-process record was found earlier. Only M0053 also gets the
            // M0020 consult message.
            if (retorno.cStat == "M0053")
            {
                retorno.cStat = "M0020";
                retorno.xMotivo = Erros.MensagemConsultaM0020;
                _logger.LogAsInformation(Erros.MensagemConsultaM0020 + " " + retorno.xMotivo, nameof(ConsultaGeralAsync));
            }


            if (retorno.cStat == "M9999")
                retorno.cStat = "M0020";

            if(retorno.cStat == "MC005" && retornoProcessoIncompleto != null)
                retorno.cStat = "M0020";
            

            // The configuration is refreshed once more before the response is completed, logged
            // with authentication and authorization times, and recorded by
            // GravaRetornoConsultaAsync. sURLConsultaEspecifica is returned as it was received.
            config = await _unitOfWork!.ConfiguracaoRepository!.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            await _utilRetorno.Complementa_Informacoes_RetornoAsync(retorno, config, emissor);
            _logger.LogAsInformation(InfrastructureUtil.TempoRetornoProcessamento(dtInicio_Autorizacao, comunicacao?.Tempo_Autenticacao, comunicacao?.Tempo_Autorizacao), retorno, false, nameof(ConsultaGeralAsync));
            await GravaRetornoConsultaAsync(TipoProduto.NFCE, dadosConsulta.NNF, dadosConsulta.Serie, dadosConsulta.Cnpj, retorno);

            return (RetornoPadrao: retorno, sURLConsultaEspecifica);
        }
    }
}
