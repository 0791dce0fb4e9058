/*
 * Interprets what the SAT device returns and persists the outcome. Session numbers are chosen
 * against the last 150 JsonTable rows, and when a reply looks wrong ConsultarSessionAsync asks the
 * device again by session. TreatsCfeReturnAsync extracts number and series from the returned XML
 * and checks its CNPJ. It then updates the integration row held in _contextCfe, builds the client
 * response and, on the operation's success code, queues an AutorizacoesPendentes record.
 * GetNumberAndSerialFromXml also replaces _contextCfe.XmlDocument, which later response building
 * reads for the recipient.
 */
using System.Xml.Linq;
using Client.VALNENEX;
using Client.Common.Exceptions;
using Client.Common.External.Model;
using Client.Infrastructure.Classes;
using Client.Infrastructure.Providers;
using Client.Infrastructure.Services;
using Client.Common.Helpers;
using Client.Common.Models;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models.Config;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using Client.Common.External;
using Client.Extensions;

namespace Client.Handler;

public partial class CfeBaseHandler<TPayload>
{
    #region Layer

    /// <summary>
    /// Returns null when no query is requested or the replied session differs. The query itself
    /// runs under a freshly picked session from GetSessionAsync, while session is the number being
    /// looked up.
    /// </summary>
    private async Task<RetornoSat> ConsultarSessionAsync(bool consultarSession, int session, string codigoAtivacaoCfe)
    {
        if (!consultarSession)
        {
            return null;
        }
        var sessao = await GetSessionAsync();
        var retornoConsultaSessao = SatDeviceDriver.ConsultarNumeroSessao(sessao, codigoAtivacaoCfe, session);
        logger.LoggerTrace("Retorno Consulta Session", retornoConsultaSessao);
        var retornoCfe = ExecuteParse(retornoConsultaSessao);

        // This is a text comparison: session 123 matches only "123".
        if (retornoCfe.numeroSessao != session.ToString())
        {
            logger.LogInformation("Session Diferente", $"Session enviada={session} Session Retorno={retornoCfe.numeroSessao}");
            return null;
        }

        return retornoCfe;
    }

    /// <summary>
    /// Obtém as informações a partir da tabela ErrosSat de acordo com o erro
    /// </summary>
    /// <param name="codigoErro"></param>
    /// <returns></returns>
    private async Task<ErrosSat> GetErrosSatAsync(string codigoErro)
    {
        if (string.IsNullOrWhiteSpace(codigoErro))
        {
            return null;
        }

        // A non-numeric code leaves codigo at 0, so "abc" looks up the row with codigo_erro 0.
        int.TryParse(codigoErro, out int codigo);
        var errosSat = await unitOfWork.ErrosSatRepository.FirstOrDefaultAsync(x => x.codigo_erro == codigo);
        return errosSat;
    }

    /// <summary>
    /// Gera o Número do Cupom e Série a partir do Xml 
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="generateException"></param>
    /// <returns></returns>
    private (int numero, int serie) GetNumberAndSerial(string xml, bool generateException = false)
    {
        var numberAndSerial = GetNumberAndSerialFromXml(xml);
        var numeroCupomFiscal = numberAndSerial.Item1;
        var serieCupomFiscal = numberAndSerial.Item2;

        // With generateException false, missing values fall through and TryParse yields 0 for
        // each.
        if (string.IsNullOrWhiteSpace(numeroCupomFiscal) & generateException)
        {
            throw new RetornoPadraoClientException(RetornaMensagemComunicacaoPadrao("Retorno do Sat não tem número do cupom fiscal"));
        }

        if (string.IsNullOrWhiteSpace(serieCupomFiscal) & generateException)
        {
            throw new RetornoPadraoClientException(RetornaMensagemComunicacaoPadrao("Retorno do Sat não tem série do cupom fiscal"));
        }

        // Unparseable text also gives 0, e.g. "12a" becomes 0.
        int.TryParse(numeroCupomFiscal, out int numero);
        int.TryParse(serieCupomFiscal, out int serie);

        return (numero, serie);
    }

