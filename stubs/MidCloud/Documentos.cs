// Plain stand-in for the maker's cloud service ("Mid"), which can't be had: the fiscal documents.
// It stands where the cloud and the SEFAZ behind it answer: a note sent for authorization gets a
// protocol number and is kept in memory, and can then be consulted, cancelled, given events,
// listed and counted; a voided range is recorded. Every answer comes from the request and from
// what was kept; nothing is sent on to any SEFAZ.
using System.Globalization;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using static MidCloud.Pedido;

namespace MidCloud;

sealed class Nota
{
    public string Chave { get; init; }
    public string Cnpj { get; init; }
    public string Modelo { get; init; }
    public int Serie { get; init; }
    public long Numero { get; init; }
    public string Protocolo { get; init; }
    public DateTime Data { get; init; }
    public string Xml { get; init; }
    public string CnpjDestinatario { get; init; }
    public bool Entrada { get; init; }
    public string ProtocoloCancelamento { get; set; }
    public DateTime? DataCancelamento { get; set; }
    public string XmlCancelamento { get; set; }
    public int StatusHubFiscal { get; set; }
    public List<(string TpEvento, string Protocolo, DateTime Data, string Xml)> Eventos { get; } = [];
}

sealed record Inutilizacao(string Cnpj, string Modelo, int Serie, long Inicio, long Fim, string Protocolo, DateTime Data);

static class Documentos
{
    /// <summary>
    /// The codes this service answers with; Consulta_Status_Sefaz lists them, "A" where the code
    /// ends the operation well, "R" where it refuses.
    /// </summary>
    public static readonly Dictionary<string, (string Descricao, string Autorizacao, string CancInut, string Consulta)> Codigos = new()
    {
        ["100"] = ("Autorizado o uso da NF-e", "A", "R", "A"),
        ["101"] = ("Cancelamento de NF-e homologado", "R", "A", "A"),
        ["102"] = ("Inutilização de número homologado", "R", "A", "R"),
        ["111"] = ("Consulta cadastro com uma ocorrência", "R", "R", "A"),
        ["135"] = ("Evento registrado e vinculado a NF-e", "R", "A", "R"),
        ["136"] = ("Evento registrado, mas não vinculado a NF-e", "R", "A", "R"),
        ["204"] = ("Rejeição: Duplicidade de NF-e", "R", "R", "R"),
        ["206"] = ("Rejeição: NF-e já está inutilizada na Base de dados da SEFAZ", "R", "R", "R"),
        ["217"] = ("Rejeição: NF-e não consta na base de dados da SEFAZ", "R", "R", "R"),
        ["218"] = ("Rejeição: NF-e já está cancelada na base de dados da SEFAZ", "R", "R", "R"),
        ["225"] = ("Rejeição: Falha no Schema XML", "R", "R", "R"),
        ["241"] = ("Rejeição: Um número da faixa já foi utilizado", "R", "R", "R"),
        ["256"] = ("Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ", "R", "R", "R"),
        ["259"] = ("Rejeição: CNPJ da consulta não cadastrado como contribuinte na UF", "R", "R", "R"),
        ["06000"] = ("Emitido com sucesso", "A", "R", "A"),
        ["07000"] = ("Cupom cancelado com sucesso", "R", "A", "A"),
        ["M0018"] = ("Nota não encontrada.", "R", "R", "R"),
        ["M0075"] = ("Nota guardada.", "A", "R", "R")
    };

    private static readonly object Trava = new();
    private static readonly List<Nota> Notas = [];
    private static readonly List<Inutilizacao> Inutilizadas = [];
    private static readonly List<(int Id, string Cnpj, DateTime Data, byte[] Zip, int Arquivos)> Downloads = [];
    private static readonly Dictionary<string, string> Pdvs = [];
    private static long sequencia;

    private static string Agora => DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

    private static string NovoProtocolo(string chave) =>
        $"1{(chave?.Length == 44 ? chave[..2] : "91")}{DateTime.Now:yy}{Interlocked.Increment(ref sequencia):D10}";

    public static string Modelo(string servico, string acao) =>
        servico.StartsWith("NFCWebApi", StringComparison.OrdinalIgnoreCase)
            ? acao.Contains("CFe", StringComparison.OrdinalIgnoreCase) ? "59" : "65"
            : "55";

    private static string ModeloDoProduto(string idProduto) => idProduto switch { "1" => "55", "7" => "59", _ => "65" };

    private static int ProdutoDoModelo(string modelo) => modelo switch { "55" => 1, "59" => 7, _ => 2 };

    private static IResult Resposta(string cStat, Nota nota = null, string protocolo = null, string xml = null, string xmlEvento = null) => Results.Json(new
    {
        cStat,
        xMotivo = Codigos[cStat].Descricao,
        chNFe = nota?.Chave,
        nProt = protocolo ?? nota?.Protocolo,
        nProtAut = nota?.Protocolo,
        dhRetorno = Agora,
        XmlCompactado = xml is null ? null : Compacta(xml),
        XmlEventoCompactado = xmlEvento is null ? null : Compacta(xmlEvento)
    });

    /// <summary>
    /// The note's identity: from its XML (infNFe/infCFe Id, ide, emit), else from the JSON fields
    /// of the payload; a 44-digit key alone also gives CNPJ, series and number.
    /// </summary>
    private static (string Chave, string Cnpj, int Serie, long Numero) Identidade(XElement xml, JsonObject json, string modelo)
    {
        var id = Elemento(xml, modelo == "59" ? "infCFe" : "infNFe")?.Attribute("Id")?.Value;
        var chave = new string((id ?? Valor(xml, "chNFe") ?? Elemento(xml, "infCFe")?.Attribute("chCanc")?.Value
            ?? Texto(json, "chNFe") ?? string.Empty).Where(char.IsAsciiDigit).ToArray());
        var cnpj = Valor(Elemento(xml, "emit"), "CNPJ") ?? Texto(json, "CNPJ");
        var serie = Valor(xml, modelo == "59" ? "nserieSAT" : "serie") ?? Texto(json, "Serie");
        var numero = Valor(xml, modelo == "59" ? "nCFe" : "nNF") ?? Texto(json, "nNF");
        if (chave.Length == 44)
        {
            cnpj ??= chave[6..20];
            serie ??= modelo == "59" ? chave[22..31] : chave[22..25];
            numero ??= modelo == "59" ? chave[31..37] : chave[25..34];
        }
        return (chave.Length == 44 ? chave : null, cnpj, int.TryParse(serie, out var s) ? s : 0, long.TryParse(numero, out var n) ? n : 0);
    }

