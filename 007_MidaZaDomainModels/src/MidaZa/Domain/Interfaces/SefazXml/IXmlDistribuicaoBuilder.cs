/*
 * Contract that builds the distribution XML string from a builder context.
 */
namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IXmlDistribuicaoBuilder
    {
        string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context);
    }
}
