/*
 * Runs a recurring check-in that, for the main issuer, calls the central communication routine
 * through Mid and records the outcome as a ComunicacoesHist row. ExecuteRecurrenceAsync wraps one
 * pass of Notas_Enviadas_SefazAsync in start and end log lines. The pass reads the main issuer,
 * then its Emit record, then the deserialized issuer settings, and stops at the first missing
 * piece. Unless the pass is postponed, its finally block saves the history row whatever the
 * outcome.
 */
#nullable disable

using Client.VALNENEX;
using Client.Common;
using Client.Common.Interfaces;
using Client.Extensions;
using Client.Infrastructure;
using Client.Infrastructure.Services;
using Client.Infrastructure.Services.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.HostedServices
{
    public class NotasEnviadasSefazWorker : BackgroundRecurrentWorker
    {
        /// <summary>
        /// Adapter handed to Mid, built in the constructor from the same logger the base class
        /// receives.
        /// </summary>
        readonly Common.Interfaces.ILoggerAdapter _loggerAdapter;

        public NotasEnviadasSefazWorker(
            Microsoft.Extensions.Logging.ILogger<NotasEnviadasSefazWorker> logger,
            Microsoft.Extensions.DependencyInjection.IServiceScopeFactory serviceScopeFactory,
            IHttpClientEvo httpClientEvo) : base(logger, serviceScopeFactory, httpClientEvo)
        {
            logger.InitializeContextId();
            this._loggerAdapter = new LoggerDelegate(logger);
        }

        private async Task Notas_Enviadas_SefazAsync()
        {
            // Consulted only by UsaIntegradorFiscal below.
            var config = new Configuracoes();

            // When the initial load is running or MustPostponeRun reports true, the check-in is
            // skipped and the recurrence period is set to 60 * 1000 ms = one minute, so the next
            // attempt comes soon.
            if (ClientParameters.Emissores.InitialLoad || MustPostponeRun(DateTime.Now))
            {
                Cycles.RecurrencePeriod = TimeSpan.FromMilliseconds(60 * 1000);
                return;
            }

            var comunicacoesHistRepository = this._unitOfWork.ComunicacoesHistRepository;

            // The history row is created before the try so the finally block can fill and save it
            // on every exit inside the try, including the early returns.
            var hist = new ComunicacoesHist
            {
                tipoComunicacao = "Comunicação com a Nuvem para envio a Sefaz",
                data = DateTime.Now,
            };

            // Stays false for the missing-data exits and for exceptions, so those rows are saved
            // with sucesso 0.
            var thereWasSuccess = false;

            var sMensagem = "";

            try
            {
                var emissorPrincipal = await this._unitOfWork.EmissorPrincipalRepository.GetEmissorPrincipalAsync();
                if (emissorPrincipal == null)
                {
                    sMensagem = $"Emissor principal não disponível";
                    return;
                }

                var emit = await this._unitOfWork.EmitRepository.GetEmitByCNPJAsync(emissorPrincipal.CNPJ);
                if (emit == null)
                {
                    sMensagem = $"Dados Emissor principal não disponível";
                    return;
                }

                var dadosEmissor = Client.Common.Helpers.JsonSerializerHelper.Deserialize<MidaZa.Domain.Models.Config.DadosEmissor>(emit.dadosEmissor);
                if (dadosEmissor == null)
                {
                    sMensagem = $"Falta configuração";
                    return;
                }

                var mid = new Client.Infrastructure.Services.Mid(this._unitOfWork, string.Empty, this._loggerAdapter);

                // Issuers handled by an integrador fiscal, or running in server mode, skip the
                // central call and are still recorded as successful.
                if (AbstractIntegradorFiscal.UsaIntegradorFiscal(dadosEmissor, config))
                {
                    sMensagem = $"Utiliza Integrador Fiscal";
                    thereWasSuccess = true;
                    return;
                }

                if (dadosEmissor.Usuario_Servidor)
                {
                    sMensagem = $"Client rodando em ambiente servidor";
                    thereWasSuccess = true;
                    return;
                }

                var statusSat = await mid.Comunica_MIDe_CentralAsync();
                sMensagem = statusSat.Mensagem_Retorno;
                // An empty return message counts as success, and so do the two listed messages
                // about no configured SAT and a registered certificate. Any other text is saved as
                // the error with sucesso 0.
                thereWasSuccess = (String.IsNullOrEmpty(sMensagem) || sMensagem == "Não existe SAT Configurado" || sMensagem == "Cliente possui Certificado cadastrado");
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the worker keeps its schedule, and
                // its message becomes the saved error.
                sMensagem = ex.Message;
                this.LogAsError(ex, "Erro inesperado");
            }
            finally
            {
                // erro holds whatever message was set last, including the informative texts of the
                // successful skips.
                hist.erro = sMensagem;
                hist.dataRetorno = DateTime.Now;
                hist.sucesso = (byte)(thereWasSuccess ? 1 : 0);

                // The save runs inside finally, so if it throws, that exception leaves the method.
                await comunicacoesHistRepository.SalvarAsync(hist);
            }
        }

        protected override async Task ExecuteRecurrenceAsync(CancellationToken stoppingToken)
        {
            this.LogAsInformation("NotasEnviadasSefaz (START)");

            await this.Notas_Enviadas_SefazAsync();

            this.LogAsInformation("NotasEnviadasSefaz (END)");
            await Task.CompletedTask;
        }

        protected override TimeSpan IntervalConfiguration()
        {
            // 30 * 60 * 1000 * 24 = 43,200,000 ms, which is 12 hours between regular runs. This is
            // separate from the one-minute RecurrencePeriod set when a run is postponed.
            return TimeSpan.FromMilliseconds(30 * 60 * 1000 * 24);
        }
    }
}
