/*
 * Sends stored note XML and event XML to each issuer's SAP API, one batch per cycle, with a
 * default spacing of one hour. IntegracaoSAPAsync first confirms that at least one issuer has
 * Endereco_API_SAP set. It then works in two phases over IntegracaoSapRepository rows: first notes
 * still awaiting sync, then rows whose note status has moved on but whose event status still
 * awaits. Both phases share the batch size, the Dt_Base cut-off, the cached issuer data per CNPJ
 * and the flag that decides the next recurrence period. Each handled row gets its return text, a
 * next-eligible time in data_fim and, when the transfer reports the process finished, status 3.
 */
using Client.VALNENEX;
using Client.VALNENEX.Model;
using Client.Common.Helpers;
using Client.Common.Interfaces;
using Client.Common.Models;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Interfaces.Repositories;
using Client.Infrastructure.Services;
using MidaZa.Domain.Models.Config;

namespace Client.HostedServices;

public class IntegracaoSapWorker : BackgroundRecurrentWorker
{
    private readonly ILoggerAdapter _loggerAdapter;

    #region Integração com SAP

    /// <summary>
    ///     Função Status processamento SAP
    ///     0-Dado ainda não enviado
    ///     1-Dado em processamento
    ///     2-Dado já enviado e foi gravado com sucesso na base do SAP
    ///     3-Dado processado com erro
    /// </summary>
    private async Task IntegracaoSAPAsync()
    {
        // Starts true so the finally block does not log "no SAP integration" when the run stops
        // early at the MustPostponeRun check.
        bool thereIsIntegration = true;

        try
        {
            var bMustPostponeRun = MustPostponeRun(DateTime.Now);
            var bExisteRegistrosIntegracao = false;

            // Postponing at this point sets three hours, while a postpone inside the note loop
            // sets one minute.
            if (bMustPostponeRun)
            {
                Cycles.RecurrencePeriod = TimeSpan.FromHours(3);

                return;
            }
            // From here on, any return before an issuer with an SAP address is found leaves this
            // false, so the finally block logs and sets three hours; an empty emitter list also
            // takes that path.
            thereIsIntegration = false;

            var emissores = await _unitOfWork.EmitRepository.GetEmissoresAsync();

            if (!emissores.Any())
                return;

            DadosEmissor? dadosEmissor = null;

            // Stops at the first issuer whose Endereco_API_SAP is not blank; dadosEmissor keeps
            // that issuer's data until the note loop replaces it.
            foreach (var emissor in emissores)
            {
                dadosEmissor = emissor.dadosEmissor.Deserialize<DadosEmissor>();

                if (!string.IsNullOrWhiteSpace(dadosEmissor.Endereco_API_SAP))
                {
                    thereIsIntegration = true;
                    break;
                }
            }

            if (!thereIsIntegration)
                return;

            var utilCommon = new UtilCommon(_unitOfWork, _loggerAdapter);
            bool BDCorrompido = utilCommon.ValidaPastaBDCorrompido();
            // If UtilCommon reports a corrupted database folder, only one row is taken per phase,
            // with no date filter or ordering; otherwise up to 100 rows are taken.
            int iQTDE = BDCorrompido ? 1 : 100;

            // Dt_Base is taken once, so both phases use the same cut-off: a row is picked only if
            // its data_fim is earlier than the moment this run started.
            DateTime Dt_Base = DateTime.Now;
            var integracoes = await _unitOfWork.IntegracaoSapRepository.SearchListAsync(o => o.StatusSincronizacaoSAP == (int)StatusSincronizacaoSap.AguardandoSincronizacao);
            var _IntegracaoSap = integracoes;
            if (!BDCorrompido)
            {
                // Ordering by CNPJ groups each issuer's rows, so the ultimoCnpj check below
                // reloads issuer data only when the CNPJ changes; for example, 100 rows over two
                // CNPJs cost two lookups.
                _IntegracaoSap = _IntegracaoSap.Where(o => o.data_fim < Dt_Base).OrderBy(x => x.CNPJ);
            }
            var notasParaIntegracaoSap = _IntegracaoSap.Take(iQTDE).ToList();

            var config = await _unitOfWork.ConfiguracaoRepository.GetConfiguracoesInDataBaseAndUpdateCacheAsync();
            // ultimoCnpj lives across both phases, so the event phase reuses the issuer data of
            // the last note's CNPJ when its first row has the same CNPJ.
            var ultimoCnpj = "";
            DataNotaClient DataNota = null;

            var transferDataToRepositoryResolve = new TransferDataToRepositoryResolve(_unitOfWork, _loggerAdapter);
            var bEncerrar = false;

            foreach (var oNotas in notasParaIntegracaoSap)
            {
                // Checked before each row; a postpone in the middle of the batch stops this phase
                // and, through bEncerrar, skips the event phase as well.
                bMustPostponeRun = MustPostponeRun(DateTime.Now);
                if (bMustPostponeRun)
                {
                    bEncerrar = true;
                    break;
                }

                if (ultimoCnpj != oNotas.CNPJ)
                {
                    dadosEmissor = await RecoversSenderDataAsync(oNotas.CNPJ);
                    ultimoCnpj = oNotas.CNPJ;
                }
                // An unknown CNPJ, or an issuer with no SAP address, is saved with this message
                // and with data_fim one hour ahead. When the date filter applies, the row is not
                // picked again until that hour has passed. Its status is left unchanged.
                if (dadosEmissor is null || string.IsNullOrEmpty(dadosEmissor.Endereco_API_SAP))
                {
                    oNotas.Retorno = "Emissor não cadastrado ou Falta Endereço da API SAP";
                    oNotas.data_fim = DateTime.Now.AddHours(1);
                    await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(oNotas);
                    continue;
                }
                // Set only once a row reaches the transfer step; the check after both loops uses
                // it to decide whether the next period becomes three hours.
                bExisteRegistrosIntegracao = true;

                string retornoIntegracaoSap = "";
                try
                {
                    // The continue still runs the finally block, so the no-XML text, the new
                    // data_fim and status 3 are all saved.
                    if (string.IsNullOrEmpty(oNotas.xml))
                    {
                        retornoIntegracaoSap = "Sem XML para Sincronização";
                        oNotas.StatusSincronizacaoSAP = 3; //retorno do processo.
                        continue;
                    }
                    // Rows whose Cod_Status_Sefaz is listed in
                    // ConstsCommon.CodStatusFinalInutilizacao are sent as Cancelado and all others
                    // as Nfe; GravarNovoRegistro is false for every transfer in this worker.
                    DataNota = new DataNotaClient
                    {
                        GravarNovoRegistro = false,
                        Xml = oNotas.xml,
                        TipoIntegracao = config.TipoIntegracao,
                        TipoProcessamento = ConstsCommon.CodStatusFinalInutilizacao.Contains(oNotas.Cod_Status_Sefaz) ? TipoProcessamento.Cancelado.GetHashCode() : TipoProcessamento.Nfe.GetHashCode(),
                        EnderecoApiSap = dadosEmissor.Endereco_API_SAP,
                        IdProduto = oNotas.Id_produto,
                        CodStatusSefaz = oNotas.Cod_Status_Sefaz
                    };
                    //método que transfere para a API SAP.
                    retornoIntegracaoSap = await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);
                }
                catch (Exception ex)
                {
                    _logger.LogAsError(ex, "Erro inesperado");
                    oNotas.data_fim = DateTime.Now.AddMinutes(2);
                    // The exception message becomes the return text, so the finally block still
                    // records the failure on the row.
                    retornoIntegracaoSap = ex.Message;
                }
                finally
                {
                    // Only a non-empty return text is saved. The row then gets data_fim 60 minutes
                    // ahead, and status 3 only when the transfer set DataNota.ProcessoFinalizado.
                    // An unfinished row therefore keeps its awaiting status and can be picked
                    // again after the hour.
                    if (!string.IsNullOrEmpty(retornoIntegracaoSap))
                    {
                        oNotas.data_fim = DateTime.Now.AddMinutes(60);
                        oNotas.Retorno = retornoIntegracaoSap;
                        if (DataNota?.ProcessoFinalizado == true)
                        {
                            oNotas.StatusSincronizacaoSAP = 3; //retorno do processo.
                        }
                        await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(oNotas);
                    }
                }
            }
            // Reached only when a postpone cut the note loop short; the one-minute period is set
            // and the event rows wait for a later run.
            if (bEncerrar)
            {
                /// aguarda 01 minuto
                Cycles.RecurrencePeriod = TimeSpan.FromMilliseconds(60000); 
                return;
            }


            // Event phase: rows whose note sync has left the awaiting status but whose
            // StatusSincronizacaoSAPEv still awaits, using the same Dt_Base filter, ordering and
            // batch size.
            integracoes = await _unitOfWork.IntegracaoSapRepository.SearchListAsync(o => o.StatusSincronizacaoSAP != (int)StatusSincronizacaoSap.AguardandoSincronizacao && o.StatusSincronizacaoSAPEv == (int)StatusSincronizacaoSap.AguardandoSincronizacao);

            _IntegracaoSap = integracoes;
            if (!BDCorrompido)
            {
                _IntegracaoSap = _IntegracaoSap.Where(o => o.data_fim < Dt_Base).OrderBy(x => x.CNPJ);
            }

            notasParaIntegracaoSap = new List<IntegracaoSap>();
            notasParaIntegracaoSap.AddRange(_IntegracaoSap.Take(iQTDE).ToList());

            foreach (var oNotas in notasParaIntegracaoSap)
            {
                // A postpone here clears bExisteRegistrosIntegracao, so the check after the loop
                // sets three hours even if earlier rows were sent.
                bMustPostponeRun = MustPostponeRun(DateTime.Now);
                if (bMustPostponeRun)
                {
                    bExisteRegistrosIntegracao = false;
                    break;
                }

                if (ultimoCnpj != oNotas.CNPJ)
                {
                    dadosEmissor = await RecoversSenderDataAsync(oNotas.CNPJ);
                    ultimoCnpj = oNotas.CNPJ;
                }
                if (dadosEmissor is null || string.IsNullOrEmpty(dadosEmissor.Endereco_API_SAP))
                {
                    oNotas.Retorno = "Emissor não cadastrado ou Falta Endereço da API SAP";
                    oNotas.data_fim = DateTime.Now.AddHours(1);
                    await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(oNotas);
                    continue;
                }
                bExisteRegistrosIntegracao = true;

                string retornoIntegracaoSap = "";
                try
                {
                    // A missing event XML marks only the event status as 3; the note status stays
                    // as it is.
                    if (string.IsNullOrEmpty(oNotas.xmlEvento))
                    {
                        retornoIntegracaoSap = "Sem XML para Sincronização";
                        oNotas.StatusSincronizacaoSAPEv = 3; //retorno do processo.
                        continue;
                    }
                    // Events carry both the note XML and the event XML and are always sent as
                    // TipoProcessamento.Evento.
                    DataNota = new DataNotaClient
                    {
                        GravarNovoRegistro = false,
                        Xml = oNotas.xml,
                        XmlEvento = oNotas.xmlEvento,
                        TipoIntegracao = config.TipoIntegracao,
                        TipoProcessamento = TipoProcessamento.Evento.GetHashCode(),
                        EnderecoApiSap = dadosEmissor.Endereco_API_SAP,
                        IdProduto = oNotas.Id_produto,
                        CodStatusSefaz = oNotas.Cod_Status_Sefaz
                    };
                    //método que transfere para a API SAP.
                    retornoIntegracaoSap = await transferDataToRepositoryResolve.TryTransferXmlToSAPRepositoryAsync(DataNota);
                }
                catch (Exception ex)
                {
                    _logger.LogAsError(ex, "Erro inesperado");
                    oNotas.data_fim = DateTime.Now.AddMinutes(2);
                    retornoIntegracaoSap = ex.Message;
                }
                finally
                {
                    // The return text starts as an empty string and is never null, so every row
                    // that reaches the try is saved here, whatever the transfer returned.
                    if (retornoIntegracaoSap is not null)
                    {
                        oNotas.data_fim = DateTime.Now.AddMinutes(60);
                        oNotas.Retorno = retornoIntegracaoSap;
                        // A finished event transfer sets both statuses to 3, so the row drops out
                        // of both phases' queries.
                        if (DataNota?.ProcessoFinalizado == true)
                        {
                            oNotas.StatusSincronizacaoSAP = 3; //retorno do processo.
                            oNotas.StatusSincronizacaoSAPEv = 3; //retorno do processo.
                        }
                        await _unitOfWork.IntegracaoSapRepository.AtualizarIntegracaoSapAsync(oNotas);
                    }
                }
            }
            // If neither phase reached a transfer, the next period becomes three hours; otherwise
            // this code leaves the period as it is.
            if (!bExisteRegistrosIntegracao)
            {
                Cycles.RecurrencePeriod = TimeSpan.FromHours(3);
            }
        }
        catch (Exception ex)
        {
            // This one-hour period applies to failures outside the per-row handlers, and the
            // finally block may replace it.
            Cycles.RecurrencePeriod = TimeSpan.FromHours(1);
            _logger.LogAsError(ex, "Erro inesperado");
        }
        finally
        {
            // Also reached after the early returns. When no issuer has an SAP address, or there
            // are no issuers, this logs and sets three hours, replacing the one-hour period if an
            // exception was thrown while the flag was still false.
            if (thereIsIntegration is false)
            {
                _logger.LogAsInformation("Emissor não utiliza Integração SAP");
                Cycles.RecurrencePeriod = TimeSpan.FromHours(3);
            }
        }

    }

    /// <summary>
    /// Returns null when no Emit row matches the CNPJ; otherwise returns the deserialized issuer
    /// data, which both loops still check for a missing SAP address.
    /// </summary>
    private async Task<DadosEmissor?> RecoversSenderDataAsync(string cnpj)
    {
        var emitente = await _unitOfWork.EmitRepository.GetEmitByCNPJAsync(cnpj);

        if (emitente is null)
            return null;

        var dadosEmissor = emitente.dadosEmissor.Deserialize<DadosEmissor>();

        return dadosEmissor;
    }

    #endregion Integração com SAP

    protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
    {
        _logger.LogAsInformation("IntegracaoSAP (START)");

        await IntegracaoSAPAsync();

        _logger.LogAsInformation("IntegracaoSAP (END)");

        await Task.CompletedTask;
    }

    protected override TimeSpan IntervalConfiguration()
    {
        // 3,600,000 ms is one hour, the default spacing between runs.
        return TimeSpan.FromMilliseconds(3600000);
    }

    public IntegracaoSapWorker(
        ILogger<IntegracaoSapWorker> logger,
        IServiceScopeFactory serviceScopeFactory,
        IHttpClientEvo httpClientEvo
        ) : base(logger, serviceScopeFactory, httpClientEvo)
    {
        _logger.InitializeContextId();
        _loggerAdapter = new LoggerDelegate(_logger);
    }
}
