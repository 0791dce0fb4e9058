/*
 * Tests the text-based tag readers of UtilTransformadores and XmlSefaz on two NotaXml samples: an
 * NFC-e with its protocol, and a CF-e cancellation. The readers take raw XML text and return text,
 * so reads can be chained: read a group first, then read a tag or attribute inside it. A tag that
 * is absent gives an empty string instead of an exception.
 */
using System.Xml.Linq;
using Client.Common.External;
using Client.Tests.Danfe;

namespace Client.Tests.Common;

/// <summary>
/// The tag reads of the NFC-e and CF-e flows, on authorised notes as the Client keeps them.
/// </summary>
public class UtilTransformadoresTests
{
    /// <summary>
    /// Valid 44-digit access key with model 65. Replace swaps every "65" it finds, and this key has
    /// only the model's, so the cancelled key built below differs from it only in the model.
    /// </summary>
    private const string Chave = "35250112345678000195650010000001231123456780";
    private static readonly string Nfce = NotaXml.Nfe("65", Chave, "Padaria");

    [Fact]
    public void Values_groups_and_attributes_are_read_from_an_NFCe()
    {
        Assert.Equal("123", UtilTransformadores.GetConteudoTag(Nfce, "nNF"));
        Assert.Equal(new DateTimeOffset(2025, 1, 10, 10, 20, 30, TimeSpan.FromHours(-3)), DateTimeOffset.Parse(UtilTransformadores.GetConteudoTag(Nfce, "dhEmi")));
        // The text of emit is passed back in as the XML to search, so CNPJ is read inside the
        // issuer group.
        Assert.Equal("12345678000195", UtilTransformadores.GetConteudoTag(UtilTransformadores.GetConteudoTag(Nfce, "emit"), "CNPJ"));
        // The Id attribute holds the key with an NFe prefix, which is removed before comparing.
        Assert.Equal(Chave, UtilTransformadores.GetConteudoAtributo(UtilTransformadores.GetConteudoTag(Nfce, "infNFe"), "Id").Replace("NFe", ""));
        // versao is 4.00 on nfeProc, infNFe and protNFe, so this assertion holds whichever of them
        // the recursive read finds.
        Assert.Equal("4.00", Nfce.GetConteudoAtributoRecursivo("versao"));
        // GetConteudoTagToList returns every cStat found, and the last one is taken. In this
        // sample the only cStat is the protocol's 100.
        Assert.Equal("100", UtilTransformadores.GetConteudoTagToList(Nfce, "cStat").LastOrDefault());

        // retEvento is not in the note, so the read gives an empty string. TagExists gives false
        // for a missing tag and also for null XML.
        Assert.Equal("", UtilTransformadores.GetConteudoTag(Nfce, "retEvento"));
        Assert.False(UtilTransformadores.TagExists(Nfce, "retEvento"));
        Assert.False(UtilTransformadores.TagExists(null, "retCancNFe"));
    }

    [Fact]
    public void A_group_read_from_the_text_can_be_cut_out_of_it()
    {
        // The protNFe read is cut out with a plain string replace. This removes the whole group
        // only because the read returns it with its own tags. The rest must still parse, with NFe
        // as nfeProc's only child.
        var semProtocolo = Nfce.Replace(UtilTransformadores.GetConteudoTag(Nfce, "protNFe"), "");

        var nfeProc = XElement.Parse(semProtocolo);
        Assert.Equal(["NFe"], nfeProc.Elements().Select(e => e.Name.LocalName));
    }

    [Fact]
    public void The_distribution_xml_joins_the_note_and_its_protocol_without_blanks()
    {
        var distribuicao = XmlSefaz.TransformarXmlDistribuicaoAutorizacaoECancelamento(Nfce, "", "4.00", null);

        // The sample has line breaks between groups, and the distribution XML must have no
        // whitespace between tags. nfeProc must keep the 4.00 version that was passed in.
        Assert.DoesNotMatch(@">\s+<", distribuicao);
        var nfeProc = XElement.Parse(distribuicao);
        Assert.Equal(["NFe", "protNFe"], nfeProc.Elements().Select(e => e.Name.LocalName));
        Assert.Equal("4.00", nfeProc.Attribute("versao")?.Value);
    }

    [Fact]
    public void The_cancelled_key_and_the_number_are_read_from_a_CFe_cancellation()
    {
        var cancelada = Chave.Replace("65", "59");
        var xml = NotaXml.CfeCanc(cancelada, Chave, "Padaria");

        // The cancelled key is read two ways, from the infCFe group and recursively from the whole
        // text. Both must match once the CFe prefix is stripped.
        Assert.Equal(cancelada, xml.GetConteudoTag("infCFe").GetConteudoAtributo("chCanc").Replace("CFe", ""));
        Assert.Equal(cancelada, xml.GetConteudoAtributoRecursivo("chCanc").Replace("CFe", ""));
        // The opening marker is stripped from the read before it is compared with the number
        // 000124 from the cancellation's ide.
        Assert.Equal("000124", UtilTransformadores.RetornarConteudoEntre(xml, "<nCFe>", "</nCFe>").Replace("<nCFe>", ""));
    }
}
