/*
 * Checks the XDocument lookups from MidaZa.Domain.Extensions on a SEFAZ reply in the portalfiscal
 * namespace, where elements are found by local name. It also checks how MensagemInteresseSefaz is
 * built from a reply's cMsg and xMsg.
 */
using System.Xml.Linq;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;

namespace Client.Tests.Domain;

public class XmlExtensionsTests
{
    private const string Chave = "43240512345678000195650010000001239123456780";

    private static readonly XDocument Resposta = XDocument.Parse(
        "<retEnviNFe xmlns='http://www.portalfiscal.inf.br/nfe'><cStat>104</cStat>" +
        "<protNFe><infProt><cStat>100</cStat><cMsg>12345</cMsg><xMsg>Mensagem da SEFAZ</xMsg></infProt></protNFe></retEnviNFe>");

    [Fact]
    public void Elements_are_found_by_local_name_in_the_sefaz_namespace()
    {
        // The reply has two cStat elements, the batch's 104 first and the protocol's 100 last, so
        // the first and last lookups tell them apart. A lookup can also start from an element, and
        // a name that is absent gives null.
        Assert.Equal("104", Resposta.GetFirstElementByName("cStat").Value);
        Assert.Equal("100", Resposta.GetLastElementByName("cStat").Value);
        Assert.Equal("100", Resposta.GetFirstElementByName("protNFe").GetFirstElementByName("cStat").Value);
        Assert.Null(Resposta.GetFirstElementByName("chNFe"));
    }

    [Fact]
    public void The_key_is_read_from_the_id_attribute_of_infNFe()
    {
        var nota = XDocument.Parse($"<NFe xmlns='http://www.portalfiscal.inf.br/nfe'><infNFe Id='NFe{Chave}' versao='4.00'/></NFe>");

        Assert.Equal(Chave, nota.GetChaveNotaFromIdAttribute());
        // The key is the Id value after its NFe prefix, and versao is found as the first attribute
        // of that name.
        Assert.Equal("4.00", nota.GetFirstAttributeByName("versao").Value);
    }

    [Fact]
    public void The_message_of_interest_is_cut_to_the_record_and_absent_without_text()
    {
        var mensagem = MensagemInteresseSefaz.FromSefazResponse(Resposta);

        // cMsg 12345 comes back as 1234, cut to four characters. A reply that has cMsg but no xMsg
        // gives no message object at all.
        Assert.Equal("1234", mensagem.Codigo);
        Assert.Equal("Mensagem da SEFAZ", mensagem.Descricao);
        Assert.Null(MensagemInteresseSefaz.FromSefazResponse(XDocument.Parse("<retEnviNFe><cMsg>1</cMsg></retEnviNFe>")));
    }
}
