/*
 * Runs every two minutes as a background worker that checks the SAT fiscal device reached through
 * a LOCALHOST host, then rechecks networked SAT hosts flagged with errors. Each cycle,
 * ExecuteRecurrenceAsync calls ProcessarSat, which loads the principal issuer and configuration,
 * passes several gates, replays a persisted device session at most once a day, queries operational
 * status and records success or error on both the in-memory HostSat and its HostComunicacaoSat
 * row. ProcessarSatRede follows unless TerminateThread was set. Static ClientParameters flags and
 * the lastDateProcessar field carry state between cycles. When Executar_Configuracoes_SAT is 1, a
 * successful check continues into network setup, activation, signature association and an
 * end-to-end test.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Client.BLL;
using Client.BLL.Classes;
using Client.BLL.Common;
using Client.BLL.Infrastructure;
using Client.BLL.Produtos;
using Client.VALNENEX;
using Client.VALNENEX.Context;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.DAL;

using Client.Extensions;
using Client.Interfaces;
using Client.Common.External;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Client.Infrastructure;
using System.Text;
using Client.Common.External.Model;
using MidaZa.Domain;
using MidaZa.Domain.Extensions;

namespace Client.HostedServices
{
    /// <summary>
    /// _logger, TerminateThread and WaitCustomPeriod are not declared in this class and come from
    /// BackgroundRecurrentWorker, which also supplies the db context to each recurrence.
    /// </summary>
    public class ProcessarSatWorker : BackgroundRecurrentWorker
    {
        private readonly Client.Interfaces.IAdapter _defaultAdapter;
        private readonly Client.Common.Interfaces.ILoggerAdapter _loggerAdapter;
        /// <summary>
        /// Time of the last successful local status check. It is set to the construction time, so a
        /// cycle within Ciclo_Threads minutes of startup is throttled by CheckIfSatContainsAnError
        /// unless a subscription search is pending.
        /// </summary>
        private DateTime lastDateProcessar = DateTime.Now;
        /// <summary>
        /// Captured at the start of every cycle so the session loop in ValidatesSessionPersistence
        /// can stop when the host shuts down.
        /// </summary>
        private CancellationToken _stoppingToken;

        /// <summary>
        /// A missing last-error date counts as one day ago. The device is consulted again only
        /// after tempoEstabilizacao minutes. With 5 minutes and an error at 10:00, a call at 10:03
        /// does nothing and a call at 10:06 consults the device.
        /// </summary>
        private static void AtualizaStatusErrorHostSat(DateTime? dataUltimoErro, int tempoEstabilizacao, HostSat hostSat, ClientCoreDBContext db, GerenciadorSat gerenciadorSat)
        {
            if (!dataUltimoErro.HasValue)
            {
                dataUltimoErro = DateTime.Now.AddDays(-1);
            }

            var difEm = DateTime.Now - dataUltimoErro.Value;

            if (difEm.TotalMinutes < tempoEstabilizacao)
            {
                return;
            }

            // Only "08000" clears the error. Any other code, or no reply (the null-conditional
            // makes the comparison false), re-registers the error, which stamps a new
            // DataUltimoErro and restarts the waiting window.
            var retorno = gerenciadorSat.Consultar(hostSat);

            if (retorno?.EEEEE == "08000")
            {
                RemoveError(hostSat.Id, db);
                hostSat.RemoveError();
                return;
            }

            hostSat.RegistraErro();
            RegistraErro(hostSat.Id, db);
        }

        /// <summary>
        /// Returns true only when the fiscal integrator is in use and the MFe consultation date is
        /// already today. ProcessarSat stamps that date right after this check, so with the
        /// integrator only the first cycle of each day gets past this gate. Without the integrator
        /// the result is false every time.
        /// </summary>
        private static bool CheckExecuteThread(Configuracoes config, MidaZa.Domain.Models.Config.DadosEmissor dadosEmissor)
        {
            if (!AbstractIntegradorFiscal.UsaIntegradorFiscal(dadosEmissor, config))
            {
                return false;
            }

            if (ClientParameters.ProcessatSAT.MFeConsultationDate != DateTime.Today)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks the stored row for this host id as failed and stamps the current time, which
        /// starts the stabilization window read by CheckIfSatContainsAnError and
        /// AtualizaStatusErrorHostSat.
        /// </summary>
        private static void RegistraErro(long id, ClientCoreDBContext db)
        {
            var hostComBll = new HostComunicacaoSatBll(db);
            var hostCom = hostComBll.GetHostComunicacaoSat().FirstOrDefault(x => x.ID_hostComunicacaoSAT == id);

            hostCom.OcorreuErro = true;
            hostCom.DataUltimoErro = DateTime.Now;

            hostComBll.Update(hostCom);
        }

        /// <summary>
        /// Clears the stored error state. A null numeroSerieSat leaves the saved serial number as
        /// it is; ProcessarSat passes the serial the device reported.
        /// </summary>
        private static void RemoveError(long id, ClientCoreDBContext db, string numeroSerieSat = null)
        {
            var hostComBll = new HostComunicacaoSatBll(db);
            var hostCom = hostComBll.GetHostComunicacaoSat().FirstOrDefault(x => x.ID_hostComunicacaoSAT == id);

            hostCom.OcorreuErro = false;
            hostCom.DataUltimoErro = null;

            if (numeroSerieSat != null)
            {
                hostCom.nroSerieSAT = numeroSerieSat;
            }

            hostComBll.Update(hostCom);
        }

        /// <summary>
        /// A true result makes ProcessarSat skip the cycle with no changes; false lets it go on to
        /// the device. A pending subscription search always proceeds.
        /// </summary>
        private bool CheckIfSatContainsAnError(HostSat hostSat, Configuracoes config, ClientCoreDBContext db)
        {
            if (ClientParameters.Processar.ShouldSeekSatSubscription)
            {
                return false;
            }

            var hostComBll = new HostComunicacaoSatBll(db);
            // Only a row that has the error flag set is loaded here. If its stabilization time has
            // passed (a missing date counts as one day ago), the device is retried.
            var hostCom = hostComBll.GetHostComunicacaoSat().FirstOrDefault(x => x.ID_hostComunicacaoSAT == hostSat.Id && x.OcorreuErro);

            if (hostCom != null)
            {
                var dataUltimoErro = DateTime.Now.AddDays(-1);

                if (hostCom.DataUltimoErro.HasValue)
                {
                    dataUltimoErro = hostCom.DataUltimoErro.Value;
                }

                var difEm = DateTime.Now - dataUltimoErro;

                if (difEm.TotalMinutes >= hostSat.TempoEstabilizacao)
                {
                    return false;
                }
            }

            // A host with no in-memory error is throttled to one full check per Ciclo_Threads
            // minutes. With Ciclo_Threads 10 and a last success at 10:00, a cycle at 10:06 returns
            // true and one at 10:12 returns false.
            if (!hostSat.OcorreuErro)
            {
                var setDateNull = lastDateProcessar < DateTime.Now.AddMinutes(config.Ciclo_Threads * -1);

                if (setDateNull)
                {
                    return false;
                }

                return true;
            }

            // TimeSpan.Minutes is only the minutes part (0 to 59), not TotalMinutes, so an error 1
            // h 3 min old gives 3 here.
            var dif = DateTime.Now - hostSat.DataUltimoErro;

            if (dif.Minutes < hostSat.TempoEstabilizacao)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The first item tells the caller to send the configuration again. That happens only when
        /// the device gives no reply and the code equals the literal that ProcessarSat passes. When
        /// a reply arrives, the second item is that reply serialized with a CRLF for the setup log.
        /// </summary>
        private (bool, string) ExecuteNetworkLoadProcedure(string codigoAtivacao, string configuracaoRede, ClientCoreDBContext db)
        {
            var sat = new Sat(_loggerAdapter, "ConfigurarRede_SAT", configuracaoRede + "|" + codigoAtivacao, db);
            var interfaceDeRede = sat.ConfigurarInterfaceDeRede(configuracaoRede, codigoAtivacao);

            _logger.LogAsInformation("Configuração de Rede" + (interfaceDeRede == null ? " Não houve retorno do SAT" : ""), interfaceDeRede);

            if (interfaceDeRede == null)
            {
                if (codigoAtivacao != "00000000")
                {
                    return (false, null);
                }

                return (true, null);
            }

            return (false, interfaceDeRede.Serialize() + "\r\n");
        }

        private void ProcessarSat(ClientCoreDBContext db)
        {
            try
            {
                // Backdating the timestamp by a day makes the Ciclo_Threads throttle treat the
                // last success as old, so a cycle that follows the clearing of this flag is not
                // skipped.
                if (ClientParameters.Processar.ShouldSeekSatSubscription)
                {
                    lastDateProcessar = DateTime.Now.AddDays(-1);
                }

                var emisBll = new EmissorPrincipalBll(db);
                var emitBll = new EmitBll(db);
                var emisPrincipal = emisBll.GetEmissorPrincipal();

                Client.VALNENEX.Emit emit = null;

                if (emisPrincipal != null)
                {
                    emit = emitBll.GetEmitByCNPJ(emisPrincipal.CNPJ);
                }

                MidaZa.Domain.Models.Config.DadosEmissor dadosEmissor = null;

                // This exit, and those for an unreadable issuer record, no SAT use, the daily
                // integrator gate, the emulator and a missing local host, clear the subscription
                // flag so no search stays pending.
                if (emit == null)
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                dadosEmissor = emit.dadosEmissor.Deserialize<MidaZa.Domain.Models.Config.DadosEmissor>();

                if (dadosEmissor == null)
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                // Unlike the other exits, this one sets TerminateThread, which makes
                // ExecuteRecurrenceAsync skip ProcessarSatRede, and it leaves the subscription
                // flag untouched.
                if (!Convert.ToBoolean(dadosEmissor.Permite_CFe_SAT))
                {
                    TerminateThread = true;
                    return;
                }

                var configuracoesBll = new ConfiguracoesBll(db);
                var config = configuracoesBll.GetConfiguracoes();

                // GetHashCode on an int-backed enum yields its numeric value, so this compares the
                // stored number with Nenhum's value. The same applies to the Emulador check below.
                if (config.utilizaSAT == TipoSolicitacaoVenda.Nenhum.GetHashCode())
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                if (CheckExecuteThread(config, dadosEmissor))
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                // The date is stamped even when the integrator is not in use. CheckExecuteThread
                // only reads it in the integrator case.
                ClientParameters.ProcessatSAT.MFeConsultationDate = DateTime.Today;

                if (config.fabricante == Common.Models.Fabricante.Emulador.GetHashCode())
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                var gerenciadorSat = new GerenciadorSat(db, _loggerAdapter);

                // Only the first host whose URL contains LOCALHOST, in any letter case, is checked
                // here. All other hosts are left to ProcessarSatRede.
                var hostSat = gerenciadorSat.GetListSat().FirstOrDefault(f => f.Url.Contains("LOCALHOST", StringComparison.CurrentCultureIgnoreCase));

                if (hostSat == null)
                {
                    ClientParameters.Processar.ShouldSeekSatSubscription = false;
                    return;
                }

                var checkRelatedError = CheckIfSatContainsAnError(hostSat, config, db);

                if (checkRelatedError)
                {
                    return;
                }

                // Runs before the status query and may stay in its polling loop until the device
                // confirms the saved session or the worker stops.
                ValidatesSessionPersistence(config, db);

                _logger.LogAsInformation($"Carregando Fabricante pelo Serviço {NomeFabricante.RetornaNomeFabricante(config.fabricante)}");

                var sat = new Sat(_loggerAdapter, "ProcessarSAT ConsultarStatusOperacional", "", db);

                // The device is usable only if this Sat reports SAT use and the manufacturer
                // driver loaded. On failure the driver is unloaded so the next cycle loads it
                // afresh.
                var leuADLL = sat.Utiliza_SAT && SatDeviceDriver.Initialized;

                if (!leuADLL)
                {
                    hostSat.RegistraErro();

                    RegistraErro(hostSat.Id, db);
                    SatDeviceDriver.Unload();

                    _logger.LogAsInformation($"Não foi possível carregar a DLL do Fabricante.");

                    return;
                }

                var retorno = sat.ConsultarStatusOperacional(config.codigoAtivacaoSAT);

                var txt = "Não houve retorno do aparelho";

                if (retorno != null)
                {
                    var options = new JsonSerializerOptions
                    {
                        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                        PropertyNameCaseInsensitive = true,
                        WriteIndented = true
                    };

                    txt = retorno.Serialize(options);
                    txt = $"Status Operacional SAT: {txt}";
                }

                _logger.LogAsInformation(txt);

                if (retorno == null)
                {
                    hostSat.RegistraErro();
                    RegistraErro(hostSat.Id, db);
                    SatDeviceDriver.Unload();

                    return;
                }

                // Only "10000" counts as a healthy device. No reply or any other code records the
                // error in memory and in the database and unloads the driver.
                if (retorno.EEEEE != "10000")
                {
                    hostSat.RegistraErro();
                    RegistraErro(hostSat.Id, db);
                    SatDeviceDriver.Unload();
                    return;
                }

                var modSatBll = new ModeloSatBll(db);
                var modSat = modSatBll.Get(config.modeloSAT);
                modSat.Versao_SAT = retorno.VER_SB;
                // Replace changes every "00", not just the prefix: "00.07" becomes "0.07". "00.06"
                // becomes "0.06" and is then stored as "0.07" by the next check.
                modSat.Versao_layout = retorno.VER_LAYOUT.StartsWith("00") ? retorno.VER_LAYOUT.Replace("00", "0") : retorno.VER_LAYOUT;

                if (modSat.Versao_layout == "0.06")
                {
                    modSat.Versao_layout = "0.07";
                }

                modSatBll.Update(modSat);

                hostSat.RemoveError();
                RemoveError(hostSat.Id, db, retorno.NSERIE);

                // The search uses the serial the device just reported. The flag stays set while
                // the search returns false, so it runs again next cycle.
                if (ClientParameters.Processar.ShouldSeekSatSubscription)
                {
                    var objDadosSat = sat.ChangeDadosEmissorHomologacao(ref dadosEmissor, emisPrincipal.CNPJ!);
                    var updateReturn = _defaultAdapter.SatSubscriptionSearch(objDadosSat, retorno.NSERIE!, Convert.ToBoolean(dadosEmissor.Inativo), db);
                    ClientParameters.Processar.ShouldSeekSatSubscription = !updateReturn;
                }

                // Marks this cycle as the last success for the Ciclo_Threads throttle. Errors and
                // early exits above leave the previous value.
                lastDateProcessar = DateTime.Now;

                // The setup chain below resets this setting to 0 only when it reaches the end. A
                // stop at any step leaves it at 1, so the chain runs again on a later successful
                // cycle.
                if (config.Executar_Configuracoes_SAT != 1)
                {
                    return;
                }

                var emitenteBll = new EmitBll(db);
                var emitente = emitenteBll.GetEmitByCNPJ(emisPrincipal.CNPJ!);

                if (emitente == null)
                {
                    return;
                }

                // Collects each step's serialized reply, which is saved to
                // Retorno_Configuracao_SAT once the chain completes.
                var sb = new StringBuilder();

                var codigoAtivacao = "00000000";

                // If the first attempt gets no reply, the configuration is sent once more and only
                // the second reply text is added. Appending a null string adds nothing.
                var (executado, textoConteudo) = ExecuteNetworkLoadProcedure(codigoAtivacao, config.Configuracao_Rede, db);

                sb.Append(textoConteudo);

                if (executado)
                {
                    textoConteudo = ExecuteNetworkLoadProcedure(codigoAtivacao, config.Configuracao_Rede, db).Item2;
                    sb.Append(textoConteudo);
                }

                sat = new Sat(_loggerAdapter, "Ativar_SAT", TipoCertificado.AcSat.ToString() + "|" + emitente.CNPJ + "|" + emitente.UF + "|" + config.codigoAtivacaoSAT, db);

                // The certificate type is parsed from text to int. The UF text is parsed by name
                // into UfCode and passed as its number; a name outside the enum throws and ends
                // the cycle in the catch.
                retorno = sat.AtivarSAT(int.Parse(config.tipoCertificadoSAT!), emitente.CNPJ!, (int)Enum.Parse(typeof(MidaZa.Domain.Models.UfCode), emitente.UF!), config.codigoAtivacaoSAT);

                _logger.LogAsInformation($"Ativação Automática{(retorno == null ? " Não houve retorno do SAT" : "")}", retorno);

                if (retorno == null)
                {
                    return;
                }

                // Only these three activation codes let the chain continue. Any other code is
                // still added to the log text, but the chain stops and the run flag stays at 1.
                var checkLevel1 = retorno.EEEEE == "04000" || retorno.EEEEE == "04003" || retorno.EEEEE == "04006";

                sb.Append(retorno.Serialize() + "\r\n");

                if (!checkLevel1)
                {
                    return;
                }

                sat = new Sat(_loggerAdapter, "AssociarAssinatura_SAT", emitente.CNPJ!, db);
                retorno = sat.AssociarAssinatura(emitente.CNPJ!);

                _logger.LogAsInformation($"Associação de Assinatura{(retorno == null ? " Não houve retorno do SAT" : "")}", retorno);

                if (retorno == null)
                {
                    return;
                }

                // Association must return "13000" for the end-to-end test to run.
                var checkLevel2 = retorno.EEEEE == "13000";

                sb.Append(retorno.Serialize() + "\r\n");

                if (!checkLevel2)
                {
                    return;
                }

                sat = new Sat(_loggerAdapter, "TesteFimAFim_SAT", "", db);
                var objRetornoFinal = sat.TesteFimAFim(config.codigoAtivacaoSAT);

                _logger.LogAsInformation($"Teste Fim a Fim{(objRetornoFinal == null ? " Não houve retorno do SAT" : "")}", objRetornoFinal);

                // A missing end-to-end reply does not stop the chain: the configuration is still
                // saved and the run flag reset.
                if (objRetornoFinal != null)
                {
                    sb.Append(objRetornoFinal.Serialize());
                }

                // Configuration is read again and only the run flag and the collected replies are
                // changed before saving.
                config = configuracoesBll.GetConfiguracoes();
                config.Executar_Configuracoes_SAT = 0;
                config.Retorno_Configuracao_SAT = sb.ToString();

                configuracoesBll.UpdateConfiguracoes(config);
            }
            catch (Exception ex)
            {
                // Every exception in the cycle is logged and swallowed, so the worker keeps its
                // schedule. Database changes already made in this cycle are not undone here.
                _logger.LogAsError(ex, $"Erro inesperado");
            }
        }

        /// <summary>
        /// Handles every host whose URL lacks LOCALHOST in two passes: hosts whose in-memory state
        /// shows an error, then hosts whose stored row is flagged. A host flagged in both places
        /// can be consulted twice in one cycle, each time subject to its stabilization window.
        /// </summary>
        private void ProcessarSatRede(ClientCoreDBContext db)
        {
            var gerenciadorSat = new GerenciadorSat(db, _loggerAdapter);

            var hostRedeList = gerenciadorSat.GetListSat().Where(f => !f.Url.Contains("LOCALHOST", StringComparison.CurrentCultureIgnoreCase)).ToList();

            if (hostRedeList.Count == 0)
            {
                return;
            }

            foreach (var hostSat in hostRedeList)
            {
                if (hostSat.OcorreuErro)
                {
                    AtualizaStatusErrorHostSat(hostSat.DataUltimoErro, hostSat.TempoEstabilizacao, hostSat, db, gerenciadorSat);
                }
            }

            var dbSatBll = new HostComunicacaoSatBll(db);
            // This query is deferred and is enumerated only in the loop below, after the first
            // pass has run. Flagged rows that match no network host, such as the local one, are
            // skipped.
            var satErrors = dbSatBll.GetHostComunicacaoSat().Where(x => x.OcorreuErro);

            foreach (var hostComunicacaoSAT in satErrors)
            {
                var hostDB = hostRedeList.FirstOrDefault(x => x.Id == hostComunicacaoSAT.ID_hostComunicacaoSAT);

                if (hostDB == null)
                {
                    continue;
                }

                AtualizaStatusErrorHostSat(hostComunicacaoSAT.DataUltimoErro, hostComunicacaoSAT.tempoEstabilizacao, hostDB, db, gerenciadorSat);
            }
        }

        private void ValidatesSessionPersistence(Configuracoes config, ClientCoreDBContext db)
        {
            // Runs at most once a day. The date is stamped before the manufacturer checks, so a
            // day with no usable session, or a shutdown during the loop, is not retried until
            // tomorrow.
            if (ClientParameters.Processar.SatProcessingDate == DateTime.Today)
            {
                return;
            }

            var fabricanteBll = new FabricantesAutorizadosDal(db);
            var jsonBll = new JsonDal(db);
            var autorizBLL = new AutorizacoesPendentesDal(db);

            ClientParameters.Processar.SatProcessingDate = DateTime.Today;

            // Needs an authorized manufacturer matching the configured one, with session
            // persistence on and a nonzero saved session number.
            var oFabricante = fabricanteBll.GetAll().FirstOrDefault(f => f.Id_fabricante == config.fabricante);

            if (oFabricante == null)
            {
                return;
            }

            if (!oFabricante.usa_persistencia_sessao)
            {
                return;
            }

            if (oFabricante.Session == 0)
            {
                return;
            }

            // Looks for a pending record tied to that session number. Without one, the device is
            // still polled, and the session is cleared afterwards.
            var oJson = jsonBll.GetQuery().Where(f => f.Session == oFabricante.Session).FirstOrDefault();

            if (oJson == null)
            {
                _logger.LogAsInformation("Sessão não existe no Client");
            }

            string retornoSAT = "";
            var listaField = Array.Empty<string>();

            var Repetir = true;
            bool mustWaitOnError = false;
            RetornoSat? retornoObject = null;
            Sat? sat = null;

            // This loop ends when the device reports the same session number that was saved
            // for the manufacturer, or when the worker is stopping. Failures set Repetir, which
            // reloads the driver on the next pass. A mismatched number or a "98" code just polls
            // again one second later.
            while (true)
            {
                if (_stoppingToken.IsCancellationRequested)
                {
                    return;
                }

                WaitCustomPeriod(1000);

                try
                {
                    if (Repetir)
                    {
                        Repetir = false;

                        SatDeviceDriver.Unload();

                        sat = new Sat(_loggerAdapter, "Processar ConsultarNumeroSessaoSemConverter", "", db);
                        var leuADLL = sat.Utiliza_SAT && SatDeviceDriver.Initialized;

                        if (!leuADLL)
                        {
                            _logger.LogAsInformation($"Não foi possível carregar a DLL do Fabricante.");
                            Repetir = true;
                        }
                        else
                        {
                            _logger.LogAsInformation($"Consultando Sessão {oFabricante.Session}");
                        }

                        // The first driver reload happens at once. Because mustWaitOnError is
                        // never reset, every later reload waits a further 60 seconds on top of the
                        // one-second pause.
                        if (mustWaitOnError)
                        {
                            WaitCustomPeriod(60000);
                        }

                        mustWaitOnError = true;

                        continue;
                    }

                    // The session to query is the saved manufacturer session. SessionGlobal is
                    // refreshed from the JSON store before each query.
                    sat.SessionGlobal = jsonBll.GetSession();
                    retornoSAT = sat.ConsultarNumeroSessaoSemConverter(oFabricante.Session);
                    _logger.LogAsInformation<string>("Retorno da Consulta de Sessão", retornoSAT);

                    listaField = retornoSAT.Split('|');

                    retornoObject = sat.Parse("ConsultarNumeroSessao", listaField);

                    if (retornoObject == null)
                    {
                        Repetir = true;
                        continue;
                    }

                    if (!int.TryParse(retornoObject.EEEEE, out _))
                    {
                        Repetir = true;
                        continue;
                    }

                    // PadRight makes the code at least five characters so the fourth and fifth can
                    // be taken: "10098" yields "98" and keeps polling without a reload, while
                    // "098" pads to "09800" and yields "00".
                    if (retornoObject.EEEEE.PadRight(5, '0').Substring(3, 2) == "98")
                    {
                        continue;
                    }

                    if (!int.TryParse(retornoObject.numeroSessao, out var numeroDeSessao))
                    {
                        Repetir = true;
                        continue;
                    }

                    if (numeroDeSessao != oFabricante.Session)
                    {
                        continue;
                    }

                    break;
                }
                catch (Exception ex)
                {
                    Repetir = true;
                    _logger.LogAsError<string>(ex, "Exception na Consulta de Sessão.", retornoSAT);

                    continue;
                }
            }

            if (oJson != null)
            {
                Client.VALNENEX.AutorizacoesPendentes autorizacao = null;
                MidaZa.Domain.Models.RetornoPadrao retornoPadrao = null;

                // The last raw reply is parsed as a sale result when the pending record's API is
                // "Autoriza_NFCe", and otherwise as a cancellation result.
                retornoObject = sat.Parse(oJson.API == "Autoriza_NFCe" ? "EnviarDadosVenda" : "CancelarUltimaVenda", listaField);

                if (oJson.API == "Autoriza_NFCe")
                {
                    if (retornoObject.EEEEE == "06000")
                    {
                        var (numeroNota, serieNota) = UtilCommon.GetNumberAndSerial(retornoObject, false);
                        retornoPadrao = sat.Retorno_Autorizacao(oFabricante.Session.ToString(), retornoObject, numeroNota, serieNota);
                        oJson.chave_Autorizacao = retornoPadrao.chNFe;
                    }
                }
                else
                {
                    if (retornoObject.EEEEE == "07000")
                    {
                        var numeroNota = UtilTransformadores.GetConteudoTag(retornoObject.arquivoCFeBase64, "ide");
                        retornoPadrao = sat.Retorno_Cancelamento(oFabricante.Session.ToString(), retornoObject, numeroNota);
                    }
                }

                oJson.numeroNota = retornoPadrao?.nCFe;
                // The serial is left-padded to nine digits and its last five are kept: "123456789"
                // gives "S56789" and "12345" gives "S12345".
                oJson.serie = "S" + retornoPadrao?.nSerieSAT.PadLeft(9, '0').Substring(4, retornoPadrao.nSerieSAT.PadLeft(9, '0').Length - 4);
                oJson.URL_Autorizacao = retornoPadrao?.xUrlDanfe;
                oJson.retornoSAT = retornoSAT;
                // The record is marked "C" and saved whatever code was returned. When neither
                // success code matched, the note number and URL are null.
                oJson.status = "C";
                oJson.xmlSAT = "";

                jsonBll.Update(oJson);

                // A pending-authorization row is created only for sale "06000" or cancellation
                // "07000" results.
                if (retornoObject.EEEEE == "06000" || retornoObject.EEEEE == "07000")
                {
                    var emit = UtilTransformadores.GetConteudoTag(retornoObject.arquivoCFeBase64, "emit");

                    if (string.IsNullOrWhiteSpace(emit))
                    {
                        // If the emit tag cannot be read directly, the text between the tags is
                        // cut out and the closing tag is added back, so the CNPJ can be read from
                        // the fragment.
                        emit = UtilTransformadores.RetornarConteudoEntre(retornoObject.arquivoCFeBase64, "<emit>", "</emit>") + "</emit>";
                    }

                    var cnpjEmit = UtilTransformadores.GetConteudoTag(emit, "CNPJ");

                    var emitBll = new EmitBll(db);
                    var emitente = emitBll.GetEmitByCNPJ(cnpjEmit);

                    // Parsing nCFe as an int and back drops leading zeros, so "000123" is stored
                    // as "123". The raw device reply is stored zipped, and the status depends on
                    // whether this was a sale or a cancellation.
                    autorizacao = new Client.VALNENEX.AutorizacoesPendentes
                    {
                        data = DateTime.Now,
                        dataLimite = DateTime.Now.AddHours(-2),
                        numeroNota = int.Parse(retornoPadrao.nCFe!).ToString(),
                        serie = oJson.serie,
                        xml = "",
                        retorno_SAT = retornoSAT.EncodeToZIP(),
                        Lx_status = retornoObject.EEEEE == "06000" ? Common.Models.StatusContingencia.AutorizadoSaida.GetHashCode() : Common.Models.StatusContingencia.CanceladoSaida.GetHashCode(),
                        Id_produto = 7,
                        Id_emit = emitente.Id_emit,
                    };

                    autorizBLL.Save(autorizacao);
                }
            }

            // Clearing the saved session makes later daily checks return at the Session == 0 guard
            // until a new session is saved.
            oFabricante.Session = 0;
            fabricanteBll.Update(oFabricante);
        }

        /// <summary>
        /// Work is synchronous. The local device is processed first, and network hosts are handled
        /// only while TerminateThread is false.
        /// </summary>
        protected override async Task ExecuteRecurrenceAsync(ClientCoreDBContext db, CancellationToken stoppingToken)
        {
            _stoppingToken = stoppingToken;
            _logger.LogAsInformation("Processar SAT (START)");
            ProcessarSat(db);

            if (!TerminateThread)
            {
                ProcessarSatRede(db);
            }

            _logger.LogAsInformation("Processar SAT (END)");

            await Task.CompletedTask;
        }

        /// <summary>
        /// 120000 ms is two minutes between recurrences.
        /// </summary>
        protected override TimeSpan IntervalConfiguration()
        {
            return TimeSpan.FromMilliseconds(120000);
        }

        #region Constructors

        public ProcessarSatWorker(ILogger<ProcessarSatWorker> logger, IServiceScopeFactory serviceScopeFactory, IHttpClientEvo httpClientEvo, Client.Interfaces.IAdapter defaultAdapter) :
                                base(logger, serviceScopeFactory, httpClientEvo)
        {
            _logger.InitializeContextId();
            // Wraps the base logger so Sat and GerenciadorSat can log through the ILoggerAdapter
            // interface.
            _loggerAdapter = new LoggerDelegate(_logger);
            _defaultAdapter = defaultAdapter;
        }

        #endregion Constructors
    }
}
