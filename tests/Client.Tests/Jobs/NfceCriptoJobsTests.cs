/*
 * Exercises the encrypted NFC-e envelope, where every request body is first sent to
 * /NFCeCripto/Criptografa with a key index and the returned text is posted back under that same
 * index. The first test shows that decryption gives back the text only with the index used to
 * encrypt it. The other tests activate the issuer and run authorize, consult, cancel, void,
 * contingency and incomplete-process flows through the envelope. They reuse Venda, Serie and the
 * contingency helpers of NfceLegadoJobsTests, and each test takes its own note numbers in that
 * series so tests sharing the collection's state do not collide.
 */
using Client.Common.Models;
using Client.Infrastructure.Interfaces.Repositories;
using Client.VALNENEX;
using Microsoft.Extensions.DependencyInjection;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Models;
using System.Text.Json.Nodes;
using static Client.Tests.Jobs.NfceLegadoJobsTests;

namespace Client.Tests.Jobs;

/// <summary>
/// The encrypted NFC-e envelope (/NFCeCripto/...): texts encrypted with this PC's key
/// material (its activation code and the cloud's public key) and a key index, and the NFC-e calls
/// inside it, through the cloud stand-in behind the licence check with the test's own active
/// issuer data.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class NfceCriptoJobsTests(ClientComNuvem client)
{
    private const string Cnpj = ClientComNuvem.Cnpj;

    /// <summary>
    /// The body of Criptografa's response is returned as raw text, not parsed as JSON, because it
    /// is the cipher text itself.
    /// </summary>
    private async Task<string> CriptografaAsync(string texto, int indice = 1)
    {
        var resposta = await client.PostAsync("/NFCeCripto/Criptografa", new JsonObject { ["Indice"] = indice, ["Texto"] = texto }.ToJsonString());
        return await resposta.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Encryption and the outer request both use index 1. The two must agree, since the first test
    /// shows a different index does not decrypt back to the same text.
    /// </summary>
    private async Task<JsonNode> PostCriptografadoAsync(string rota, string json) =>
        await client.PostJsonAsync(rota, new JsonObject { ["Indice"] = 1, ["Texto"] = await CriptografaAsync(json) }.ToJsonString());

    [Fact]
    public async Task A_text_encrypted_with_this_pc_s_keys_decrypts_back_with_the_same_key_only()
    {
        const string texto = """{"Cnpj":"11222333000181","Serie":1,"NNF":5}""";
        // Index 3 is used here so that index 4 below is a different key for the same cipher text.
        var cifrado = await CriptografaAsync(texto, 3);
        Assert.NotEqual(texto, cifrado);

        async Task<string> DecriptografaAsync(int indice) => await (await client.PostAsync("/NFCeCripto/Decriptografa",
            new JsonObject { ["Indice"] = indice, ["Texto"] = cifrado }.ToJsonString())).Content.ReadAsStringAsync();

        Assert.Equal(texto, await DecriptografaAsync(3));
        // With index 4 the service still answers, but the body is not the original text.
        Assert.NotEqual(texto, await DecriptografaAsync(4));
    }

    [Fact]
    public async Task Behind_the_check_an_encrypted_sale_is_authorized_consulted_and_cancelled()
    {
        await client.AtivaEmissorAsync();

        var autorizacao = await PostCriptografadoAsync("/NFCeCripto/Autoriza", Venda(210));
        var chave = (string)autorizacao["chNFe"];
        // The key's length of 44 is checked along with the code, so a null key fails the tuple
        // comparison instead of throwing.
        Assert.Equal(("100", 44), ((string)autorizacao["cStat"], chave?.Length));

        var consulta = await PostCriptografadoAsync("/NFCeCripto/Consulta", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":210}""");
        Assert.Equal(("100", chave), ((string)consulta["cStat"], (string)consulta["chNFe"]));

        var cancelamento = await PostCriptografadoAsync("/NFCeCripto/Cancela", $$"""
            {"ChNFe":"{{chave}}","TpAmb":2,"TpEvento":110111,"DhEvento":"{{DateTimeOffset.Now:yyyy-MM-ddTHH:mm:sszzz}}","XJust":"Venda cancelada a pedido do cliente"}
            """);
        Assert.Equal(("135", chave), ((string)cancelamento["cStat"], (string)cancelamento["chNFe"]));
    }

    [Fact]
    public async Task Behind_the_check_an_encrypted_compacted_sale_is_authorized_and_a_range_voided_after_it()
    {
        await client.AtivaEmissorAsync();

        // The sale JSON is compacted with EncodeToZIP and its result embedded as a JSON string
        // value, and the whole body is then encrypted again.
        var autorizacao = await PostCriptografadoAsync("/NFCeCripto/AutorizaCompactado", $$"""{"JsonCompactado":"{{Venda(220).EncodeToZIP()}}"}""");
        Assert.Equal("100", (string)autorizacao["cStat"]);

        // The voided range 221–223 starts right after the compacted sale 220, in the same series.
        var inutilizacao = await PostCriptografadoAsync("/NFCeCripto/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":{{Serie}},"NNfIni":221,"NNfFin":223,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        Assert.Equal("102", (string)inutilizacao["cStat"]);
    }

    [Fact]
    public async Task Contingency_notes_are_sent_by_both_routes_the_screen_s_recording_the_communication()
    {
        await client.AtivaEmissorAsync();
        // Two separate pending rows are made so each route sends its own note; the tuple awaits
        // them in order, 230 then 231.
        var (pdv, tela) = (await ContingenciaPendenteAsync(client, 230), await ContingenciaPendenteAsync(client, 231));

        Assert.Equal("100", (string)(await client.PostJsonAsync($"/NFCeCripto/AutorizaContingencia?idContingencia={pdv}", ""))["cStat"]);
        Assert.Equal("100", (string)(await client.PostJsonAsync($"/NFCeCripto/AutorizaContingenciaTela?idContingencia={tela}", ""))["cStat"]);

        // EnviadasAsync checks that both rows are marked sent and that the latest history entry
        // records the NFC-e contingency success.
        await EnviadasAsync(client, pdv, tela);
    }

    /// <summary>
    /// A CF-e the SAT authorised, kept in autorizacoesPendentes as the CF-e handler keeps it (the
    /// sale XML and the device's reply line); both routes answer the reply and mark it sent.
    /// </summary>
    [Fact]
    public async Task A_cf_e_the_sat_authorised_is_answered_from_its_stored_reply_by_both_routes()
    {
        await client.AtivaEmissorAsync();
        var ids = new List<int>();
        // The rows are inserted in a scope that is disposed before the HTTP calls, so the routes
        // read them through their own services.
        using (var escopo = client.Escopo())
        {
            var unitOfWork = escopo.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var emit = await unitOfWork.EmitRepository.GetEmitByCNPJAsync(Cnpj);
            // Numbers 240 and 241 give one row per route; the CF-e series here is the string
            // stored on the row, not Serie.
            foreach (var numero in new[] { 240, 241 })
                ids.Add((await unitOfWork.AutorizacoesPendentesRepository.AddAsync(new AutorizacoesPendentes
                {
                    Id_produto = (int)TipoProduto.CFe, Id_emit = emit.Id_emit, numeroNota = numero.ToString(), serie = "900004019", xml = $"<CFe><infCFe><ide><nCFe>{numero}</nCFe></ide></infCFe></CFe>",
                    retorno_SAT = $"0000{numero}|06000|0000|Emitido com sucesso + conteúdo notas.|||PENGZT4=|20261214103000|CFe3526121122233300018159900004019000{numero}1234567|12.34||".EncodeToZIP(),
                    Lx_status = (int)StatusContingencia.Sat, data = DateTime.Now, dataLimite = DateTime.Now.AddHours(-2)
                })).Id_autorizacao);
        }

        // Zip pairs the routes with the ids in order: the first route sends row 240, the screen
        // route sends row 241.
        foreach (var (rota, id) in new[] { "AutorizaContingenciaSAT", "AutorizaContingenciaSATTela" }.Zip(ids))
        {
            var retorno = await client.PostJsonAsync($"/NFCeCripto/{rota}?idContingencia={id}", "");
            Assert.Equal("06000", (string)retorno["cStat"]);
            Assert.Equal((int)StatusContingencia.Enviado, await StatusContingenciaAsync(client, id));
        }
    }

    [Fact]
    public async Task An_incomplete_process_is_resent_and_the_note_then_listed_with_no_replacement_note()
    {
        await client.AtivaEmissorAsync();
        // ProcessoIncompletoAsync leaves note 250 as an incomplete process by failing the send
        // while the cloud URL is unreachable, and returns its id.
        var idNota = await ProcessoIncompletoAsync(client, 250);

        Assert.Equal("100", (string)(await client.PostJsonAsync($"/NFCeCripto/AutorizaProcessoIncompleto?idNota={idNota}", ""))["cStat"]);

        var motivo = await PostCriptografadoAsync("/NFCeCripto/ConsultaMotivo", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":250}""");
        // After the resend, the note reports no replacement, as zero number and zero series.
        Assert.Equal((0, 0), ((int)motivo["nNFSubs"], (int)motivo["SerieSubs"]));
        // Assert.Single both requires exactly one stored note for the number and returns it for
        // the status check.
        var nota = Assert.Single((await client.PostJsonAsync("/NFCeCripto/GetByStatusAlteracao", $$"""{"Cnpj":"{{Cnpj}}","Serie":{{Serie}},"NNF":250}""")).AsArray());
        Assert.Equal("100", (string)nota["StatusMID"]);
    }
}
