/*
 * Drives the NF-e endpoints with notes from Nota, which writes an unsigned series-1 model-55 XML
 * with a key and check digit computed locally. The usual flow is to sign through AssinarXML,
 * decompress the result and authorize it, as AutorizaAsync does. Events are sent as JSON built by
 * Evento. The first test expects the inactive cloud issuer to stop both a note and a registry
 * query at the licence check. The others activate the test issuer and cover signing, authorization
 * with a DANFE, events, voiding, queries, EPEC contingency, incoming storage and files written to
 * disk.
 */
using MidaZa.Domain.Extensions;
using System.Security.Cryptography.Xml;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;

namespace Client.Tests.Jobs;

/// <summary>
/// The NF-e (/NFe/...), through the cloud stand-in: the stand-in's issuer is inactive, so a
/// note stops at the licence check; behind it, with the test's own active issuer data, a note is
/// signed, authorized with its DANFE, consulted, corrected and cancelled, a sale authorized from
/// JSON, a range voided, events and queries answered.
/// </summary>
[Collection(JobsCollection.Name)]
public sealed class NfeJobsTests(ClientComNuvem client)
{
    private const string Cnpj = ClientComNuvem.Cnpj;

    /// <summary>
    /// Every date field uses the same ISO-like format with offset, taken at the moment the property
    /// is read.
    /// </summary>
    private static string Agora => DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

    /// <summary>
    /// An NF-e of the test issuer to a recipient, as a point of sale writes it (unsigned).
    /// </summary>
    internal static string Nota(long numero, string emitente = Cnpj, string destinatario = Cnpj)
    {
        // The key is 43 digits before the check digit: 4 fixed, 2 for the month, 14 for the
        // emitter, "55", series "001", the number in 9 digits, "1", and the number again in 8
        // digits as cNF.
        var chave = $"3526{DateTime.Now:MM}{emitente}55001{numero:D9}1{numero:D8}";
        // The digits are weighted from the right, 2 through 9 and then back to 2, and the sum is
        // taken mod 11. For example, a rightmost digit of 7 weighs 7 × 2 = 14.
        var soma = chave.Reverse().Select((c, i) => (c - '0') * (i % 8 + 2)).Sum() % 11;
        // A remainder of 0 or 1 gives check digit 0; otherwise the digit is 11 minus the
        // remainder, so a remainder of 7 gives 4, and the key reaches 44 digits.
        chave += soma < 2 ? 0 : 11 - soma;
        // Every total is 0.00 except vProd and vNF, which are 100.00 to match the single item of 1
        // × 100.00.
        var totais = string.Concat("vBC vICMS vICMSDeson vFCP vBCST vST vFCPST vFCPSTRet vProd vFrete vSeg vDesc vII vIPI vIPIDevol vPIS vCOFINS vOutro vNF vTotTrib"
            .Split(' ').Select(t => $"<{t}>{(t is "vProd" or "vNF" ? "100.00" : "0.00")}</{t}>"));
        // The raw string's line breaks are removed so the XML is one continuous line; cDV repeats
        // the key's last digit.
        return $"""
            <NFe xmlns="http://www.portalfiscal.inf.br/nfe"><infNFe Id="NFe{chave}" versao="4.00"><ide><cUF>35</cUF><cNF>{numero:D8}</cNF><natOp>VENDA</natOp><mod>55</mod><serie>1</serie><nNF>{numero}</nNF><dhEmi>{Agora}</dhEmi><tpNF>1</tpNF><idDest>1</idDest><cMunFG>3550308</cMunFG><tpImp>1</tpImp><tpEmis>1</tpEmis><cDV>{chave[^1]}</cDV><tpAmb>2</tpAmb><finNFe>1</finNFe><indFinal>1</indFinal><indPres>1</indPres><procEmi>0</procEmi><verProc>PDV</verProc></ide>
            <emit><CNPJ>{emitente}</CNPJ><xNome>EMISSOR {emitente}</xNome><enderEmit><xLgr>RUA A</xLgr><nro>10</nro><xBairro>CENTRO</xBairro><cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF><CEP>01001000</CEP></enderEmit><IE>111111111111</IE><CRT>1</CRT></emit>
            <dest><CNPJ>{destinatario}</CNPJ><xNome>CLIENTE</xNome><enderDest><xLgr>RUA B</xLgr><nro>1</nro><xBairro>CENTRO</xBairro><cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF></enderDest><indIEDest>9</indIEDest></dest>
            <det nItem="1"><prod><cProd>1</cProd><cEAN>SEM GTIN</cEAN><xProd>CADEIRA</xProd><NCM>94016100</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>1.0000</qCom><vUnCom>100.0000</vUnCom><vProd>100.00</vProd><cEANTrib>SEM GTIN</cEANTrib><uTrib>UN</uTrib><qTrib>1.0000</qTrib><vUnTrib>100.0000</vUnTrib><indTot>1</indTot></prod><imposto><vTotTrib>0.00</vTotTrib><ICMS><ICMSSN102><orig>0</orig><CSOSN>102</CSOSN></ICMSSN102></ICMS></imposto></det>
            <total><ICMSTot>{totais}</ICMSTot></total><transp><modFrete>9</modFrete></transp><pag><detPag><tPag>01</tPag><vPag>100.00</vPag></detPag></pag></infNFe></NFe>
            """.Replace("\n", "");
    }

