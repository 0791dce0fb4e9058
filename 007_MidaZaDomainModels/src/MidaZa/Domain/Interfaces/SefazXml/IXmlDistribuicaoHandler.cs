/*
 * Try-pattern form: false when no distribution XML is built, otherwise the text comes in the out
 * value.
 */
namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IXmlDistribuicaoHandler
    {
        bool TryBuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context, out string xmlDistribuicao);
    }
}
