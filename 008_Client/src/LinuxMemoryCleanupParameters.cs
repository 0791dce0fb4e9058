namespace Client;

using Microsoft.Extensions.Configuration;

/// <summary>
/// Parâmetros de configuração do background service de limpeza de memória no Linux.
/// </summary>
public class LinuxMemoryCleanupParameters
{
    /// <summary>
    /// Habilita ou desabilita o background service de limpeza de memória.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Intervalo em minutos entre execuções das operações de limpeza.
    /// </summary>
    public int IntervalMinutes { get; set; } = 2;
}
