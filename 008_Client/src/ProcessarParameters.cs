using System;

namespace Client
{
    /// <summary>
    /// Dates start one day or hour in the past so the first scheduled check after startup already
    /// sees them as due.
    /// </summary>
    public class ProcessarParameters
    {
        /// <summary>
        /// Guarda a data de criadação da versão do cliente para execução da rotina
        /// de inserção de consulta task do cliente.
        /// </summary>
        public DateTime ClientVersionDate = DateTime.Today.AddDays(-1);

        /// <summary>
        /// Guarda a última execução da função purge do processar agentes.
        /// </summary>
        public DateTime LastExecutionDateEconf = DateTime.Now.AddHours(-1);

        /// <summary>
        /// Guarda a data na qual é feita a busca por assinatura do SAT.
        /// </summary>
        public DateTime SatProcessingDate = DateTime.Today.AddDays(-1);

        /// <summary>
        /// Indica que é a primeira vez que o processo de busca por assinatura do SAT está sendo realizado.
        /// </summary>
        public bool ShouldSeekSatSubscription = true;

        /// <summary>
        /// Guarda a data na qual é feita a busca por assinatura.
        /// </summary>
        public DateTime SignatureSearchDate = DateTime.Today.AddDays(-1);
    }
}
