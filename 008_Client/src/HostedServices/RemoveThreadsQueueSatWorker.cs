/*
 * Every five seconds, looks at the head of the shared SAT request queue and removes it once it has
 * timed out or appears in ListOfThreadsToRemove. The head entry is split on '-': the first part is
 * a timestamp and the second a timeout in seconds, 60 if absent.
 */
using Client.Extensions;
using Client.Infrastructure.Services;
using System.Globalization;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Client.HostedServices;

public class RemoveThreadsQueueSatWorker : BackgroundService
{
    private readonly ILogger<RemoveThreadsQueueSatWorker> _logger;

    public RemoveThreadsQueueSatWorker(ILogger<RemoveThreadsQueueSatWorker> logger)
    {
        this._logger = logger;
        this._logger.InitializeContextId();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        this._logger.LogAsInformation("Remove Thread Queue Sat (START)");

        while (!stoppingToken.IsCancellationRequested)
        {
            await Task.Delay(TimeSpan.FromSeconds(5));
            Processar();
        }

        this._logger.LogAsInformation("Remove Thread Queue Sat (END)");

        await Task.CompletedTask;
    }

    private void Processar()
    {
        // pt-BR culture fixes how DateTime.Parse reads the timestamp part.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR", false);
        try
        {
            FilaRequisicaoSat.Queue.TryPeek(out string? item);

            if (string.IsNullOrWhiteSpace(item))
            {
                // An empty queue also clears the removal list.
                FilaRequisicaoSat.ListOfThreadsToRemove.Clear();
                return;
            }

            string[] parameters = item.Split('-');

            DateTime dt = DateTime.Parse(parameters[0]);

            if (parameters.Length < 2 || !int.TryParse(parameters[1], out int timeOut))
            {
                timeOut = 60;
            }

            // For example, an entry stamped 70 s ago with no timeout part is removed.
            int iTotalSeconds = (int)Math.Truncate((DateTime.Now - dt).TotalSeconds);

            if (iTotalSeconds >= timeOut)
            {
                FilaRequisicaoSat.SairDaFila(item);

                this._logger.LogAsInformation($"Removendo {item}");
            }

            if (FilaRequisicaoSat.ListOfThreadsToRemove.Count == 0)
            {
                return;
            }

            // Only the current head can match. The break after one removal stops the loop right
            // after the list is changed, so enumeration does not continue over a modified list.
            foreach (string thItem in FilaRequisicaoSat.ListOfThreadsToRemove)
            {
                FilaRequisicaoSat.Queue.TryPeek(out item);

                if (thItem == item)
                {
                    FilaRequisicaoSat.SairDaFila(item);

                    FilaRequisicaoSat.ListOfThreadsToRemove.Remove(thItem);

                    this._logger.LogAsInformation($"Removendo {thItem}");

                    break;
                }
            }
        }
        catch (Exception e)
        {
            this._logger.LogAsError(e, "Erro inesperado");
        }
    }
}
