using System;

namespace Client;

/// <summary>
/// Starting one hour back makes the first purge due at startup.
/// </summary>
public class ProcessoIncompletoParameters
{
    /// <summary>
    /// Guarda a última execução da função purge do processar agentes.
    /// </summary>
    public DateTime LastExecutionDate = DateTime.Now.AddHours(-1);
}