    /// <summary>
    /// Gera o número e a série a partir do Xml
    /// </summary>
    /// <param name="xml"></param>
    /// <returns>Retorna Item1 o número e Item2 a série do cupom fiscal </returns>
    private (string nCfe, string nSerieSat) GetNumberAndSerialFromXml(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml))
        {
            return (null, null);
        }

        // Well-formed XML is searched by element name and stored as the context document; text
        // that does not parse falls back to the string extraction below.
        if (XDocumentHelper.TryParse(xml, out XDocument xDocument))
        {
            _contextCfe.XmlDocument = xDocument;
            string numeroXml = xDocument.GetFirstElementByName(tagNumeroCfe)?.Value;
            string serieXml = xDocument.GetFirstElementByName(tagSerieCfe)?.Value;
            return (numeroXml, serieXml);
        }

        // When GetConteudoTag finds nothing, the raw text between "<ide>" and "</ide>" is taken
        // and the closing tag re-appended so the tag lookups inside it can still work.
        var ide = UtilTransformadores.GetConteudoTag(xml, tagIde);
        if (string.IsNullOrEmpty(ide) && xml.Contains("<ide>"))
        {
            ide = UtilTransformadores.RetornarConteudoEntre(xml, "<ide>", "</ide>") + "</ide>";
        }

        if (string.IsNullOrEmpty(ide))
        {
            return (null, null);
        }

        // A missing number returns (null, null) even if the series is present, so callers treat
        // both as absent.
        var numero = UtilTransformadores.GetConteudoTag(ide, tagNumeroCfe);
        if (string.IsNullOrEmpty(numero) && xml.Contains("<nCFe>"))
        {
            // The extracted text can still begin with the opening tag, which Replace strips.
            numero = UtilTransformadores.RetornarConteudoEntre(xml, "<nCFe>", "</nCFe>").Replace("<nCFe>", "");
        }

        if (string.IsNullOrEmpty(numero))
        {
            return (null, null);
        }

        var serie = UtilTransformadores.GetConteudoTag(ide, tagSerieCfe);

        if (string.IsNullOrWhiteSpace(serie) && xml.Contains("<nserieSAT>"))
        {
            serie = UtilTransformadores.RetornarConteudoEntre(xml, "<nserieSAT>", "</nserieSAT>").Replace("<nserieSAT>", "");
        }

        return (numero, serie);
    }

    /// <summary>
    /// Obtém a URL de autorização do CFE a partir do chCanc
    /// O CFe de Autorização gerado possui uma alteração na chave de acesso.
    /// De CFe<ChaveNumerica()> para <ChaveNumberica(+Len1)>CFe
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    private async Task<string> GetUrlAutorizacaoAsync(string xml)
    {
        // The input is the zipped XML from a response (XmlCompactado), so it is unzipped before
        // parsing; failures return a message text instead of a URL.
        if (!XDocumentHelper.TryParse(xml.DecodeToZIP(), out var document))
        {
            return "Não tem url de autorização. Xml inválido";
        }

        // The chCanc attribute must exist, or reading Value throws. Stripping "CFe" from e.g.
        // "CFe123" gives "123", which is compared with chave_Autorizacao; TreatsCfeReturnAsync
        // stores that field as chaveConsulta without "CFe".
        var chCfeAutorizacao = document.GetFirstAttributeByName("chCanc").Value.Replace("CFe", "");
        var jsonTable = await unitOfWork.JsonRepository.FirstOrDefaultAsync(x =>
            x.chave_Autorizacao == chCfeAutorizacao && x.status == "C");

        if (string.IsNullOrWhiteSpace(jsonTable?.URL_Autorizacao))
        {
            return "Url de autorização não encontrada.";
        }

        return jsonTable.URL_Autorizacao;
    }

    /// <summary>
    /// Faz a obtenção da Session a partir do Banco de dados
    /// </summary>
    /// <returns></returns>
    public async Task<int> GetSessionAsync()
    {
        var session = 0;
        var createdSession = false;
        // Only the 150 most recent rows by Id_json are checked for collisions, so older session
        // numbers can come up again.
        var allJson = await unitOfWork
            .JsonRepository.FindQuery()
            .AsNoTracking()
            .OrderByDescending(x => x.Id_json)
            .Take(150)
            .ToListAsync();

        // Loops until a candidate passes both checks, sleeping 20 ms between retries; with an
        // empty table, the first candidate that passes the substring check is accepted.
        while (!createdSession)
        {
            session = Common.Util.Util.GetSession();

            if (CanCauseErrorInSatGertec(session.ToString()))
            {
                Thread.Sleep(20);
                continue;
            }

            if (allJson.Count == 0)
            {
                break;
            }

            var existsSessionDatabase = allJson.Exists(x => x.Session == session);
            if (existsSessionDatabase)
            {
                Thread.Sleep(20);
                continue;
            }

            createdSession = true;
        }

        return session;
    }

    private static bool CanCauseErrorInSatGertec(string session)
    {
        // This is a substring test on the two literals. Session 6000 gives "6000", which is
        // contained in "06000", so it is rejected; so is 7, since "7" is in "07000".
        return "06000".Contains(session) || "07000".Contains(session);
    }

    public void SetJsonTableIntegracao(JsonTable jsonTableIntegracao)
    {
        _contextCfe.JsonTableIntegracao = jsonTableIntegracao;
    }

    /// <summary>
    /// Faz o Tratamento do retorno do equipamento SAT (Verificar se session é igual, codigo de ativacao invalido, e etc...
    /// Trata o xml retornado para validar se o Cnpj é igual ao solicitado
    /// Salva na base o json.
    /// Caso seja de Contigencia guarda o Xml na tabela AutorizacoesPendentes
    /// </summary>
    /// <param name="xmlCfe">Xml da Nota do cupom fiscal</param>
    /// <param name="retornoSat">Objeto de retono do SAT</param>
    /// <param name="retornoCfe">Retorno Cfe</param>
    /// <param name="cnpjCpf">Cnpj/Cpf Emissor</param>
    /// <param name="email">Email Emissor</param>
    /// <returns></returns>
    public async Task<RetornoPadraoClient> TreatsCfeReturnAsync(string xmlCfe, RetornoSat retornoSat, string retornoCfe, string cnpjCpf, string email)
    {
        // This parses the XML that was sent; on the success code, GetNumberAndSerial below
        // replaces it with the device's returned XML.
        if (XDocumentHelper.TryParse(xmlCfe, out var xDocument))
        {
            _contextCfe.XmlDocument = xDocument;
        }

        var codigoOperacaoStatusFinal = GetCodigoOperacao();
        var cnpjXml = string.Empty;
        var numero = 0;
        var serie = 0;

        // Only the operation's success code triggers extraction; a missing number or series then
        // throws RetornoPadraoClientException, which EnviarDadosCfeAsync catches.
        if (retornoSat.EEEEE == codigoOperacaoStatusFinal)
        {
            var numberAndSerial = GetNumberAndSerial(retornoSat.arquivoCFeBase64, true);
            numero = numberAndSerial.numero;
            serie = numberAndSerial.serie;

            // A non-empty result is handled as a CNPJ mismatch: it forces status "E" below and
            // yields the error response after the row is saved.
            cnpjXml = UtilCommon.CheckXmlIsValid(
                _contextCfe.XmlDocument,
                retornoSat.arquivoCFeBase64,
                cnpjCpf,
                retornoSat.chaveConsulta);
        }

        if (_contextCfe.JsonTableIntegracao != null)
        {
            _contextCfe.JsonTableIntegracao.numeroNota = numero.ToString();
            _contextCfe.JsonTableIntegracao.serie = serie.ToString();
            _contextCfe.JsonTableIntegracao.retornoSAT = retornoCfe;
            // Status "C" is set only for the success code, and it is the status that the
            // number/series and protocol lookups filter on.
            _contextCfe.JsonTableIntegracao.status = retornoSat.EEEEE == codigoOperacaoStatusFinal ? "C" : "E";

            if (!string.IsNullOrWhiteSpace(cnpjXml))
            {
                _contextCfe.JsonTableIntegracao.status = "E";
            }
        }

        // The response is built before the row is saved because the row takes the QR payload
        // (xUrlDanfe) and the access key (chNFe) from it.
        var retornoPadraoClient = await GenerateRetornoPadraoClientAsync(retornoSat, numero, serie);

        if (_contextCfe.JsonTableIntegracao != null)
        {
            _contextCfe.JsonTableIntegracao.URL_Autorizacao = retornoPadraoClient.xUrlDanfe;
            _contextCfe.JsonTableIntegracao.chave_Autorizacao = retornoPadraoClient.chNFe;
            await unitOfWork.JsonRepository.UpdateAsync(_contextCfe.JsonTableIntegracao);
        }

        if (!string.IsNullOrWhiteSpace(cnpjXml))
        {
            return RetornaMensagemComunicacaoPadrao($"Cnpj do Xml retornado pelo aparelho Sat é inválido {cnpjXml}");
        }

        // Replies without the success code skip the pending-authorization record.
        if (retornoSat.EEEEE != codigoOperacaoStatusFinal)
        {
            return retornoPadraoClient;
        }

        // An emitter must exist for cnpjCpf; a null result throws when Id_emit is read.
        var emitter = await unitOfWork.EmitRepository.FirstOrDefaultAsync(x => x.CNPJ == cnpjCpf);
        var integracaoCfe = new AutorizacoesPendentes
        {
            data = DateTime.Now,
            dataLimite = DateTime.Now.AddHours(-2),
            numeroNota = numero.ToString(),
            serie = serie.ToString(),
            xml = xmlCfe,
            retorno_SAT = retornoCfe.EncodeToZIP(),
            Lx_status = GetStatusContingencia(),
            Id_produto = MidaZa.Domain.Models.TipoProduto.Cfe.ToIntValue(),
            Id_emit = emitter.Id_emit,
            email_SAT = email
        };

        // Virtual, so subclasses can change how the record is stored.
        await SaveAutorizacoesPendentesAsync(integracaoCfe);
        return retornoPadraoClient;
    }

    #endregion Layer
}
