/*
 * Checks that the configured database exists, updates it through DatabaseFactory and records the
 * outcome for later reads. Logging goes through the two delegates passed in, and each log entry
 * also carries the name of the method that called the local logging helper.
 */
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using System.Diagnostics;

namespace Client.Infrastructure
{
    public class DataBaseTools
    {
        private IUnitOfWork _unitOfWork;

        private readonly Action<Exception, string, string> _loggerError;
        private readonly Action<string, string> _loggerInformation;

        /// <summary>
        /// Holds the enum's default value until UpdateDataBaseAsync sets it; GetDataBaseStatus only
        /// reads it.
        /// </summary>
        private DataBaseStatus _dataBaseStatus;
        public DataBaseTools(IUnitOfWork unitOfWork, Action<string, string> loggerInformation, Action<Exception, string, string> loggerError)
        {
            _unitOfWork = unitOfWork;
            _loggerError = loggerError;
            _loggerInformation = loggerInformation;
        }

        private void LogAsError(Exception ex, string message)
        {
            var stackTrace = new StackTrace();
            string callerMethod = string.Empty;

            if (stackTrace.FrameCount > 0)
            {
                // Frame 0 is this helper, so frame 1 is the method that called it.
                callerMethod = stackTrace.GetFrame(1)!.GetMethod()!.Name;
            }

            _loggerError.Invoke(ex, message, callerMethod); 
        }

        private void LogAsInformation(string message)
        {
            var stackTrace = new StackTrace();
            string callerMethod = string.Empty;

            if (stackTrace.FrameCount > 0)
            {
                callerMethod = stackTrace.GetFrame(1)!.GetMethod()!.Name;
            }

            _loggerInformation.Invoke(message, callerMethod);
        }

        public DataBaseStatus GetDataBaseStatus ()
        {
            return _dataBaseStatus;
        }

        /// <summary>
        /// A missing database sets DataBaseNaoCriado and returns without logging or throwing. A
        /// false result from the update sets DataBaseErro without an exception; a thrown error also
        /// sets DataBaseErro, and it is logged and rethrown.
        /// </summary>
        public async Task UpdateDataBaseAsync()
        {
            try
            {
                // The factory picks the SQLite or SQL Server client from the unit of work.
                var dataBaseFactory = DatabaseFactory.Create(_unitOfWork);
                bool ExisteSQLServer = await dataBaseFactory.VerificaSeExisteBancoDeDadosAsync();

                if (!ExisteSQLServer)
                {
                    _dataBaseStatus = DataBaseStatus.DataBaseNaoCriado;
                    return;
                }

                LogAsInformation("Atualização do banco de dados iniciada.");

                if (await dataBaseFactory.AtualizaDataBaseAsync())
                {
                    _dataBaseStatus = DataBaseStatus.DataBaseAtualizado;
                    LogAsInformation("Atualização do banco concluída.");
                }
                else
                {
                    _dataBaseStatus = DataBaseStatus.DataBaseErro;
                    LogAsInformation("Erro ao atualizar banco de dados, tente novamente!");
                }
            }
            catch (Exception ex)
            {
                _dataBaseStatus = DataBaseStatus.DataBaseErro;
                LogAsError(ex, "Erro ao gerenciar base de dados, erro: ");
                throw;
            }
        }
    }
}
