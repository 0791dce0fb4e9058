/*
 * Keeps process-wide application state in static fields: the database status, whether
 * initialization has finished, and whether background services should run. It also exposes shared
 * parameter objects for the background services. Callers write this state through the Set methods
 * and read it through the properties or as Portuguese status texts.
 */
using Client.Common.Models;
using Client.Common.Extensions;
using Microsoft.Extensions.Configuration;

namespace Client
{
    public static class ClientParameters
    {
        /// <summary>
        /// Stays NoExiste until SetDataBaseStatus is called.
        /// </summary>
        private static DataBaseStatus _dataBaseStatus = DataBaseStatus.NoExiste;
        private static bool _initialized = false;
        private static bool _runBackgroundServices = true;

        /// <summary>
        /// Each reference is readonly, but the objects' own fields are mutable, so every caller
        /// sees the same changing state.
        /// </summary>
        public static readonly EmissoresParameters Emissores = new EmissoresParameters();
        public static readonly LinuxMemoryCleanupParameters LinuxMemoryCleanup = new LinuxMemoryCleanupParameters();
        public static readonly ProcessarParameters Processar = new ProcessarParameters();
        public static readonly ProcessatSatParameters ProcessatSAT = new ProcessatSatParameters();
        public static readonly ProcessoIncompletoParameters ProcessoIncompleto = new ProcessoIncompletoParameters();

        /// <summary>
        /// Only Criado and Atualizado count as ready; Creando, Actualizando and ErrorInicializacao
        /// do not.
        /// </summary>
        private static bool IsDataBaseReady() => _dataBaseStatus == DataBaseStatus.Criado || _dataBaseStatus == DataBaseStatus.Atualizado;

        public static bool ApplicationIsReady => _initialized;
        public static bool DataBaseIsReady => IsDataBaseReady();
        public static DataBaseStatus DataBaseStatus => _dataBaseStatus;
        public static bool RunBackgroundServices => _runBackgroundServices;

        public static string GetDataBaseStatusToString()
        {
            // The discard arm handles any value not listed, such as an integer cast to the enum.
            return _dataBaseStatus switch
            {
                DataBaseStatus.NoExiste => "Não existente ou não encontrado",
                DataBaseStatus.Creando => "Em criação",
                DataBaseStatus.Criado => "Criado",
                DataBaseStatus.Actualizando => "Em atualização",
                DataBaseStatus.Atualizado => "Atualizado",
                DataBaseStatus.ErrorInicializacao => "Com erros",
                _ => "Não existente"
            };
        }

        public static string GetInitializationStateToString()
        {
            var initialized = _initialized;

            if (initialized)
                return "Aplicação disponível";

            return "Aplicação não disponível";
        }

        public static void SetBackgroundServicesState(bool runBackgroundServices)
        {
            _runBackgroundServices = runBackgroundServices;
        }

        public static void SetDataBaseStatus(DataBaseStatus dataBaseStatus)
        {
            _dataBaseStatus = dataBaseStatus;
        }

        public static void SetInitializationState(bool initialized)
        {
            // Once true, a later false is ignored, so readiness latches:
            // SetInitializationState(true) followed by SetInitializationState(false) leaves
            // ApplicationIsReady true.
            if (_initialized && (initialized == false))
                return;

            _initialized = initialized;
        }
    }
}
