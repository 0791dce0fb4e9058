using DanfeGenerator.Models;

namespace Client.Interfaces.DanfeGenerator
{
    /// <summary>
    /// One strategy per DANFE kind. The caller supplies the base address for each call.
    /// </summary>
    public interface IDanfeGeneratorStrategy
    {
        /// <summary>
        /// Gerador de DANFE que pode ser o convencional, gerador de DANFE em contingência ou gerador de DANFE da RENRILIX.
        /// </summary>
        /// <param name="type">Tipo do DANFE a ser gerado (NFe, NFCe, CFeSAT).</param>
        /// <param name="dados">Objeto contendo os dados necessários para gerar o DANFE.</param>
        /// <returns></returns>
        Task<byte[]> GenerateDanfeAsync(DanfeType type, DadosDanfe dados, string baseAdress);
    }
}
