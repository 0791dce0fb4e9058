/*
 * Drives the incoming-NF-e endpoints over HTTP, with the test issuer's own CNPJ as the recipient
 * of notes built for a fixed supplier CNPJ. NotaRecebida reuses the NF-e test's note builder and
 * wraps it as an authorized nfeProc. Manifestacao builds the JSON body the manifest routes share.
 * One test receives, lists and re-flags a note. The other sends each manifest variant for a
 * received note and for one the client never saw, and compares the answer codes in order.
 */
using System.Text.Json;

namespace Client.Tests.Jobs;

/// <summary>
/// The incoming NF-e and the recipient's manifest (/NFEntrada/...), through the cloud
/// stand-in, for the test's own active issuer as the recipient of a supplier's note.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class NfEntradaJobsTests(ClientComNuvem client)
{
    private const string Cnpj = ClientComNuvem.Cnpj;
    private const string Fornecedor = "33000167000101";

    /// <summary>
    /// The supplier's note to the test issuer, as authorized (nfeProc).
    /// </summary>
    private static (string Chave, string Xml) NotaRecebida(long numero)
    {
        // The note is built with the supplier as emitter and, by Nota's default, this test's CNPJ
        // as recipient.
        var nota = NfeJobsTests.Nota(numero, Fornecedor);
        // The key is the 44 characters right after the Id="NFe prefix, so Split(...)[1] starts at
        // the key and [..44] stops before the closing quote.
        var chave = nota.Split("Id=\"NFe")[1][..44];
        return (chave, $"""<nfeProc versao="4.00" xmlns="http://www.portalfiscal.inf.br/nfe">{nota}<protNFe versao="4.00"><infProt><chNFe>{chave}</chNFe><nProt>135990000000001</nProt><cStat>100</cStat></infProt></protNFe></nfeProc>""");
    }

    /// <summary>
    /// Every manifest is sent with the test issuer as CNPJDest and sequence 1; only the key and
    /// event type vary between calls.
    /// </summary>
    private static string Manifestacao(string chave, int tpEvento) =>
        $$"""{"ChNFe":"{{chave}}","CNPJDest":"{{Cnpj}}","TpAmb":2,"TpEvento":{{tpEvento}},"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","NSeqEvento":1}""";

    [Fact]
    public async Task A_received_note_is_kept_listed_and_its_hub_status_changed()
    {
        // Each test activates the issuer first, so it does not depend on which test ran before it
        // in the shared collection.
        await client.AtivaEmissorAsync();
        var (chave, xml) = NotaRecebida(60);

        var recebida = await client.PostJsonAsync("/NFEntrada/RecebeNF", JsonSerializer.Serialize(new { Xml = xml }));
        // The listing is filtered by both branch and emitter. Single then requires exactly one
        // note numbered 60 from this supplier.
        var lista = (await client.PostJsonAsync("/NFEntrada/ConsultaNFeEntradaLista", $$"""{"cnpjFilial":"{{Cnpj}}","cnpjEmissor":"{{Fornecedor}}"}"""))["listaNotas"].AsArray();
        var idNota = (int)lista.Single(n => (long)n["numeroNf"] == 60)["idNota"];
        await client.PostJsonAsync("/NFEntrada/AlteraNFeEntradaStatusHubFiscal", $$"""{"idNota":{{idNota}},"statusHubFiscal":2}""");
        // The note is read back by its number rather than its id, so the assertion sees the stored
        // status after the change.
        var alterada = (await client.PostJsonAsync("/NFEntrada/ConsultaNFeEntradaLista", $$"""{"cnpjFilial":"{{Cnpj}}","numeroNf":60}"""))["listaNotas"].AsArray().Single();

        Assert.Equal(("100", chave), ((string)recebida["cStat"], (string)recebida["chNFe"]));
        Assert.Equal(2, (int)alterada["lxStatusHubFiscal"]);
    }

    [Fact]
    public async Task The_recipient_s_manifests_and_interested_party_are_registered_with_or_without_the_note()
    {
        await client.AtivaEmissorAsync();
        var (chave, xml) = NotaRecebida(70);
        await client.PostJsonAsync("/NFEntrada/RecebeNF", JsonSerializer.Serialize(new { Xml = xml }));
        // Note 71 is built only for its key and never posted to RecebeNF, so the routes "without
        // the note" receive a key the client has no note for.
        var (desconhecida, _) = NotaRecebida(71);
        // The Id is "ID", then the event type, the key and the two-digit sequence 01, so it agrees
        // with the tpEvento, chNFe and nSeqEvento inside it.
        var eventoXml = $"""<envEvento versao="1.00" xmlns="http://www.portalfiscal.inf.br/nfe"><idLote>1</idLote><evento versao="1.00"><infEvento Id="ID210200{chave}01"><tpAmb>2</tpAmb><CNPJ>{Cnpj}</CNPJ><chNFe>{chave}</chNFe><tpEvento>210200</tpEvento><nSeqEvento>1</nSeqEvento></infEvento></evento></envEvento>""";

        var manifesta = await client.PostJsonAsync("/NFEntrada/Manifesta", Manifestacao(chave, 210200));
        var semNFe = await client.PostJsonAsync("/NFEntrada/ManifestaSemNFe", Manifestacao(desconhecida, 210210));
        var porXml = await client.PostJsonAsync("/NFEntrada/ManifestaXml", JsonSerializer.Serialize(new { Xml = eventoXml }));
        // Replace swaps the key in both the Id attribute and chNFe, turning the same event into
        // one for the unknown note.
        var porXmlSemNFe = await client.PostJsonAsync("/NFEntrada/ManifestaXmlSemNFe", JsonSerializer.Serialize(new { Xml = eventoXml.Replace(chave, desconhecida) }));
        var ator = await client.PostJsonAsync("/NFEntrada/AtorInteressado", Manifestacao(chave, 110150));

        // The expected codes follow the array's order: 135 where the note was received (Manifesta,
        // ManifestaXml, AtorInteressado) and 136 for the two routes given the unknown key.
        Assert.Equal(["135", "136", "135", "136", "135"], new[] { manifesta, semNFe, porXml, porXmlSemNFe, ator }.Select(r => (string)r["cStat"]));
        Assert.Equal("210210", (string)semNFe["tpEvento"]);
    }
}
