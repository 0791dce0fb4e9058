/*
 * Serializes SAT requests across threads with a process-wide FIFO of ids. A caller enqueues with
 * EntrarNaFila, polls AguardaMinhaVez or AguardaMinhaVezNew until its id is at the head, then
 * calls SairDaFila to let the next one in. A waiter that times out returns false and adds its id
 * to ListOfThreadsToRemove instead of dequeuing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Client.Common.Interfaces;
using MidaZa.Domain.Interfaces;

namespace Client.Infrastructure.Services
{
    public static class FilaRequisicaoSat
    {
        /// <summary>
        /// Ids of waiters that gave up. Writes lock the list itself, since List is not thread-safe.
        /// </summary>
        private static List<string> listOfThreadsToRemove = new List<string>();
        /// <summary>
        /// Lista de threads que estão na fila
        /// </summary>
        private static ConcurrentQueue<string> queue;

        /// <param name="timeOut"> Segundos</param>
        public static bool AguardaMinhaVez(string threadId, ILoggerAdapter logger, int timeOut = 10)
        {
            var data = DateTime.Now;
            bool isFirstLoop = true;
            string queueThreadId;
            while (true)
            {
                if (!Queue.TryPeek(out queueThreadId))
                {
                    return false;
                }

                if (queueThreadId == threadId)
                {
                    return true;
                }

                Thread.Sleep(100);
                if (isFirstLoop)
                {
                    isFirstLoop = false;
                    logger?.LogAsInformation("Aguardando finalização solicitação anterior",
                        $"Transação atual {threadId} Transação anterior {queueThreadId}");
                }
                else
                {
                    if (Math.Truncate((DateTime.Now - data).TotalSeconds) >= timeOut)
                    {
                        break;
                    }
                }
            }

            lock (ListOfThreadsToRemove)
            {
                ListOfThreadsToRemove.Add(threadId);
            }
            logger?.LogAsInformation(
                $"Desistindo por TimeOut",
                $"Transação atual {threadId} Transação anterior {queueThreadId}");

            return false;
        }

        /// <param name="timeOut"> Segundos</param>
        public static bool AguardaMinhaVezNew(string threadId, IScoppedLoggerClient logger, int timeOut = 10)
        {
            var data = DateTime.Now;
            bool isFirstLoop = true;
            string queueThreadId;
            while (true)
            {
                if (!Queue.TryPeek(out queueThreadId))
                {
                    return false;
                }

                if (queueThreadId == threadId)
                {
                    return true;
                }

                Thread.Sleep(100);
                if (isFirstLoop)
                {
                    isFirstLoop = false;
                    logger.LogInformation("Aguardando finalização solicitação anterior",
                        new object[] { $"Transação atual {threadId} Transação anterior {queueThreadId}" });
                }
                else
                {
                    if (Math.Truncate((DateTime.Now - data).TotalSeconds) >= timeOut)
                    {
                        break;
                    }
                }
            }

            lock (ListOfThreadsToRemove)
            {
                ListOfThreadsToRemove.Add(threadId);
            }
            logger.LogInformation("Desistindo por TimeOut", new object[] { $"Transação atual {threadId} Transação anterior {queueThreadId}" });
            return false;
        }

        public static void EntrarNaFila(string sThreadID)
        {
            Queue.Enqueue(sThreadID);
        }
        public static List<string> ListOfThreadsToRemove
        {
            get
            {
                return listOfThreadsToRemove ??= new List<string>();
            }
        }
        public static ConcurrentQueue<string> Queue
        {
            get
            {
                return queue ??= new ConcurrentQueue<string>();
            }
        }

        /// <summary>
        /// Removes the head only if it equals threadId. Otherwise it does nothing, including on an
        /// empty queue where the peeked id is null, and that id stays queued.
        /// </summary>
        public static void SairDaFila(string threadId)
        {
            Queue.TryPeek(out var queueThreadId);

            if (queueThreadId == threadId)
            {
                Queue.TryDequeue(out _);
            }
        }
    }
}
