namespace Client.Interfaces.DanfeGenerator
{
    /// <summary>
    /// The two flags together select one of the strategies.
    /// </summary>
    public interface IDanfeGeneratorProvider
    {
        /// <summary>
        /// Retorna a estratégia de gerar o DANFE correta (convencional, contingência ou renrilix).
        /// </summary>
        /// <param name="hasContingency"></param>
        /// <param name="isOnRenrilix"></param>
        /// <returns></returns>
        IDanfeGeneratorStrategy GetDanfeGeneratorStrategy(bool hasContingency, bool isOnRenrilix);
    }
}