    /// <summary>
    /// The XML goes into the body as a JSON-escaped string, with GeraDanfe off unless asked for.
    /// </summary>
    private static string Xml(string xml, bool geraDanfe = false) => JsonSerializer.Serialize(new { Xml = xml, GeraDanfe = geraDanfe });

    /// <summary>
    /// Anything in extra is spliced into the object as it stands, so it must start with a comma, as
    /// the callers' fragments do.
    /// </summary>
    private static string Evento(string chave, int tpEvento, string extra = "") =>
        $$"""{"ChNFe":"{{chave}}","TpAmb":2,"TpEvento":{{tpEvento}},"DhEvento":"{{Agora}}","NSeqEvento":1{{extra}}}""";

    /// <summary>
    /// The note signed by POST /NFe/AssinarXML and authorized by POST /NFe/Autoriza.
    /// </summary>
    private async Task<JsonNode> AutorizaAsync(long numero, bool geraDanfe = false)
    {
        var assinado = await client.PostJsonAsync("/NFe/AssinarXML", Xml(Nota(numero)));
        // The signed XML comes back compacted and is decompressed before being sent for
        // authorization.
        return await client.PostJsonAsync("/NFe/Autoriza", Xml(((string)assinado["XmlCompactado"]).DecodeToZIP(), geraDanfe));
    }

    [Fact]
    public async Task A_note_of_the_stand_in_s_inactive_issuer_stops_at_the_licence_check()
    {
        Assert.Equal(1, (await client.EmissorDaNuvemAsync()).Inativo);

        var autorizacao = await client.PostJsonAsync("/NFe/Autoriza", Xml(Nota(1)));
        var cadastro = await client.PostJsonAsync("/NFe/ConsultaCadastro", $$"""{"CNPJSolicitante":"{{Cnpj}}","CNPJ":"{{Cnpj}}","UF":"SP"}""");

        Assert.Equal("M0002", (string)autorizacao["cStat"]);
        // The registry query wraps its code in RetornoPadrao, unlike the other answers.
        Assert.Equal("M0002", (string)cadastro["RetornoPadrao"]["cStat"]);
    }