    private static Nota Procura(string modelo, string chave, string cnpj, int serie, long numero, string protocolo = null) =>
        Notas.LastOrDefault(n => !n.Entrada && n.Modelo == modelo && (chave is not null ? n.Chave == chave
            : !string.IsNullOrEmpty(protocolo) ? n.Protocolo == protocolo
            : n.Cnpj == cnpj && n.Serie == serie && n.Numero == numero));

    /// <summary>
    /// The authorized XML: the note wrapped in nfeProc with its protNFe (a CF-e is kept as sent).
    /// </summary>
    private static string Processada(XElement xml, string chave, string protocolo, string modelo)
    {
        var nfe = Elemento(xml, "NFe");
        if (nfe is null || modelo == "59")
            return xml?.ToString(SaveOptions.DisableFormatting);

        var ns = nfe.Name.Namespace;
        var processada = new XElement(ns + "nfeProc", new XAttribute("versao", "4.00"), new XElement(nfe),
            new XElement(ns + "protNFe", new XAttribute("versao", "4.00"),
                new XElement(ns + "infProt",
                    new XElement(ns + "tpAmb", Valor(nfe, "tpAmb")),
                    new XElement(ns + "verAplic", "MidCloud"),
                    new XElement(ns + "chNFe", chave),
                    new XElement(ns + "dhRecbto", Agora),
                    new XElement(ns + "nProt", protocolo),
                    new XElement(ns + "digVal", Valor(nfe, "DigestValue")),
                    new XElement(ns + "cStat", "100"),
                    new XElement(ns + "xMotivo", Codigos["100"].Descricao))));
        return processada.ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>
    /// A sale sent as JSON (EnviaNFCeJsonCompactado, EnviaNFeJsonCompactado) becomes its note here,
    /// as the cloud builds it: the access key (cUF, year and month, CNPJ, model, series, number,
    /// emission type, a code made from the number, check digit), the issuer from the registry and
    /// the items, totals and payments of the sale. It is not signed.
    /// </summary>
    private static XElement NotaDaVenda(JsonObject venda, string modelo)
    {
        XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
        var cnpj = Texto(venda, "CNPJ");
        var cadastro = Acesso.Cadastro(cnpj);
        var (serie, numero, tpEmis) = (Numero(venda, "serie"), Numero(venda, "nNF"), Math.Max(1, Numero(venda, "tpEmis")));
        var dhEmi = DateTimeOffset.TryParse(Texto(venda, "dhEmi"), out var data) ? data : DateTimeOffset.Now;
        var codigo = (numero * 7919 + serie) % 100000000;
        var chave = $"{cadastro.CodUF}{dhEmi:yyMM}{cnpj}{modelo}{serie:D3}{numero:D9}{tpEmis}{codigo:D8}";
        var soma = chave.Reverse().Select((c, i) => (c - '0') * (i % 8 + 2)).Sum() % 11;
        chave += soma < 2 ? 0 : 11 - soma;

        XElement E(string nome, object valor) => valor is null ? null : new XElement(ns + nome, valor);
        string V(JsonObject o, string nome, string formato = "0.00") =>
            (double.TryParse(Texto(o, nome), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0).ToString(formato, CultureInfo.InvariantCulture);
        XElement Det(JsonObject item, int i)
        {
            var cst = Texto(item, "CST_CSOSN") ?? "102";
            var icms = cst.Length == 3 ? new XElement(ns + $"ICMSSN{cst}", E("orig", Texto(item, "orig") ?? "0"), E("CSOSN", cst))
                : new XElement(ns + $"ICMS{cst}", E("orig", Texto(item, "orig") ?? "0"), E("CST", cst));
            return new XElement(ns + "det", new XAttribute("nItem", i + 1),
                new XElement(ns + "prod", E("cProd", Texto(item, "cProd")), E("cEAN", Texto(item, "cEAN") ?? "SEM GTIN"), E("xProd", Texto(item, "xProd")),
                    E("NCM", Texto(item, "NCM")), E("CFOP", Texto(item, "CFOP")), E("uCom", Texto(item, "uCom")), E("qCom", V(item, "qCom", "0.0000")),
                    E("vUnCom", V(item, "vUnCom", "0.0000")), E("vProd", V(item, "vProd")), E("cEANTrib", Texto(item, "cEANTrib") ?? Texto(item, "cEAN") ?? "SEM GTIN"),
                    E("uTrib", Texto(item, "uTrib") ?? Texto(item, "uCom")), E("qTrib", V(item, Texto(item, "qTrib") is null ? "qCom" : "qTrib", "0.0000")),
                    E("vUnTrib", V(item, Texto(item, "vUnTrib") is null ? "vUnCom" : "vUnTrib", "0.0000")), E("indTot", 1)),
                new XElement(ns + "imposto", E("vTotTrib", V(item, "vTotTrib")), new XElement(ns + "ICMS", icms)));
        }

        var itens = (venda["ItemNFCeList"] as JsonArray ?? []).Select(i => i.AsObject()).ToList();
        var pagamentos = (venda["PagNFCeList"] as JsonArray ?? []).Select(p => p.AsObject()).ToList();
        string[] totais = ["vBC", "vICMS", "vICMSDeson", "vFCP", "vBCST", "vST", "vFCPST", "vFCPSTRet", "vProd", "vFrete", "vSeg", "vDesc", "vII", "vIPI", "vIPIDevol", "vPIS", "vCOFINS", "vOutro", "vNF", "vTotTrib"];
        return new XElement(ns + "NFe", new XElement(ns + "infNFe", new XAttribute("Id", "NFe" + chave), new XAttribute("versao", "4.00"),
            new XElement(ns + "ide", E("cUF", cadastro.CodUF), E("cNF", codigo.ToString("D8")), E("natOp", Texto(venda, "natOp") ?? "VENDA"), E("mod", modelo),
                E("serie", serie), E("nNF", numero), E("dhEmi", dhEmi.ToString("yyyy-MM-ddTHH:mm:sszzz")), E("tpNF", 1), E("idDest", 1), E("cMunFG", cadastro.CodMunicipio),
                E("tpImp", modelo == "65" ? 4 : 1), E("tpEmis", tpEmis), E("cDV", chave[^1]), E("tpAmb", Math.Max(1, Numero(venda, "TpAmb"))), E("finNFe", 1),
                E("indFinal", 1), E("indPres", 1), E("procEmi", 0), E("verProc", "MidCloud")),
            new XElement(ns + "emit", E("CNPJ", cnpj), E("xNome", cadastro.Nome),
                new XElement(ns + "enderEmit", E("cMun", cadastro.CodMunicipio), E("xMun", cadastro.Municipio), E("UF", cadastro.UF)), E("CRT", 1)),
            itens.Select(Det),
            new XElement(ns + "total", new XElement(ns + "ICMSTot", totais.Select(t => E(t, V(venda, t))))),
            new XElement(ns + "transp", E("modFrete", Texto(venda, "modFrete") ?? "9")),
            new XElement(ns + "pag", pagamentos.Select(p => new XElement(ns + "detPag", E("tPag", Numero(p, "TPag").ToString("D2")), E("vPag", V(p, "VPag")))),
                E("vTroco", V(venda, "vTroco")))));
    }

    /// <summary>
    /// EnviaNFCeJsonCompactado, EnviaNFCeXmlCompactado, EnviaNFeJsonCompactado, GuardaNFCeIntegrador:
    /// a new number is authorized (100, or 06000 for a CF-e), a number already used is a duplicate
    /// (204), a voided one is refused (206). With entrada (AutorizaERecebeNFeEntrada) the authorized
    /// note is also kept as an incoming note of its recipient.
    /// </summary>
    public static IResult Autoriza(string modelo, string texto, bool guarda, bool entrada = false)
    {
        var json = Json(texto);
        var xml = Xml(texto, json) ?? (json.ContainsKey("nNF") ? NotaDaVenda(json, modelo) : null);
        if (guarda && Elemento(xml, "infEvento") is not null)
            return Evento(modelo, texto, guarda);

        // The SEFAZ refuses a note that fails its XML schema or lacks a valid signature, and 225
        // above is one such answer. This stub checks neither and authorizes any note it can
        // identify.
        var (chave, cnpj, serie, numero) = Identidade(xml, json, modelo);
        lock (Trava)
        {
            var existente = Procura(modelo, chave, cnpj, serie, numero);
            if (existente is not null)
                return guarda ? Resposta("M0075", existente) : Resposta("204", existente);
            if (Inutilizadas.Any(i => i.Cnpj == cnpj && i.Modelo == modelo && i.Serie == serie && numero >= i.Inicio && numero <= i.Fim))
                return Resposta("206");

            var protocolo = Valor(xml, "nProt") ?? NovoProtocolo(chave);
            var nota = new Nota
            {
                Chave = chave, Cnpj = cnpj, Modelo = modelo, Serie = serie, Numero = numero, Protocolo = protocolo, Data = DateTime.Now,
                Xml = Elemento(xml, "protNFe") is null ? Processada(xml, chave, protocolo, modelo) : xml.ToString(SaveOptions.DisableFormatting),
                CnpjDestinatario = Valor(Elemento(xml, "dest"), "CNPJ") ?? Texto(json, "CNPJDest")
            };
            Notas.Add(nota);
            if (entrada)
                RecebeEntrada(nota.Xml);
            return Resposta(guarda ? "M0075" : modelo == "59" ? "06000" : "100", nota, xml: nota.Xml);
        }
    }

    /// <summary>
    /// ConsultaNFCe(Numero)(Geral), ConsultaCFe, NF-e queries: by key, protocol or CNPJ, series and
    /// number, answering the note's state (100 or 101; 06000 or 07000) or 217 (M0018 for a CF-e).
    /// </summary>
    public static IResult Consulta(string modelo, string texto)
    {
        var json = Json(texto);
        var (chave, cnpj, serie, numero) = Identidade(Xml(texto, json), json, modelo);
        if (modelo == "59" && Numero(json, "SerieSat") != 0)
            serie = (int)Numero(json, "SerieSat");
        lock (Trava)
        {
            var nota = Procura(modelo, chave, cnpj, serie, numero, Texto(json, "Protocolo"));
            if (nota is null)
                return Resposta(modelo == "59" ? "M0018" : "217");
            if (nota.DataCancelamento is null)
                return Resposta(modelo == "59" ? "06000" : "100", nota, xml: nota.Xml);
            return Resposta(modelo == "59" ? "07000" : "101", nota, nota.ProtocoloCancelamento, nota.Xml, nota.XmlCancelamento);
        }
    }

    /// <summary>
    /// CancelaNFCe, CancelaCFeCompactado, NF-e cancel: an authorized note is cancelled (135, or
    /// 07000 for a CF-e); an unknown one is 217, a cancelled one 218.
    /// </summary>
    public static IResult Cancela(string modelo, string texto)
    {
        var json = Json(texto);
        var xml = Xml(texto, json);
        var (chave, cnpj, serie, numero) = Identidade(xml, json, modelo);
        lock (Trava)
        {
            var nota = Procura(modelo, chave, cnpj, serie, numero);
            if (nota is null)
                return Resposta(modelo == "59" ? "M0018" : "217");
            if (nota.DataCancelamento is not null)
                return Resposta("218", nota, nota.ProtocoloCancelamento);

            // The SEFAZ refuses a cancellation sent after the time allowed since authorization. No
            // such limit is checked here, so a note of any age is cancelled.
            var cStat = modelo == "59" ? "07000" : "135";
            nota.DataCancelamento = DateTime.Now;
            nota.ProtocoloCancelamento = NovoProtocolo(nota.Chave);
            nota.XmlCancelamento = xml?.ToString(SaveOptions.DisableFormatting)
                ?? ProcEvento(nota, "110111", "Cancelamento", nota.ProtocoloCancelamento, cStat,
                    new XElement("nProt", nota.Protocolo), new XElement("xJust", Texto(json, "XJust")));
            return Resposta(cStat, nota, nota.ProtocoloCancelamento, xmlEvento: nota.XmlCancelamento);
        }
    }

    /// <summary>
    /// InutilizaNFCe and the NF-e void: a range with no number used or voided is recorded (102);
    /// otherwise 241 or 256.
    /// </summary>
    public static IResult Inutiliza(string modelo, string texto)
    {
        var json = Json(texto);
        // The justification for the range is never read here, while the SEFAZ requires one of at
        // least 15 characters.
        var cnpj = Texto(json, "Cnpj");
        var serie = (int)Numero(json, "Serie");
        var (inicio, fim) = (Numero(json, "NNfIni"), Numero(json, "NNfFin"));
        lock (Trava)
        {
            if (Inutilizadas.Any(i => i.Cnpj == cnpj && i.Modelo == modelo && i.Serie == serie && inicio <= i.Fim && fim >= i.Inicio))
                return Resposta("256");
            if (Notas.Any(n => !n.Entrada && n.Cnpj == cnpj && n.Modelo == modelo && n.Serie == serie && n.Numero >= inicio && n.Numero <= fim))
                return Resposta("241");

            var protocolo = NovoProtocolo(null);
            Inutilizadas.Add(new Inutilizacao(cnpj, modelo, serie, inicio, fim, protocolo, DateTime.Now));
            XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
            var ret = new XElement(ns + "retInutNFe", new XAttribute("versao", "4.00"),
                new XElement(ns + "infInut",
                    new XElement(ns + "tpAmb", Texto(json, "TpAmb")), new XElement(ns + "verAplic", "MidCloud"),
                    new XElement(ns + "cStat", "102"), new XElement(ns + "xMotivo", Codigos["102"].Descricao),
                    new XElement(ns + "ano", Texto(json, "Ano")), new XElement(ns + "CNPJ", cnpj), new XElement(ns + "mod", modelo),
                    new XElement(ns + "serie", serie), new XElement(ns + "nNFIni", inicio), new XElement(ns + "nNFFin", fim),
                    new XElement(ns + "dhRecbto", Agora), new XElement(ns + "nProt", protocolo)));
            return Resposta("102", protocolo: protocolo, xml: ret.ToString(SaveOptions.DisableFormatting));
        }
    }

    /// <summary>
    /// Any other event (correction letter, interested party, delivery, recipient manifest): 135
    /// when the note is kept here, 136 when it is not.
    /// </summary>
    public static IResult Evento(string modelo, string texto, bool guarda = false)
    {
        var json = Json(texto);
        var xml = Xml(texto, json);
        var chave = Valor(xml, "chNFe") ?? Texto(json, "ChNFe");
        var tpEvento = Valor(xml, "tpEvento") ?? Texto(json, "TpEvento");
        lock (Trava)
        {
            var nota = Notas.LastOrDefault(n => n.Chave == chave);
            if (tpEvento == "110111" && nota is not null && !nota.Entrada)
            {
                var cancelamento = Cancela(nota.Modelo, texto);
                return guarda ? Resposta("M0075", nota, nota.ProtocoloCancelamento) : cancelamento;
            }

            var protocolo = NovoProtocolo(chave);
            var cStat = nota is null ? "136" : "135";
            var evento = xml?.ToString(SaveOptions.DisableFormatting)
                ?? ProcEvento(nota ?? new Nota { Chave = chave, Cnpj = Texto(json, "CNPJDest"), Modelo = modelo }, tpEvento, Texto(json, "xCorrecao") ?? "Evento", protocolo, cStat);
            nota?.Eventos.Add((tpEvento, protocolo, DateTime.Now, evento));
            return guarda ? Resposta("M0075", nota, protocolo) : Results.Json(new
            {
                cStat,
                xMotivo = Codigos[cStat].Descricao,
                chNFe = chave,
                nProt = protocolo,
                tpEvento,
                dhRetorno = Agora,
                XmlCompactado = Compacta(evento)
            });
        }
    }

    /// <summary>
    /// ConsultaEventoEntrega: the delivery events (proof of delivery, failed delivery and their
    /// cancellations) the note was given here.
    /// </summary>
    public static IResult EventosEntrega(string texto)
    {
        var chave = Texto(Json(texto), "ChNFe");
        string[] entrega = ["110130", "110131", "110192", "110193"];
        lock (Trava)
            return Results.Json((Notas.LastOrDefault(n => n.Chave == chave)?.Eventos ?? []).Where(e => entrega.Contains(e.TpEvento)).Select((e, i) => new
            {
                CodStatus = "135", DescrStatus = Codigos["135"].Descricao, DataEvento = e.Data.ToString("dd/MM/yyyy HH:mm:ss"),
                IndicaErro = false, Protocolo = e.Protocolo, Sequencia = i + 1, XmlRetorno = e.Xml
            }).ToList());
    }

    /// <summary>
    /// ConsultaCadastro: the plain registry of this service (every CNPJ or CPF in one UF) answers
    /// whether the taxpayer is enabled to issue NF-e in the UF asked.
    /// </summary>
    public static IResult ConsultaCadastro(string texto)
    {
        var json = Json(texto);
        var documento = Texto(json, "CNPJ") ?? Texto(json, "CPF") ?? "";
        var habilitado = documento.Length is 11 or 14 && documento.All(char.IsAsciiDigit) && Texto(json, "UF") == Acesso.Cadastro(documento).UF;
        var cStat = habilitado ? "111" : "259";
        return Results.Json(new { Habilitado = habilitado, PodeEmitirCTe = false, PodeEmitirNFe = habilitado, RetornoPadrao = new { cStat, xMotivo = Codigos[cStat].Descricao, dhRetorno = Agora } });
    }

    /// <summary>
    /// Envia_EFD_Reinf: each event of the batch (an element with an id) is received with a receipt
    /// number; a batch without events is refused.
    /// </summary>
    public static IResult EfdReinf(string texto)
    {
        var json = Json(texto);
        var eventos = Elemento(XElement.Parse(Texto(json, "XML") ?? "<vazio/>"), "eventos")?.Elements()
            .Select(e => e.Attribute("id")?.Value ?? e.Descendants().Select(d => d.Attribute("id")?.Value).FirstOrDefault(id => id is not null))
            .Where(id => id is not null).ToList() ?? [];
        if (eventos.Count == 0)
            return Results.Json(new[] { new { codigo = "1", descricao = "Lote sem eventos", localizacaoErroAviso = "eventos" } });
        return Results.Json(eventos.Select(id => new
        {
            codigo = "0", descricao = $"Evento {id} recebido, recibo {Interlocked.Increment(ref sequencia)}-{Texto(json, "Periodo")}", localizacaoErroAviso = (string)null
        }).ToList());
    }

    /// <summary>
    /// GetChaves_Manifestacao: the NF-e kept here whose recipient is the CNPJ, numbered by NSU (the
    /// order they came in), after the last NSU the caller has.
    /// </summary>
    public static IResult ChavesDestinadas(string texto)
    {
        var json = Json(texto);
        var (cnpj, chave, ultimoNsu) = (Texto(json, "CNPJ"), Texto(json, "chNFe"), Numero(json, "UltimoNSU"));
        lock (Trava)
        {
            var chaves = Notas.Select((n, i) => (Nota: n, Nsu: i + 1))
                .Where(x => !x.Nota.Entrada && x.Nota.Modelo == "55" && x.Nota.CnpjDestinatario == cnpj && x.Nsu > ultimoNsu && (string.IsNullOrEmpty(chave) || x.Nota.Chave == chave))
                .Select(x =>
                {
                    var xml = XElement.Parse(x.Nota.Xml);
                    return new
                    {
                        chNFe = x.Nota.Chave, CNPJ = x.Nota.Cnpj, xNome = Valor(Elemento(xml, "emit"), "xNome"), IE = Valor(Elemento(xml, "emit"), "IE"),
                        dhEmi = Valor(xml, "dhEmi"), dhRecbto = x.Nota.Data, nProt = x.Nota.Protocolo, digVal = Valor(xml, "DigestValue"), NSU = x.Nsu.ToString(),
                        tpNF = short.TryParse(Valor(xml, "tpNF"), out var tpNF) ? tpNF : (short)1, cSitNFe = (short)(x.Nota.DataCancelamento is null ? 1 : 3),
                        vNF = double.TryParse(Valor(xml, "vNF"), NumberStyles.Float, CultureInfo.InvariantCulture, out var vNF) ? vNF : 0, Tipo = 1,
                        XML_Autorizacao = Texto(json, "IndicaResumo") == "true" ? null : x.Nota.Xml
                    };
                }).ToList();
            return Results.Json(new
            {
                ChavesDestinacaoList = chaves, IndCont = "0", NSU = chaves.Select(c => int.Parse(c.NSU)).DefaultIfEmpty((int)ultimoNsu).Max(),
                xMotivo = $"{chaves.Count} documento(s) localizado(s) para {cnpj}"
            });
        }
    }

    private static string ProcEvento(Nota nota, string tpEvento, string descricao, string protocolo, string cStat, params XElement[] detalhes)
    {
        XNamespace ns = "http://www.portalfiscal.inf.br/nfe";
        var det = new XElement(ns + "detEvento", new XAttribute("versao", "1.00"), new XElement(ns + "descEvento", descricao),
            detalhes.Select(d => new XElement(ns + d.Name.LocalName, d.Value)));
        // Every event here gets sequence 1 and an Id ending in 01. The SEFAZ numbers repeated
        // events of one type on the same note, such as successive correction letters, as 2, 3 and
        // so on, and it refuses a sequence already used.
        return new XElement(ns + "procEventoNFe", new XAttribute("versao", "1.00"),
            new XElement(ns + "evento", new XAttribute("versao", "1.00"),
                new XElement(ns + "infEvento", new XAttribute("Id", $"ID{tpEvento}{nota.Chave}01"),
                    new XElement(ns + "CNPJ", nota.Cnpj), new XElement(ns + "chNFe", nota.Chave), new XElement(ns + "dhEvento", Agora),
                    new XElement(ns + "tpEvento", tpEvento), new XElement(ns + "nSeqEvento", 1), det)),
            new XElement(ns + "retEvento", new XAttribute("versao", "1.00"),
                new XElement(ns + "infEvento",
                    new XElement(ns + "verAplic", "MidCloud"), new XElement(ns + "cStat", cStat),
                    new XElement(ns + "xMotivo", Codigos[cStat].Descricao), new XElement(ns + "chNFe", nota.Chave),
                    new XElement(ns + "tpEvento", tpEvento), new XElement(ns + "dhRegEvento", Agora), new XElement(ns + "nProt", protocolo))))
            .ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>
    /// GET api/MIDWebApi/GetUltimaNota?IdProduto=&amp;Cnpj=&amp;Serie=: the highest number used or
    /// voided, as plain digits.
    /// </summary>
    public static IResult UltimaNota(HttpRequest request)
    {
        var modelo = ModeloDoProduto(request.Query["IdProduto"]);
        string cnpj = request.Query["Cnpj"];
        var serie = int.TryParse(request.Query["Serie"], out var s) ? s : 0;
        lock (Trava)
        {
            var usados = Notas.Where(n => !n.Entrada && n.Modelo == modelo && n.Cnpj == cnpj && n.Serie == serie).Select(n => n.Numero)
                .Concat(Inutilizadas.Where(i => i.Modelo == modelo && i.Cnpj == cnpj && i.Serie == serie).Select(i => i.Fim));
            return Results.Text(usados.DefaultIfEmpty(0).Max().ToString());
        }
    }

    // ----- NF-e received by the shop (NFEntradaWebApi) -----

    /// <summary>
    /// recebenfeentrada: the received NF-e is kept for the recipient; its own protocol is answered.
    /// </summary>
    public static IResult RecebeEntrada(string texto)
    {
        var json = Json(texto);
        var xml = Xml(texto, json);
        var (chave, cnpj, serie, numero) = Identidade(xml, json, "55");
        if (chave is null)
            return Resposta("217");
        lock (Trava)
        {
            var nota = Notas.LastOrDefault(n => n.Entrada && n.Chave == chave);
            if (nota is null)
                Notas.Add(nota = new Nota
                {
                    Chave = chave, Cnpj = cnpj, Modelo = "55", Serie = serie, Numero = numero, Entrada = true, Data = DateTime.Now,
                    Protocolo = Valor(xml, "nProt"), Xml = xml.ToString(SaveOptions.DisableFormatting),
                    CnpjDestinatario = Valor(Elemento(xml, "dest"), "CNPJ")
                });
            return Resposta("100", nota, xml: nota.Xml);
        }
    }

    public static IResult ListaEntradas(string texto)
    {
        var json = Json(texto);
        var (filial, emissor, serie, numero) = (Texto(json, "cnpjFilial"), Texto(json, "cnpjEmissor"), Texto(json, "serieNf"), Numero(json, "numeroNf"));
        lock (Trava)
        {
            var lista = Notas.Where(n => n.Entrada && n.CnpjDestinatario == filial && (emissor is null || n.Cnpj == emissor)
                    && MesmaSerie(n.Serie, serie) && (numero == 0 || n.Numero == numero))
                .Select(n => new
                {
                    cnpjEmissor = n.Cnpj, cnpjFilial = n.CnpjDestinatario, idNota = Notas.IndexOf(n) + 1, lxStatusHubFiscal = n.StatusHubFiscal,
                    lxStatusNota = n.DataCancelamento is null ? 1 : 2, nfEmissao = n.Data.ToString("dd/MM/yyyy"),
                    numeroNf = n.Numero, serieNf = n.Serie.ToString(), xmlRecebido = n.Xml
                }).ToList();
            return Results.Json(new { codigo = 1, mensagem = $"{lista.Count} NF-e de entrada para {filial}", listaNotas = lista });
        }
    }

    public static IResult AlteraStatusHubFiscal(string texto)
    {
        var json = Json(texto);
        lock (Trava)
        {
            var id = (int)Numero(json, "idNota");
            var nota = Notas.Where((n, i) => n.Entrada && (i + 1 == id || n.Cnpj == Texto(json, "cnpjEmissor") && n.Numero == Numero(json, "numeroNf")
                && MesmaSerie(n.Serie, Texto(json, "serieNf")))).FirstOrDefault();
            if (nota is not null)
                nota.StatusHubFiscal = (int)Numero(json, "statusHubFiscal");
            json["mensagem"] = nota is null ? "NF-e de entrada não encontrada" : $"Status do Hub Fiscal da NF-e {nota.Chave} alterado para {nota.StatusHubFiscal}";
            return Results.Json(json);
        }
    }

    // ----- queries and services of MIDWebApi -----

    private static DateTime? Data(string texto) =>
        DateTime.TryParse(texto, new System.Globalization.CultureInfo("pt-BR"), out var data) && data != DateTime.MinValue ? data : null;

    private static bool MesmaSerie(int serie, string texto) => string.IsNullOrEmpty(texto) || int.TryParse(texto, out var s) && s == serie;

    private static List<Nota> NotasDoPeriodo(string cnpj, string modelo, string de, string ate, string serie = null)
    {
        var (inicio, fim) = (Data(de) ?? DateTime.MinValue, (Data(ate) ?? DateTime.MaxValue.AddDays(-1)).Date.AddDays(1));
        return Notas.Where(n => !n.Entrada && n.Cnpj == cnpj && (modelo is null || n.Modelo == modelo) && n.Data >= inicio && n.Data < fim
            && MesmaSerie(n.Serie, serie)).ToList();
    }

    public static IResult ConsultaFechamento(string texto)
    {
        var json = Json(texto);
        lock (Trava)
            return Results.Json(NotasDoPeriodo(Texto(json, "CNPJ"), null, Texto(json, "DataInicial"), Texto(json, "DataFinal"), Texto(json, "Serie"))
                .GroupBy(n => n.Serie).Select(g => new
                {
                    CNPJ = Texto(json, "CNPJ"), DataInicial = Texto(json, "DataInicial"), DataFinal = Texto(json, "DataFinal"), Serie = g.Key.ToString(),
                    Autorizadas = g.Count(n => n.DataCancelamento is null), Canceladas = g.Count(n => n.DataCancelamento is not null),
                    nInicial = g.Min(n => n.Numero), nFinal = g.Max(n => n.Numero)
                }).ToList());
    }

    public static IResult ConsultaNfSintetico(string texto)
    {
        var json = Json(texto);
        var produto = Texto(json, "Produto");
        var modelo = string.IsNullOrEmpty(produto) || produto == "0" ? null : ModeloDoProduto(produto);
        lock (Trava)
            return Results.Json(NotasDoPeriodo(Texto(json, "CNPJ"), modelo, Texto(json, "DataInicial"), Texto(json, "DataFinal"), Texto(json, "Serie"))
                .GroupBy(n => (n.Modelo, n.Serie)).Select(g => new
                {
                    CNPJ = Texto(json, "CNPJ"), DataInicial = Texto(json, "DataInicial"), DataFinal = Texto(json, "DataFinal"),
                    Produto = ProdutoDoModelo(g.Key.Modelo), Serie = g.Key.Serie.ToString(), TotalEmitidas = g.Count(),
                    Autorizadas = g.Count(n => n.DataCancelamento is null), AutorizadasOnline = g.Count(n => n.DataCancelamento is null),
                    TotalAutorizadas = g.Count(), Canceladas = g.Count(n => n.DataCancelamento is not null),
                    Inutilizadas = Inutilizadas.Where(i => i.Cnpj == Texto(json, "CNPJ") && i.Modelo == g.Key.Modelo && i.Serie == g.Key.Serie).Sum(i => (int)(i.Fim - i.Inicio + 1)),
                    NfNumeroInicial = g.Min(n => n.Numero).ToString(), NfNumeroFinal = g.Max(n => n.Numero).ToString()
                }).ToList());
    }

    public static IResult NotasInutilizadasCanceladas(string texto)
    {
        var json = Json(texto);
        var (cnpj, modelo) = (Texto(json, "cnpj"), ModeloDoProduto(Texto(json, "produto")));
        var series = (json["serieNfs"] as JsonArray)?.Select(s => Texto(s.AsObject(), "serieNF")).ToList();
        bool NaSerie(int serie) => series is null || series.Count == 0 || series.Any(s => MesmaSerie(serie, s));
        lock (Trava)
        {
            var lista = Notas.Where(n => Texto(json, "canceladas") == "true" && !n.Entrada && n.Cnpj == cnpj && n.Modelo == modelo && n.DataCancelamento is not null && NaSerie(n.Serie))
                .Select(n => new { cod_status = "101", descr_status = Codigos["101"].Descricao, numeroNF = n.Numero, serieNF = n.Serie.ToString() })
                .Concat(Inutilizadas.Where(i => Texto(json, "inutilizadas") == "true" && i.Cnpj == cnpj && i.Modelo == modelo && NaSerie(i.Serie))
                    .SelectMany(i => Enumerable.Range(0, (int)(i.Fim - i.Inicio + 1)).Select(k => new { cod_status = "102", descr_status = Codigos["102"].Descricao, numeroNF = i.Inicio + k, serieNF = i.Serie.ToString() })))
                .ToList();
            return Results.Json(new { RetornoNotas = lista, Status = "OK", Status_Descricao = $"{lista.Count} nota(s)" });
        }
    }

    public static IResult NotasRange(string texto)
    {
        var json = Json(texto);
        var (cnpj, modelo) = (Texto(json, "cnpj"), ModeloDoProduto(Texto(json, "produto")));
        lock (Trava)
        {
            var lista = (json["listaNotas"] as JsonArray ?? []).Select(item =>
            {
                var (numero, serie) = (Numero(item.AsObject(), "numeroNF"), int.TryParse(Texto(item.AsObject(), "serieNF"), out var s) ? s : 0);
                var nota = Procura(modelo, null, cnpj, serie, numero);
                var cStat = nota is null
                    ? Inutilizadas.Any(i => i.Cnpj == cnpj && i.Modelo == modelo && i.Serie == serie && numero >= i.Inicio && numero <= i.Fim) ? "102" : "217"
                    : nota.DataCancelamento is null ? "100" : "101";
                return new { cod_status = cStat, descr_status = Codigos[cStat].Descricao, lxStatusNota = cStat switch { "100" => 1, "101" => 2, "102" => 3, _ => 0 }, numeroNF = numero, serieNF = serie.ToString() };
            }).ToList();
            return Results.Json(new { RetornoNotasRangeJson = lista, Status = "OK", Status_Descricao = $"{lista.Count} nota(s)" });
        }
    }

    public static IResult NotaDetalhes(string texto)
    {
        var json = Json(texto);
        var modelo = ModeloDoProduto(Texto(json, "IdProduto"));
        var (de, ate) = (Numero(json, "NumeroInicial"), Numero(json, "NumeroFinal"));
        lock (Trava)
        {
            var detalhes = NotasDoPeriodo(Texto(json, "CNPJ"), modelo, Texto(json, "DataInicial"), Texto(json, "DataFinal"), Texto(json, "Serie"))
                .Where(n => (de == 0 || n.Numero >= de) && (ate == 0 || n.Numero <= ate))
                .Select(n => new
                {
                    Chave = n.Chave, DataNota = n.Data, DataAutorizacao = n.Data.ToString("dd/MM/yyyy HH:mm:ss"), IdNota = Notas.IndexOf(n) + 1, Nota = n.Numero,
                    Serie = n.Serie.ToString(), TipoProduto = ProdutoDoModelo(n.Modelo), ProtocoloAutorizacao = n.Protocolo,
                    ProtocoloCancelamento = n.ProtocoloCancelamento, DataCancelamento = n.DataCancelamento?.ToString("dd/MM/yyyy HH:mm:ss"),
                    StatusMID = n.DataCancelamento is null ? "100" : "101", Motivo = Codigos[n.DataCancelamento is null ? "100" : "101"].Descricao
                })
                .Where(d => string.IsNullOrEmpty(Texto(json, "CodigoStatus")) || d.StatusMID == Texto(json, "CodigoStatus")).ToList();
            var cabecalho = new { CNPJ = Texto(json, "CNPJ"), IsHomol = true, NotaDetalheRetornoList = detalhes };
            return Results.Json(new { XmlCompactado = Compacta(System.Text.Json.JsonSerializer.Serialize(cabecalho)) });
        }
    }

    /// <summary>
    /// ConsultaGTIN: the GTIN registry this service knows is the products of the notes it keeps.
    /// </summary>
    public static IResult ConsultaGtin(HttpRequest request)
    {
        string gtin = request.Query["GTIN"];
        var digitos = (gtin ?? "").Select(c => c - '0').ToArray();
        var valido = digitos.Length is 8 or 12 or 13 or 14 && digitos.All(d => d is >= 0 and <= 9)
            && (10 - Enumerable.Reverse(digitos[..^1]).Select((d, i) => d * (i % 2 == 0 ? 3 : 1)).Sum() % 10) % 10 == digitos[^1];
        XElement produto;
        lock (Trava)
            produto = Notas.Where(n => n.Xml is not null).Select(n => XElement.Parse(n.Xml)).SelectMany(x => x.Descendants().Where(e => e.Name.LocalName == "prod"))
                .LastOrDefault(p => Valor(p, "cEAN") == gtin);
        var (cStat, motivo) = !valido ? ("9491", "Rejeição: GTIN inválido") : produto is null ? ("9492", "Rejeição: GTIN não encontrado") : ("9490", "Consulta realizada com sucesso");
        return Results.Json(new
        {
            cStat, xMotivo = motivo, dhResp = Agora, tpGtin = produto is null ? null : gtin!.Length.ToString(),
            xProd = Valor(produto, "xProd"), NCM = Valor(produto, "NCM"), CEST = Valor(produto, "CEST")
        });
    }

    /// <summary>
    /// AgendarDownload: the bundle of the kept XMLs of the period is made at once and offered at
    /// downloads/{id} (this service sends no e-mail); with Consulta the CNPJ's bundles are listed.
    /// </summary>
    public static IResult AgendarDownload(string texto, HttpRequest request)
    {
        var json = Json(texto);
        var cnpj = Texto(json, "CNPJ");
        var endereco = $"{request.Scheme}://{request.Host}/downloads/";
        lock (Trava)
        {
            if (Texto(json, "Consulta") != "true")
            {
                var notas = NotasDoPeriodo(cnpj, ModeloDoProduto(Texto(json, "IdProduto")), Texto(json, "DataInicial"), Texto(json, "DataFinal"));
                var arquivos = notas.Where(n => n.Xml is not null).Select(n => (n.Xml, Nome: n.Chave ?? $"{n.Serie}-{n.Numero}"))
                    .Concat(notas.Where(n => n.XmlCancelamento is not null).Select(n => (Xml: n.XmlCancelamento, Nome: $"{n.Chave}-cancelamento"))).ToList();
                using var memoria = new MemoryStream();
                using (var zip = new ZipArchive(memoria, ZipArchiveMode.Create, true))
                    foreach (var (xml, nome) in arquivos)
                    {
                        using var escrita = new StreamWriter(zip.CreateEntry($"{nome}.xml").Open());
                        escrita.Write(xml);
                    }
                Downloads.Add((Downloads.Count + 1, cnpj, DateTime.Now, memoria.ToArray(), arquivos.Count));
                json["IdDownload"] = Downloads.Count;
                json["Status"] = 2;
                json["Mensagem"] = $"{arquivos.Count} XML(s) em {endereco}{Downloads.Count}; o envio para {Texto(json, "Email")} não é feito por este serviço local.";
            }
            json["ConsultaLista"] = new JsonArray(Downloads.Where(d => d.Cnpj == cnpj).Select(d => (JsonNode)new JsonObject
            {
                ["IdDownload"] = d.Id, ["DataProcessamento"] = d.Data, ["EnderecoDownload"] = endereco + d.Id,
                ["LxStatusDownload"] = 2, ["StatusProcessamento"] = $"Processado: {d.Arquivos} XML(s)"
            }).ToArray());
            return Results.Json(json);
        }
    }

    public static IResult Download(int id)
    {
        lock (Trava)
            return id >= 1 && id <= Downloads.Count
                ? Results.File(Downloads[id - 1].Zip, "application/zip", $"xml-{Downloads[id - 1].Cnpj}-{id}.zip")
                : Results.NotFound();
    }

    public static IResult EnviaDadosPdv(string texto)
    {
        var json = Json(texto);
        lock (Trava)
            Pdvs[Texto(json, "IdentificacaoDigital") ?? ""] = texto;
        return Results.Json(new { xMotivo = $"Dados do PDV {Texto(json, "Nome")} (Client {Texto(json, "VersaoClient")}) registrados; {Pdvs.Count} PDV(s) conhecido(s)." });
    }

    /// <summary>
    /// Atualiza_Status_CFe: the SAT status is taken and echoed with what this service holds of its
    /// CF-e.
    /// </summary>
    public static IResult StatusCfe(string texto)
    {
        var json = Json(texto);
        lock (Trava)
        {
            var guardados = Notas.Count(n => n.Modelo == "59" && n.Cnpj == Texto(json, "CNPJ_Emissor"));
            json["Mensagem_Retorno"] = $"Status do SAT {Texto(json, "Serie_SAT")} recebido: último CF-e {Texto(json, "Ultimo_CFe")}; {guardados} CF-e guardado(s) para o emissor.";
        }
        return Results.Json(json);
    }

    public static IResult StatusSefaz() => Results.Json(new
    {
        XmlCompactado = Compacta(System.Text.Json.JsonSerializer.Serialize(Codigos.Select(c => new
        {
            cStat = c.Key, Descricao = c.Value.Descricao, Indicador_Autorizacao = c.Value.Autorizacao,
            Indicador_Canc_Inut = c.Value.CancInut, Indicador_Consulta = c.Value.Consulta, Data_Ultima_Consulta = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")
        })))
    });
}
