using System.Xml.Linq;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    /// <summary>
    /// Value formatting and serialization of the XML entities; values default to two decimals.
    /// </summary>
    public interface IMideTransform
    {
        string EncodeToHexadecimal(string value);

        string EncodeToSHA1(string str);

        string FormataValor(string valor);

        string FormataValor(object valor, int casasDecimais = 2);

        string FormataValorDefault(double? valor, int casasDecimais = 2);

        string FormataValorGreaterThanZero(object valor, int casasDecimais = 2);

        XElement SerializeEntity(object entity);

        XElement SerializeEntityCfe(object entity);

        double StrToDouble(string sValor);

        double StrToDouble(object obj);
    }
}