    [Fact]
    public async Task Behind_the_check_a_note_is_signed_authorized_with_its_danfe_consulted_corrected_and_cancelled()
    {
        await client.AtivaEmissorAsync();

        var assinado = await client.PostJsonAsync("/NFe/AssinarXML", Xml(Nota(10)));
        // PreserveWhitespace keeps the document exactly as it was signed; if whitespace were
        // normalised on load, the signature check would fail.
        var documento = new XmlDocument { PreserveWhitespace = true };
        documento.LoadXml(((string)assinado["XmlCompactado"]).DecodeToZIP());
        var assinatura = new SignedXml(documento);
        // The first Signature element in the XML-DSig namespace is loaded, and CheckSignature
        // verifies it with the key carried in the signature.
        assinatura.LoadXml((XmlElement)documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
        Assert.True(assinatura.CheckSignature());

        var autorizacao = await client.PostJsonAsync("/NFe/Autoriza", Xml(documento.OuterXml, geraDanfe: true));
        var chave = (string)autorizacao["chNFe"];
        Assert.Equal(("100", (string)assinado["chNFe"]), ((string)autorizacao["cStat"], chave));
        // The DANFE comes back as Base64, and its first four decoded bytes must be the PDF header.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)autorizacao["Danfe"]))[..4]);

        var consulta = await client.PostJsonAsync("/NFe/Consulta", $$"""{"Cnpj":"{{Cnpj}}","Serie":1,"NNF":10}""");
        Assert.Equal(("100", chave), ((string)consulta["cStat"], (string)consulta["chNFe"]));

        // Each fragment is a raw string opening with a comma, which Evento appends after
        // NSeqEvento.
        var correcao = await client.PostJsonAsync("/NFe/CartaCorrecao", Evento(chave, 110110, ""","xCorrecao":"Corrige o endereco do destinatario" """));
        var cancelamento = await client.PostJsonAsync("/NFe/Cancela", Evento(chave, 110111, ""","XJust":"Venda cancelada a pedido do cliente" """));
        Assert.Equal(("135", "135"), ((string)correcao["cStat"], (string)cancelamento["cStat"]));

        var guardada = (await client.PostJsonAsync("/NFe/GetByStatusAlteracao", $$"""{"Cnpj":"{{Cnpj}}","Serie":1,"NNF":10}""")).AsArray().Single();
        Assert.Equal("135", (string)guardada["StatusMID"]);
        // After the cancellation the stored status is 135, and consulting the same number now
        // answers 101 instead of 100.
        Assert.Equal("101", (string)(await client.PostJsonAsync("/NFe/Consulta", $$"""{"Cnpj":"{{Cnpj}}","Serie":1,"NNF":10}"""))["cStat"]);
    }

    [Fact]
    public async Task Behind_the_check_a_sale_sent_as_json_is_authorized()
    {
        await client.AtivaEmissorAsync();

        var autorizacao = await client.PostJsonAsync("/NFe/AutorizaJSON", $$"""
            {"CNPJ":"{{Cnpj}}","versao":"4.00","natOp":"VENDA","serie":1,"nNF":20,"dhEmi":"{{Agora}}","tpEmis":1,"tpImp":1,"finNFe":1,"IndPres":1,"modFrete":"9",
             "vProd":12.34,"vNF":12.34,"ItemNFCeList":[{"cProd":"1","cEAN":"SEM GTIN","xProd":"PAO","NCM":"19059090","CFOP":"5102","uCom":"UN","qCom":2,
             "vUnCom":6.17,"vProd":12.34,"orig":"0","CST_CSOSN":"102","CST_PIS":"07","CST_COF":"07"}],"PagNFCeList":[{"TPag":1,"VPag":12.34}]}
            """);

        Assert.Equal("100", (string)autorizacao["cStat"]);
        // Characters 20 and 21 of the key are the model field, the same spot where Nota puts "55".
        Assert.Equal("55", ((string)autorizacao["chNFe"])[20..22]);
    }

    [Fact]
    public async Task Behind_the_check_a_range_is_voided_and_the_last_number_counts_it()
    {
        await client.AtivaEmissorAsync();

        var inutilizacao = await client.PostJsonAsync("/NFe/Inutiliza", $$"""
            {"Cnpj":"{{Cnpj}}","TpAmb":2,"Serie":1,"NNfIni":900,"NNfFin":902,"Ano":{{DateTime.Now:yy}},"XJust":"Numeracao pulada pelo PDV"}
            """);
        // The void runs 900–902, and the last number reported must be 902, the end of that range.
        var ultima = await client.GetJsonAsync($"/NFe/GetUltimaNota?CNPJ={Cnpj}&serie=1");

        Assert.Equal(("102", "902"), ((string)inutilizacao["cStat"], (string)ultima["UltimoDocumento"]));
    }

    [Fact]
    public async Task Behind_the_check_delivery_and_interested_party_events_are_registered_and_the_notes_to_the_cnpj_listed()
    {
        await client.AtivaEmissorAsync();
        var chave = (string)(await AutorizaAsync(30))["chNFe"];

        var entrega = await client.PostJsonAsync("/NFe/EventoEntrega", Evento(chave, 110130));
        var ator = await client.PostJsonAsync("/NFe/AtorInteressado", Evento(chave, 110150));
        var eventos = (await client.PostJsonAsync("/NFe/ConsultaEventoEntrega", Evento(chave, 110130))).AsArray();
        // With UltimoNSU 0 the listing starts from the beginning, so the key authorized above must
        // appear among the notes addressed to this CNPJ.
        var destinadas = await client.PostJsonAsync("/NFe/GetChaves_Manifestacao", $$"""{"CNPJ":"{{Cnpj}}","UltimoNSU":0,"IndicaResumo":true}""");

        Assert.Equal(("135", "135"), ((string)entrega["cStat"], (string)ator["cStat"]));
        // The delivery query returns exactly one event, whose Protocolo is the protocol the
        // delivery event received.
        Assert.Equal((string)entrega["nProt"], (string)eventos.Single()["Protocolo"]);
        Assert.Contains(chave, destinadas["ChavesDestinacaoList"].AsArray().Select(c => (string)c["chNFe"]));
    }

    [Fact]
    public async Task Behind_the_check_the_registry_is_consulted_and_an_efd_reinf_batch_received()
    {
        await client.AtivaEmissorAsync();

        var cadastro = await client.PostJsonAsync("/NFe/ConsultaCadastro", $$"""{"CNPJSolicitante":"{{Cnpj}}","CNPJ":"33000167000101","UF":"SP"}""");
        // The batch holds two events, so two answers are expected, each with codigo "0".
        var reinf = (await client.PostJsonAsync("/NFe/Envia_EFD_Reinf", JsonSerializer.Serialize(new
        {
            CNPJ = Cnpj, Periodo = 202612, tpAmb = 2,
            XML = """<Reinf><envioLoteEventos><eventos><evento id="ID1"/><evento id="ID2"/></eventos></envioLoteEventos></Reinf>"""
        }))).AsArray();

        Assert.Equal((true, "111"), ((bool)cadastro["Habilitado"], (string)cadastro["RetornoPadrao"]["cStat"]));
        Assert.Equal(["0", "0"], reinf.Select(r => (string)r["codigo"]));
    }

    [Fact]
    public async Task Behind_the_check_an_epec_note_kept_in_contingency_is_sent()
    {
        await client.AtivaEmissorAsync();
        var assinado = ((string)(await client.PostJsonAsync("/NFe/AssinarXML", Xml(Nota(40))))["XmlCompactado"]).DecodeToZIP();
        // The signed note is stored as a pending row with a limit one day ahead, and its returned
        // id is what AutorizaDpec takes.
        var id = await client.NaBaseAsync(async unitOfWork => (await unitOfWork.AutorizacoesPendentesRepository.AddAsync(new Client.VALNENEX.AutorizacoesPendentes
        {
            Id_produto = 1, xml = assinado, data = DateTime.Now, dataLimite = DateTime.Now.AddDays(1), numeroNota = "40", serie = "1"
        })).Id_autorizacao);

        var autorizacao = await client.PostJsonAsync($"/NFe/AutorizaDpec?idContingencia={id}", "");

        Assert.Equal("100", (string)autorizacao["cStat"]);
        // Sending through AutorizaDpec must leave the row marked Enviado.
        Assert.Equal((int)Client.Common.Models.StatusContingencia.Enviado,
            await client.NaBaseAsync(async unitOfWork => (await unitOfWork.AutorizacoesPendentesRepository.GetAutorizacoesByIdAsync(id)).Lx_status));
    }

    [Fact]
    public async Task Behind_the_check_a_financial_reconciliation_and_its_cancellation_are_registered()
    {
        await client.AtivaEmissorAsync();
        var autorizacao = await AutorizaAsync(50);
        // Both reconciliation events share the same protocol and payment fragment, and differ only
        // in the event type.
        var conciliacao = $$""","Protocolo":"{{autorizacao["nProt"]}}","DetPagList":[{"tPag":"03","vPag":100.00}]""";

        var registro = await client.PostJsonAsync("/NFe/ConciliacaoFinanceira", Evento((string)autorizacao["chNFe"], 110750, conciliacao));
        var cancelamento = await client.PostJsonAsync("/NFe/CancelaConciliacaoFinanceira", Evento((string)autorizacao["chNFe"], 110751, conciliacao));

        Assert.Equal(("135", "110750"), ((string)registro["cStat"], (string)registro["tpEvento"]));
        Assert.Equal(("135", "110751"), ((string)cancelamento["cStat"], (string)cancelamento["tpEvento"]));
    }

    [Fact]
    public async Task Behind_the_check_a_note_authorized_and_received_is_kept_as_incoming_for_its_recipient()
    {
        await client.AtivaEmissorAsync();
        var assinado = await client.PostJsonAsync("/NFe/AssinarXML", Xml(Nota(80)));

        // One call authorizes the signed note and stores it as incoming; since Nota makes the test
        // issuer both emitter and recipient, it is listed under that CNPJ as the branch.
        var autorizacao = await client.PostJsonAsync("/NFe/AutorizaERecebeNFeEntrada", Xml(((string)assinado["XmlCompactado"]).DecodeToZIP()));
        var lista = (await client.PostJsonAsync("/NFEntrada/ConsultaNFeEntradaLista", $$"""{"cnpjFilial":"{{Cnpj}}","cnpjEmissor":"{{Cnpj}}","numeroNf":80}"""))["listaNotas"].AsArray();

        Assert.Equal("100", (string)autorizacao["cStat"]);
        Assert.Single(lista);
    }

    [Fact]
    public async Task Behind_the_check_an_authorized_note_leaves_its_danfe_and_xml_in_the_configured_folders()
    {
        await client.AtivaEmissorAsync();

        var chave = (string)(await AutorizaAsync(90, geraDanfe: true))["chNFe"];

        // The DANFE and XML are read from the danfe and xml subfolders of the fixture's folder,
        // each named after the key. The PDF is checked only by its first four characters.
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(ClientComNuvem.Pasta, "danfe", chave + ".pdf"))[..4]);
        Assert.Contains($"<chNFe>{chave}</chNFe>", File.ReadAllText(Path.Combine(ClientComNuvem.Pasta, "xml", chave + ".xml")));
    }
}
